/*
 * Defines a staff position stored in staff_positions, with a required name and an optional
 * genitive-case name, each capped at 300 characters; StaffPlanModel selects positions by Id and
 * shows their Name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Laboratory;

/// <summary>
/// Должность
/// </summary>
[Display(Name = "Должности сотрудников")]
[Table("staff_positions")]
[MenuPath(Name = "RefMenu|Лаборатории", MustRole = false)]
public class StaffPositionModel : BaseModel
{
    [Display(Name = "Наименование")]
    [Required]
    [StringLength(300)]
    public string Name
    {
        get => _name;
        set { if (String.Equals(_name, value, StringComparison.Ordinal)) return; _name = value; NotifyPropertyChanged(); }
    }
    private string _name;

    /// <summary>
    /// NameRod is optional, so null or empty passes, and the ordinal comparison in the setter
    /// treats a difference in letter case as a change.
    /// </summary>
    [Display(Name = "Наименование (род.падеж)")]
    [StringLength(300)]
    public string NameRod
    {
        get => _nameRod;
        set { if (String.Equals(_nameRod, value, StringComparison.Ordinal)) return; _nameRod = value; NotifyPropertyChanged(); }
    }
    private string _nameRod;

}
