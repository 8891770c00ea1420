/*
 * Maps one row of the gauges table, a piece of laboratory equipment. The record links to a
 * classifier entry (GaugeTypeId) and a laboratory address (LaboratoryAddressId) and holds
 * inventory and factory numbers, production year, software configuration, a checks-required flag
 * and completeness text. The editable fields carry Display GroupName and Order values that place
 * them in two groups ordered 10–40 and 50–80, with Completeness at 100 outside both. Name,
 * StateToday and the two name columns are computed by the database and only read here. Every
 * setter calls OnPropertyChanged only when the value really changes.
 */
using ExpertModels.Attributes;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels.Laboratory;

[Display(Name = "Оборудование")]
[Table("gauges")]
[UseView]
[Policy(nameof(LaboratoryAddressId), "LaboratoryAddressPolicy")]
[MenuPath("MetrologyMenu", 10, false, null,
    MenuFormType.List)]
public class GaugeModel : BaseModel
{
    /// <summary>
    /// Ordered first (10) among the editable fields. Its label matches the label of the computed
    /// GaugeName below.
    /// </summary>
    int _GaugeTypeId = default;
    [Display(Name = "По классификатору", GroupName = "<Основное->/<Слева|>", Order = 10)]
    [Required]
    [Source(typeof(GaugeTypeModel), "Id", "Name")]
    [ColumnInvisible]
    public int GaugeTypeId
    {
        get { return _GaugeTypeId; }
        set { if (_GaugeTypeId != value) { _GaugeTypeId = value; OnPropertyChanged(nameof(GaugeTypeId)); } }
    }
    /// <summary>
    /// Despite its name, this holds GaugeTypeModel.Name resolved through GaugeTypeId, the
    /// classifier's name, not this gauge's own Name.
    /// </summary>
    string _GaugeName;
    [Display(Name = "По классификатору")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(GaugeTypeId), nameof(GaugeTypeModel.Name))]
    public string GaugeName
    {
        get { return _GaugeName; }
        set { if (_GaugeName != value) { _GaugeName = value; OnPropertyChanged(nameof(GaugeName)); } }
    }
    /// <summary>
    /// This is the only required string on the record: null or empty text fails Required, and
    /// StringLength caps it at 300 characters.
    /// </summary>
    string _Tag;
    [Display(Name = "Обозначение в макете", GroupName = "<Основное->/<Слева|>", Order = 20)]
    [Required]
    [StringLength(300)]
    public string Tag
    {
        get { return _Tag; }
        set { if (_Tag != value) { _Tag = value; OnPropertyChanged(nameof(Tag)); } }
    }
    /// <summary>
    /// The inventory and factory numbers are nullable strings with only a 300-character cap, so
    /// either may be left empty.
    /// </summary>
    string? _InvNo;
    [Display(Name = "Инвентарный номер", GroupName = "<Основное->/<Слева|>", Order = 30)]
    [StringLength(300)]
    public string? InvNo
    {
        get { return _InvNo; }
        set { if (_InvNo != value) { _InvNo = value; OnPropertyChanged(nameof(InvNo)); } }
    }
    string? _FactoryNo;
    [Display(Name = "Заводской номер", GroupName = "<Основное->/<Слева|>", Order = 40)]
    [StringLength(300)]
    public string? FactoryNo
    {
        get { return _FactoryNo; }
        set { if (_FactoryNo != value) { _FactoryNo = value; OnPropertyChanged(nameof(FactoryNo)); } }
    }
    /// <summary>
    /// The class-level Policy is keyed on this id. DefaultValueName gives this property's own name
    /// as its argument, and Required sits alongside it.
    /// </summary>
    int _LaboratoryAddressId = default;
    [Display(Name = "Адрес лаборатории #", GroupName = "<Основное->/<Справа|>", Order = 50)]
    [Required]
    [Source(typeof(LaboratoryAddressModel), "Id", "Name")]
    [ColumnInvisible]
    [DefaultValueName(nameof(LaboratoryAddressId))]
    public int LaboratoryAddressId
    {
        get { return _LaboratoryAddressId; }
        set { if (_LaboratoryAddressId != value) { _LaboratoryAddressId = value; OnPropertyChanged(nameof(LaboratoryAddressId)); } }
    }
    string _LaboratoryAddressName;
    [Display(Name = "Адрес лаборатории")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(LaboratoryAddressId), nameof(LaboratoryAddressModel.Name))]
    public string LaboratoryAddressName
    {
        get { return _LaboratoryAddressName; }
        set { if (_LaboratoryAddressName != value) { _LaboratoryAddressName = value; OnPropertyChanged(nameof(LaboratoryAddressName)); } }
    }
    /// <summary>
    /// Nullable, so a null year means not entered. There is no range check, and the != guard treats
    /// null to null as no change.
    /// </summary>
    int? _ProducedYear = default;
    [Display(Name = "Год выпуска", GroupName = "<Основное->/<Справа|>", Order = 60)]
    public int? ProducedYear
    {
        get { return _ProducedYear; }
        set { if (_ProducedYear != value) { _ProducedYear = value; OnPropertyChanged(nameof(ProducedYear)); } }
    }
    string? _SoftwareVersion;
    [Display(Name = "Конфигурация ПО", GroupName = "<Основное->/<Справа|>", Order = 70)]
    [StringLength(300)]
    public string? SoftwareVersion
    {
        get { return _SoftwareVersion; }
        set { if (_SoftwareVersion != value) { _SoftwareVersion = value; OnPropertyChanged(nameof(SoftwareVersion)); } }
    }
    /// <summary>
    /// As a bool this always holds true or false, with false by default for a new instance.
    /// </summary>
    bool _HasChecks = default;
    [Display(Name = "Требуются поверки", GroupName = "<Основное->/<Справа|>", Order = 80)]
    [Required]
    public bool HasChecks
    {
        get { return _HasChecks; }
        set { if (_HasChecks != value) { _HasChecks = value; OnPropertyChanged(nameof(HasChecks)); } }
    }
    /// <summary>
    /// This has no StringLength, unlike the other strings here, so its length is not capped by
    /// validation.
    /// </summary>
    string? _Completeness;
    [Display(Name = "Комплектность", Order = 100)]
    [UseMemo(3)]
    public string? Completeness
    {
        get { return _Completeness; }
        set { if (_Completeness != value) { _Completeness = value; OnPropertyChanged(nameof(Completeness)); } }
    }
    /// <summary>
    /// Both ColumnInvisible and PropertyInvisible are set, and Computed means Entity Framework
    /// reads the value from the database and never writes it. This is the Name that
    /// GaugeMaintenanceKindModel's RefSource refers to.
    /// </summary>
    string _Name;
    [Display(Name = "Наименование")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [ColumnInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string Name
    {
        get { return _Name; }
        set { if (_Name != value) { _Name = value; OnPropertyChanged(nameof(Name)); } }
    }
    /// <summary>
    /// Nullable and database-computed, so it reflects whatever the database yields at load time and
    /// is not refreshed by changes made to this object.
    /// </summary>
    string? _StateToday;
    [Display(Name = "Состояние на сегодня")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string? StateToday
    {
        get { return _StateToday; }
        set { if (_StateToday != value) { _StateToday = value; OnPropertyChanged(nameof(StateToday)); } }
    }
}
