/*
 * Describes one broker row: the customer it belongs to, the trusted person's full and short names,
 * a validity period from Start to an optional Expired, and an email. CustomerName and Name are
 * marked database-computed, read-only and hidden from the property editor, so their values come
 * from the store rather than from user input. Each setter raises PropertyChanged only on an actual
 * change, through BaseModel.
 */
using ExpertModels.Attributes;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;


namespace ExpertModels
{
    /// <summary>
    /// Модель - брокер
    /// </summary>
    [Display(Name = "Брокеры")]
    [Table("brokers")]
    [MenuPath("RefMenu", 999)]
    [UseView]
    public class BrokerModel : BaseModel
    {
		/// <summary>
		/// The Source attribute receives the CustomerModel type and the strings "Id" and "Name",
		/// since nameof yields only the bare member name.
		/// </summary>
		private int customerId;
        [Display(Name = "Контрагент #")]
		[Required]
		[Source(typeof(CustomerModel), nameof(Id), nameof(Name))]
		[ColumnInvisible(true)]
		public int CustomerId
        {
			get => customerId;
            set
            {
                if (customerId == value) return;
                customerId = value;
                OnPropertyChanged();
            }
        }

		private string? customerName;
		[Display(Name = "Контрагент")]
        [ReadOnly(true)]
		[PropertyInvisible(true)]
		[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
		public string? CustomerName
        {
			get => customerName;
            set
            {
                if (string.Equals(customerName, value, StringComparison.Ordinal)) return;
                customerName = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The type is nullable, but Required makes validation reject null, empty and
        /// whitespace-only text; StringLength caps it at 300 characters.
        /// </summary>
        private string? personNameFull;
        
        [Display(Name = "ФИО доверенного лица (полностью)")]
        [Required]
        [StringLength(300)]
        public string? PersonNameFull
        {
            get => personNameFull;
            set
            {
                if (string.Equals(personNameFull, value, StringComparison.Ordinal)) return;
                personNameFull = value;
                OnPropertyChanged();
            }
        }

        private string? personNameShort;
        [Display(Name = "ФИО доверенного лица (сокращено)")]
        [Required]
        [StringLength(300)]
        public string? PersonNameShort
        {
            get => personNameShort;
            set
            {
                if (string.Equals(personNameShort, value, StringComparison.Ordinal)) return;
                personNameShort = value;
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// DefaultValueName receives the string "Now" through nameof; the field itself starts as
		/// default(DateTime) until a value is assigned.
		/// </summary>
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
		/// <summary>
		/// Null is accepted, and this class does not compare Expired against Start.
		/// </summary>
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

        private string? name;
        [Display(Name = "Наименование")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [ColumnInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string? Name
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
        /// Only the length is validated here, up to 500 characters; null passes because the
        /// property is not Required.
        /// </summary>
        private string? email;
        [Display(Name = "Email")]
        [StringLength(500)]
        public string? Email
        {
            get => email;
            set
            {
                if (string.Equals(email, value, StringComparison.Ordinal)) return;
                email = value;
                OnPropertyChanged();
            }
        }

	}
}
