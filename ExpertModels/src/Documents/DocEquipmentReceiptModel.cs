/*
 * Defines a persisted document record, derived from BaseDocModel and mapped to the
 * doc_equipment_receipts table, that ties one gauge to a laboratory address, a state kind, an
 * owner and an ownership type, with an optional contract, an optional return date, a storage
 * location and a note. Every property follows one pattern: a private backing field, and a setter
 * that returns early when the new value equals the stored one and otherwise stores it and calls
 * NotifyChanged with the property name from nameof. Each foreign-key Id property is paired with a
 * read-only, database-computed Name property whose RefSource points back at that Id.
 */
using ExpertModels.Attributes;
using ExpertModels.Laboratory;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels.Documents
{
    /// <summary>
    /// The class registers two movement models, GaugeStateModel at order 10 and GaugeOwnerModel at
    /// order 20. The Policy attribute names the LaboratoryAddressId property by a plain string
    /// rather than nameof, so renaming that property means changing this string as well.
    /// </summary>
    [MenuPath("MetrologyMenu|Документы по оборудованию#20,true", 10)]
    [Display(Name = "Приём оборудования")]
    [Table("doc_equipment_receipts")]
    [UseView]
    [RegisterMovement(typeof(GaugeStateModel), Caption = "Размещение и состояние", Order = 10)]
    [RegisterMovement(typeof(GaugeOwnerModel), Caption = "Владение", Order = 20)]
    [ExpertModels.Attributes.Policy("LaboratoryAddressId", "LaboratoryAddressPolicy")]
    public class DocEquipmentReceiptModel : BaseDocModel
    {
        /// <summary>
        /// DateTime is a value type, so until a value is assigned the field holds
        /// DateTime.MinValue. The equality check compares the full value, so a change in time of
        /// day alone still notifies, even though the display format shows only day, month and
        /// four-digit year.
        /// </summary>
        [Display(Name = "Дата")]
        [Required]
        [DefaultValueName("Now")]
        [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
        public DateTime Dated { get => m_Dated; set { if (m_Dated == value) return; m_Dated = value; NotifyChanged(nameof(Dated)); } }
        DateTime m_Dated;

        /// <summary>
        /// GaugeId is the stored key and is hidden as a column; an unset int stays 0. Value
        /// equality means that assigning the same id again, for example 5 over 5, raises no
        /// notification.
        /// </summary>
        [Display(Name = "Оборудование #")]
        [ColumnInvisible(true)]
        [Required]
        [Source(typeof(GaugeModel), nameof(GaugeModel.Id), nameof(GaugeModel.Name))]
        public int GaugeId { get => m_GaugeId; set { if (m_GaugeId == value) return; m_GaugeId = value; NotifyChanged(nameof(GaugeId)); } }
        int m_GaugeId;

        /// <summary>
        /// DatabaseGenerated Computed tells Entity Framework that the database supplies this value,
        /// so it is read back rather than written. Changing GaugeId in memory leaves this field
        /// unchanged.
        /// </summary>
        [ReadOnly(true)]
        [Display(Name = "Оборудование")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(GaugeId), nameof(ExpertModels.Laboratory.GaugeModel.Name))]
        [PropertyInvisible(true)]
        public string GaugeName { get => m_GaugeName; set { if (string.Equals(m_GaugeName, value, StringComparison.Ordinal)) return; m_GaugeName = value; NotifyChanged(nameof(GaugeName)); } }
        string m_GaugeName;

        /// <summary>
        /// Unlike the gauge check document, this address is required and editable, and it takes a
        /// default named after the property itself. This is the property that the class-level
        /// Policy string refers to.
        /// </summary>
        [Display(Name = "Адрес лаборатории #")]
        [ColumnInvisible(true)]
        [Required]
        [Source(typeof(LaboratoryAddressModel), nameof(LaboratoryAddressModel.Id), nameof(LaboratoryAddressModel.Name))]
        [DefaultValueName(nameof(LaboratoryAddressId))]
        public int LaboratoryAddressId { get => m_LaboratoryAddressId; set { if (m_LaboratoryAddressId == value) return; m_LaboratoryAddressId = value; NotifyChanged(nameof(LaboratoryAddressId)); } }
        int m_LaboratoryAddressId;

        [ReadOnly(true)]
        [Display(Name = "Адрес лаборатории")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(LaboratoryAddressId), nameof(ExpertModels.Laboratory.LaboratoryAddressModel.Name))]
        [PropertyInvisible(true)]
        public string LaboratoryAddressName { get => m_LaboratoryAddressName; set { if (string.Equals(m_LaboratoryAddressName, value, StringComparison.Ordinal)) return; m_LaboratoryAddressName = value; NotifyChanged(nameof(LaboratoryAddressName)); } }
        string m_LaboratoryAddressName;

        /// <summary>
        /// StateKindId uses the same pairing of key and computed name as GaugeId, here pointing at
        /// GaugeStateKindModel.
        /// </summary>
        [Display(Name = "Состояние #")]
        [ColumnInvisible(true)]
        [Required]
        [Source(typeof(GaugeStateKindModel), nameof(GaugeStateKindModel.Id), nameof(GaugeStateKindModel.Name))]
        public int StateKindId { get => m_StateKindId; set { if (m_StateKindId == value) return; m_StateKindId = value; NotifyChanged(nameof(StateKindId)); } }
        int m_StateKindId;

        [ReadOnly(true)]
        [Display(Name = "Состояние")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(StateKindId), nameof(GaugeStateKindModel.Name))]
        [PropertyInvisible(true)]
        public string StateKindName { get => m_StateKindName; set { if (string.Equals(m_StateKindName, value, StringComparison.Ordinal)) return; m_StateKindName = value; NotifyChanged(nameof(StateKindName)); } }
        string m_StateKindName;

        /// <summary>
        /// InstallLocation is free text capped at 300 characters by StringLength. It carries no
        /// Required attribute, so the model accepts null.
        /// </summary>
        [Display(Name = "Место установки или хранения")]
        [StringLength(300)]
        public string InstallLocation { get => m_InstallLocation; set { if (string.Equals(m_InstallLocation, value, StringComparison.Ordinal)) return; m_InstallLocation = value; NotifyChanged(nameof(InstallLocation)); } }
        string m_InstallLocation;

        /// <summary>
        /// OwnerId and OwnershipTypeId below are both required keys, referencing CustomerModel and
        /// OwnershipTypeModel respectively, each with its own computed name.
        /// </summary>
        [Display(Name = "Владелец #")]
        [ColumnInvisible(true)]
        [Required]
        [Source(typeof(CustomerModel), nameof(CustomerModel.Id), nameof(CustomerModel.Name))]
        public int OwnerId { get => m_OwnerId; set { if (m_OwnerId == value) return; m_OwnerId = value; NotifyChanged(nameof(OwnerId)); } }
        int m_OwnerId;

        [ReadOnly(true)]
        [Display(Name = "Владелец")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(OwnerId), nameof(CustomerModel.Name))]
        [PropertyInvisible(true)]
        public string OwnerName { get => m_OwnerName; set { if (string.Equals(m_OwnerName, value, StringComparison.Ordinal)) return; m_OwnerName = value; NotifyChanged(nameof(OwnerName)); } }
        string m_OwnerName;

        [Display(Name = "Вид владения #")]
        [ColumnInvisible(true)]
        [Required]
        [Source(typeof(OwnershipTypeModel), nameof(OwnershipTypeModel.Id), nameof(OwnershipTypeModel.Name))]
        public int OwnershipTypeId { get => m_OwnershipTypeId; set { if (m_OwnershipTypeId == value) return; m_OwnershipTypeId = value; NotifyChanged(nameof(OwnershipTypeId)); } }
        int m_OwnershipTypeId;

        [ReadOnly(true)]
        [Display(Name = "Вид владения")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(OwnershipTypeId), nameof(OwnershipTypeModel.Name))]
        [PropertyInvisible(true)]
        public string OwnershipTypeName { get => m_OwnershipTypeName; set { if (string.Equals(m_OwnershipTypeName, value, StringComparison.Ordinal)) return; m_OwnershipTypeName = value; NotifyChanged(nameof(OwnershipTypeName)); } }
        string m_OwnershipTypeName;

        /// <summary>
        /// ContractId is the only nullable key and has no Required attribute, so null means no
        /// basis document. Lifted == treats null against null as equal, so that assignment is
        /// skipped, while a change from null to 7 notifies.
        /// </summary>
        [Display(Name = "Документ-основание #")]
        [ColumnInvisible(true)]
        [Source(typeof(ExpertModels.ContractModel), nameof(ExpertModels.ContractModel.Id), nameof(ExpertModels.ContractModel.Name))]
        public int? ContractId { get => m_ContractId; set { if (m_ContractId == value) return; m_ContractId = value; NotifyChanged(nameof(ContractId)); } }
        int? m_ContractId;

        [ReadOnly(true)]
        [Display(Name = "Документ-основание")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(ContractId), nameof(ExpertModels.ContractModel.Name))]
        [PropertyInvisible(true)]
        public string ContractName { get => m_ContractName; set { if (string.Equals(m_ContractName, value, StringComparison.Ordinal)) return; m_ContractName = value; NotifyChanged(nameof(ContractName)); } }
        string m_ContractName;

        /// <summary>
        /// ReturnDate is optional and uses the same lifted nullable comparison as ContractId.
        /// </summary>
        [Display(Name = "Дата возврата")]
        [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
        public DateTime? ReturnDate { get => m_ReturnDate; set { if (m_ReturnDate == value) return; m_ReturnDate = value; NotifyChanged(nameof(ReturnDate)); } }
        DateTime? m_ReturnDate;

        /// <summary>
        /// Note uses UseMemo(0) in place of a StringLength limit, so no length cap is declared
        /// here.
        /// </summary>
        [Display(Name = "Примечание")]
        [UseMemo(0)]
        public string Note { get => m_Note; set { if (string.Equals(m_Note, value, StringComparison.Ordinal)) return; m_Note = value; NotifyChanged(nameof(Note)); } }
        string m_Note;
    }
}
