/*
 * Maps one row of the gauge_conditions table: a named parameter of a given condition kind, with
 * free-text allowed values and a unit, tied to a gauge classifier entry through GaugeTypeId. The
 * classifier's name rides along in GaugeTypeName, which the database computes and the model only
 * reads. Each property keeps its own backing field, and its setter calls OnPropertyChanged with
 * the property name only when the value actually differs, so assigning the current value raises
 * nothing.
 */
using ExpertModels.Attributes;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels.Laboratory;

[Display(Name = "Условия хранения и эксплуатации")]
[Table("gauge_conditions")]
[UseView]
[MenuPath("MetrologyMenu", 120, false, "Условия хранения и эксплуатации",
    MenuFormType.List)]
public class GaugeConditionModel : BaseModel
{
    int _GaugeTypeId = default;
    [Display(Name = "По классификатору #")]
    [Required]
    [Source(typeof(GaugeTypeModel), "Id", "Name")]
    [ColumnInvisible]
    public int GaugeTypeId
    {
        get { return _GaugeTypeId; }
        // The != guard compares strings by content and ints by value, so repeated assignments from
        // a form do not fire change notifications.
        set { if (_GaugeTypeId != value) { _GaugeTypeId = value; OnPropertyChanged(nameof(GaugeTypeId)); } }
    }
    /// <summary>
    /// Marked Computed, so Entity Framework reads this value back from the database and does not
    /// write it; RefSource names GaugeTypeId and GaugeTypeModel.Name as where it comes from.
    /// </summary>
    string _GaugeTypeName;
    [Display(Name = "По классификатору")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(GaugeTypeId), nameof(GaugeTypeModel.Name))]
    public string GaugeTypeName
    {
        get { return _GaugeTypeName; }
        set { if (_GaugeTypeName != value) { _GaugeTypeName = value; OnPropertyChanged(nameof(GaugeTypeName)); } }
    }
    GaugeConditionKind _ConditionKind = default;
    [Display(Name = "Вид условий")]
    [Required]
    public GaugeConditionKind ConditionKind
    {
        get { return _ConditionKind; }
        set { if (_ConditionKind != value) { _ConditionKind = value; OnPropertyChanged(nameof(ConditionKind)); } }
    }
    /// <summary>
    /// Required rejects null and empty text, and StringLength caps the name at 300 characters.
    /// </summary>
    string _ParameterName;
    [Display(Name = "Параметр")]
    [StringLength(300)]
    [Required]
    public string ParameterName
    {
        get { return _ParameterName; }
        set { if (_ParameterName != value) { _ParameterName = value; OnPropertyChanged(nameof(ParameterName)); } }
    }
    /// <summary>
    /// Unlike ParameterName, this may be null, because it has only a length cap and no Required.
    /// </summary>
    string _AllowedText;
    [Display(Name = "Допустимые значения")]
    [StringLength(300)]
    public string AllowedText
    {
        get { return _AllowedText; }
        set { if (_AllowedText != value) { _AllowedText = value; OnPropertyChanged(nameof(AllowedText)); } }
    }
    string _MeasureUnit;
    [Display(Name = "Единица измерения")]
    [StringLength(50)]
    public string MeasureUnit
    {
        get { return _MeasureUnit; }
        set { if (_MeasureUnit != value) { _MeasureUnit = value; OnPropertyChanged(nameof(MeasureUnit)); } }
    }
    /// <summary>
    /// Sort is an integer ordering key among conditions; nothing here checks that it is unique.
    /// </summary>
    int _Sort = default;
    [Display(Name = "Порядок")]
    [Required]
    public int Sort
    {
        get { return _Sort; }
        set { if (_Sort != value) { _Sort = value; OnPropertyChanged(nameof(Sort)); } }
    }
}
