/*
 * Holds one ownership-change record of the doc_equipment_owners table: the gauge, the new owner,
 * the ownership type, the basis document, an optional return date, and an optional switch to a new
 * laboratory address. As in the other documents, each id is paired with a read-only,
 * database-computed name that RefSource ties to that id. Every setter stores the value and
 * notifies only on a real change. The class carries two RegisterMovement attributes,
 * GaugeOwnerModel with Order 10 and GaugeStateModel with Order 20, and a Policy attribute on
 * LaboratoryAddressId. The setters do not touch one another, so IsTemporary, ReturnDate,
 * ChangeAddress and LaboratoryAddressId are each set on their own.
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
/// Документ "Смена владельца оборудования" (также Смена Ответственного)
/// </summary>
[Display(Name = "Смена владельца оборудования")]
[Table("doc_equipment_owners")]
[MenuPath("MetrologyMenu|Документы по оборудованию#20,true", 30, false, null, MenuFormType.List, null, null)]
[UseView()]
[RegisterMovement(typeof(GaugeOwnerModel), Caption = "Владение", Order = 10)]
[RegisterMovement(typeof(GaugeStateModel), Caption = "Размещение и состояние", Order = 20)]
[Policy(nameof(LaboratoryAddressId), "LaboratoryAddressPolicy")]
public class DocEquipmentOwnerModel : BaseDocModel
{

	/// <summary>
	/// Formatting with dd.MM.yyyy drops the time of day from display, but the field still keeps it.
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
			// An int id starts at 0, so assigning 0 to a new instance finds no difference and
			// raises no notification.
			if (gaugeId != value)
			{
				gaugeId = value;
				OnPropertyChanged(nameof(GaugeId).AsSpan());
			}
		}
	}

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

	/// <summary>
	/// Its Source attribute names CustomerModel together with that model's Id and Name members.
	/// </summary>
	private int ownerId;
	/// <summary>
	/// Customer - кому передано оборудование.
	/// Для сторонних заказчиков
	/// </summary>
	[Display(Name = "Новый владелец #"), Required]
	[Source(typeof(CustomerModel), nameof(CustomerModel.Id), nameof(CustomerModel.Name)), ColumnInvisible(true)]
	public int OwnerId
	{
		get => ownerId;
		set
		{
			if (ownerId != value)
			{
				ownerId = value;
				OnPropertyChanged(nameof(OwnerId).AsSpan());
			}
		}
	}

	private string ownerName;
	/// <summary>
	/// Новый владелец
	/// </summary>
	[Display(Name = "Новый владелец"), ReadOnly(true)]
	[PropertyInvisible(true)]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[RefSource(nameof(OwnerId), "Name")]
	public string OwnerName
	{
		get => ownerName;
		set
		{
			if (!string.Equals(ownerName, value, StringComparison.Ordinal))
			{
				ownerName = value;
				OnPropertyChanged(nameof(OwnerName).AsSpan());
			}
		}
	}

	private int ownershipTypeId;
	/// <summary>
	/// Вид Владения объявляется при создании реализации.
	/// Устанавливается при проведении документа.
	/// </summary>
	[Display(Name = "Вид владения #"), Required]
	[Source(typeof(OwnershipTypeModel), nameof(OwnershipTypeModel.Id), nameof(OwnershipTypeModel.Name)), ColumnInvisible(true)]
	public int OwnershipTypeId
	{
		get => ownershipTypeId;
		set
		{
			// Changing the ownership type leaves IsTemporary and ReturnDate as they were; only
			// this field changes and notifies.
			if (ownershipTypeId != value)
			{
				ownershipTypeId = value;
				OnPropertyChanged(nameof(OwnershipTypeId).AsSpan());
			}
		}
	}

	private string ownershipTypeName;
	/// <summary>
	/// Вид Владения
	/// </summary>
	[Display(Name = "Вид владения"), ReadOnly(true)]
	[PropertyInvisible(true)]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[RefSource(nameof(OwnershipTypeId), "Name")]
	public string OwnershipTypeName
	{
		get => ownershipTypeName;
		set
		{
			if (!string.Equals(ownershipTypeName, value, StringComparison.Ordinal))
			{
				ownershipTypeName = value;
				OnPropertyChanged(nameof(OwnershipTypeName).AsSpan());
			}
		}
	}

	private int contractId;
	/// <summary>
	/// Документ основание может быть Заказ, Реализация и Договор.
	/// </summary>
	[Display(Name = "Документ-основание #"), Required]
	[Source(typeof(ContractModel), nameof(ContractModel.Id), nameof(ContractModel.Name)), ColumnInvisible(true)]
	public int ContractId
	{
		get => contractId;
		set
		{
			if (contractId != value)
			{
				contractId = value;
				OnPropertyChanged(nameof(ContractId).AsSpan());
			}
		}
	}

	/// <summary>
	/// Read back as the Name of the ContractId reference; the ContractId setter never sets it.
	/// </summary>
	private string contractName;
	/// <summary>
	/// Документ основание
	/// </summary>
	[Display(Name = "Документ-основание"), ReadOnly(true)]
	[PropertyInvisible(true)]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[RefSource(nameof(ContractId), "Name")]
	public string ContractName
	{
		get => contractName;
		set
		{
			if (!string.Equals(contractName, value, StringComparison.Ordinal))
			{
				contractName = value;
				OnPropertyChanged(nameof(ContractName).AsSpan());
			}
		}
	}

	/// <summary>
	/// ReadOnly and PropertyInvisible mark this flag as one the user does not edit. Nothing in this
	/// class derives it from OwnershipTypeId, and its setter only stores the value and notifies.
	/// </summary>
	private bool isTemporary;
	/// <summary>
	/// True, если выбранный вид владения требует указания даты возврата, например - оборудование аренда
	/// </summary>
	[Display(Name = "Владение срочное"), Required, ReadOnly(true), PropertyInvisible(true)]
	public bool IsTemporary
	{
		get => isTemporary;
		set
		{
			if (isTemporary != value)
			{
				isTemporary = value;
				OnPropertyChanged(nameof(IsTemporary).AsSpan());
			}
		}
	}

	/// <summary>
	/// Nullable.Equals treats two nulls as equal and a null against a date as different, so
	/// clearing a set ReturnDate notifies once and clearing it again does not.
	/// </summary>
	private DateTime? returnDate;
	/// <summary>
	/// PlanedReturnDate для возврата
	/// </summary>
	[Display(Name = "Дата возврата")]
	[DisplayFormat(DataFormatString = "dd.MM.yyyy")]
	public DateTime? ReturnDate
	{
		get => returnDate;
		set
		{
			if (!Nullable.Equals(returnDate, value))
			{
				returnDate = value;
				OnPropertyChanged(nameof(ReturnDate).AsSpan());
			}
		}
	}

	/// <summary>
	/// Defaults to false, and Required cannot reject false because a bool is never null.
	/// </summary>
	private bool changeAddress;
	/// <summary>
	/// True, если после смены владельца нужно
	/// зарегистрировать смену адреса
	/// для этого - доступен элемент ввода LaboratoryId
	/// </summary>
	[Display(Name = "Сменить и адрес лаборатории"), Required]
	public bool ChangeAddress
	{
		get => changeAddress;
		set
		{
			if (changeAddress != value)
			{
				changeAddress = value;
				OnPropertyChanged(nameof(ChangeAddress).AsSpan());
			}
		}
	}

	/// <summary>
	/// Unlike the address in the other documents, this one has no Required or DefaultValueName
	/// attribute, so it stays 0 until it is assigned.
	/// </summary>
	private int laboratoryAddressId;
	/// <summary>
	/// Адрес лаборатории
	/// новый LaboratoryAddress для размещения
	/// </summary>
	[Display(Name = "Адрес лаборатории #")]
	[Source(typeof(LaboratoryAddressModel), nameof(LaboratoryAddressModel.Id), nameof(LaboratoryAddressModel.Name)), ColumnInvisible(true)]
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
	/// Адрес лаборатории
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

	private string? note;
	/// <summary>
	/// Explains the reason for current owner
	/// </summary>
	[Display(Name = "Примечание")]
	[UseMemo(0)]
	public string? Note
	{
		get => note;
		set
		{
			// Ordinal comparison treats a note edited only in letter case as a change and
			// notifies.
			if (!string.Equals(note, value, StringComparison.Ordinal))
			{
				note = value;
				OnPropertyChanged(nameof(Note).AsSpan());
			}
		}
	}
}
