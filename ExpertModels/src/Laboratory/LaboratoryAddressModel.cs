/*
 * Describes one address of a laboratory, mapped to the laboratories_address table. Each address
 * has a required owning laboratory, a required name and up to three address lines for documents,
 * of which only the first is required. LaboratoryId points at LaboratoryModel through Source, and
 * LaboratoryName is a read-only, database-computed copy of that laboratory's name. Each setter
 * returns early on an unchanged value, so OnPropertyChanged is raised only on real edits.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Laboratory
{
    [Display(Name = "Адреса лабораторий")]
    [Table("laboratories_address")]
    [UseView]
    [MenuPath("RefMenu|Лаборатории")]
    [Policy("LaboratoryId", "LaboratoryPolicy")]
    public class LaboratoryAddressModel : BaseModel
    {
        /// <summary>
        /// Source names LaboratoryModel, with Id as the stored value and Name as the text.
        /// DefaultValueName and the class Policy both refer to this property by the literal string
        /// LaboratoryId, so a rename must update both.
        /// </summary>
        [Display(Name = "Лаборатория #")]
        [Required]
        [Source(typeof(LaboratoryModel), "Id", "Name")]
        [ColumnInvisible]
        [DefaultValueName("LaboratoryId")]
        public int LaboratoryId
        {
            get { return _laboratory_id; }
            set { if (_laboratory_id == value) return; _laboratory_id = value; OnPropertyChanged(nameof(LaboratoryId)); }
        }
        private int _laboratory_id;

        /// <summary>
        /// nameof(Name) resolves to this class's own Name property, but only the string "Name" is
        /// passed. That string matches the member given to Source on LaboratoryId.
        /// </summary>
        [Display(Name = "Лаборатория")]
        [ReadOnly(true)]
        [PropertyInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(LaboratoryId), nameof(Name))]
        public string? LaboratoryName
        {
            get { return _laboratory_name; }
            set { if (string.Equals(_laboratory_name, value, StringComparison.Ordinal)) return; _laboratory_name = value; OnPropertyChanged(nameof(LaboratoryName)); }
        }
        private string? _laboratory_name;

        /// <summary>
        /// StringLength(300) lets null through, but Required rejects null, empty and
        /// whitespace-only text. A valid name is therefore 1 to 300 characters and not all
        /// whitespace, so a 301-character name fails.
        /// </summary>
        [Display(Name = "Наименование")]
        [StringLength(300), Required]
        public string? Name
        {
            get { return _name; }
            set { if (string.Equals(_name, value, StringComparison.Ordinal)) return; _name = value; OnPropertyChanged(nameof(Name)); }
        }
        private string? _name;

        /// <summary>
        /// Address1 is required but has no length limit. Address2 and Address3 carry neither
        /// attribute, so either may be null.
        /// </summary>
        [Display(Name = "Адрес для документов 1")]
        [Required]
        public string? Address1
        {
            get { return _address1; }
            set { if (string.Equals(_address1, value, StringComparison.Ordinal)) return; _address1 = value; OnPropertyChanged(nameof(Address1)); }
        }
        private string? _address1;

        [Display(Name = "Адрес для документов 2")]
        public string? Address2
        {
            get { return _address2; }
            set { if (string.Equals(_address2, value, StringComparison.Ordinal)) return; _address2 = value; OnPropertyChanged(nameof(Address2)); }
        }
        private string? _address2;

        [Display(Name = "Адрес для документов 3")]
        public string? Address3
        {
            get { return _address3; }
            set { if (string.Equals(_address3, value, StringComparison.Ordinal)) return; _address3 = value; OnPropertyChanged(nameof(Address3)); }
        }
        private string? _address3;
    }
}
