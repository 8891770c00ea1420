/*
 * Maps a claim document parameter entry to the doc_claims_parameters table. It reuses every base
 * parameter property and adds ParameterTag, a read-only string that the database computes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Parameters
{
	/// <summary>
	/// Реквизит (Таблица — doc_claims_parameters)
	/// </summary>
	[Display(Name = "Документы заявителей (дополнительные параметры)")]
	[Table("doc_claims_parameters")]
	[UseView]
	public class DocClaimParameterModel : BaseEntityParameterModel
	{
		#region [ Private Variables ]

		private string _parameterTag;

		#endregion

		#region [ Public Properties ]

		[Display(Name = "Обозначение в макете")]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		public string ParameterTag
		{
			get
			{
				return _parameterTag;
			}
			set
			{
				// Ordinal comparison, so a tag that differs only in letter case counts as a change
				// and calls OnPropertyChanged.
				if (!String.Equals(_parameterTag, value, StringComparison.Ordinal))
				{
					_parameterTag = value;
					OnPropertyChanged(ModelProperties.ParameterTag);
				}
			}
		}

		#endregion
	}
}
