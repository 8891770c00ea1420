using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Parameters
{
	/// <summary>
	/// Реквизит (Таблица — brokers_parameters)
	/// </summary>
	[Display(Name = "Брокеры (реквизиты)")]
	[Table("brokers_parameters")]
	[UseView]
	public class BrokerParameterModel : BaseEntityParameterModel
	{
	}
}
