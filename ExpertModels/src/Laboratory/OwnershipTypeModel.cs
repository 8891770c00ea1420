/*
 * Describes an ownership type stored in ownership_types: a required name of up to 150 characters,
 * a flag for temporary ownership and a sort order. Each setter returns early on an equal value and
 * otherwise stores it and calls NotifyPropertyChanged.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Laboratory;

/// <summary>
/// Вид владения
/// </summary>
[Display(Name = "Виды владения")]
[Table("ownership_types")]
[UseView]
[MenuPath(Name = "MetrologyMenu", MustRole = false, Order = 310, SubTitle = "Виды владения")]
public class OwnershipTypeModel : BaseModel
{
    [Display(Name = "Наименование")]
    [StringLength(150)]
    [Required]
    public string Name
    {
        get => _name;
        set { if (String.Equals(_name, value, StringComparison.Ordinal)) return; _name = value; NotifyPropertyChanged(); }
    }
    private string _name;

    /// <summary>
    /// Владение срочное
    /// </summary>
    [Display(Name = "Владение срочное")]
    [Required]
    public bool IsTemporary
    {
        get => _isTemporary;
        // [Required] on a bool cannot fail, since false is a value, so an unchecked flag stays
        // valid.
        set { if (_isTemporary == value) return; _isTemporary = value; NotifyPropertyChanged(); }
    }
    private bool _isTemporary;

    /// <summary>
    /// Порядок
    /// </summary>
    [Display(Name = "Порядок")]
    [Required]
    public int Sort
    {
        get => _sort;
        // Sort is a plain int with no range, so negative and duplicate orders are accepted here.
        set { if (_sort == value) return; _sort = value; NotifyPropertyChanged(); }
    }
    private int _sort;

}
