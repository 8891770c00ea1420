/*
 * Maps one row of the gauge_owners table. It links a piece of equipment (GaugeId) to an owner, an
 * ownership type, an optional contract and an optional header. Each of these ids, except the
 * header's, is paired with a Name property that is declared as computed by the database and is
 * read-only in the UI. The row also holds the date it takes effect, a temporary flag, an optional
 * planned return date and a note. Every setter compares the new value with the field first and
 * calls OnPropertyChanged only when it differs, so assigning an equal value raises nothing.
 */
using ExpertModels.Attributes;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels.Laboratory
{
    [Display(Name = "Регистр владения оборудованием")]
    [Table("gauge_owners")]
    [UseView]
    [Register]
    [MenuPath("MetrologyMenu|Регистры#30,false", 30, false, "Владение")]
    public class GaugeOwnerModel : BaseModel
    {
        /// <summary>
        /// Nullable, so an ownership row can exist with no header. The int? comparison treats two
        /// nulls as equal, so assigning null over null returns early.
        /// </summary>
        private int? headerId;
        [Display(Name = "Заголовок документа #")]
        [Source(typeof(GlHeaderModel), "Id", "Name")]
        [ColumnInvisible(true)]
        [PropertyInvisible(true)]
        public int? HeaderId { get => headerId; set { if (headerId == value) return; headerId = value; OnPropertyChanged(nameof(HeaderId)); } }

        /// <summary>
        /// A non-nullable int always has a value, so [Required] cannot reject it; an unassigned id
        /// is 0 and still passes validation.
        /// </summary>
        private int gaugeId;
        [Display(Name = "Оборудование #")]
        [Required]
        [Source(typeof(GaugeModel), "Id", "Name")]
        [ColumnInvisible(true)]
        public int GaugeId { get => gaugeId; set { if (gaugeId == value) return; gaugeId = value; OnPropertyChanged(nameof(GaugeId)); } }

        /// <summary>
        /// Declared as computed by the database, so the name comes from the referenced gauge rather
        /// than from user input. RefSource refers to GaugeId through nameof, so renaming that
        /// property updates the link or fails to compile. The setter stays public so loaded values
        /// can still be assigned and raise change notification.
        /// </summary>
        private string gaugeName;
        [Display(Name = "Оборудование")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(GaugeId), "Name")]
        public string GaugeName { get => gaugeName; set { if (gaugeName == value) return; gaugeName = value; OnPropertyChanged(nameof(GaugeName)); } }

        /// <summary>
        /// Computed and read-only like the name fields, but it has no Source or RefSource pairing
        /// in this class, so nothing here ties it to another id property.
        /// </summary>
        private int laboratoryAddressId;
        [Display(Name = "Адрес лаборатории #")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [ColumnInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public int LaboratoryAddressId { get => laboratoryAddressId; set { if (laboratoryAddressId == value) return; laboratoryAddressId = value; OnPropertyChanged(nameof(LaboratoryAddressId)); } }

        /// <summary>
        /// The dd.MM.yyyy format shows only a two-digit day, a two-digit month and a four-digit
        /// year, so any time-of-day part is stored but not displayed.
        /// </summary>
        private DateTime period;
        [Display(Name = "Действует с")]
        [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
        [Required]
        public DateTime Period { get => period; set { if (period == value) return; period = value; OnPropertyChanged(nameof(Period)); } }

        private int ownerId;
        [Display(Name = "Владелец #")]
        [Required]
        [Source(typeof(CustomerModel), "Id", "Name")]
        [ColumnInvisible(true)]
        public int OwnerId { get => ownerId; set { if (ownerId == value) return; ownerId = value; OnPropertyChanged(nameof(OwnerId)); } }

        /// <summary>
        /// Filled from the row referenced by OwnerId, in the same way as GaugeName.
        /// </summary>
        private string ownerName;
        [Display(Name = "Владелец")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(OwnerId), "Name")]
        public string OwnerName { get => ownerName;  set { if (ownerName == value) return; ownerName = value; OnPropertyChanged(nameof(OwnerName)); } }

        private int ownershipTypeId;
        [Display(Name = "Вид владения #")]
        [Required]
        [Source(typeof(OwnershipTypeModel), "Id", "Name")]
        [ColumnInvisible(true)]
        public int OwnershipTypeId { get => ownershipTypeId; set { if (ownershipTypeId == value) return; ownershipTypeId = value; OnPropertyChanged(nameof(OwnershipTypeId)); } }

        private string ownershipTypeName;
        [Display(Name = "Вид владения")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(OwnershipTypeId), "Name")]
        public string OwnershipTypeName { get => ownershipTypeName; set { if (ownershipTypeName == value) return; ownershipTypeName = value; OnPropertyChanged(nameof(OwnershipTypeName)); } }

        /// <summary>
        /// The only nullable reference besides HeaderId. A row may have no contract, and then
        /// ContractName has no row to be filled from.
        /// </summary>
        private int? contractId;
        [Display(Name = "Документ-основание #")]
        [Source(typeof(ContractModel), "Id", "Name")]
        [ColumnInvisible(true)]
        public int? ContractId { get => contractId; set { if (contractId == value) return; contractId = value; OnPropertyChanged(nameof(ContractId)); } }

        private string contractName;
        [Display(Name = "Документ-основание")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(ContractId), "Name")]
        public string ContractName { get => contractName; set { if (contractName == value) return; contractName = value; OnPropertyChanged(nameof(ContractName)); } }

        /// <summary>
        /// Required on a bool always passes, because false is a value; an unset flag is simply
        /// false.
        /// </summary>
        private bool isTemporary;
        [Display(Name = "Временное владение")]
        [Required]
        public bool IsTemporary { get => isTemporary; set { if (isTemporary == value) return; isTemporary = value; OnPropertyChanged(nameof(IsTemporary)); } }

        /// <summary>
        /// Nullable and not Required. No check in this class ties it to IsTemporary or orders it
        /// after Period.
        /// </summary>
        private DateTime? returnDate;
        [Display(Name = "Плановый возврат")]
        [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
        public DateTime? ReturnDate { get => returnDate; set { if (returnDate == value) return; returnDate = value; OnPropertyChanged(nameof(ReturnDate)); } }

        /// <summary>
        /// Has no StringLength, so this class puts no limit on the note's length.
        /// </summary>
        private string note;
        [Display(Name = "Примечание")]
        [UseMemo]
        public string Note { get => note; set { if (note == value) return; note = value; OnPropertyChanged(nameof(Note)); } }
    }
}
