/*
 * Maps one row of gauge_maintenance_kinds, which links a piece of equipment (GaugeId) to a
 * maintenance kind (MaintenanceKindId) and adds an optional memo note. Each of the three ids is
 * paired with a read-only, database-computed name column whose RefSource names that id and the
 * referenced model's Name. The Policy attribute is keyed on LaboratoryAddressId, so rows carry a
 * laboratory address even though the class never sets it. All setters store the value and call
 * OnPropertyChanged only when it changes.
 */
using ExpertModels.Attributes;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels.Laboratory;

[Display(Name = "Виды ТО оборудования")]
[Table("gauge_maintenance_kinds")]
[UseView]
[Policy(nameof(LaboratoryAddressId), "LaboratoryAddressPolicy")]
[MenuPath("MetrologyMenu", 210, false, "Виды ТО оборудования",
    MenuFormType.List)]
public class GaugeMaintenanceKindModel : BaseModel
{
    int _GaugeId = default;
    [Display(Name = "Оборудование #")]
    [Required]
    [Source(typeof(GaugeModel), "Id", "Name")]
    [ColumnInvisible]
    public int GaugeId
    {
        get { return _GaugeId; }
        set { if (_GaugeId != value) { _GaugeId = value; OnPropertyChanged(nameof(GaugeId)); } }
    }
    /// <summary>
    /// Computed by the database from GaugeId and GaugeModel.Name. A new value assigned in code is
    /// not written back by Entity Framework.
    /// </summary>
    string _GaugeName;
    [Display(Name = "Оборудование")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(GaugeId), nameof(GaugeModel.Name))]
    public string GaugeName
    {
        get { return _GaugeName; }
        set { if (_GaugeName != value) { _GaugeName = value; OnPropertyChanged(nameof(GaugeName)); } }
    }
    /// <summary>
    /// Read-only and hidden from both the grid and the form, with no Required. Its value comes from
    /// outside this class, yet the class-level Policy keys on it.
    /// </summary>
    int _LaboratoryAddressId = default;
    [Display(Name = "Адрес лаборатории #")]
    [ReadOnly(true)]
    [Source(typeof(LaboratoryAddressModel), "Id", "Name")]
    [ColumnInvisible]
    [PropertyInvisible]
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
    /// Together with GaugeId this forms the pair the row exists to record; both are Required ints,
    /// so a missing choice shows up as 0.
    /// </summary>
    int _MaintenanceKindId = default;
    [Display(Name = "Вид ТО #")]
    [Required]
    [Source(typeof(MaintenanceKindModel), "Id", "Name")]
    [ColumnInvisible]
    public int MaintenanceKindId
    {
        get { return _MaintenanceKindId; }
        set { if (_MaintenanceKindId != value) { _MaintenanceKindId = value; OnPropertyChanged(nameof(MaintenanceKindId)); } }
    }
    /// <summary>
    /// Same computed pattern as GaugeName, resolved from MaintenanceKindId through
    /// MaintenanceKindModel.Name.
    /// </summary>
    string _MaintenanceKindName;
    [Display(Name = "Вид ТО")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(MaintenanceKindId), nameof(MaintenanceKindModel.Name))]
    public string MaintenanceKindName
    {
        get { return _MaintenanceKindName; }
        set { if (_MaintenanceKindName != value) { _MaintenanceKindName = value; OnPropertyChanged(nameof(MaintenanceKindName)); } }
    }
    /// <summary>
    /// The note is the only free-form field and has no length limit or Required, so null is a valid
    /// value.
    /// </summary>
    string _Note;
    [Display(Name = "Примечание")]
    [UseMemo(0)]
    public string Note
    {
        get { return _Note; }
        set { if (_Note != value) { _Note = value; OnPropertyChanged(nameof(Note)); } }
    }
}
