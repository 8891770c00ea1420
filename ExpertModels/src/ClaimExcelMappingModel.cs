/*
 * Names a set of mappings in the claims_excel_mappings table, with a type and a long key string.
 * ClaimExcelMappingItemModel refers to this type by its Id through its Source attribute. Setters
 * store and notify only on an actual change.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;
using ExpertModels.Attributes;

namespace ExpertModels
{
    [Display(Name = "Наборы соответствий")]
    [Table("claims_excel_mappings")]
    public class ClaimExcelMappingModel : BaseModel
    {
		private string name;
		[Display(Name ="Наименование")]
		[StringLength(300)]
		[Required]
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

		private ClaimExcelMappingType type;
		[Display(Name ="Тип")]
		[Required]
        public ClaimExcelMappingType Type
        {
			get => type;
            set
            {
                if (type == value) return;
                type = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Required and capped at 800 characters, far more than Name's 300; it is marked invisible
        /// for both column and property views.
        /// </summary>
        private string headerKey;
        [Display(Name = "Ключ строка")]
        [StringLength(800)]
        [Required]
        [ColumnInvisible(true)]
        [PropertyInvisible(true)]
        public string HeaderKey
        {
            get => headerKey;
            set
            {
                if (string.Equals(headerKey, value, StringComparison.Ordinal)) return;
                headerKey = value;
                OnPropertyChanged();
            }
        }
    }
}
