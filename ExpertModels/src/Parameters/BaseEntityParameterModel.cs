/*
 * Holds one parameter entry of a master record as a bindable model. Each property wraps a private
 * field, and its setter writes and calls OnPropertyChanged only when the new value differs from
 * the stored one, so assigning the same value again raises nothing. Only MasterId, ParameterId and
 * Value lack the Computed database-generated marking. The parameter's name, type, fraction, combo
 * values, sort, output format and range are all marked database-generated and read-only.
 * Subclasses add a table mapping and, in some cases, a tag property.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Parameters
{
	/// <summary>
	/// Базовая модель параметра сущности
	/// </summary>
    public class BaseEntityParameterModel : BaseModel
	{
		#region [ Private Variables ]

		private int _masterId;
		private string _masterName;
		private int _parameterId;
		private string _parameterName;
		private ParameterType _parameterType;
		private int _parameterFraction;
		private string _parameterComboValues;
		/// <summary>
		/// Typed as object, so it accepts a value of any type; the Value setter decides equality
		/// with Object.Equals rather than a typed comparison.
		/// </summary>
		private object _value;
		private int _sort;
		private OutputFormat _outputFormat;
		/// <summary>
		/// Nullable, so an absent bound stays distinct from a bound of zero.
		/// </summary>
		private decimal? _rangeFrom;
		private decimal? _rangeTo;

		#endregion

		#region [ Public Properties ]

		[ColumnInvisible(true)]
		[PropertyInvisible(true)]
		public int MasterId
		{
			get
			{
				return _masterId;
			}
			set
			{
				// This guard stops a repeated assignment of the same id from calling
				// OnPropertyChanged; the same compare-then-notify pattern repeats in every setter
				// below.
				if (_masterId != value)
				{
					_masterId = value;
					OnPropertyChanged(ModelProperties.MasterId);
				}
			}
		}

		/// <summary>
		/// Computed means the database supplies this value when the row is inserted or updated,
		/// rather than taking it from the model.
		/// </summary>
		[ColumnInvisible(true)]
		[PropertyInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		public string MasterName
		{
			get
			{
				return _masterName;
			}
			set
			{
				// Ordinal comparison is case-sensitive and culture-independent, so "Abc" replacing
				// "abc" counts as a change. Two nulls are equal, while null against an empty
				// string is a change.
				if (!String.Equals(_masterName, value, StringComparison.Ordinal))
				{
					_masterName = value;
					OnPropertyChanged(ModelProperties.MasterName);
				}
			}
		}

		[Display(Name = "Реквизит #")]
		[Required]
		[ColumnInvisible(true)]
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
		[RefSource(nameof(BaseEntityParameterModel.ParameterId), nameof(ParameterModel.Name))]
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

		[Display(Name = "Вид реквизита")]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		public ParameterType ParameterType
		{
			get
			{
				return _parameterType;
			}
			set
			{
				if (_parameterType != value)
				{
					_parameterType = value;
					OnPropertyChanged(ModelProperties.ParameterType);
				}
			}
		}

		[Display(Name = "Количество знаков после запятой (для чисел)")]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		public int ParameterFraction
		{
			get
			{
				return _parameterFraction;
			}
			set
			{
				if (_parameterFraction != value)
				{
					_parameterFraction = value;
					OnPropertyChanged(ModelProperties.ParameterFraction);
				}
			}
		}

		[Display(Name = "Набор значений")]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		public string ParameterComboValues
		{
			get
			{
				return _parameterComboValues;
			}
			set
			{
				if (!String.Equals(_parameterComboValues, value, StringComparison.Ordinal))
				{
					_parameterComboValues = value;
					OnPropertyChanged(ModelProperties.ParameterComboValues);
				}
			}
		}

		[Display(Name = "Значение")]
		public object Value
		{
			get
			{
				return _value;
			}
			set
			{
				// Object.Equals treats two nulls as equal and otherwise calls the first value's
				// Equals. So a boxed int 5 replacing a boxed int 5 is no change, while a boxed
				// long 5 replacing a boxed int 5 is a change because the types differ.
				if (!Object.Equals(_value, value))
				{
					_value = value;
					OnPropertyChanged(ModelProperties.Value);
				}
			}
		}

		[Display(Name = "Сортировка")]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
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

		[Display(Name = "Формат вывода")]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		public OutputFormat OutputFormat
		{
			get
			{
				return _outputFormat;
			}
			set
			{
				if (_outputFormat != value)
				{
					_outputFormat = value;
					OnPropertyChanged(ModelProperties.OutputFormat);
				}
			}
		}

		[Display(Name = "Диапазон числа, от")]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		public decimal? RangeFrom
		{
			get
			{
				return _rangeFrom;
			}
			set
			{
				// Lifted comparison on decimal?: null to null is no change, null to 0 is a change,
				// and 1.0 to 1.00 is no change because decimal equality ignores scale.
				if (_rangeFrom != value)
				{
					_rangeFrom = value;
					OnPropertyChanged(ModelProperties.RangeFrom);
				}
			}
		}

		[Display(Name = "Диапазон числа, до")]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		public decimal? RangeTo
		{
			get
			{
				return _rangeTo;
			}
			set
			{
				if (_rangeTo != value)
				{
					_rangeTo = value;
					OnPropertyChanged(ModelProperties.RangeTo);
				}
			}
		}

		#endregion
	}
}
