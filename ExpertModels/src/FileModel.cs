using ExpertModels.Interfaces;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels
{
    /// <summary>
    /// Файлы
    /// </summary>
    [Display(Name = "Файлы")]
    [Table("files")]
    public class FileModel : BaseModel
    {
        /// <summary>
        /// Вид
        /// </summary>
        [Display(Name = "Вид")]
        [EnumDataType(typeof(FileType))]
        [Required]
        public FileType Type { get; set; }
        /// <summary>
        /// Имя файла
        /// </summary>
        [Display(Name = "Имя файла")]
        [StringLength(500)]
        [Required]
        public string Filename { get; set; }
        /// <summary>
        /// Тип файла
        /// </summary>
        [Display(Name = "Тип файла")]
        [StringLength(300)]
        [Required]
        public string MimeType { get; set; }
        /// <summary>
        /// Данные
        /// </summary>
        [Display(Name = "Данные")]
        [Browsable(false)]
        [Editable(false)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public byte[] Data { get; set; }
        /// <summary>
        /// Name shown for the file where it is a source (the file name)
        /// </summary>
        [NotMapped]
        [ColumnInvisible(true)]
        [PropertyInvisible(true)]
        public string Name => Filename;
    }
}
