/*
 * Bank record with name, BIK, correspondent account and address, each carrying a Russian display
 * label for forms.
 */
using System.ComponentModel.DataAnnotations;
using ExpertModels;

namespace Expert.Models
{
    [Display(Name = "Банк")]
    public class BankModel : BaseModel
	{
		[Display(Name = "Наименование")]
		public string Name { get; set; }

		[Display(Name = "БИК")]
		public string Bik { get; set; }

		[Display(Name = "Корр.счет")]
		public string Account { get; set; }

		[Display(Name = "Адрес")]
		public string Address { get; set; }
	}
}
