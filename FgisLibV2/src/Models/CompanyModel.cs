/*
 * Describes a company in JSON: full and short names plus lists of registration entries and
 * test-site addresses, whose elements are RegNumberModel and CompanyAddressModel.
 */
using Newtonsoft.Json;
using PropertyChanged;
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models
{
    [Display(Name = "Организация")]
    [AddINotifyPropertyChangedInterface]
    public class CompanyModel : BaseModel
    {
        [Display(Name = "Полное наименование")]
        [JsonProperty("fullName")]
        public string FullName { get; set; }

        [Display(Name = "Сокращенное наименование")]
        [JsonProperty("shortName")]
        public string ShortName { get; set; }

        /// <summary>
        /// The lists have no initializer, so they stay null when the JSON omits the key.
        /// </summary>
        [Display(Name = "Рег. данные")]
        [JsonProperty("regNumbers")]
        public List<RegNumberModel> RegNumbers { get; set; }

        [Display(Name = "Адрес проведения испытаний")]
        [JsonProperty("addresses")]
        public List<CompanyAddressModel> Addresses { get; set; }
    }
}
