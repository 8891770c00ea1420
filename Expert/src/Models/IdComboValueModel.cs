/*
 * A plain data holder with no logic; each Display attribute supplies a caption for one of its
 * three values.
 */
using System.ComponentModel.DataAnnotations;

namespace Expert.Models
{
    /// <summary>
    /// Вариант выбора реквизита (элемент JSON ParameterComboValues).
    /// </summary>
    public class IdComboValueModel
    {
        [Display(Name = "#")]
        public int Id { get; set; }

        [Display(Name = "Значение")]
        public string Name { get; set; }

        /// <summary>
        /// Only a flag; nothing in this class hides or filters archived options.
        /// </summary>
        [Display(Name = "Архив")]
        public bool IsArchive { get; set; }
    }
}
