/*
 * Defines one row of the map_norm_docs table, linking a laboratory to a norm document from the
 * FGIS reference list by two required int ids. Each id has a Computed name column that the
 * database fills and that is not saved back. Each setter returns early when the value is
 * unchanged; otherwise it stores the value and calls OnChanged with the property name.
 */
using ExpertModels.Attributes;
using ExpertModels.Laboratory;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels.Fgis.Mapping;

[Display(Name = "Нормативные документы для объекта")]
[Table("map_norm_docs")]
[UseView]
[MenuPath("RefMenu|ФГИС", 999,
    Caption = "Нормативные документы для объекта")]
public class MappingNormDocModel : BaseModel
{
    #region Laboratory

    /// <summary>
    /// A non-nullable int, so [Required] passes even at the default 0. No validation here rejects a
    /// row with no laboratory chosen.
    /// </summary>
    [Display(Name = "Лаборатория #")]
    [Required]
    [Source(typeof(LaboratoryModel), nameof(LaboratoryModel.Id), nameof(LaboratoryModel.Name))]
    [ColumnInvisible]
    [DefaultValueName(nameof(LaboratoryId))]
    public int LaboratoryId { get => laboratoryId; set { if (laboratoryId == value) { return; } laboratoryId = value; OnChanged(nameof(LaboratoryId)); } }
    int laboratoryId;

    /// <summary>
    /// Computed, so LaboratoryName is read from the database and not written. It has no RefSource,
    /// unlike the name columns in MappingMeasureModel.
    /// </summary>
    [Display(Name = "Лаборатория")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string? LaboratoryName { get => laboratoryName; set { if (string.Equals(laboratoryName, value, StringComparison.Ordinal)) { return; } laboratoryName = value; OnChanged(nameof(LaboratoryName)); } }
    string? laboratoryName;

    #endregion

    #region FgisNormDoc

    /// <summary>
    /// Unlike the nullable FgisNormDocId in MappingMeasureModel, this id is a plain int with no
    /// free-text alternative, so every row holds some integer reference, 0 by default.
    /// </summary>
    [Display(Name = "Нормативный документ #")]
    [Required]
    [Source(typeof(FgisNormDocModel), nameof(FgisNormDocModel.Id), nameof(FgisNormDocModel.Name))]
    [ColumnInvisible]
    public int FgisNormDocId { get => normDocId; set { if (normDocId == value) { return; } normDocId = value; OnChanged(nameof(FgisNormDocId)); } }
    int normDocId;

    [Display(Name = "Нормативный документ")]
    [ReadOnly(true)]
    [PropertyInvisible]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string? FgisNormDocName { get => fgisNormDocName; set { if (string.Equals(fgisNormDocName, value, StringComparison.Ordinal)) { return; } fgisNormDocName = value; OnChanged(nameof(FgisNormDocName)); } }
    string? fgisNormDocName;

    #endregion
}
