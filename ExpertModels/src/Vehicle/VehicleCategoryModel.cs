/*
 * Describes a vehicle category row in vehicle_categories. VehicleFrameModel refers to it by Id and
 * shows its Code rather than its Name. Each setter returns early on an ordinally equal value, so
 * only a real change calls OnPropertyChanged.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;
using ExpertModels.HTML_CS;

namespace ExpertModels.Vehicle;

/// <summary>
/// Категории
/// </summary>
[Table("vehicle_categories")]
[Display(Name = "Категории")]
[MenuPath("RefMenu|Транспортные средства", 999, false, _type: MenuFormType.List)]
public class VehicleCategoryModel : BaseModel
{
    /// <summary>
    /// This is Required and at most 4 characters long, while Name is optional, so a Code of 5
    /// characters fails the StringLength check. This short code is the text VehicleFrameModel
    /// displays for a category.
    /// </summary>
    [Display(Name = "Код", GroupName = "{Tabs}/Основные")]
    [StringLength(4)]
    [Required]
    public String Code
    {
        get => _code;
        set
        {

            if (String.Equals(_code, value, StringComparison.Ordinal))
            {
                return;
            }

            _code = value;
            OnPropertyChanged(Changed.Code);
        }
    }
    private String _code = null!;

    /// <summary>
    /// This is nullable and not Required, so a category can exist with only its Code.
    /// </summary>
    [Display(Name = "Наименование", GroupName = "{Tabs}/Основные")]
    [StringLength(300)]
    public String? Name
    {
        get => _name;
        set
        {
            if (String.Equals(_name, value, StringComparison.Ordinal))
            {
                return;
            }

            _name = value;
            OnPropertyChanged(Changed.Name);
        }
    }
    private String? _name;
 
    [Display(Name = "Код 1С", GroupName = "{Tabs}/Дополнительно")]
    [StringLength(50)]
    public String? Code1C
    {
        get => _code1C;
        set
        {
            if (String.Equals(_code1C, value, StringComparison.Ordinal))
            {
                return;
            }

            _code1C = value;
            OnPropertyChanged(Changed.Code1C);
        }
    }
    private String? _code1C;
}
