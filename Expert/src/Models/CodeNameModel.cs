using System.ComponentModel.DataAnnotations;

namespace Expert.Models
{
    /// <summary>
    /// Элемент выбора: идентификатор, код и наименование.
    /// </summary>
    public class CodeNameModel
    {
        public int Id { get; set; }

        [Display(Name = "Код")]
        public string Code { get; set; }

        [Display(Name = "Наименование")]
        public string Name { get; set; }
    }
}
