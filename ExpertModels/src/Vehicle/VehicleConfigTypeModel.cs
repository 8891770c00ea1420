/*
 * Describes a configuration type row in vehicle_config_types, which VehicleConfigModel references
 * through ConfigTypeId and shows by Name. Setters return early on an ordinally equal string, so
 * only a real change calls OnPropertyChanged.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;
using ExpertModels.HTML_CS;

namespace ExpertModels.Vehicle;

/// <summary>
/// Типы исполнения
/// </summary>
[Table("vehicle_config_types")]
[Display(Name = "Типы исполнения")]
[MenuPath("RefMenu|Транспортные средства", 999, false, _type: MenuFormType.List)]
public class VehicleConfigTypeModel : BaseModel
{
    [Display(Name = "Наименование", GroupName = "{Tabs}/Основные")]
    [StringLength(50)]
    [Required]
    public String Name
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
    /// <summary>
    /// The null! initializer silences the non-nullable warning. The field is null until Name is
    /// first set, and Required flags a record left that way.
    /// </summary>
    private String _name = null!;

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
