/*
 * Describes one test protocol record for exchange with an external system, with DataAnnotations
 * attributes supplying display captions and validation rules. The class attribute weaves change
 * notification into the property setters, so a bound view sees edits. All list properties start as
 * empty lists, so readers can iterate them without null checks.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using PropertyChanged;

namespace FgisLibV2.Models.Bi;

[AddINotifyPropertyChangedInterface]
public class ProtocolBiModel : BaseModel
{
	/// <summary>
	/// Required never fails on a value type such as this int, so 0 passes validation; the same
	/// holds for ProtocolDate.
	/// </summary>
	[Required]
	[Display(Name = "Идентификатор протокола во внешней системе")]
	public int BiId { get; set; }

	/// <summary>
	/// null! only silences the nullable warning, and the value stays null until assigned. Required
	/// reports a null, empty or whitespace string as missing.
	/// </summary>
	[Required]
	[Display(Name = "Рег.номер лаборатории")]
	public string LaboratoryRegNumber { get; set; } = null!;

	[Required]
	[Display(Name = "Номер протокола")]
	public string ProtocolNumber { get; set; } = null!;

	[Display(Name = "Дата протокола")]
	[Required]
	public DateTime ProtocolDate { get; set; }

	[Display(Name = "Дата начала проведения исследования (испытания), измерения")]
	public DateTime? ResearchStartDate { get; set; }

	[Display(Name = "Дата окончания проведения исследования (испытания), измерения")]
	public DateTime? ResearchEndDate { get; set; }

	/// <summary>
	/// Required only rejects null here, so the initial empty list already passes validation.
	/// </summary>
	[Display(Name = "Адрес проведения исследования (испытания), измерения")]
	[Required]
	public List<IdNameBiModel> ResearchAddress { get; set; } = [];

	[Display(Name = "Адрес проведения исследования (испытания), измерения (на территории заказчика)")]
	public AddressBiModel? ResearchAddressOnCustTerr { get; set; }

	[Display(Name = "Прикрепленный скан протокола")]
	public ProtocolScanBiModel? ProtocolScan { get; set; }

	[Display(Name = "Выдан взамен (в дополнение) протокола")]
	public IdNameBiModel? ProtocolAdd { get; set; }

	/// <summary>
	/// Unlike the nullable dates above, this one cannot be left unset and is DateTime.MinValue when
	/// never assigned.
	/// </summary>
	[Display(Name = "Дата подачи заявления")]
	public DateTime StatementDate { get; set; }

	[Display(Name = "Тип заказчика")]
	public ConsumerBiType ConsumerType { get; set; }

	[Display(Name = "Наименование заказчика")]
	public string? ConsumerName { get; set; }

	[Display(Name = "ИНН заказчика")]
	public string? ConsumerInn { get; set; }

	[Display(Name = "ОГРН заказчика")]
	public string? ConsumerOgrn { get; set; }

	[Display(Name = "Телефоны заказчика")]
	public List<ConsumerPhoneBiModel> ConsumerPhones { get; set; } = [];

	[Display(Name = "Email заказчика")]
	public List<string> ConsumerEmails { get; set; } = [];

	[Display(Name = "Адрес заказчика")]
	public AddressBiModel? ConsumerAddress { get; set; }

	[Display(Name = "Протокол выдан в рамках п.8 Приложения №17 постановления Правительства РФ №353")]
	public bool AccredScope353 { get; set; } = false;

	[Display(Name = "Сведения об оборудовании, использованном при проведении испытаний (исследований), измерений")]
	public List<IdNameBiModel> Equipments { get; set; } = [];

	[Display(Name = "Сведения о лицах, проводивших испытания (исследования), измерения, утвердивших и подписавших протокол")]
	public List<ApprovedUserBiModel> ApprovedUsers { get; set; } = [];

	[Display(Name = "Количество испытываемых проб (образцов)")]
	[Range(1, 4_294_967_295)]
	public uint SamplesCount { get; set; } = 1;

	[Display(Name = "Нормативный документ, устанавливающий требования к объекту")]
	public List<IdNameBiModel> DocNames { get; set; } = [];

	[Display(Name = "Иные нормативные документы")]
	public List<AnotherDocBiModel> AnotherDocs { get; set; } = [];

	[Display(Name = "Дата получения образца")]
	public DateTime? ModelGetDate { get; set; }

	[Display(Name = "Полное наименование объекта")]
	public string? FullName { get; set; }

	[Display(Name = "Сведения об испытаниях (исследованиях), измерениях")]
	public List<ResearchObjInfoBiModel> ResearchObjInfo { get; set; } = [];

	[Display(Name = "Сведения об условиях проведения исследования (испытания), измерения")]
	public List<ConditionBiModel> Conditions { get; set; } = [];
}
