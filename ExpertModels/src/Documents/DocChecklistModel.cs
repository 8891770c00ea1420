/*
 * Holds one checklist document as a row of doc_checklists: laboratory address, date, VIN, vehicle
 * brand, model, frame and config references, drive and transmission types, and a comment. Every
 * property pairs a private backing field with a setter that compares the old and new values and
 * calls OnPropertyChanged only on a real change, so bound views get no redundant events. Each
 * foreign-key id has a read-only name property that the database computes, so edits go through the
 * id and the name appears only when the row is read back. Entity Framework does not write values
 * marked DatabaseGenerated Computed on save.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;
using ExpertModels.Interfaces;
using ExpertModels.Laboratory;
using ExpertModels.Vehicle;
namespace ExpertModels.Documents
{
    /// <summary>
    /// Чек-листы.
    /// </summary>
    [Table("doc_checklists")]
    [Display(Name = "Чек-листы")]
    [MenuPath("DocMenu", 999, false, null, MenuFormType.List, null, null)]
    [Policy(nameof(LaboratoryAddressId), "LaboratoryAddressPolicy")]
    [UseView]
    public class DocChecklistModel : BaseDocModel, ICreatedIndexModel, ICommentsModel
    {
        /// <summary>
        /// Flag computed by the database; it is read-only and hidden from the property editor, so
        /// clients only read it.
        /// </summary>
        bool dc;
        [Display(Name = "ДЗ")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public bool Dc
        {
            get { return dc; }
            // Same guard as every setter here: an unchanged value returns before assignment, so no
            // notification is raised for it.
            set { if (dc == value) return; dc = value; OnPropertyChanged(PropertyArgs.Dc); }
        }
        /// <summary>
        /// Foreign key to the laboratory address; the Policy attribute on the class is keyed to
        /// this property's name.
        /// </summary>
        int laboratoryAddressId;
        /// <summary>Адрес лаборатории. По умолчанию LaboratoryAddressId из полицы (LaboratoryAddressPolicy).</summary>
        [Display(Name = "Адрес лаборатории #")]
        [Required]
        [Source(typeof(LaboratoryAddressModel), "Id", "Name")]
        [DefaultValueName(nameof(LaboratoryAddressId))]
        [ColumnInvisible(true)]
        public int LaboratoryAddressId
        {
            get { return laboratoryAddressId; }
            // Changing the id does not touch LaboratoryAddressName, which stays stale until the
            // computed value is loaded again.
            set { if (laboratoryAddressId == value) return; laboratoryAddressId = value; OnPropertyChanged(PropertyArgs.LaboratoryAddressId); }
        }
        /// <summary>
        /// Filled by the database from LaboratoryAddressId through RefSource; assigning it locally
        /// only changes the in-memory object.
        /// </summary>
        string? laboratoryAddressName;
        /// <summary>Computed-представление LaboratoryAddressId.Name.</summary>
        [Display(Name = "Адрес лаборатории")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(LaboratoryAddressId), "Name")]
        public string? LaboratoryAddressName
        {
            get { return laboratoryAddressName; }
            // Ordinal comparison is case-sensitive, so "a" to "A" counts as a change and notifies,
            // while null to null returns early.
            set { if (string.Equals(laboratoryAddressName, value, StringComparison.Ordinal)) return; laboratoryAddressName = value; OnPropertyChanged(PropertyArgs.LaboratoryAddressName); }
        }
        DateTime dated;
        /// <summary>Дата документа. По умолчанию текущая на момент создания.</summary>
        [Display(Name = "Дата")]
        [Required]
        [DefaultValueName("Now")]
        public DateTime Dated
        {
            get { return dated; }
            // DateTime.Equals compares ticks only, so a value that differs only in Kind, such as
            // Local versus Utc with equal ticks, is treated as unchanged and raises no
            // notification.
            set { if (DateTime.Equals(dated, value)) return; dated = value; OnPropertyChanged(PropertyArgs.Dated); }
        }
        /// <summary>
        /// StringLength(17) caps the length only: a 16-character value passes and an 18-character
        /// one fails, while Required rejects null and, by default, empty strings.
        /// </summary>
        string? vin;
        /// <summary>VIN (17 символов).</summary>
        [Display(Name = "VIN")]
        [Required]
        [StringLength(17)]
        public string? Vin
        {
            get { return vin; }
            // Case differences in the VIN count as changes under the ordinal check.
            set { if (string.Equals(vin, value, StringComparison.Ordinal)) return; vin = value; OnPropertyChanged(PropertyArgs.Vin); }
        }
        int brandId;
        /// <summary>Марка автомобиля.</summary>
        [Display(Name = "Марка #")]
        [Required]
        [Source(typeof(VehicleBrandModel), "Id", "Name")]
        [ColumnInvisible(true)]
        public int BrandId
        {
            get { return brandId; }
            // As with the laboratory id, BrandName is not refreshed here.
            set { if (brandId == value) return; brandId = value; OnPropertyChanged(PropertyArgs.BrandId); }
        }
        /// <summary>
        /// Computed by the database from BrandId; local assignments are not saved.
        /// </summary>
        string? brandName;
        /// <summary>Computed-представление BrandId.Name.</summary>
        [Display(Name = "Марка")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(BrandId), "Name")]
        public string? BrandName
        {
            get { return brandName; }
            set { if (string.Equals(brandName, value, StringComparison.Ordinal)) return; brandName = value; OnPropertyChanged(PropertyArgs.BrandName); }
        }
        int modelId;
        /// <summary>Модель автомобиля.</summary>
        [Display(Name = "Модель #")]
        [Required]
        [Source(typeof(VehicleModelModel), "Id", "Name")]
        [ColumnInvisible(true)]
        public int ModelId
        {
            get { return modelId; }
            // ModelName is left as is until it is reloaded.
            set { if (modelId == value) return; modelId = value; OnPropertyChanged(PropertyArgs.ModelId); }
        }
        /// <summary>
        /// Computed by the database from ModelId; local assignments are not saved.
        /// </summary>
        string? modelName;
        /// <summary>Computed-представление ModelId.Name.</summary>
        [Display(Name = "Модель")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(ModelId), "Name")]
        public string? ModelName
        {
            get { return modelName; }
            set { if (string.Equals(modelName, value, StringComparison.Ordinal)) return; modelName = value; OnPropertyChanged(PropertyArgs.ModelName); }
        }
        int frameId;
        /// <summary>Кузов автомобиля.</summary>
        [Display(Name = "Кузов #")]
        [Required]
        [Source(typeof(VehicleFrameModel), "Id", "Name")]
        [ColumnInvisible(true)]
        public int FrameId
        {
            get { return frameId; }
            // FrameName is left as is until it is reloaded.
            set { if (frameId == value) return; frameId = value; OnPropertyChanged(PropertyArgs.FrameId); }
        }
        /// <summary>
        /// Computed by the database from FrameId; local assignments are not saved.
        /// </summary>
        string? frameName;
        /// <summary>Computed-представление FrameId.Name.</summary>
        [Display(Name = "Кузов")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(FrameId), "Name")]
        public string? FrameName
        {
            get { return frameName; }
            set { if (string.Equals(frameName, value, StringComparison.Ordinal)) return; frameName = value; OnPropertyChanged(PropertyArgs.FrameName); }
        }
        int configId;
        /// <summary>Исполнение автомобиля.</summary>
        [Display(Name = "Исполнение #")]
        [Required]
        [Source(typeof(VehicleConfigModel), "Id", "Name")]
        [ColumnInvisible(true)]
        public int ConfigId
        {
            get { return configId; }
            // ConfigName is left as is until it is reloaded.
            set { if (configId == value) return; configId = value; OnPropertyChanged(PropertyArgs.ConfigId); }
        }
        /// <summary>
        /// Computed by the database from ConfigId; local assignments are not saved.
        /// </summary>
        string? configName;
        /// <summary>Computed-представление ConfigId.Name.</summary>
        [Display(Name = "Исполнение")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(ConfigId), "Name")]
        public string? ConfigName
        {
            get { return configName; }
            set { if (string.Equals(configName, value, StringComparison.Ordinal)) return; configName = value; OnPropertyChanged(PropertyArgs.ConfigName); }
        }
        /// <summary>
        /// Nullable so a new document can exist with no drive type chosen; Required then fails
        /// validation while the value is null.
        /// </summary>
        DriveType? driveType;
        /// <summary>Тип привода.</summary>
        [Display(Name = "Тип привода")]
        [Required]
        public DriveType? DriveType
        {
            get { return driveType; }
            // Nullable.Equals treats null and null as equal, so only a move between null and a
            // value, or between two different values, notifies.
            set { if (Nullable.Equals(driveType, value)) return; driveType = value; OnPropertyChanged(PropertyArgs.DriveType); }
        }
        /// <summary>
        /// Nullable for the same reason as DriveType, with Required rejecting null on validation.
        /// </summary>
        TransmissionType? transmissionType;
        /// <summary>Тип коробки передач.</summary>
        [Display(Name = "Тип КПП")]
        [Required]
        public TransmissionType? TransmissionType
        {
            get { return transmissionType; }
            set { if (Nullable.Equals(transmissionType, value)) return; transmissionType = value; OnPropertyChanged(PropertyArgs.TransmissionType); }
        }
        /// <summary>
        /// Browsable(false) keeps it out of property grids; the DisplayFormat shows only day, month
        /// and four-digit year and drops the time.
        /// </summary>
        DateTime? createdIndex;
        /// <summary>Вычисляемое поле индекса БД. На клиенте не отображается.</summary>
        [Display(Name = "Дата (индекс)")]
        [Browsable(false)]
        [ReadOnly(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
        public DateTime? CreatedIndex
        {
            get { return createdIndex; }
            // Same nullable comparison as the enum properties: clearing a set value notifies once.
            set { if (Nullable.Equals(createdIndex, value)) return; createdIndex = value; OnPropertyChanged(PropertyArgs.CreatedIndex); }
        }
        /// <summary>
        /// Document name computed by the database and hidden from both the property and column
        /// views, so it is only read.
        /// </summary>
        string? name;
        /// <summary>Computed-имя документа.</summary>
        [Display(Name = "Наименование")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [ColumnInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string? Name
        {
            get { return name; }
            set { if (string.Equals(name, value, StringComparison.Ordinal)) return; name = value; OnPropertyChanged(PropertyArgs.Name); }
        }
        /// <summary>
        /// Optional text of up to 500 characters; null and empty values pass validation.
        /// </summary>
        string? comments;
        /// <summary>Комментарий.</summary>
        [Display(Name = "Комментарий")]
        [StringLength(500)]
        public string? Comments
        {
            get { return comments; }
            // Ordinal comparison here too, so whitespace or case edits notify.
            set { if (string.Equals(comments, value, StringComparison.Ordinal)) return; comments = value; OnPropertyChanged(PropertyArgs.Comments); }
        }
    }
}
