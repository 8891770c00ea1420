/*
 * Binds vehicle_models_parameters to BaseEntityParameterModel without adding any members of its
 * own.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using ExpertModels.Attributes;

namespace ExpertModels.Parameters
{
	[Display(Name = "Модели (реквизиты)")]
	[Table("vehicle_models_parameters")]
	[UseView]
	public class VehicleModelParameterModel : BaseEntityParameterModel
	{
	}
}
