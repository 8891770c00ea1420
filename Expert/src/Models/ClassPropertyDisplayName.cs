using System.ComponentModel.DataAnnotations;
using ExpertModels;

namespace Expert.Models
{
    /// <summary>
    /// Путь к свойству модели документа ("DocX|Field|SubField") и его читаемое наименование.
    /// </summary>
    public class ClassPropertyDisplayName : BaseModel
    {
        [Display(Name = "Путь")]
        public string ClassProperty { get; set; }

        [Display(Name = "Наименование")]
        public string DisplayName { get; set; }
    }
}
