/*
 * Describes one selectable value of a parameter, stored in parameters_combo_values. ParameterId
 * links it to a ParameterModel, and ParameterName is filled in by the database and is read-only.
 * Name, Sort and IsArchive hold the value's text, its position and its archive flag. Each setter
 * stores the new value and calls OnPropertyChanged only on an actual change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Parameters
{
	/// <summary>
	/// Реквизит-значение (Таблица — parameters_combo_values)
	/// </summary>
	[Display(Name = "Реквизит (значение на выбор)")]
	[Table("parameters_combo_values")]
	[MenuPath("RefMenu|Реквизиты", 999, false, null, MenuFormType.List, null, null, Caption = "Значение на выбор")]
	[UseView]
	public class ParameterComboValueModel : BaseModel
	{
		#region [ Private Variables ]

		private int _parameterId;
		private string _parameterName;
		private string _name;
		private int _sort;
		private bool _isArchive;

		#endregion

		#region [ Public Properties ]

		/// <summary>
		/// Required on a non-nullable int never fails, because the value is never null; an id of
		/// zero still passes this check.
		/// </summary>
		[Display(Name = "Реквизит #")]
		[Required]
		[ColumnInvisible(true)]
		[Source(typeof(ParameterModel), nameof(ParameterModel.Id), nameof(ParameterModel.Name))]
		public int ParameterId
		{
			get
			{
				return _parameterId;
			}
			set
			{
				if (_parameterId != value)
				{
					_parameterId = value;
					OnPropertyChanged(ModelProperties.ParameterId);
				}
			}
		}

		[Display(Name = "Реквизит")]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		[RefSource(nameof(ParameterComboValueModel.ParameterId), nameof(ParameterModel.Name))]
		public string ParameterName
		{
			get
			{
				return _parameterName;
			}
			set
			{
				if (!String.Equals(_parameterName, value, StringComparison.Ordinal))
				{
					_parameterName = value;
					OnPropertyChanged(ModelProperties.ParameterName);
				}
			}
		}

		/// <summary>
		/// At most 1000 characters. Without Required here, null passes validation, since
		/// StringLength accepts null.
		/// </summary>
		[Display(Name = "Значение")]
		[StringLength(1000)]
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				if (!String.Equals(_name, value, StringComparison.Ordinal))
				{
					_name = value;
					OnPropertyChanged(ModelProperties.Name);
				}
			}
		}

		/// <summary>
		/// As with ParameterId, Required on an int is always met, so a default Sort of zero is
		/// valid.
		/// </summary>
		[Display(Name = "Сортировка")]
		[Required]
		public int Sort
		{
			get
			{
				return _sort;
			}
			set
			{
				if (_sort != value)
				{
					_sort = value;
					OnPropertyChanged(ModelProperties.Sort);
				}
			}
		}

		/// <summary>
		/// A plain bool, so a newly created record starts with false.
		/// </summary>
		[Display(Name = "Архивное")]
		[Required]
		public bool IsArchive
		{
			get
			{
				return _isArchive;
			}
			set
			{
				if (_isArchive != value)
				{
					_isArchive = value;
					OnPropertyChanged(ModelProperties.IsArchive);
				}
			}
		}

		#endregion
	}
}
