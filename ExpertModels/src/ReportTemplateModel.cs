using ExpertModels.Attributes;
using ExpertModels.Laboratory;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels
{
    /// <summary>
    /// Шаблоны печатных форм
    /// </summary>
    [Display(Name = "Шаблоны печатных форм")]
    [Table("report_templates")]
    [Policy("LaboratoryId", "LaboratoryPolicy")]
    [MenuPath("MetrologyMenu", 500, true, "Шаблоны печатных форм")]
    [UseView]
    public class ReportTemplateModel : BaseModel
    {
        /// <summary>
        /// Лаборатория
        /// </summary>
        [Display(Name = "Лаборатория #")]
        [Required]
        [Source(typeof(LaboratoryModel), nameof(LaboratoryModel.Id), nameof(LaboratoryModel.Name))]
        [ColumnInvisible(true)]
        [DefaultValueName(nameof(LaboratoryId))]
        public int LaboratoryId { get; set; }
        /// <summary>
        /// Лаборатория
        /// </summary>
        [Display(Name = "Лаборатория")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(LaboratoryId), nameof(LaboratoryModel.Name))]
        public string LaboratoryName { get; set; }
        /// <summary>
        /// Адрес лаборатории
        /// </summary>
        [Display(Name = "Адрес лаборатории #")]
        [Source(typeof(LaboratoryAddressModel), nameof(LaboratoryAddressModel.Id), nameof(LaboratoryAddressModel.Name))]
        [ColumnInvisible(true)]
        public int? LaboratoryAddressId { get; set; }
        /// <summary>
        /// Адрес лаборатории
        /// </summary>
        [Display(Name = "Адрес лаборатории")]
        [ReadOnly(true)]
        [PropertyInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(LaboratoryAddressId), nameof(LaboratoryAddressModel.Name))]
        public string LaboratoryAddressName { get; set; }
        /// <summary>
        /// Наименование
        /// </summary>
        [Display(Name = "Наименование")]
        [Required]
        [StringLength(300)]
        public string Name { get; set; }
        /// <summary>
        /// Начало действия
        /// </summary>
        [Display(Name = "Действует с")]
        [Required]
        public DateTime Start { get; set; } = DateTime.Today;
        /// <summary>
        /// Окончание действия
        /// </summary>
        [Display(Name = "Действует по")]
        public DateTime? Expired { get; set; }
        /// <summary>
        /// Действует
        /// </summary>
        [Display(Name = "Действует")]
        public bool IsActive { get; set; } = true;
        /// <summary>
        /// Примечание
        /// </summary>
        [Display(Name = "Примечание")]
        public string Note { get; set; }
    }
}
