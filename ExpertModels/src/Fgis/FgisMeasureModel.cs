/*
 * Defines the fgis_measures record, which adds no fields of its own to FgisBaseModel.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Fgis
{
    [Table("fgis_measures")]
    [Display(Name = "ФГИС Показатели")]
    [MenuPath("RefMenu|ФГИС|НСИ", order: 999, false, name: "Показатели", MenuFormType.List)]
    public class FgisMeasureModel : FgisBaseModel
    {
    }
}
