/*
 * Holds one row of gauges_applicable as a bindable record: a required gauge id, a
 * configuration-types string and a validity period from a start date to an optional end date. The
 * three name columns are database-computed, so Entity Framework reads them but does not send them
 * on insert or update, and edits go through GaugeId and ConfigTypes. Each setter returns early on
 * an equal value and otherwise stores it and calls the inherited OnPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using ExpertModels.Attributes;

namespace ExpertModels.Laboratory
{
	[Display(Name = "Применимость оборудования")]
	[Table("gauges_applicable")]
	[UseView]
	[MenuPath("MetrologyMenu", 130, false, null, MenuFormType.List, null, null)]
	public class GaugeApplicableModel : BaseModel
	{
		private string _LaboratoryAddressName;
		[Display(Name = "Адрес лаборатория")]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		public string LaboratoryAddressName { get => _LaboratoryAddressName; set { if (String.Equals(_LaboratoryAddressName, value, StringComparison.Ordinal)) { return; } _LaboratoryAddressName = value; OnPropertyChanged(nameof(LaboratoryAddressName)); } }

		/// <summary>
		/// Starts at 0 until a gauge is chosen; as a non-nullable int it always has a value, so
		/// Required does not flag it.
		/// </summary>
		private int _GaugeId = 0;
		[Display(Name = "Оборудование #")]
		[Required]
		[Source(typeof(GaugeModel), "Id", "Name")]
		[ColumnInvisible(true)]
		public int GaugeId { get => _GaugeId; set { if (_GaugeId == value) { return; } _GaugeId = value; OnPropertyChanged(nameof(GaugeId)); } }

		private string _GaugeName;
		[Display(Name = "Оборудование")]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		[RefSource("GaugeId", "Name")]
		public string GaugeName { get => _GaugeName; set { if (String.Equals(_GaugeName, value, StringComparison.Ordinal)) { return; } _GaugeName = value; OnPropertyChanged(nameof(GaugeName)); } }

		/// <summary>
		/// Ordinal comparison makes an edit that only changes letter case count as a change and
		/// raise a notification.
		/// </summary>
		private string _ConfigTypes;
		[Display(Name = "Типы исполнения #")]
		[ColumnInvisible(true)]
		public string ConfigTypes { get => _ConfigTypes; set { if (String.Equals(_ConfigTypes, value, StringComparison.Ordinal)) { return; } _ConfigTypes = value; OnPropertyChanged(nameof(ConfigTypes)); } }

		private string _ConfigTypesName;
		[Display(Name = "Типы исполнения")]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		public string ConfigTypesName { get => _ConfigTypesName; set { if (String.Equals(_ConfigTypesName, value, StringComparison.Ordinal)) { return; } _ConfigTypesName = value; OnPropertyChanged(nameof(ConfigTypesName)); } }

		/// <summary>
		/// DateTime.Equals compares ticks only, so assigning the same instant with a different Kind
		/// raises no notification.
		/// </summary>
		private DateTime _DateBegin;
		[Display(Name = "Дата начала действия")]
		[Required]
		[DefaultValueName("Now")]
		public DateTime DateBegin { get => _DateBegin; set { if (_DateBegin.Equals(value)) { return; } _DateBegin = value; OnPropertyChanged(nameof(DateBegin)); } }

		/// <summary>
		/// Null means no end date is set; Nullable.Equals treats two nulls as equal, so clearing an
		/// already empty value raises nothing.
		/// </summary>
		private DateTime? _DateEnd = null;
		[Display(Name = "Дата окончания действия")]
		public DateTime? DateEnd { get => _DateEnd; set { if (Nullable.Equals(_DateEnd, value)) { return; } _DateEnd = value; OnPropertyChanged(nameof(DateEnd)); } }
	}
}
