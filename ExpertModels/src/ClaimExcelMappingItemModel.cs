/*
 * Holds one mapping entry: a column index, a row index, a header caption and a property name, with
 * an optional link to a mapping set through ClaimExcelMappingId. Each setter stores its value and
 * raises PropertyChanged only when the value actually changes.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;
using ExpertModels.Attributes;

namespace ExpertModels
{
    [Display(Name = "Соответствия")]
    [Table("claims_excel_mappings_items")]
    public class ClaimExcelMappingItemModel : BaseModel
    {
		/// <summary>
		/// No Range attribute is applied, so any int passes validation, negative values included.
		/// </summary>
		private int columnIndex;
		[Display(Name ="№ п.п. колонки")]
		[Required]
        public int ColumnIndex
        {
			get => columnIndex;
            set
            {
                if (columnIndex == value) return;
                columnIndex = value;
                OnPropertyChanged();
            }
        }
		private int rowIndex;
		[Display(Name ="№ п.п. строки")]
		[Required]
        public int RowIndex
        {
			get => rowIndex;
            set
            {
                if (rowIndex == value) return;
                rowIndex = value;
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// HeaderName and PropertyName are each limited to 100 characters, and Required rejects
		/// blank text in both.
		/// </summary>
		private string headerName;
		[Display(Name ="Заголовок")]
		[StringLength(100)]
		[Required]
        public string HeaderName
        {
			get => headerName;
            set
            {
                if (string.Equals(headerName, value, StringComparison.Ordinal)) return;
                headerName = value;
                OnPropertyChanged();
            }
        }
		private string propertyName;
		[Display(Name ="Свойство")]
		[StringLength(100)]
		[Required]
        public string PropertyName
        {
			get => propertyName;
            set
            {
                if (string.Equals(propertyName, value, StringComparison.Ordinal)) return;
                propertyName = value;
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// Nullable, so an item may exist without a set; the Source attribute receives
		/// ClaimExcelMappingModel and the strings "Id" and "Name".
		/// </summary>
		private int? claimExcelMappingId;
		[Display(Name = "Набор #")]
		[Source(typeof(ClaimExcelMappingModel), nameof(Id), nameof(ClaimExcelMappingModel.Name))]
		public int? ClaimExcelMappingId
        {
			get => claimExcelMappingId;
            set
            {
                if (Nullable.Equals(claimExcelMappingId, value)) return;
                claimExcelMappingId = value;
                OnPropertyChanged();
            }
        }

    }
}
