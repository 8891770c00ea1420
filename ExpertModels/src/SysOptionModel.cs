using ExpertModels.Attributes;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels
{
    /// <summary>
    /// Системные настройки
    /// </summary>
    [Display(Name = "Системные настройки")]
    [Table("sys_options")]
    [MenuPath("SettingsMenu", 999, formType: MenuFormType.Record, readRoleIds: [9])]
    public class SysOptionModel : BaseModel
    {
        /// <summary>
        /// Разрешить копирование, вставку в чек-листе
        /// </summary>
        [Display(Name = "Разрешить копирование/вставку Vin номера в чек-листе")]
        public bool VinClipboard { get; set; }
        /// <summary>
        /// Выгружать оборудование по исполнениям 
        /// </summary>
        [Display(Name = "Использовать настройку выгрузки оборудования в разрезе исполнения")]
        public bool UseEquipmentsByConfigTypes { get; set; }
        /// <summary>
        /// Интервал в днях для проверки оборудования, год, дней - запланировано
        /// </summary>
        [Display(Name = "Зона планирования, дней")]
        [Range(1, 365)]
        [Required]
        public int GaugeChecksPlanDays { get; set; } = 90;
        /// <summary>
        /// Интервал в днях для проверки оборудования, срочно для проведения проверки
        /// </summary>
        [Display(Name = "Зона внимания, дней")]
        [Range(1, 365)]
        [Required]
        public int GaugeChecksWarnDays { get; set; } = 30;
        /// <summary>
        /// Интервал в днях для проверки оборудования, критически - необходимо срочно выполнить
        /// </summary>
        [Display(Name = "Зона срочного, дней")]
        [Range(1, 365)]
        [Required]
        public int GaugeChecksUrgentDays { get; set; } = 7;
        /// <summary>
        /// API-ключ в сервисе DaData
        /// </summary>
        [Display(Name = "DaData API-ключ", ShortName = "API-ключ", GroupName = "Доступ к API DaData")]
        [StringLength(250)]
        public string DadataKey { get; set; }
        /// <summary>
        /// Секретный ключ в сервисе DaData
        /// </summary>
        [Display(Name = "DaData Секретный ключ", ShortName = "Секретный ключ", GroupName = "Доступ к API DaData")]
        [StringLength(250)]
        public string DadataToken { get; set; }
    }
}
