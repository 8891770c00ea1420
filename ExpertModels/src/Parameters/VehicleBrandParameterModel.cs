/*
 * Maps vehicle_brands_parameters with no members of its own; all data and behaviour come from
 * BaseEntityParameterModel.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using ExpertModels.Attributes;

namespace ExpertModels.Parameters
{
	[Display(Name = "Марки (реквизиты)")]
	[Table("vehicle_brands_parameters")]
	[UseView]
	public class VehicleBrandParameterModel : BaseEntityParameterModel
	{
	}
}
