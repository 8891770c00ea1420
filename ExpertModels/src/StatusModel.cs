using ExpertModels.Attributes;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels
{
    /// <summary>
    /// Статусы
    /// </summary>
    [Display(Name = "Статусы")]
    [Table("statuses")]
    [MenuPath("SettingsMenu", 999, formType: MenuFormType.List, readRoleIds: [3, 9])]
    public class StatusModel : BaseModel
    {
        /// <summary>
        /// Наименование
        /// </summary>
        [Display(Name = "Наименование")]
        [StringLength(300)]
        [Required]
        public string Name { get; set; }
        /// <summary>
        /// Вид
        /// </summary>
        [Display(Name = "Вид")]
        [Required]
        [EnumDataType(typeof(StatusType))]
        public StatusType Type { get; set; }

    }
}
