/*
 * Maps vehicle_categories_parameters and adds nothing to BaseEntityParameterModel, so every member
 * comes from that base class.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using ExpertModels.Attributes;

namespace ExpertModels.Parameters
{
	[Display(Name = "Категории ТС (реквизиты)")]
	[Table("vehicle_categories_parameters")]
	[UseView]
	public class VehicleCategoryParameterModel : BaseEntityParameterModel
	{
	}
}
