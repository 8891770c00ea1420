/*
 * Maps vehicle_frames_parameters as an empty subclass, taking every member from
 * BaseEntityParameterModel.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using ExpertModels.Attributes;

namespace ExpertModels.Parameters
{
	[Display(Name = "Кузова (реквизиты)")]
	[Table("vehicle_frames_parameters")]
	[UseView]
	public class VehicleFrameParameterModel : BaseEntityParameterModel
	{
	}
}
