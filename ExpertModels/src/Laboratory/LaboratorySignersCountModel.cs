/*
 * Holds, per laboratory, how many signers of each kind apply from a start date up to an optional
 * end date, stored in table laboratory_signers_count. Every property follows one pattern: a
 * private backing field, and a setter that returns early when the new value equals the stored one
 * and otherwise stores it and calls NotifyPropertyChanged, so listeners hear only real changes.
 * LaboratoryName is a database-computed label tied to LaboratoryId through RefSource. The Policy
 * attribute names the LaboratoryPolicy service and keys it on LaboratoryId.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;


namespace ExpertModels.Laboratory;

/// <summary>
/// Количество подписантов для конкретной лаборатории
/// </summary>
[Display(Name = "Количество подписантов")]
[Table("laboratory_signers_count")]
[UseView]
[MenuPath(Name = "RefMenu|Лаборатории", MustRole = false)]
[Policy(Property = nameof(LaboratoryId), Service = "LaboratoryPolicy")]
public class LaboratorySignersCountModel : BaseModel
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
        // The comparison is plain int equality, so assigning the current id again raises no
        // notification; because int is a value type, [Required] cannot reject it, and an unset id
        // of 0 still passes.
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
    [RefSource(nameof(LaboratoryId), "Name")]
    public string LaboratoryName
    {
        get => _laboratoryName;
        // Ordinal comparison is case-sensitive, so changing "Lab" to "LAB" notifies, while null to
        // null does not; [DatabaseGenerated(Computed)] marks the value as filled by the database
        // rather than entered here.
        set { if (String.Equals(_laboratoryName, value, StringComparison.Ordinal)) return; _laboratoryName = value; NotifyPropertyChanged(); }
    }
    private string _laboratoryName;

    /// <summary>
    /// Руководители
    /// </summary>
    [Display(Name = "Руководители")]
    [Required]
    [Range(0, 99)]
    public int BossCnt
    {
        get => _bossCnt;
        // [Range(0, 99)] is inclusive, so 0 and 99 validate and 100 fails; the same bound is
        // declared on each of the five counts.
        set { if (_bossCnt == value) return; _bossCnt = value; NotifyPropertyChanged(); }
    }
    private int _bossCnt;

    /// <summary>
    /// Эксперты
    /// </summary>
    [Display(Name = "Эксперты")]
    [Required]
    [Range(0, 99)]
    public int ExpertCnt
    {
        get => _expertCnt;
        set { if (_expertCnt == value) return; _expertCnt = value; NotifyPropertyChanged(); }
    }
    private int _expertCnt;

    /// <summary>
    /// Стажеры
    /// </summary>
    [Display(Name = "Стажеры")]
    [Required]
    [Range(0, 99)]
    public int Trainee
    {
        get => _trainee;
        set { if (_trainee == value) return; _trainee = value; NotifyPropertyChanged(); }
    }
    private int _trainee;

    /// <summary>
    /// Представители
    /// </summary>
    [Display(Name = "Представители")]
    [Required]
    [Range(0, 99)]
    public int Agent
    {
        get => _agent;
        set { if (_agent == value) return; _agent = value; NotifyPropertyChanged(); }
    }
    private int _agent;

    /// <summary>
    /// Прочие
    /// </summary>
    [Display(Name = "Прочие")]
    [Required]
    [Range(0, 99)]
    public int Other
    {
        get => _other;
        set { if (_other == value) return; _other = value; NotifyPropertyChanged(); }
    }
    private int _other;

    /// <summary>
    /// Дата с какой работает
    /// </summary>
    [Display(Name = "Дата начала действия")]
    [Required]
    [DefaultValueName(nameof(DateTime.Now))]
    public DateTime DateBegin
    {
        get => _dateBegin;
        // DateTime.Equals compares ticks only, so the same clock time with a different Kind counts
        // as equal and raises no notification.
        set { if (DateTime.Equals(_dateBegin, value)) return; _dateBegin = value; NotifyPropertyChanged(); }
    }
    private DateTime _dateBegin;

    /// <summary>
    /// Конечная дата
    /// </summary>
    [Display(Name = "Дата окончания действия")]
    public DateTime? DateEnd
    {
        get => _dateEnd;
        // Nullable.Equals treats two nulls as equal and null versus any date as different, so
        // clearing a set end date notifies.
        set { if (Nullable.Equals(_dateEnd, value)) return; _dateEnd = value; NotifyPropertyChanged(); }
    }
    private DateTime? _dateEnd;

    #endregion
}
