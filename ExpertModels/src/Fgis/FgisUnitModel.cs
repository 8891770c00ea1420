/*
 * Defines the fgis_units record, which adds no fields of its own to FgisBaseModel.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Fgis
{
    [Table("fgis_units")]
    [Display(Name = "ФГИС Единицы измерения")]
    [MenuPath("RefMenu|ФГИС|НСИ", order: 999, false, name: "Единицы измерения", MenuFormType.List)]
    public class FgisUnitModel : FgisBaseModel
    {
    }
}
