/*
 * Defines the persisted model of an applicant claim document in the doc_claims table: the
 * laboratory handling it, its number, date and type, the applicant and broker, the vehicle and its
 * on-board terminal, a checklist and eight photo slots. Each lookup is stored as an integer key
 * paired with a read-only text property that the database fills in, so the model is written
 * through the keys and read back with the resolved names. Every property keeps its value in a
 * private backing field and assigns it through the inherited Set helper. Validation, display and
 * lookup rules are carried by attributes rather than by code.
 */
using ExpertModels.Attributes;
using ExpertModels.Interfaces;
using ExpertModels.Laboratory;
using ExpertModels.Parameters;
using ExpertModels.Vehicle;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

namespace ExpertModels.Documents;

/// <summary>
/// The Policy attribute pairs the policy named LaboratoryPolicy with the LaboratoryId property
/// declared below.
/// </summary>
[Display(Name = "Документы заявителей")]
[Table("doc_claims")]
[MenuPath("DocMenu", 999, false)]
[UseView]
[Policy("LaboratoryId", "LaboratoryPolicy")]
public class DocClaimModel : BaseDocModel, ICreatedIndexModel, ICommentsModel
{
	/// <summary>
	/// Backing fields for the properties below; each is written only through Set in its matching
	/// setter, so assigning a field directly would bypass whatever Set does on change.
	/// </summary>
	private int? statusId;
	private string? statusName;
	private int laboratoryId;
	private string? laboratoryName;
	private string? laboratoryAddressName;
	private int no;
	private DateTime dated;
	private ClaimType claimType;
	/// <summary>
	/// The @ prefix lets the C# keyword checked serve as the field name.
	/// </summary>
	private bool @checked;
	private int? brokerId;
	private string? brokerName;
	private string? client;
	private string? clientDocument;
	private string? clientAddress;
	private string? ogrn;
	private int? brandId;
	private string? brandName;
	private int? modelId;
	private string? modelName;
	private int? frameId;
	private string? frameName;
	private int? engineId;
	private string? engineName;
	private int? categoryId;
	private string? categoryCode;
	private string? vin;
	private int? releaseYear;
	private int? engineCapacity;
	private decimal? power;
	private int? equipedWeight;
	private int? maxWeight;
	private string? glonassId;
	private string? glonassModel;
	private int? checkListId;
	private string? checkListName;
	private DateTime? createdIndex;
	private string? name;
	private string? comments;
	private string? checkListComments;
	private int? photo1Id;
	private string? photo1Name;
	private int? photo2Id;
	private string? photo2Name;
	private int? photo3Id;
	private string? photo3Name;
	private int? photo4Id;
	private string? photo4Name;
	private int? photo5Id;
	private string? photo5Name;
	private int? photo6Id;
	private string? photo6Name;
	private int? photo7Id;
	private string? photo7Name;
	private int? photo8Id;
	private string? photo8Name;
	private string? configName;

	/// <summary>
	/// Shape shared by every lookup: the key is the editable value, Source names the lookup type
	/// with its key and display members, and ColumnInvisible hides the raw number from lists.
	/// </summary>
	[Display(Name = "Статус #")]
	[Source(typeof(StatusModel), nameof(StatusModel.Id), nameof(StatusModel.Name))]
	[ColumnInvisible]
	public int? StatusId { get => this.statusId; set => this.Set(ref this.statusId, value); }

