/*
 * Describes an engine row in vehicle_engines that belongs to one VehicleBrandModel;
 * VehicleFrameModel in turn points to engines by Id and shows their Name. BrandId is the stored
 * key. BrandName is a read-only text marked as computed by the database, and RefSource links it
 * back to BrandId and the brand's Name. Each setter compares with the current value, ordinally for
 * strings, and calls OnPropertyChanged only on a change.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;
using ExpertModels.HTML_CS;

#nullable disable warnings

namespace ExpertModels.Vehicle;

/// <summary>
/// Двигатели
/// </summary>
[Table("vehicle_engines")]
[Display(Name = "Двигатели")]
[MenuPath("RefMenu|Транспортные средства", 999, false, _type: MenuFormType.List)]
[UseView]
public class VehicleEngineModel : BaseModel
{
    /// <summary>
    /// An Int32 cannot be null, so an unset BrandId of 0 still passes Required.
    /// </summary>
    [Display(Name = "Марка #", GroupName = "{Tabs}/Основные")]
    [ColumnInvisible]
    [Source(typeof(VehicleBrandModel), nameof(VehicleBrandModel.Id), nameof(VehicleBrandModel.Name))]
    [Required]
    public Int32 BrandId
    {
        get => _brandId;
        set
        {
            if (_brandId == value)
            {
                return;
            }

            _brandId = value;
            OnPropertyChanged(Changed.BrandId);
        }
    }
    private Int32 _brandId;

    [Display(Name = "Марка", GroupName = "{Tabs}/Основные")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(BrandId), nameof(VehicleBrandModel.Name))]
    public String BrandName
    {
        get => _brandName;
        set
        {
            if (String.Equals(_brandName, value, StringComparison.Ordinal))
            {
                return;
            }

            _brandName = value;
            OnPropertyChanged(Changed.BrandName);
        }
    }
    /// <summary>
    /// Nullable warnings are turned off for this file, and this field has no initializer, so it
    /// holds null until the name is loaded or set.
    /// </summary>
    private String _brandName;

    /// <summary>
    /// This allows up to 300 characters, while a brand's Name in VehicleBrandModel is capped at 50.
    /// </summary>
    [Display(Name = "Наименование", GroupName = "{Tabs}/Основные")]
    [StringLength(300)]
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
    private String _name;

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
