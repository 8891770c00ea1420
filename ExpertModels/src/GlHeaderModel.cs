using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels
{
    /// <summary>
    /// Заголовки документов
    /// </summary>
    [Display(Name = "Заголовки документов")]
    [Table("gl_headers")]
    public class GlHeaderModel : BaseModel
    {
        /// <summary>
        /// Объект
        /// </summary>
        [Display(Name = "Таблица")]
        [Required]
        public string SourceName { get; set; }
        /// <summary>
        /// Together with SourceName, this identifies the row in the named table that the header
        /// belongs to.
        /// </summary>
        [Display(Name = "Идентификатор")]
        [Required]
        public int SourceId { get; set; }
        /// <summary>
        /// Name shown for the header where it is a source: table and row id
        /// </summary>
        [NotMapped]
        public string Name => $"{SourceName} #{SourceId}";
    }
}
