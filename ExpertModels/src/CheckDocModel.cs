/*
 * Defines a check tied to one kind of document: its name, document type, an optional laboratory
 * address, a validity period, an active flag, a sort code and an expression string.
 * LaboratoryAddressName and VersionSeq are marked database-computed, read-only and hidden, so the
 * store fills them. LaboratoryAddressId is the editable link. Setters use the shared
 * compare-then-notify pattern from BaseModel.
 */
using ExpertModels.Attributes;
using ExpertModels.Laboratory;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;

namespace ExpertModels
{
	/// <summary>
	/// Модель концепции проверки для документов
	/// </summary>
	[Display(Name = "Проверки для документов")]
	[Table("check_docs")]
    [MenuPath("RefMenu", 999)]
    [UseView]
    public class CheckDocModel : BaseModel
    {
        private string name;
		[Display(Name = "Наименование")]
		[Required]
		[StringLength(300)]
		public string Name
        {
            get => name;
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal)) return;
                name = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Required alone never fails for an enum value; EnumDataType adds a check that rejects a
        /// number that is not one of CheckDocType's declared members.
        /// </summary>
        private CheckDocType docType;
		[Display(Name = "Вид документа")]
		[Required]
		[EnumDataType(typeof(CheckDocType))]
		public CheckDocType DocType
        {
            get => docType;
            set
            {
                if (docType == value) return;
                docType = value;
                OnPropertyChanged();
            }
        }
		/// <summary>
		/// Nullable, so a check need not have an address; the Source attribute receives
		/// LaboratoryAddressModel and the strings "Id" and "Name".
		/// </summary>
		private int? laboratoryAddressId;
		[Display(Name = "Адрес лаборатории #")]
		[Source(typeof(LaboratoryAddressModel), nameof(Id), nameof(Name))]
		[ColumnInvisible(true)]
		[DefaultValueName(nameof(LaboratoryAddressId))]
		public int? LaboratoryAddressId
        {
			get => laboratoryAddressId;
            set
            {
                if (Nullable.Equals(laboratoryAddressId, value)) return;
				laboratoryAddressId = value;
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// Computed and hidden from the editor; RefSource is given the strings
		/// "LaboratoryAddressId" and "Name".
		/// </summary>
		private string? laboratoryAddressName;
		[Display(Name = "Адрес лаборатории")]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		[RefSource(nameof(LaboratoryAddressId), nameof(LaboratoryAddressModel.Name))]
		public string? LaboratoryAddressName
        {
			get => laboratoryAddressName;
            set
            {
                if (string.Equals(laboratoryAddressName, value, StringComparison.Ordinal)) return;
				laboratoryAddressName = value;
                OnPropertyChanged();
            }
        }

        private DateTime start;
        [Display(Name = "Дата начала действия")]
        [DefaultValueName(nameof(DateTime.Now))]
        [Required]
        public DateTime Start
        {
            get => start;
            set
            {
                if (DateTime.Equals(start, value)) return;
                start = value;
                OnPropertyChanged();
            }
        }
        private DateTime? expired;
        [Display(Name = "Дата окончания действия")]
        public DateTime? Expired
        {
            get => expired;
            set
            {
                if (Nullable.Equals(expired, value)) return;
                expired = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// IsActive is stored apart from Start and Expired, and nothing in this class derives it
        /// from those dates.
        /// </summary>
        private bool isActive;
        [Display(Name = "Действует")]
        [Required]

        public bool IsActive
        {
            get => isActive;
            set
            {
                if (isActive == value) return;
                isActive = value;
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// The 999 initializer writes straight to the field, so a new instance starts with Sort 999
		/// without raising PropertyChanged.
		/// </summary>
		private int sort = 999;
		[Display(Name ="Код сортировки")]
		[Required]
        public int Sort
        {
			get => sort;
            set
            {
                if (sort == value) return;
                sort = value;
                OnPropertyChanged();
            }
        }
		/// <summary>
		/// Required rejects null, empty and whitespace-only text; unlike Name, no length limit is
		/// declared.
		/// </summary>
		private string expression;
		[Display(Name ="Выражение (для вычисляемого)")]
		[Required]
        public string Expression
        {
			get => expression;
            set
            {
                if (string.Equals(expression, value, StringComparison.Ordinal)) return;
                expression = value;
                OnPropertyChanged();
            }
        }



        /// <summary>
        /// Marked database-computed and hidden; values read back from the store still go through
        /// this setter and raise PropertyChanged like any other property.
        /// </summary>
        private int versionSeq;
        [Display(Name = "Версия")]
        [ReadOnly(true)]
        [ColumnInvisible(true)]
        [PropertyInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public int VersionSeq
        {
            get => versionSeq;
            set
            {
                if (this.versionSeq == value) return;
                versionSeq = value;
                OnPropertyChanged();
            }
        }
    }
}
