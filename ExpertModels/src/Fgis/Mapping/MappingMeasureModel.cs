/*
 * Defines one row of the map_measures table. Each row ties a laboratory address and a set of claim
 * types, configuration types, protocol type, vehicle categories and transmissions to an FGIS
 * measure, unit, norm document and testing method, with a value and a validity period. Each of the
 * four FGIS items is given either as a reference id or as free text with a "missing from the
 * reference list" flag. Every property wraps a private field. Its setter returns early when the
 * new value equals the stored one; otherwise it stores the value and calls the inherited OnChanged
 * with the property's name. Each ...Name string is marked DatabaseGenerated Computed, so Entity
 * Framework reads it back from the database and leaves it out of inserts and updates.
 */
using ExpertModels.Attributes;
using ExpertModels.Laboratory;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels.Fgis.Mapping;

/// <summary>
/// Rows are stored in map_measures. The Display, ReadOnly, Required, StringLength and EnumDataType
/// annotations below supply captions and DataAnnotations validation rules; the setters themselves
/// check none of these rules.
/// </summary>
[Display(Name = "Выгружаемые показатели испытаний")]
[Table("map_measures")]
[UseView]
[MenuPath("RefMenu|ФГИС", 999,
    Caption = "Показатели испытаний")]
[Policy(nameof(LaboratoryAddressId), "LaboratoryAddressPolicy")]
public class MappingMeasureModel : BaseModel
{
    #region Location

    /// <summary>
    /// LaboratoryAddressId is a non-nullable int, so DataAnnotations [Required] can never fail on
    /// it: an unset value of 0 passes validation just as a real id does.
    /// </summary>
    [Display(Name = "Адрес лаборатории #")]
    [Required]
    [Source(typeof(LaboratoryAddressModel), nameof(LaboratoryAddressModel.Id), nameof(LaboratoryAddressModel.Name))]
    [ColumnInvisible]
    [DefaultValueName(nameof(LaboratoryAddressId))]
    public int LaboratoryAddressId { get => loactionId; set { if (loactionId == value) { return; } loactionId = value; OnChanged(nameof(LaboratoryAddressId)); } }
    int loactionId;

