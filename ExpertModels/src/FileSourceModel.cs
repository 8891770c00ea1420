using ExpertModels.Attributes;
using ExpertModels.Interfaces;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels
{
    /// <summary>
    /// Объекты к которым прикреплены файлы
    /// </summary>
    [Table("files_sources")]
    [Display(Name = "Объекты с файлами")]
    public class FileSourceModel : BaseModel
    {
        /// <summary>
        /// Объект
        /// </summary>
        [Display(Name = "Наименование объекта")]
        [StringLength(255)]
        [Required]
        public string Source { get; set; }
        /// <summary>
        /// Идентификатор объекта
        /// </summary>
        [Display(Name = "Идентификатор объекта")]
        [Required]
        public int SourceId { get; set; }
        /// <summary>
        /// Файл
        /// </summary>
        [Display(Name = "Файл #")]
        [Source(typeof(FileModel), nameof(FileModel.Id), "Name")]
        [Required]
        public int FileId { get; set; }
    }
}
