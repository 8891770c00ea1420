/*
 * Describes one entry of the parameters table: its name and layout tag, its kinds as enum values,
 * numeric formatting and range limits, a section, a data path or expression, a sort key and a
 * validity period. Validation requires Name and Tag and caps each at 300 characters. ComboValues
 * and VersionSeq are database-computed, so Entity Framework reads them but does not send them on
 * insert or update. Each setter ignores an equal value and otherwise stores it and calls the
 * inherited OnPropertyChanged, with strings compared ordinally and nullable values through
 * Nullable.Equals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using ExpertModels.Attributes;

namespace ExpertModels.Parameters
{
	[Display(Name = "Реквизиты ")]
	[Table("parameters")]
	[MenuPath("RefMenu|Реквизиты", 999, false, null, MenuFormType.List, null, null)]
	[UseView]
	public class ParameterModel : BaseModel
	{
		private string _Name;
		[Display(Name = "Наименование")]
		[StringLength(300)]
		[Required]
		public string Name { get => _Name; set { if (String.Equals(_Name, value, StringComparison.Ordinal)) { return; } _Name = value; OnPropertyChanged(nameof(Name)); } }

		/// <summary>
		/// DateTime.Equals compares ticks only, so a change of Kind alone raises no notification.
		/// </summary>
		private DateTime _Start;
		[Display(Name = "Дата начала действия")]
		[DefaultValueName("Now")]
		[Required]
		public DateTime Start { get => _Start; set { if (_Start.Equals(value)) { return; } _Start = value; OnPropertyChanged(nameof(Start)); } }

		/// <summary>
		/// Null leaves the entry without an end date; the setter treats two nulls as equal and
		/// stays silent.
		/// </summary>
		private DateTime? _Expired = null;
		[Display(Name = "Дата окончания действия")]
		public DateTime? Expired { get => _Expired; set { if (Nullable.Equals(_Expired, value)) { return; } _Expired = value; OnPropertyChanged(nameof(Expired)); } }

		/// <summary>
		/// Stored as its own flag; nothing in this class derives it from Start or Expired.
		/// </summary>
		private bool _IsActive;
		[Display(Name = "Действует")]
		public bool IsActive { get => _IsActive; set { if (_IsActive == value) { return; } _IsActive = value; OnPropertyChanged(nameof(IsActive)); } }

		private string _Tag;
		[Display(Name = "Обозначение в макете")]
		[StringLength(300)]
		[Required]
		public string Tag { get => _Tag; set { if (String.Equals(_Tag, value, StringComparison.Ordinal)) { return; } _Tag = value; OnPropertyChanged(nameof(Tag)); } }

		/// <summary>
		/// EnumDataType lets validation reject numbers outside the defined SourceType values.
		/// </summary>
		private SourceType _Source;
		[Display(Name = "Тип реквизита")]
		[EnumDataType(typeof(SourceType))]
		[Required]
		public SourceType Source { get => _Source; set { if (_Source == value) { return; } _Source = value; OnPropertyChanged(nameof(Source)); } }

		private ParameterType _Type;
		[Display(Name = "Вид реквизита")]
		[EnumDataType(typeof(ParameterType))]
		[Required]
		public ParameterType Type { get => _Type; set { if (_Type == value) { return; } _Type = value; OnPropertyChanged(nameof(Type)); } }

		/// <summary>
		/// Starts at 0; this class puts no bounds on it.
		/// </summary>
		private int _Fraction = 0;
		[Display(Name = "Количество знаков после запятой (для чисел)")]
		[Required]
		public int Fraction { get => _Fraction; set { if (_Fraction == value) { return; } _Fraction = value; OnPropertyChanged(nameof(Fraction)); } }

		private OutputFormat _OutputFormat;
		[Display(Name = "Формат вывода")]
		[Required]
		[EnumDataType(typeof(OutputFormat))]
		public OutputFormat OutputFormat { get => _OutputFormat; set { if (_OutputFormat == value) { return; } _OutputFormat = value; OnPropertyChanged(nameof(OutputFormat)); } }

		private DelimeterType _DelimeterType;
		[Display(Name = "Разделитель (для ввода нескольких значений)")]
		[Required]
		[EnumDataType(typeof(DelimeterType))]
		public DelimeterType DelimeterType { get => _DelimeterType; set { if (_DelimeterType == value) { return; } _DelimeterType = value; OnPropertyChanged(nameof(DelimeterType)); } }

		/// <summary>
		/// Either bound may be null, and the class never compares RangeFrom with RangeTo, so any
		/// pair is stored as given.
		/// </summary>
		private decimal? _RangeFrom = null;
		[Display(Name = "Диапазон числа, от")]
		public decimal? RangeFrom { get => _RangeFrom; set { if (Nullable.Equals(_RangeFrom, value)) { return; } _RangeFrom = value; OnPropertyChanged(nameof(RangeFrom)); } }

		private decimal? _RangeTo = null;
		[Display(Name = "Диапазон числа, до")]
		public decimal? RangeTo { get => _RangeTo; set { if (Nullable.Equals(_RangeTo, value)) { return; } _RangeTo = value; OnPropertyChanged(nameof(RangeTo)); } }

		private ParameterView _ParameterView;
		[Display(Name = "Раздел")]
		[Required]
		[EnumDataType(typeof(ParameterView))]
		public ParameterView ParameterView { get => _ParameterView; set { if (_ParameterView == value) { return; } _ParameterView = value; OnPropertyChanged(nameof(ParameterView)); } }

		/// <summary>
		/// Free text with no length limit here, unlike Name and Tag.
		/// </summary>
		private string _Path;
		[Display(Name = "Путь к данным (для предопределенных)")]
		public string Path { get => _Path; set { if (String.Equals(_Path, value, StringComparison.Ordinal)) { return; } _Path = value; OnPropertyChanged(nameof(Path)); } }

		/// <summary>
		/// Starts at 999, so a new entry carries that sort key until another is chosen.
		/// </summary>
		private int _Sort = 999;
		[Display(Name = "Код сортировки")]
		[Required]
		public int Sort { get => _Sort; set { if (_Sort == value) { return; } _Sort = value; OnPropertyChanged(nameof(Sort)); } }

		private string _Expression;
		[Display(Name = "Выражение (для вычисляемого)")]
		public string Expression { get => _Expression; set { if (String.Equals(_Expression, value, StringComparison.Ordinal)) { return; } _Expression = value; OnPropertyChanged(nameof(Expression)); } }

		/// <summary>
		/// Hidden in both property and column views and computed by the database, so a value
		/// assigned from code is not persisted.
		/// </summary>
		private string _ComboValues;
		[Display(Name = "Набор значений")]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
		[ColumnInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		public string ComboValues { get => _ComboValues; set { if (String.Equals(_ComboValues, value, StringComparison.Ordinal)) { return; } _ComboValues = value; OnPropertyChanged(nameof(ComboValues)); } }

		/// <summary>
		/// Filled by the database like ComboValues; a new object keeps the default 0 until the row
		/// is read back.
		/// </summary>
		private int _VersionSeq = 0;
		[Display(Name = "Версия")]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
		[ColumnInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		public int VersionSeq { get => _VersionSeq; set { if (_VersionSeq == value) { return; } _VersionSeq = value; OnPropertyChanged(nameof(VersionSeq)); } }
	}
}
