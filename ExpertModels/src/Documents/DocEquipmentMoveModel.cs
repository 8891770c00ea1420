/*
 * Holds one equipment-move record of the doc_equipment_moves table: which gauge, at which
 * laboratory address, in which state, where it is installed and with what note. Each id property
 * is paired with a read-only name property whose RefSource attribute points back to that id. The
 * name properties are marked DatabaseGeneratedOption.Computed, so the database supplies their
 * values rather than the model. The class-level RegisterMovement attribute names GaugeStateModel,
 * and the Policy attribute names LaboratoryAddressId. All setters store the value and notify only
 * when it actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using ExpertModels.Attributes;
using ExpertModels.Laboratory;

namespace ExpertModels.Documents;

/// <summary>
/// Документ "Перемещение Gauge" (также Изменение Адреса)
/// </summary>
[Display(Name = "Перемещение оборудования")]
[Table("doc_equipment_moves")]
[MenuPath("MetrologyMenu|Документы по оборудованию#20,true", 20, false, null, MenuFormType.List, null, null)]
[UseView()]
[RegisterMovement(typeof(GaugeStateModel), Caption = "Размещение и состояние", Order = 10)]
[Policy(nameof(LaboratoryAddressId), "LaboratoryAddressPolicy")]
public class DocEquipmentMoveModel : BaseDocModel
{
	/// <summary>
	/// Backing field for a Dated that hides the base class member with new, so code that holds a
	/// BaseDocModel reference reads the base member, not this one.
	/// </summary>
	private DateTime dated;
	/// <summary>
	/// Дата и время документа
	/// </summary>
	[Display(Name = "Дата"), Required, DefaultValueName(nameof(DateTime.Now))]
	[DisplayFormat(DataFormatString = "dd.MM.yyyy")]
	public new DateTime Dated
	{
		get => dated;
		set
		{
			if (!DateTime.Equals(dated, value))
			{
				dated = value;
				OnPropertyChanged(nameof(Dated).AsSpan());
			}
		}
	}

	/// <summary>
	/// An int is never null, so Required accepts 0, and the setter accepts any value.
	/// </summary>
	private int gaugeId;
	/// <summary>
	/// Gauge (средство измерений)
	/// </summary>
	[Display(Name = "Оборудование #"), Required]
	[Source(typeof(GaugeModel), nameof(GaugeModel.Id), nameof(GaugeModel.Name)), ColumnInvisible(true)]
	public int GaugeId
	{
		get => gaugeId;
		set
		{
			if (gaugeId != value)
			{
				gaugeId = value;
				OnPropertyChanged(nameof(GaugeId).AsSpan());
			}
		}
	}

	/// <summary>
	/// Filled from the database through the GaugeId reference; assigning GaugeId here does not
	/// change this field.
	/// </summary>
	private string gaugeName;
	/// <summary>
	/// Gauge Наименование исполнения
	/// </summary>
	[Display(Name = "Оборудование"), ReadOnly(true)]
	[PropertyInvisible(true)]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[RefSource(nameof(GaugeId), "Name")]
	public string GaugeName
	{
		get => gaugeName;
		set
		{
			if (!string.Equals(gaugeName, value, StringComparison.Ordinal))
			{
				gaugeName = value;
				OnPropertyChanged(nameof(GaugeName).AsSpan());
			}
		}
	}

	private int laboratoryAddressId;
	/// <summary>
	/// Aдрес лаборатории
	/// </summary>
	[Display(Name = "Адрес лаборатории #"), Required]
	[Source(typeof(Laboratory.LaboratoryAddressModel), nameof(Laboratory.LaboratoryAddressModel.Id), nameof(Laboratory.LaboratoryAddressModel.Name)), ColumnInvisible(true)]
	[DefaultValueName(nameof(LaboratoryAddressId))]
	public int LaboratoryAddressId
	{
		get => laboratoryAddressId;
		set
		{
			if (laboratoryAddressId != value)
			{
				laboratoryAddressId = value;
				OnPropertyChanged(nameof(LaboratoryAddressId).AsSpan());
			}
		}
	}

	private string laboratoryAddressName;
	/// <summary>
	/// Aдрес лаборатории
	/// </summary>
	[Display(Name = "Адрес лаборатории"), ReadOnly(true)]
	[PropertyInvisible(true)]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[RefSource(nameof(LaboratoryAddressId), "Name")]
	public string LaboratoryAddressName
	{
		get => laboratoryAddressName;
		set
		{
			if (!string.Equals(laboratoryAddressName, value, StringComparison.Ordinal))
			{
				laboratoryAddressName = value;
				OnPropertyChanged(nameof(LaboratoryAddressName).AsSpan());
			}
		}
	}

	private int stateKindId;
	/// <summary>
	/// Состояние
	/// </summary>
	[Display(Name = "Состояние #"), Required]
	[Source(typeof(GaugeStateKindModel), nameof(GaugeStateKindModel.Id), nameof(GaugeStateKindModel.Name)), ColumnInvisible(true)]
	public int StateKindId
	{
		get => stateKindId;
		set
		{
			if (stateKindId != value)
			{
				stateKindId = value;
				OnPropertyChanged(nameof(StateKindId).AsSpan());
			}
		}
	}

	private string stateKindName;
	/// <summary>
	/// Состояние
	/// </summary>
	[Display(Name = "Состояние"), ReadOnly(true)]
	[PropertyInvisible(true)]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[RefSource(nameof(StateKindId), "Name")]
	public string StateKindName
	{
		get => stateKindName;
		set
		{
			if (!string.Equals(stateKindName, value, StringComparison.Ordinal))
			{
				stateKindName = value;
				OnPropertyChanged(nameof(StateKindName).AsSpan());
			}
		}
	}

	/// <summary>
	/// StringLength(300) is checked only during validation; the setter itself stores text of any
	/// length.
	/// </summary>
	private string? installLocation;
	/// <summary>
	/// Месторасположение
	/// </summary>
	[Display(Name = "Место установки или хранения")]
	[StringLength(300)]
	public string? InstallLocation
	{
		get => installLocation;
		set
		{
			// Under ordinal comparison null and an empty string are unequal, so moving from null
			// to an empty location raises a notification.
			if (!string.Equals(installLocation, value, StringComparison.Ordinal))
			{
				installLocation = value;
				OnPropertyChanged(nameof(InstallLocation).AsSpan());
			}
		}
	}

	/// <summary>
	/// UseMemo(0) marks this free-text note; unlike InstallLocation, it has no StringLength limit
	/// in this class.
	/// </summary>
	private string? note;
	/// <summary>
	/// Explains the reason for current state
	/// </summary>
	[Display(Name = "Примечание")]
	[UseMemo(0)]
	public string? Note
	{
		get => note;
		set
		{
			if (!string.Equals(note, value, StringComparison.Ordinal))
			{
				note = value;
				OnPropertyChanged(nameof(Note).AsSpan());
			}
		}
	}
}
