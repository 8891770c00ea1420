using ExpertModels.Attributes;
using ExpertModels.Interfaces;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels
{
    /// <summary>
    /// История изменений
    /// </summary>
    [Display(Name = "История изменений")]
    [Table("logs")]
    [MenuPath("SettingsMenu", 999, false, null, MenuFormType.List, [3, 9])]
    public class LogModel : BaseModel, ICreatedIndexModel
    {
        /// <summary>
        /// Операция
        /// </summary>
        [Display(Name = "Операция")]
        [Required]
        [EnumDataType(typeof(LogOperationType))]
        public LogOperationType Operation { get; set; }
        /// <summary>
        /// Объект лога
        /// </summary>
        [Display(Name = "Объект")]
        [Required]
        [StringLength(128)]
        public string Source { get; set; }
        /// <summary>
        /// Идентификатор объекта
        /// </summary>
        [Display(Name = "Идентификатор объекта")]
        [Required]
        public int SourceId { get; set; }
        /// <summary>
        /// Данные лога
        /// </summary>
        [Display(Name = "Данные")]
        [Required]
        public string Data { get; set; }
        /// <summary>
        /// Дата создания
        /// </summary>
        [Display(Name = "Дата")]
        [Browsable(false)]
        [ReadOnly(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
        public DateTime? CreatedIndex { get; set; }
    }
}
