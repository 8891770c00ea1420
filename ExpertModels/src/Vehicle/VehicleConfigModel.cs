/*
 * Describes a vehicle configuration row in vehicle_configs, tying one VehicleFrameModel to one
 * VehicleConfigTypeModel under its own Name. Each reference comes as a pair: an Int32 Id that is
 * stored and edited, and a read-only name marked as computed by the database. The name's RefSource
 * gives the Id property and the referenced type's Name. Every setter returns early on an equal
 * value, comparing strings ordinally, so OnPropertyChanged fires only on a real change.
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
/// Исполнения
/// </summary>
[Table("vehicle_configs")]
[Display(Name = "Исполнения")]
[MenuPath("RefMenu|Транспортные средства", 999, false, _type: MenuFormType.List)]
[UseView]
public class VehicleConfigModel : BaseModel
{
    /// <summary>
    /// Source gives VehicleFrameModel's Id as the stored value and its Name as the display text,
    /// and FrameName reads the same pair through RefSource. An Int32 of 0 is not null, so Required
    /// does not reject it.
    /// </summary>
    [Display(Name = "Кузов #", GroupName = "{Tabs}/Основные")]
    [ColumnInvisible]
    [Source(typeof(VehicleFrameModel), nameof(VehicleFrameModel.Id), nameof(VehicleFrameModel.Name))]
    [Required]
    public Int32 FrameId
    {
        get => _frameId;
        set
        {
            if (_frameId == value)
            {
                return;
            }

            _frameId = value;
            OnPropertyChanged(Changed.FrameId);
        }
    }
    private Int32 _frameId;

    [Display(Name = "Кузов", GroupName = "{Tabs}/Основные")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(FrameId), nameof(VehicleFrameModel.Name))]
    public String FrameName
    {
        get => _frameName;
        set
        {
            if (String.Equals(_frameName, value, StringComparison.Ordinal))
            {
                return;
            }

            _frameName = value;
            OnPropertyChanged(Changed.FrameName);
        }
    }
    /// <summary>
    /// Nullable warnings are disabled at the top of the file. This non-nullable field has no
    /// initializer, so it starts as null until a value is loaded or set.
    /// </summary>
    private String _frameName;

    /// <summary>
    /// This pairs with ConfigTypeName the same way FrameId pairs with FrameName, using
    /// VehicleConfigTypeModel's Id and Name.
    /// </summary>
    [Display(Name = "Тип исполнения #", GroupName = "{Tabs}/Основные")]
    [ColumnInvisible]
    [Source(typeof(VehicleConfigTypeModel), nameof(VehicleConfigTypeModel.Id), nameof(VehicleConfigTypeModel.Name))]
    [Required]
    public Int32 ConfigTypeId
    {
        get => _configTypeId;
        set
        {
            if (_configTypeId == value)
            {
                return;
            }

            _configTypeId = value;
            OnPropertyChanged(Changed.ConfigTypeId);
        }
    }
    private Int32 _configTypeId;

    [Display(Name = "Тип исполнения", GroupName = "{Tabs}/Основные")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(ConfigTypeId), nameof(VehicleConfigTypeModel.Name))]
    public String ConfigTypeName
    {
        get => _configTypeName;
        set
        {
            if (String.Equals(_configTypeName, value, StringComparison.Ordinal))
            {
                return;
            }

            _configTypeName = value;
            OnPropertyChanged(Changed.ConfigTypeName);
        }
    }
    private String _configTypeName;

    /// <summary>
    /// This is Required and limited to 300 characters, longer than the 50 allowed for Code1C.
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

    /// <summary>
    /// This is optional. Setting null on a null value returns early, since two nulls compare equal.
    /// </summary>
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
