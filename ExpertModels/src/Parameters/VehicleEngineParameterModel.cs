/*
 * Maps vehicle_engines_parameters as an empty subclass whose members all come from
 * BaseEntityParameterModel.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using ExpertModels.Attributes;

namespace ExpertModels.Parameters
{
	[Display(Name = "Двигатели (реквизиты)")]
	[Table("vehicle_engines_parameters")]
	[UseView]
	public class VehicleEngineParameterModel : BaseEntityParameterModel
	{
	}
}