    /// <summary>
    /// Display-only partner of LaboratoryAddressId, linked through RefSource to
    /// LaboratoryAddressModel.Name. Because the column is Computed, a value assigned here changes
    /// only this object and is not saved.
    /// </summary>
    [Display(Name = "Адрес лаборатории")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(LaboratoryAddressId), nameof(LaboratoryAddressModel.Name))]
    public string? LaboratoryAddressName { get => locationName; set { if (string.Equals(locationName, value, StringComparison.Ordinal)) { return; } locationName = value; OnChanged(nameof(LaboratoryAddressName)); } }
    string? locationName;

    # endregion

    #region ClaimType

    /// <summary>
    /// ClaimTypes, ConfigTypes, Categories and Transmissions are stored as raw strings with no
    /// parsing or format check in this class. Each pairs with a Computed ...Name string that,
    /// unlike the id-based pairs, has no RefSource.
    /// </summary>
    [Display(Name = "Типы заявок #")]
    [ColumnInvisible]
    public string? ClaimTypes { get => claimTypes; set { if (string.Equals(claimTypes, value, StringComparison.Ordinal)) { return; } claimTypes = value; OnChanged(nameof(ClaimTypes)); } }
    string? claimTypes;

    [Display(Name = "Типы заявок")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string? ClaimTypesName { get => claimTypesName; set { if (string.Equals(claimTypesName, value, StringComparison.Ordinal)) { return; } claimTypesName = value; OnChanged(nameof(ClaimTypesName)); } }
    string? claimTypesName;

    # endregion

    #region ConfigurationType

    [Display(Name = "Типы исполнения #")]
    [ColumnInvisible]
    public string? ConfigTypes { get => configTypes; set { if (string.Equals(configTypes, value, StringComparison.Ordinal)) { return; } configTypes = value; OnChanged(nameof(ConfigTypes)); } }
    string? configTypes;

    [Display(Name = "Типы исполнения")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string? ConfigTypesName { get => configTypesName; set { if (string.Equals(configTypesName, value, StringComparison.Ordinal)) { return; } configTypesName = value; OnChanged(nameof(ConfigTypesName)); } }
    string? configTypesName;

    /// <summary>
    /// EnumDataType makes validation fail for an integer cast to MeasureProtocolType that matches
    /// no declared member. [Required] on this non-nullable enum always passes, including for its
    /// default value.
    /// </summary>
    [Display(Name = "Протоколы")]
    [EnumDataType(typeof(MeasureProtocolType))]
    [Required]
    public MeasureProtocolType ProtocolType { get => protocolType; set { if (protocolType == value) { return; } protocolType = value; OnChanged(nameof(ProtocolType)); } }
    MeasureProtocolType protocolType;

    [Display(Name = "Категории ТС #")]
    [ColumnInvisible]
    public string? Categories { get => categories; set { if (string.Equals(categories, value, StringComparison.Ordinal)) { return; } categories = value; OnChanged(nameof(Categories)); } }
    string? categories;

    [Display(Name = "Категории ТС")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string? CategoriesName { get => categoriesName; set { if (string.Equals(categoriesName, value, StringComparison.Ordinal)) { return; } categoriesName = value; OnChanged(nameof(CategoriesName)); } }
    string? categoriesName;

    [Display(Name = "Трансмиссии #")]
    [ColumnInvisible]
    public string? Transmissions { get => transmissions; set { if (string.Equals(transmissions, value, StringComparison.Ordinal)) { return; } transmissions = value; OnChanged(nameof(Transmissions)); } }
    string? transmissions;

    [Display(Name = "Трансмиссии")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string? TransmissionsName { get => transmissionsName; set { if (string.Equals(transmissionsName, value, StringComparison.Ordinal)) { return; } transmissionsName = value; OnChanged(nameof(TransmissionsName)); } }
    string? transmissionsName;

    # endregion

    #region FgisMeasure

    /// <summary>
    /// Nullable id: null means no reference entry is chosen. Nullable.Equals treats two nulls as
    /// equal, so assigning null twice raises OnChanged at most once.
    /// </summary>
    [Display(Name = "ФГИС Показатель #", ShortName = "Показатель (справочник)", GroupName = "ФГИС Показатель")]
    [Source(typeof(FgisMeasureModel), nameof(FgisMeasureModel.Id), nameof(FgisMeasureModel.Name))]
    [ColumnInvisible]
    public int? FgisMeasureId { get => measureId; set { if (Nullable.Equals(measureId, value)) { return; } measureId = value; OnChanged(nameof(FgisMeasureId)); } }
    int? measureId;

    [Display(Name = "ФГИС Показатель", ShortName = "Показатель (справочник)", GroupName = "ФГИС Показатель")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(FgisMeasureId), nameof(FgisMeasureModel.Name))]
    public string? FgisMeasureName { get => measureName; set { if (string.Equals(measureName, value, StringComparison.Ordinal)) { return; } measureName = value; OnChanged(nameof(FgisMeasureName)); } }
    string? measureName;

    /// <summary>
    /// The flag's setter changes only the flag. FgisMeasureId and CustomMeasure keep their values
    /// whether it is true or false. [Required] on a bool passes for false as well as true.
    /// </summary>
    [Display(Name = "Показатель отсутствует в справочнике", ShortName = "Отсутствует в справочнике", GroupName = "ФГИС Показатель")]
    [Required]
    public bool HasCustomMeasure { get => hasCustomMeasure; set { if (hasCustomMeasure == value) { return; } hasCustomMeasure = value; OnChanged(nameof(HasCustomMeasure)); } }
    bool hasCustomMeasure;

    /// <summary>
    /// The 2000-character limit applies only during validation. The setter stores a longer string
    /// unchanged and still raises OnChanged.
    /// </summary>
    [Display(Name = "Отсутствующий показатель", ShortName = "Показатель (текст)", GroupName = "ФГИС Показатель")]
    [StringLength(2000)]
    public string? CustomMeasure { get => customMeasure; set { if (string.Equals(customMeasure, value, StringComparison.Ordinal)) { return; } customMeasure = value; OnChanged(nameof(CustomMeasure)); } }
    string? customMeasure;

    [Display(Name = "Значение (клавиша F1 - подсказка)")]
    [UseMemo]
    public string? Value { get => value; set { if (string.Equals(this.value, value, StringComparison.Ordinal)) { return; } this.value = value; OnChanged(nameof(Value)); } }
    string? value;

    # endregion

    #region FgisMark

    /// <summary>
    /// The unit group repeats the measure pattern: an optional FgisUnitId backed by markId, a
    /// Computed name, a HasCustomMark flag and CustomMark text. The flag and the text do not affect
    /// each other in these setters.
    /// </summary>
    [Display(Name = "ФГИС Единица измерения #", ShortName = "Единица измерения (справочник)", GroupName = "ФГИС Единица измерения")]
    [Source(typeof(FgisUnitModel), nameof(FgisUnitModel.Id), nameof(FgisUnitModel.Name))]
    [ColumnInvisible]
    public int? FgisUnitId { get => markId; set { if (Nullable.Equals(markId, value)) { return; } markId = value; OnChanged(nameof(FgisUnitId)); } }
    int? markId;

    [Display(Name = "ФГИС Единица измерения", ShortName = "Единица измерения (справочник)", GroupName = "ФГИС Единица измерения")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(FgisUnitId), nameof(FgisUnitModel.Name))]
    public string? FgisUnitName { get => markName; set { if (string.Equals(markName, value, StringComparison.Ordinal)) { return; } markName = value; OnChanged(nameof(FgisUnitName)); } }
    string? markName;

    [Display(Name = "Ед.изм. отсутствует в справочнике", ShortName = "Отсутствует в справочнике", GroupName = "ФГИС Единица измерения")]
    [Required]
    public bool HasCustomMark { get => hasCustomMark; set { if (hasCustomMark == value) { return; } hasCustomMark = value; OnChanged(nameof(HasCustomMark)); } }
    bool hasCustomMark;

    [Display(Name = "Отсутствующая ед.изм.", ShortName = "Единица измерения (текст)", GroupName = "ФГИС Единица измерения")]
    public string? CustomMark { get => customMark; set { if (string.Equals(customMark, value, StringComparison.Ordinal)) { return; } customMark = value; OnChanged(nameof(CustomMark)); } }
    string? customMark;

    # endregion

    #region FgisNormDoc

    /// <summary>
    /// The norm-document group follows the same id, name, flag and text pattern, but CustomNormDoc
    /// is limited to 200 characters, whereas CustomMeasure and CustomMethodik allow 2000.
    /// </summary>
    [Display(Name = "ФГИС Методика #", ShortName = "Методика (справочник)", GroupName = "ФГИС Методика")]
    [Source(typeof(FgisNormDocModel), nameof(FgisNormDocModel.Id), nameof(FgisNormDocModel.Name))]
    [ColumnInvisible]
    public int? FgisNormDocId { get => normDocId; set { if (Nullable.Equals(normDocId, value)) { return; } normDocId = value; OnChanged(nameof(FgisNormDocId)); } }
    int? normDocId;

    [Display(Name = "ФГИС Методика", ShortName = "Методика (справочник)", GroupName = "ФГИС Методика")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(FgisNormDocId), nameof(FgisNormDocModel.Name))]
    public string? FgisNormDocName { get => normDocName; set { if (string.Equals(normDocName, value, StringComparison.Ordinal)) { return; } normDocName = value; OnChanged(nameof(FgisNormDocName)); } }
    string? normDocName;

    [Display(Name = "Методика отсутствует в справочнике", ShortName = "Отсутствует в справочнике", GroupName = "ФГИС Методика")]
    [Required]
    public bool HasCustomNormDoc { get => hasCustomNormDoc; set { if (hasCustomNormDoc == value) { return; } hasCustomNormDoc = value; OnChanged(nameof(HasCustomNormDoc)); } }
    bool hasCustomNormDoc;

    [Display(Name = "Отсутствующая методика", ShortName = "Методика (текст)", GroupName = "ФГИС Методика")]
    [StringLength(200)]
    public string? CustomNormDoc { get => customNormDoc; set { if (string.Equals(customNormDoc, value, StringComparison.Ordinal)) { return; } customNormDoc = value; OnChanged(nameof(CustomNormDoc)); } }
    string? customNormDoc;

    # endregion

    #region FgisMethodik

    /// <summary>
    /// The testing-method group follows the same pattern. FgisMethodikId refers to
    /// FgisTestingMethodModel, and its Computed name reads FgisTestingMethodModel.Name through
    /// RefSource.
    /// </summary>
    [Display(Name = "ФГИС Метод #", ShortName = "Метод (справочник)", GroupName = "ФГИС Метод")]
    [Source(typeof(FgisTestingMethodModel), nameof(FgisTestingMethodModel.Id), nameof(FgisTestingMethodModel.Name))]
    [ColumnInvisible]
    public int? FgisMethodikId { get => methodId; set { if (Nullable.Equals(methodId, value)) { return; } methodId = value; OnChanged(nameof(FgisMethodikId)); } }
    int? methodId;

    [Display(Name = "ФГИС Метод #", ShortName = "Метод (справочник)", GroupName = "ФГИС Метод")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource(nameof(FgisMethodikId), nameof(FgisTestingMethodModel.Name))]
    public string? FgisMethodikName { get => methodName; set { if (string.Equals(methodName, value, StringComparison.Ordinal)) { return; } methodName = value; OnChanged(nameof(FgisMethodikName)); } }
    string? methodName;

    [Display(Name = "Метод отсутствует в справочнике", ShortName = "Отсутствует в справочнике", GroupName = "ФГИС Метод")]
    [Required]
    public bool HasCustomMethodik { get => hasCustomMethodik; set { if (hasCustomMethodik == value) { return; } hasCustomMethodik = value; OnChanged(nameof(HasCustomMethodik)); } }
    bool hasCustomMethodik;

    [Display(Name = "Отсутствующий метод", ShortName = "Метод (текст)", GroupName = "ФГИС Метод")]
    [StringLength(2000)]
    public string? CustomMethodik { get => customMethodik; set { if (string.Equals(customMethodik, value, StringComparison.Ordinal)) { return; } customMethodik = value; OnChanged(nameof(CustomMethodik)); } }
    string? customMethodik;

    # endregion
    

    #region Activite

    [Display(Name = "Дата начала действия")]
    [Required]
    [DefaultValueName("Now")]
    public DateTime StartDate { get => startDate; set { if (DateTime.Equals(startDate, value)) { return; } startDate = value; OnChanged(nameof(StartDate)); } }
    DateTime startDate;

    /// <summary>
    /// Nullable.Equals treats two nulls as equal. Neither setter compares EndDate with StartDate,
    /// so this class does not check that EndDate comes after StartDate.
    /// </summary>
    [Display(Name = "Дата окончания действия")]
    public DateTime? EndDate { get => endDate; set { if (Nullable.Equals(endDate, value)) { return; } endDate = value; OnChanged(nameof(EndDate)); } }
    DateTime? endDate;

    #endregion
}
