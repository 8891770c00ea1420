/*
 * Describes an employee bound to one laboratory through LaboratoryId, stored in table staff, with
 * full and short name forms in nominative and genitive case. Setters share one pattern: equal
 * values return early, and others are stored and trigger NotifyPropertyChanged. LaboratoryName and
 * Name are computed by the database and are read-only. StaffPlanModel's Source attribute uses
 * StaffModel.Name as the label when it lists employees.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Laboratory;

/// <summary>
/// Сотрудник
/// </summary>
[Display(Name = "Сотрудники")]
[Table("staff")]
[MenuPath(Name = "RefMenu|Лаборатории", MustRole = false)]
[UseView]
[Policy(Property = nameof(LaboratoryId), Service = "LaboratoryPolicy")]
public class StaffModel : BaseModel
{
    #region Properties

    /// <summary>
    /// Лаборатория FK
    /// </summary>
    [Display(Name = "Лаборатория #")]
    [Required]
    [Source(typeof(LaboratoryModel), nameof(LaboratoryModel.Id), nameof(LaboratoryModel.Name))]
    [ColumnInvisible(true)]
    [DefaultValueName(nameof(IListObject.LaboratoryId))]
    public int LaboratoryId
    {
        get => _laboratoryId;
        // An int id cannot be null, so [Required] accepts 0; [DefaultValueName] names
        // IListObject.LaboratoryId as the source of the default.
        set { if (_laboratoryId == value) return; _laboratoryId = value; NotifyPropertyChanged(); }
    }
    private int _laboratoryId;

    /// <summary>
    /// Наименование лаборатории
    /// </summary>
    [Display(Name = "Лаборатория")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(LaboratoryId), nameof(Name))]
    public string LaboratoryName
    {
        // nameof(Name) resolves to the literal "Name" here, the same text the other models pass to
        // RefSource as a string.
        get => _laboratoryName;
        set { if (String.Equals(_laboratoryName, value, StringComparison.Ordinal)) return; _laboratoryName = value; NotifyPropertyChanged(); }
    }
    private string _laboratoryName;

    /// <summary>
    /// ФИО полное
    /// </summary>
    [Display(Name = "ФИО")]
    [Required]
    [StringLength(300)]
    public string NameFull
    {
        get => _nameFull;
        // Required strings reject null, empty and whitespace-only values, and [StringLength(300)]
        // caps the length at 300 characters; the genitive forms have only the cap, so they may be
        // left empty.
        set { if (String.Equals(_nameFull, value, StringComparison.Ordinal)) return; _nameFull = value; NotifyPropertyChanged(); }
    }
    private string _nameFull;

    /// <summary>
    /// ФИО полное, родительский падеж
    /// </summary>
    [Display(Name = "ФИО (род.падеж)")]
    [StringLength(300)]
    public string NameRod
    {
        get => _nameRod;
        set { if (String.Equals(_nameRod, value, StringComparison.Ordinal)) return; _nameRod = value; NotifyPropertyChanged(); }
    }
    private string _nameRod;

    /// <summary>
    /// Инициалы и фамилия
    /// </summary>
    [Display(Name = "Инициалы и фамилия")]
    [Required]
    [StringLength(300)]
    public string NameShort
    {
        get => _nameShort;
        set { if (String.Equals(_nameShort, value, StringComparison.Ordinal)) return; _nameShort = value; NotifyPropertyChanged(); }
    }
    private string _nameShort;

    /// <summary>
    /// Инициалы и фамилия, родительский падеж
    /// </summary>
    [Display(Name = "Инициалы и фамилия (род. падеж)")]
    [StringLength(300)]
    public string NameShortRod
    {
        get => _nameShortRod;
        set { if (String.Equals(_nameShortRod, value, StringComparison.Ordinal)) return; _nameShortRod = value; NotifyPropertyChanged(); }
    }
    private string _nameShortRod;

    /// <summary>
    /// Наименование
    /// </summary>
    [Display(Name = "Наименование")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [ColumnInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string Name
    {
        // Hidden from both the property editor and the columns and marked computed, Name is not
        // entered by users; it serves as the display label other models reference.
        get => _name;
        set { if (String.Equals(_name, value, StringComparison.Ordinal)) return; _name = value; NotifyPropertyChanged(); }
    }
    private string _name;

    #endregion
}
