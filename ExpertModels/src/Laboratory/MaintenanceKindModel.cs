/*
 * Describes a maintenance kind stored in maintenance_kinds: a required name of up to 300
 * characters, an optional period in days and a free-text note, listed under MetrologyMenu with
 * MustRole set. Each setter skips equal values and otherwise stores the value and calls
 * NotifyPropertyChanged.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Laboratory;

/// <summary>
/// Виды технического обслуживания
/// </summary>
[Display(Name = "Виды технического обслуживания")]
[Table("maintenance_kinds")]
[UseView]
[MenuPath(Name = "MetrologyMenu", MustRole = true, Order = 200, SubTitle = "Виды технического обслуживания")]
public class MaintenanceKindModel : BaseModel
{
    [Display(Name = "Наименование")]
    [StringLength(300)]
    [Required]
    public string Name
    {
        get => _name;
        set { if (String.Equals(_name, value, StringComparison.Ordinal)) return; _name = value; NotifyPropertyChanged(); }
    }
    private string _name;

    /// <summary>
    /// Периодичность в днях
    /// </summary>
    [Display(Name = "Периодичность, дней")]
    public int? PeriodDays 
    { 
        get => _periodDays; 
        // Null and 0 are distinct here: Nullable.Equals makes null to 0 a change, and no attribute
        // bounds the value, so negatives are accepted.
        set { if (Nullable.Equals(_periodDays, value)) return; _periodDays = value; NotifyPropertyChanged(); } 
    }
    private int? _periodDays;

    /// <summary>
    /// Примечание
    /// </summary>
    [Display(Name = "Примечание")]
    [UseMemo(0)]
    public string Note 
    { 
        get => _note; 
        set { if (String.Equals(_note, value, StringComparison.Ordinal)) return; _note = value; NotifyPropertyChanged(); } 
    }
    private string _note;

}
