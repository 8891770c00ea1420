/*
 * Describes a vehicle body row in vehicle_frames. It points to a VehicleModelModel, a
 * VehicleCategoryModel and a VehicleEngineModel, and VehicleConfigModel points to it in turn. Each
 * reference is a stored Int32 Id paired with a read-only text marked as computed by the database.
 * That text's RefSource gives the Id property and the field to show from the referenced type.
 * Setters return early on an equal value, comparing strings ordinally, so OnPropertyChanged fires
 * only on a real change. The class declares ICommentsModel beside BaseModel.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;
using ExpertModels.HTML_CS;
using ExpertModels.Interfaces;

#nullable disable warnings

namespace ExpertModels.Vehicle;

/// <summary>
/// Кузова
/// </summary>
[Table("vehicle_frames")]
[Display(Name = "Кузова")]
[MenuPath("RefMenu|Транспортные средства", 999, false, _type: MenuFormType.List)]
[UseView]
public class VehicleFrameModel : BaseModel, ICommentsModel
{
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
    /// This optional text takes up to 500 characters. Unlike Name, it has neither a Required
    /// attribute nor a GroupName.
    /// </summary>
    [Display(Name = "Комментарий")]
    [StringLength(500)]
    public String Comments
    {
        get => _comments;
        set
        {
            if (String.Equals(_comments, value, StringComparison.Ordinal))
            {
                return;
            }

            _comments = value;
            OnPropertyChanged(Changed.Comments);
        }
    }
    private String _comments;

    /// <summary>
    /// Source points at VehicleModelModel and takes its Id as the stored value and its Name as the
    /// text shown. ModelName reads the same pair through RefSource.
    /// </summary>
    [Display(Name = "Модель #", GroupName = "{Tabs}/Основные")]
    [ColumnInvisible]
    [Source(typeof(VehicleModelModel), nameof(VehicleModelModel.Id), nameof(VehicleModelModel.Name))]
    [Required]
    public Int32 ModelId
    {
        get => _modelId;
        set
        {
            if (_modelId == value)
            {
                return;
            }

            _modelId = value;
            OnPropertyChanged(Changed.ModelId);
        }
    }
    private Int32 _modelId;

    [Display(Name = "Модель", GroupName = "{Tabs}/Основные")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(ModelId), nameof(VehicleModelModel.Name))]
    public String ModelName
    {
        get => _modelName;
        set
        {
            if (String.Equals(_modelName, value, StringComparison.Ordinal))
            {
                return;
            }

            _modelName = value;
            OnPropertyChanged(Changed.ModelName);
        }
    }
    private String _modelName;

    /// <summary>
    /// Unlike the other references, the display text here is the category's Code rather than a
    /// name: for a category whose Code is "B", CategoryCode reads "B". VehicleCategoryModel caps
    /// that Code at 4 characters.
    /// </summary>
    [Display(Name = "Категория #", GroupName = "{Tabs}/Основные")]
    [ColumnInvisible]
    [Source(typeof(VehicleCategoryModel), nameof(VehicleCategoryModel.Id), nameof(VehicleCategoryModel.Code))]
    [Required]
    public Int32 CategoryId
    {
        get => _categoryId;
        set
        {
            if (_categoryId == value)
            {
                return;
            }

            _categoryId = value;
            OnPropertyChanged(Changed.CategoryId);
        }
    }
    private Int32 _categoryId;

    [Display(Name = "Категория", GroupName = "{Tabs}/Основные")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(CategoryId), nameof(VehicleCategoryModel.Code))]
    public String CategoryCode
    {
        get => _categoryCode;
        set
        {
            if (String.Equals(_categoryCode, value, StringComparison.Ordinal))
            {
                return;
            }

            _categoryCode = value;
            OnPropertyChanged(Changed.CategoryCode);
        }
    }
    private String _categoryCode;

    /// <summary>
    /// EngineId and EngineName follow the same pairing, with the engine's Name as the text. Since
    /// an Int32 cannot be null, an Id of 0 passes Required.
    /// </summary>
    [Display(Name = "Двигатель #", GroupName = "{Tabs}/Основные")]
    [ColumnInvisible]
    [Source(typeof(VehicleEngineModel), nameof(VehicleEngineModel.Id), nameof(VehicleEngineModel.Name))]
    [Required]
    public Int32 EngineId
    {
        get => _engineId;
        set
        {
            if (_engineId == value)
            {
                return;
            }

            _engineId = value;
            OnPropertyChanged(Changed.EngineId);
        }
    }
    private Int32 _engineId;

    [Display(Name = "Двигатель", GroupName = "{Tabs}/Основные")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(EngineId), nameof(VehicleEngineModel.Name))]
    public String EngineName
    {
        get => _engineName;
        set
        {
            if (String.Equals(_engineName, value, StringComparison.Ordinal))
            {
                return;
            }

            _engineName = value;
            OnPropertyChanged(Changed.EngineName);
        }
    }
    private String _engineName;

    /// <summary>
    /// Code1C is declared as a non-nullable String here, unlike the String? Code1C of the other
    /// vehicle models. With nullable warnings off and no Required attribute, it can still be left
    /// null.
    /// </summary>
    [Display(Name = "Код 1С", GroupName = "{Tabs}/Дополнительно")]
    [StringLength(50)]
    public String Code1C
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
    private String _code1C;
}
