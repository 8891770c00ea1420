/*
 * Records one entry of a staffing plan: which employee (StaffId) in which position (PositionId)
 * holds which signature type (StaffType), optionally at a laboratory address, from Start to an
 * optional Expired date, with a display order. Each id field pairs with a read-only,
 * database-computed name field that carries its readable label. RefSource links each such label to
 * its id, and Source points the id pickers at StaffPositionModel, StaffModel and
 * LaboratoryAddressModel. ClaimTypes and ConfigTypes are stored as strings, each with a computed
 * name counterpart. Every setter returns early on an equal value and otherwise stores it and calls
 * NotifyPropertyChanged.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Laboratory;

/// <summary>
/// Штатное расписание
/// </summary>
[Display(Name = "Штатное расписание")]
[Table("staff_plan")]
[UseView]
[MenuPath(Name = "RefMenu|Лаборатории", MustRole = false)]
public class StaffPlanModel : BaseModel
{
    #region Properties

    /// <summary>
    /// Наименование лаборатории
    /// </summary>
    [Display(Name = "Лаборатория")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string LaboratoryName
    {
        // This label carries no RefSource; marked computed, it is filled from the database.
        get => _laboratoryName;
        set { if (String.Equals(_laboratoryName, value, StringComparison.Ordinal)) return; _laboratoryName = value; NotifyPropertyChanged(); }
    }
    private string _laboratoryName;

    /// <summary>
    /// Адрес лаборатории
    /// </summary>
    [Display(Name = "Адрес лаборатории #")]
    [Source(typeof(LaboratoryAddressModel), nameof(LaboratoryAddressModel.Id), nameof(LaboratoryAddressModel.Name))]
    [ColumnInvisible(true)]
    [DefaultValueName(nameof(LaboratoryAddressId))]
    public int? LaboratoryAddressId
    {
        get => _laboratoryAddressId;
        // The address is optional: Nullable.Equals makes a switch from null to 5 raise a
        // notification, while assigning 5 again does not.
        set { if (Nullable.Equals(_laboratoryAddressId, value)) return; _laboratoryAddressId = value; NotifyPropertyChanged(); }
    }
    private int? _laboratoryAddressId;

    /// <summary>
    /// Наименование адреса лаборатории
    /// </summary>
    [Display(Name = "Адрес лаборатории")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(LaboratoryAddressId), "Name")]
    public string LaboratoryAddressName
    {
        get => _laboratoryAddressName;
        // RefSource ties this label to LaboratoryAddressId through the referenced row's "Name"
        // member.
        set { if (String.Equals(_laboratoryAddressName, value, StringComparison.Ordinal)) return; _laboratoryAddressName = value; NotifyPropertyChanged(); }
    }
    private string _laboratoryAddressName;

    /// <summary>
    /// Тип подписи
    /// </summary>
    [Display(Name = "Тип подписи")]
    [Required]
    [EnumDataType(typeof(StaffPlanType))]
    public StaffPlanType StaffType
    {
        get => _staffType;
        // Enum comparison uses the underlying value; [EnumDataType] makes validation check the
        // value against StaffPlanType, so a number cast in from outside its members can fail.
        set { if (_staffType == value) return; _staffType = value; NotifyPropertyChanged(); }
    }
    private StaffPlanType _staffType;

    /// <summary>
    /// Должность
    /// </summary>
    [Display(Name = "Должность #")]
    [Required]
    [Source(typeof(StaffPositionModel), nameof(StaffPositionModel.Id), nameof(StaffPositionModel.Name))]
    [ColumnInvisible(true)]
    public int PositionId
    {
        get => _positionId;
        // As an int, PositionId satisfies [Required] even at 0.
        set { if(_positionId == value) return; _positionId = value; NotifyPropertyChanged(); }
    }
    private int _positionId;

    /// <summary>
    /// Наименование должности
    /// </summary>
    [Display(Name = "Должность")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(PositionId), "Name")]
    public string PositionName
    {
        get => _positionName;
        set { if(String.Equals(_positionName, value, StringComparison.Ordinal)) return; _positionName = value; NotifyPropertyChanged(); }
    }
    private string _positionName;

    /// <summary>
    /// Сотрудник
    /// </summary>
    [Display(Name = "Сотрудник #")]
    [Required]
    [Source(typeof(StaffModel), nameof(StaffModel.Id), nameof(StaffModel.Name))]
    [ColumnInvisible(true)]
    public int StaffId
    {
        get => _staffId;
        // StaffId picks from StaffModel by Id and shows StaffModel.Name, which is itself a
        // database-computed label.
        set { if (_staffId == value) return; _staffId = value; NotifyPropertyChanged(); }
    }
    private int _staffId;

    /// <summary>
    /// Наименование сотрудника
    /// </summary>
    [Display(Name = "Сотрудник")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(StaffId), "Name")]
    public string StaffName
    {
        get => _staffName;
        set { if (String.Equals(_staffName, value, StringComparison.Ordinal)) return; _staffName = value; NotifyPropertyChanged(); }
    }
    private string _staffName;

    /// <summary>
    /// Типы заявок, которые обрабатывает сотрудник
    /// </summary>
    [Display(Name = "Типы заявок #")]
    [ColumnInvisible(true)]
    public string ClaimTypes
    {
        get => _claimTypes;
        // ClaimTypes is stored as given, with no length or format check in this class;
        // ClaimTypesName below holds its computed readable form.
        set { if (String.Equals(_claimTypes, value, StringComparison.Ordinal)) return; _claimTypes = value; NotifyPropertyChanged(); }
    }
    private string _claimTypes;

    /// <summary>
    /// Наименование всех типов заявок, которые обрабатывает сотрудник
    /// </summary>
    [Display(Name = "Типы заявок")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string ClaimTypesName
    {
        get => _claimTypesName;
        set { if (String.Equals(_claimTypesName, value, StringComparison.Ordinal)) return; _claimTypesName = value; NotifyPropertyChanged(); }
    }
    private string _claimTypesName;

    /// <summary>
    /// Типы исполнения, которые обрабатывает сотрудник
    /// </summary>
    [Display(Name = "Типы исполнения #")]
    [ColumnInvisible(true)]
    public string ConfigTypes
    {
        get => _configTypes;
        // Same shape as ClaimTypes: a raw string saved as is, paired with the computed
        // ConfigTypesName for display.
        set { if (String.Equals(_configTypes, value, StringComparison.Ordinal)) return; _configTypes = value; NotifyPropertyChanged(); }
    }
    private string _configTypes;

    /// <summary>
    /// Наименование всех типов исполнения, которые обрабатывает сотрудник
    /// </summary>
    [Display(Name = "Типы исполнения")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string ConfigTypesName
    {
        get => _configTypesName;
        set { if (String.Equals(_configTypesName, value, StringComparison.Ordinal)) return; _configTypesName = value; NotifyPropertyChanged(); }
    }
    private string _configTypesName;

    /// <summary>
    /// Дата с какой работает
    /// </summary>
    [Display(Name = "Дата начала действия")]
    [Required]
    [DefaultValueName(nameof(DateTime.Now))]
    public DateTime Start
    {
        get => _start;
        // Start takes its default through DefaultValueName(DateTime.Now); DateTime.Equals compares
        // ticks only, so an equal instant with a different Kind is not treated as a change.
        set { if (DateTime.Equals(_start, value)) return; _start = value; NotifyPropertyChanged(); }
    }
    private DateTime _start;

    /// <summary>
    /// Конечная дата
    /// </summary>
    [Display(Name = "Дата окончания действия")]
    public DateTime? Expired
    {
        get => _expired;
        // Expired may be null, and nothing in this class compares it with Start, so an end date
        // before the start date passes these attributes.
        set { if (Nullable.Equals(_expired, value)) return; _expired = value; NotifyPropertyChanged(); }
    }
    private DateTime? _expired;

    /// <summary>
    /// Порядок вывода
    /// </summary>
    [Display(Name = "Порядок вывода")]
    [Required]
    public int Sort
    {
        get => _sort;
        // Sort has [Required] but no range, so 0, negative values and ties between entries are all
        // accepted.
        set { if (_sort == value) return; _sort = value; NotifyPropertyChanged(); }
    }
    private int _sort;

    #endregion
}
