using System.ComponentModel.DataAnnotations;
using ExpertModels.Attributes;
using ExpertModels.Laboratory;

namespace Expert.Models
{
    /// <summary>
    /// Подписант по штатному расписанию: должность и ФИО в нужных формах. Свойства с [Tag]
    /// выводятся в документы как реквизиты подписантов.
    /// </summary>
    public class StaffPlanNames
    {
        public StaffPlanType StaffType { get; set; }

        [Display(Name = "Должность")]
        [Tag("position")]
        public string Position { get; set; }

        [Display(Name = "Должность (род.)")]
        [Tag("position_rod")]
        public string PositionRod { get; set; }

        public int StaffId { get; set; }

        [Display(Name = "ФИО")]
        [Tag("name")]
        public string NameFull { get; set; }

        [Display(Name = "ФИО кратко")]
        [Tag("name_short")]
        public string NameShort { get; set; }

        [Display(Name = "ФИО (род.)")]
        [Tag("name_rod")]
        public string NameRod { get; set; }

        [Display(Name = "ФИО кратко (род.)")]
        [Tag("name_short_rod")]
        public string NameShortRod { get; set; }
    }
}