	/// <summary>
	/// Computed tells Entity Framework to leave this column out of inserts and updates and to read
	/// it back from the database, so a value assigned here in code is not saved. RefSource ties it
	/// to StatusId and the status Name it mirrors.
	/// </summary>
	[Display(Name = "Статус")]
	[ReadOnly(true), PropertyInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[RefSource(nameof(StatusId), nameof(StatusModel.Name))]
	public string? StatusName { get => this.statusName; set => this.Set(ref this.statusName, value); }

	/// <summary>
	/// Unlike the other keys this is a non-nullable int, so [Required] cannot fail on it: an unset
	/// value is 0, not null. DefaultValueName attaches the default-value name LaboratoryId, and the
	/// class-level Policy attribute refers to this property.
	/// </summary>
	[Display(Name = "Лаборатория #")]
	[Required]
	[Source(typeof(LaboratoryModel), nameof(LaboratoryModel.Id), nameof(LaboratoryModel.Name))]
	[ColumnInvisible]
	[DefaultValueName(nameof(LaboratoryId))]
	public int LaboratoryId { get => this.laboratoryId; set => this.Set(ref this.laboratoryId, value); }

	[Display(Name = "Лаборатория")]
	[ReadOnly(true), PropertyInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[RefSource(nameof(LaboratoryId), nameof(LaboratoryModel.Name))]
	public string? LaboratoryName { get => this.laboratoryName; set => this.Set(ref this.laboratoryName, value); }

	/// <summary>
	/// Has no Source key or RefSource: the address has no editable counterpart and only arrives as
	/// a computed column.
	/// </summary>
	[Display(Name = "Адрес лаборатории")]
	[ReadOnly(true), PropertyInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	public string? LaboratoryAddressName { get => this.laboratoryAddressName; set => this.Set(ref this.laboratoryAddressName, value); }

	/// <summary>
	/// Its default-value name, DocClaimNo, differs from the property name, unlike LaboratoryId. As
	/// with LaboratoryId, a value of 0 still passes [Required].
	/// </summary>
	[Display(Name = "Номер")]
	[Required]
	[DefaultValueName("DocClaimNo")]
	public int No { get => this.no; set => this.Set(ref this.no, value); }

	[Display(Name = "Дата")]
	[Required]
	public DateTime Dated { get => this.dated; set => this.Set(ref this.dated, value); }

	/// <summary>
	/// [Required] on a non-nullable enum is always satisfied, because the default member counts as
	/// a value.
	/// </summary>
	[Display(Name = "Тип заявки")]
	[Required]
	public ClaimType ClaimType { get => this.claimType; set => this.Set(ref this.claimType, value); }

	/// <summary>
	/// [Required] on a bool cannot fail, since false is a value like any other.
	/// </summary>
	[Display(Name = "Проверен")]
	[Required]
	public bool Checked { get => this.@checked; set => this.Set(ref this.@checked, value); }

	/// <summary>
	/// The key is nullable, but [Required] makes validation reject null. Unlike brand or model, a
	/// broker must therefore be chosen before the document validates.
	/// </summary>
	[Display(Name = "Брокер #")]
	[Required]
	[Source(typeof(BrokerModel), nameof(BrokerModel.Id), nameof(BrokerModel.Name))]
	[ColumnInvisible]
	public int? BrokerId { get => this.brokerId; set => this.Set(ref this.brokerId, value); }

	/// <summary>
	/// Computed like StatusName but with no RefSource. Among the name columns, only Status,
	/// Laboratory, Category and the photo names declare one.
	/// </summary>
	[Display(Name = "Брокер")]
	[ReadOnly(true), PropertyInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	public string? BrokerName { get => this.brokerName; set => this.Set(ref this.brokerName, value); }

	/// <summary>
	/// With default settings [Required] rejects null, empty and whitespace-only strings, so an
	/// applicant name is needed even though the type is nullable.
	/// </summary>
	[Display(Name = "Заявитель")]
	[Required]
	public string? Client { get => this.client; set => this.Set(ref this.client, value); }

	[Display(Name = "Документ заявителя")]
	public string? ClientDocument { get => this.clientDocument; set => this.Set(ref this.clientDocument, value); }

	[Display(Name = "Адрес заявителя")]
	public string? ClientAddress { get => this.clientAddress; set => this.Set(ref this.clientAddress, value); }

	/// <summary>
	/// StringLength caps the value at 15 characters; null and shorter strings pass, and no digit or
	/// format check is applied here.
	/// </summary>
	[Display(Name = "ОГРН")]
	[StringLength(15)]
	public string? Ogrn { get => this.ogrn; set => this.Set(ref this.ogrn, value); }

	/// <summary>
	/// None of the vehicle keys from here to CategoryId is Required, so each may be left null.
	/// </summary>
	[Display(Name = "Марка #")]
	[Source(typeof(VehicleBrandModel), nameof(VehicleBrandModel.Id), nameof(VehicleBrandModel.Name))]
	[ColumnInvisible]
	public int? BrandId { get => this.brandId; set => this.Set(ref this.brandId, value); }

	[Display(Name = "Марка")]
	[ReadOnly(true), PropertyInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	public string? BrandName { get => this.brandName; set => this.Set(ref this.brandName, value); }

	[Display(Name = "Модель #")]
	[Source(typeof(VehicleModelModel), nameof(VehicleModelModel.Id), nameof(VehicleModelModel.Name))]
	[ColumnInvisible]
	public int? ModelId { get => this.modelId; set => this.Set(ref this.modelId, value); }

	[Display(Name = "Модель")]
	[ReadOnly(true), PropertyInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	public string? ModelName { get => this.modelName; set => this.Set(ref this.modelName, value); }

	[Display(Name = "Кузов #")]
	[Source(typeof(VehicleFrameModel), nameof(VehicleFrameModel.Id), nameof(VehicleFrameModel.Name))]
	[ColumnInvisible]
	public int? FrameId { get => this.frameId; set => this.Set(ref this.frameId, value); }

	[Display(Name = "Кузов")]
	[ReadOnly(true), PropertyInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	public string? FrameName { get => this.frameName; set => this.Set(ref this.frameName, value); }

	[Display(Name = "Двигатель #")]
	[Source(typeof(VehicleEngineModel), nameof(VehicleEngineModel.Id), nameof(VehicleEngineModel.Name))]
	[ColumnInvisible]
	public int? EngineId { get => this.engineId; set => this.Set(ref this.engineId, value); }

	[Display(Name = "Двигатель")]
	[ReadOnly(true), PropertyInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	public string? EngineName { get => this.engineName; set => this.Set(ref this.engineName, value); }

	/// <summary>
	/// The category lookup displays its Code rather than a Name, and the paired CategoryCode below
	/// mirrors that Code.
	/// </summary>
	[Display(Name = "Категория транспортного средства #")]
	[Source(typeof(VehicleCategoryModel), nameof(VehicleCategoryModel.Id), nameof(VehicleCategoryModel.Code))]
	[ColumnInvisible]
	public int? CategoryId { get => this.categoryId; set => this.Set(ref this.categoryId, value); }

	[Display(Name = "Категория")]
	[ReadOnly(true), PropertyInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[RefSource(nameof(CategoryId), nameof(VehicleCategoryModel.Code))]
	public string? CategoryCode { get => this.categoryCode; set => this.Set(ref this.categoryCode, value); }

	/// <summary>
	/// Capped at 50 characters; no character set or length minimum is enforced.
	/// </summary>
	[Display(Name = "Номер кузова VIN")]
	[StringLength(50)]
	public string? Vin { get => this.vin; set => this.Set(ref this.vin, value); }

	/// <summary>
	/// The numeric vehicle figures carry no range attributes, so validation accepts any value here,
	/// including 0 or a negative number.
	/// </summary>
	[Display(Name = "Год выпуска")]
	public int? ReleaseYear { get => this.releaseYear; set => this.Set(ref this.releaseYear, value); }

	[Display(Name = "Объем")]
	public int? EngineCapacity { get => this.engineCapacity; set => this.Set(ref this.engineCapacity, value); }

	[Display(Name = "Мощность")]
	public decimal? Power { get => this.power; set => this.Set(ref this.power, value); }

	[Display(Name = "СНАР МАССА")]
	public int? EquipedWeight { get => this.equipedWeight; set => this.Set(ref this.equipedWeight, value); }

	[Display(Name = "РММ")]
	public int? MaxWeight { get => this.maxWeight; set => this.Set(ref this.maxWeight, value); }

	/// <summary>
	/// The terminal identifier and device model are each capped at 300 characters.
	/// </summary>
	[Display(Name = "ИД Абонентского терминала")]
	[StringLength(300)]
	public string? GlonassId { get => this.glonassId; set => this.Set(ref this.glonassId, value); }

	[Display(Name = "Модель устройства")]
	[StringLength(300)]
	public string? GlonassModel { get => this.glonassModel; set => this.Set(ref this.glonassModel, value); }

	/// <summary>
	/// The checklist is optional; its name and comments arrive only through computed columns.
	/// </summary>
	[Display(Name = "Чек-лист #")]
	[Source(typeof(DocChecklistModel), nameof(DocChecklistModel.Id), nameof(DocChecklistModel.Name))]
	[ColumnInvisible]
	public int? CheckListId { get => this.checkListId; set => this.Set(ref this.checkListId, value); }

	[Display(Name = "Чек-лист")]
	[ReadOnly(true), PropertyInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	public string? CheckListName { get => this.checkListName; set => this.Set(ref this.checkListName, value); }

	/// <summary>
	/// Hidden from property grids by Browsable(false) and read back from the database. It is shown
	/// as two-digit day and month and four-digit year separated by dots.
	/// </summary>
	[Display(Name = "Дата (индекс)")]
	[Browsable(false)]
	[ReadOnly(true)]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[DisplayFormat(DataFormatString = "dd.MM.yyyy")]
	public DateTime? CreatedIndex { get => this.createdIndex; set => this.Set(ref this.createdIndex, value); }

	/// <summary>
	/// Hidden both as an editable property and as a list column. As a computed value, it is only
	/// ever read back from the database.
	/// </summary>
	[Display(Name = "Наименование")]
	[ReadOnly(true), PropertyInvisible]
	[ColumnInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	public string? Name { get => this.name; set => this.Set(ref this.name, value); }

	/// <summary>
	/// The only free-text note the user can edit, capped at 500 characters.
	/// </summary>
	[Display(Name = "Комментарий")]
	[StringLength(500)]
	public string? Comments { get => this.comments; set => this.Set(ref this.comments, value); }

	/// <summary>
	/// Read-only and computed, so it is kept apart from Comments; editing Comments never changes
	/// it.
	/// </summary>
	[Display(Name = "Комментарий (чек-лист)")]
	[ReadOnly(true)]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	public string? CheckListComments { get => this.checkListComments; set => this.Set(ref this.checkListComments, value); }

	/// <summary>
	/// The eight photo slots repeat one shape: a key into FileModel listed by Filename, plus a
	/// computed name tied by RefSource. Adding a slot means a new field, key property and name
	/// property in the same form.
	/// </summary>
	[Display(Name = "Изображение №1 #")]
	[Source(typeof(FileModel), nameof(FileModel.Id), nameof(FileModel.Filename))]
	[ColumnInvisible]
	public int? Photo1Id { get => this.photo1Id; set => this.Set(ref this.photo1Id, value); }

	[Display(Name = "Изображение №1")]
	[ReadOnly(true), PropertyInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[RefSource(nameof(Photo1Id), nameof(FileModel.Name))]
	public string? Photo1Name { get => this.photo1Name; set => this.Set(ref this.photo1Name, value); }

	[Display(Name = "Изображение №2 #")]
	[Source(typeof(FileModel), nameof(FileModel.Id), nameof(FileModel.Filename))]
	[ColumnInvisible]
	public int? Photo2Id { get => this.photo2Id; set => this.Set(ref this.photo2Id, value); }

	[Display(Name = "Изображение №2")]
	[ReadOnly(true), PropertyInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[RefSource(nameof(Photo2Id), nameof(FileModel.Name))]
	public string? Photo2Name { get => this.photo2Name; set => this.Set(ref this.photo2Name, value); }

	[Display(Name = "Изображение №3 #")]
	[Source(typeof(FileModel), nameof(FileModel.Id), nameof(FileModel.Filename))]
	[ColumnInvisible]
	public int? Photo3Id { get => this.photo3Id; set => this.Set(ref this.photo3Id, value); }

	[Display(Name = "Изображение №3")]
	[ReadOnly(true), PropertyInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[RefSource(nameof(Photo3Id), nameof(FileModel.Name))]
	public string? Photo3Name { get => this.photo3Name; set => this.Set(ref this.photo3Name, value); }

	[Display(Name = "Изображение №4 #")]
	[Source(typeof(FileModel), nameof(FileModel.Id), nameof(FileModel.Filename))]
	[ColumnInvisible]
	public int? Photo4Id { get => this.photo4Id; set => this.Set(ref this.photo4Id, value); }

	[Display(Name = "Изображение №4")]
	[ReadOnly(true), PropertyInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[RefSource(nameof(Photo4Id), nameof(FileModel.Name))]
	public string? Photo4Name { get => this.photo4Name; set => this.Set(ref this.photo4Name, value); }

	[Display(Name = "Изображение №5 #")]
	[Source(typeof(FileModel), nameof(FileModel.Id), nameof(FileModel.Filename))]
	[ColumnInvisible]
	public int? Photo5Id { get => this.photo5Id; set => this.Set(ref this.photo5Id, value); }

	[Display(Name = "Изображение №5")]
	[ReadOnly(true), PropertyInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[RefSource(nameof(Photo5Id), nameof(FileModel.Name))]
	public string? Photo5Name { get => this.photo5Name; set => this.Set(ref this.photo5Name, value); }

	[Display(Name = "Изображение №6 #")]
	[Source(typeof(FileModel), nameof(FileModel.Id), nameof(FileModel.Filename))]
	[ColumnInvisible]
	public int? Photo6Id { get => this.photo6Id; set => this.Set(ref this.photo6Id, value); }

	[Display(Name = "Изображение №6")]
	[ReadOnly(true), PropertyInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[RefSource(nameof(Photo6Id), nameof(FileModel.Name))]
	public string? Photo6Name { get => this.photo6Name; set => this.Set(ref this.photo6Name, value); }

	[Display(Name = "Изображение №7 #")]
	[Source(typeof(FileModel), nameof(FileModel.Id), nameof(FileModel.Filename))]
	[ColumnInvisible]
	public int? Photo7Id { get => this.photo7Id; set => this.Set(ref this.photo7Id, value); }

	[Display(Name = "Изображение №7")]
	[ReadOnly(true), PropertyInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[RefSource(nameof(Photo7Id), nameof(FileModel.Name))]
	public string? Photo7Name { get => this.photo7Name; set => this.Set(ref this.photo7Name, value); }

	[Display(Name = "Изображение №8 #")]
	[Source(typeof(FileModel), nameof(FileModel.Id), nameof(FileModel.Filename))]
	[ColumnInvisible]
	public int? Photo8Id { get => this.photo8Id; set => this.Set(ref this.photo8Id, value); }

	[Display(Name = "Изображение №8")]
	[ReadOnly(true), PropertyInvisible]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[RefSource(nameof(Photo8Id), nameof(FileModel.Name))]
	public string? Photo8Name { get => this.photo8Name; set => this.Set(ref this.photo8Name, value); }

	/// <summary>
	/// Computed and read-only with no key, so it can only be read, never set through this model.
	/// </summary>
	[Display(Name = "Исполнение")]
	[ReadOnly(true)]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	public string? ConfigName { get => this.configName; set => this.Set(ref this.configName, value); }
}
