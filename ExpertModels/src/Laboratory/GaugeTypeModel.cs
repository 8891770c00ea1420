/*
 * Describes one equipment type in a classifier, mapped to the gauge_types table, holding
 * identification, registry number, manufacturer, verification data and free-text descriptions.
 * Name is the only required field. Each other property has a Display GroupName that places it in a
 * main-tab left column, a main-tab right column, or a description tab, and Display.Order sorts
 * properties within that group. Each setter assigns the backing field and calls
 * NotifyPropertyChanged only when the value actually changes.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;
namespace ExpertModels.Laboratory;

[ExpertModels.Attributes.UseView]
[Display(Name = "Классификатор оборудования")]
[MenuPath("MetrologyMenu", 100, true, "Классификатор оборудования", MenuFormType.List, null, null)]
[Table("gauge_types")]
public class GaugeTypeModel : BaseModel
{

    /// <summary>
    /// Required rejects null, empty and whitespace-only strings by default, and StringLength caps
    /// the name at 500 characters; Order 1 with no GroupName keeps it apart from the tabbed groups.
    /// </summary>
    string _Name;
    [Display(Name = "Наименование", Order = 1)]
    [StringLength(500)]
    [Required]
    public string Name
    {
        get => _Name;
        set { if (_Name == value) return; _Name = value; NotifyPropertyChanged(); }
    }

    /// <summary>
    /// Nullable enum, so the kind may be left unset; null compared with null is equal and the
    /// setter returns without notifying.
    /// </summary>
    GaugeKind? _GaugeType;
    [Display(Name = "Вид оборудования", GroupName = "{Tabs}/Основное-/<Слева|>", Order = 10)]
    public GaugeKind? GaugeType
    {
        get => _GaugeType;
        set { if (_GaugeType == value) return; _GaugeType = value; NotifyPropertyChanged(); }
    }

    MetrologicalControlKind? _ControlType;
    [Display(Name = "Вид метрологического контроля", GroupName = "{Tabs}/Основное-/<Слева|>", Order = 20)]
    public MetrologicalControlKind? ControlType
    {
        get => _ControlType;
        set { if (_ControlType == value) return; _ControlType = value; NotifyPropertyChanged(); }
    }

    /// <summary>
    /// Limited to 50 characters and optional; null passes StringLength validation.
    /// </summary>
    string _GrsiNo;
    [Display(Name = "Номер в Госреестре СИ", GroupName = "{Tabs}/Основное-/<Справа|>", Order = 10)]
    [StringLength(50)]
    public string GrsiNo
    {
        get => _GrsiNo;
        set { if (_GrsiNo == value) return; _GrsiNo = value; NotifyPropertyChanged(); }
    }

    /// <summary>
    /// Interval in months with no range attribute, so any integer, including zero or a negative
    /// value, passes validation here; null means no interval is set.
    /// </summary>
    int? _CheckIntervalMonths;
    [Display(Name = "Межповерочный интервал, мес.", GroupName = "{Tabs}/Основное-/<Слева|>", Order = 30)]
    public int? CheckIntervalMonths
    {
        get => _CheckIntervalMonths;
        set { if (_CheckIntervalMonths == value) return; _CheckIntervalMonths = value; NotifyPropertyChanged(); }
    }

    string _Manufacturer;
    [Display(Name = "Изготовитель", GroupName = "{Tabs}/Основное-/<Справа|>", Order = 20)]
    [StringLength(300)]
    public string Manufacturer
    {
        get => _Manufacturer;
        set { if (_Manufacturer == value) return; _Manufacturer = value; NotifyPropertyChanged(); }
    }

    string _ManufacturerCountry;
    [Display(Name = "Страна изготовителя", GroupName = "{Tabs}/Основное-/<Справа|>", Order = 30)]
    [StringLength(150)]
    public string ManufacturerCountry
    {
        get => _ManufacturerCountry;
        set { if (_ManufacturerCountry == value) return; _ManufacturerCountry = value; NotifyPropertyChanged(); }
    }

    string _SoftwareName;
    [Display(Name = "Наименование ПО", GroupName = "{Tabs}/Основное-/<Справа|>", Order = 40)]
    [StringLength(300)]
    public string SoftwareName
    {
        get => _SoftwareName;
        set { if (_SoftwareName == value) return; _SoftwareName = value; NotifyPropertyChanged(); }
    }

    string _AccuracyClass;
    [Display(Name = "Класс точности (разряд)", GroupName = "{Tabs}/Основное-/<Слева|>", Order = 40)]
    [StringLength(150)]
    public string AccuracyClass
    {
        get => _AccuracyClass;
        set { if (_AccuracyClass == value) return; _AccuracyClass = value; NotifyPropertyChanged(); }
    }

    /// <summary>
    /// Display order in the description tab follows Order rather than declaration order: Purpose
    /// 10, TestedObjectGroups 20, this property 30, TechnicalCharacteristics 40, Note 50.
    /// </summary>
    string _ProductCharacteristics;
    [Display(Name = "Определяемые характеристики продукции", GroupName = "{Tabs}/Описание", Order = 30)]
    [UseMemo(2)]
    public string ProductCharacteristics
    {
        get => _ProductCharacteristics;
        set { if (_ProductCharacteristics == value) return; _ProductCharacteristics = value; NotifyPropertyChanged(); }
    }

    string _TestedObjectGroups;
    [Display(Name = "Наименование испытуемых групп объектов", GroupName = "{Tabs}/Описание", Order = 20)]
    [UseMemo(2)]
    public string TestedObjectGroups
    {
        get => _TestedObjectGroups;
        set { if (_TestedObjectGroups == value) return; _TestedObjectGroups = value; NotifyPropertyChanged(); }
    }

    string _TechnicalCharacteristics;
    [Display(Name = "Основные технические характеристики", GroupName = "{Tabs}/Описание", Order = 40)]
    [UseMemo(2)]
    public string TechnicalCharacteristics
    {
        get => _TechnicalCharacteristics;
        set { if (_TechnicalCharacteristics == value) return; _TechnicalCharacteristics = value; NotifyPropertyChanged(); }
    }

    string _Purpose;
    [Display(Name = "Назначение", GroupName = "{Tabs}/Описание", Order = 10)]
    [UseMemo(2)]
    public string Purpose
    {
        get => _Purpose;
        set { if (_Purpose == value) return; _Purpose = value; NotifyPropertyChanged(); }
    }

    /// <summary>
    /// Closes the left main column at Order 50, after GaugeType 10, ControlType 20,
    /// CheckIntervalMonths 30 and AccuracyClass 40; it is limited to 500 characters.
    /// </summary>
    string _CheckMethod;
    [Display(Name = "Методика поверки", GroupName = "{Tabs}/Основное-/<Слева|>", Order = 50)]
    [StringLength(500)]
    public string CheckMethod
    {
        get => _CheckMethod;
        set { if (_CheckMethod == value) return; _CheckMethod = value; NotifyPropertyChanged(); }
    }

    /// <summary>
    /// Memo text with no StringLength, so no length limit is checked here; it comes last in the
    /// description tab because its Order is 50.
    /// </summary>
    string _Note;
    [Display(Name = "Примечание", GroupName = "{Tabs}/Описание", Order = 50)]
    [UseMemo(2)]
    public string Note
    {
        get => _Note;
        set { if (_Note == value) return; _Note = value; NotifyPropertyChanged(); }
    }
}
