/*
 * Defines a laboratory record in the laboratories table, holding its short and full names, its
 * accreditation register number, phone and email, and a required link to a customer through
 * CustomerId. LaboratoryAddressModel and LaboratoryBrokerModel point at this type through Source
 * on their LaboratoryId, taking its Id and Name. The Policy attribute keys LaboratoryPolicy on Id
 * here, while those two models key the same policy name on LaboratoryId. Setters return early on
 * equal values, so OnPropertyChanged is raised only on a change.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Laboratory
{
    [Display(Name = "Лаборатории")]
    [Table("laboratories")]
    [UseView]
    [MenuPath("RefMenu|Лаборатории")]
    [Policy("Id", "LaboratoryPolicy")]
    public class LaboratoryModel : BaseModel
    {
        /// <summary>
        /// Required together with StringLength(500) allows 1 to 500 characters that are not all
        /// whitespace. This is the text that the address and broker models read through their
        /// Source attributes.
        /// </summary>
        [Display(Name = "Наименование")]
        [StringLength(500), Required]
        public string? Name
        {
            get { return _name; }
            set { if (string.Equals(_name, value, StringComparison.Ordinal)) return; _name = value; OnPropertyChanged(nameof(Name)); }
        }
        private string? _name;

        /// <summary>
        /// Source points at the Id and Name of CustomerModel. CustomerName below is
        /// database-computed but carries no RefSource, unlike the laboratory name fields in the
        /// address and broker models.
        /// </summary>
        [Display(Name = "Контрагент #")]
        [Source(typeof(CustomerModel), "Id", "Name")]
        [ColumnInvisible]
        [Required]
        public int CustomerId
        {
            get { return _customer_id; }
            set { if (_customer_id == value) return; _customer_id = value; OnPropertyChanged(nameof(CustomerId)); }
        }
        private int _customer_id;

        [Display(Name = "Контрагент")]
        [ReadOnly(true)]
        [PropertyInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string? CustomerName
        {
            get { return _customer_name; }
            set { if (string.Equals(_customer_name, value, StringComparison.Ordinal)) return; _customer_name = value; OnPropertyChanged(nameof(CustomerName)); }
        }
        private string? _customer_name;

        /// <summary>
        /// FullName, LicenseNo, Phone and Email are optional, because StringLength accepts null and
        /// fails only on longer text. For example, a 501-character FullName fails, and so does a
        /// 201-character LicenseNo.
        /// </summary>
        [Display(Name = "Полное наименование")]
        [StringLength(500)]
        public string? FullName
        {
            get { return _full_name; }
            set { if (string.Equals(_full_name, value, StringComparison.Ordinal)) return; _full_name = value; OnPropertyChanged(nameof(FullName)); }
        }
        private string? _full_name;

        [Display(Name = "Номер записи об аккредитации в реестре аккредитованных лиц")]
        [StringLength(200)]
        public string? LicenseNo
        {
            get { return _license_no; }
            set { if (string.Equals(_license_no, value, StringComparison.Ordinal)) return; _license_no = value; OnPropertyChanged(nameof(LicenseNo)); }
        }
        private string? _license_no;

        [Display(Name = "Телефон")]
        [StringLength(500)]
        public string? Phone
        {
            get { return _phone; }
            set { if (string.Equals(_phone, value, StringComparison.Ordinal)) return; _phone = value; OnPropertyChanged(nameof(Phone)); }
        }
        private string? _phone;

        /// <summary>
        /// Only a 500-character limit is declared for Email, so anything of that length or shorter
        /// passes the declared attributes.
        /// </summary>
        [Display(Name = "Email")]
        [StringLength(500)]
        public string? Email
        {
            get { return _email; }
            set { if (string.Equals(_email, value, StringComparison.Ordinal)) return; _email = value; OnPropertyChanged(nameof(Email)); }
        }
        private string? _email;
    }
}
