/*
 * Maps vehicle_categories_conditions, adding to BaseEntityParameterModel one required ClaimType
 * enum value whose setter notifies only on an actual change.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using ExpertModels.Attributes;

namespace ExpertModels.Parameters
{
	[Display(Name = "Категории ТС (условно постоянные характеристики)")]
	[Table("vehicle_categories_conditions")]
	[UseView]
	public class VehicleCategoryConditionModel : BaseEntityParameterModel
	{
		/// <summary>
		/// EnumDataType lets validation reject numbers outside the defined ClaimType values.
		/// </summary>
		private ClaimType _ClaimType;
		[Display(Name = "Тип заявки")]
		[Required]
		[EnumDataType(typeof(ClaimType))]
		public ClaimType ClaimType { get => _ClaimType; set { if (_ClaimType == value) { return; } _ClaimType = value; OnPropertyChanged(nameof(ClaimType)); } }
	}
}
