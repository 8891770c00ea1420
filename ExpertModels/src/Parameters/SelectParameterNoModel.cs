/*
 * Maps rows of select_parameters, pairing a parameter id with a report name and a report sort
 * order, while Name, Tag and Type are read-only and database-computed. Each setter stores and
 * notifies only when the value actually changes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using ExpertModels.Attributes;

namespace ExpertModels.Parameters
{
	[Display(Name = "Реквизиты (для выбора)")]
	[Table("select_parameters")]
	[UseView]
	public class SelectParameterNoModel : BaseModel
	{
		private string _Name;
		[Display(Name = "Наименование")]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		public string Name { get => _Name; set { if (String.Equals(_Name, value, StringComparison.Ordinal)) { return; } _Name = value; OnPropertyChanged(nameof(Name)); } }

		private string _Tag;
		[Display(Name = "Обозначение в макете")]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		public string Tag { get => _Tag; set { if (String.Equals(_Tag, value, StringComparison.Ordinal)) { return; } _Tag = value; OnPropertyChanged(nameof(Tag)); } }

		/// <summary>
		/// Browsable(false) here and on the following properties hides them from property grids;
		/// the sort starts at 0.
		/// </summary>
		private int _ReportSort = 0;
		[Display(Name = "Сортировка для отчета")]
		[Required]
		[Browsable(false)]
		public int ReportSort { get => _ReportSort; set { if (_ReportSort == value) { return; } _ReportSort = value; OnPropertyChanged(nameof(ReportSort)); } }

		/// <summary>
		/// Validation requires a value of at most 50 characters; ordinal comparison makes a
		/// case-only edit count as a change.
		/// </summary>
		private string _ReportName;
		[Display(Name = "Наименование отчета")]
		[Required]
		[StringLength(50)]
		[Browsable(false)]
		public string ReportName { get => _ReportName; set { if (String.Equals(_ReportName, value, StringComparison.Ordinal)) { return; } _ReportName = value; OnPropertyChanged(nameof(ReportName)); } }

		/// <summary>
		/// No initializer, so it starts at 0 like any int field, and Required does not reject that.
		/// </summary>
		private int _ParameterId;
		[Display(Name = "Параметр #")]
		[Required]
		[Browsable(false)]
		public int ParameterId { get => _ParameterId; set { if (_ParameterId == value) { return; } _ParameterId = value; OnPropertyChanged(nameof(ParameterId)); } }

		/// <summary>
		/// Computed by the database, so setting it in code is not sent on insert or update.
		/// </summary>
		private ParameterType _Type;
		[Display(Name = "Параметр тип")]
		[Browsable(false)]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		public ParameterType Type { get => _Type; set { if (_Type == value) { return; } _Type = value; OnPropertyChanged(nameof(Type)); } }
	}
}
