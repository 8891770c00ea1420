/*
 * Describes one company address as exchanged in JSON, each property bound to a camelCase key and
 * labelled for display with a Russian name. Properties named Id* sit beside Alien* counterparts
 * labelled as foreign parts, and FullAddressEng is labelled as the English full address.
 */
using Newtonsoft.Json;
using PropertyChanged;
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models
{
    [AddINotifyPropertyChangedInterface]
    public class CompanyAddressModel : BaseModel
    {
        /// <summary>
        /// Plain int, so a missing "idType" key leaves it at 0 rather than null.
        /// </summary>
        [Display(Name = "Тип адреса")]
        [JsonProperty("idType")]
        public int IdType { get; set; }

        /// <summary>
        /// Nullable, unlike IdType, so an absent or null JSON value keeps it null instead of 0.
        /// </summary>
        [Display(Name = "Код ОКСМ")]
        [JsonProperty("idCodeOksm")]
        public int? IdCodeOksm { get; set; }

        /// <summary>
        /// The string properties have no initializer, so any key missing from the JSON leaves them
        /// null.
        /// </summary>
        [Display(Name = "Субъект РФ")]
        [JsonProperty("idSubject")]
        public string IdSubject { get; set; }

        [Display(Name = "Район")]
        [JsonProperty("idDistrict")]
        public string IdDistrict { get; set; }

        [Display(Name = "Город")]
        [JsonProperty("idCity")]
        public string IdCity { get; set; }

        /// <summary>
        /// A missing "zato" key reads as false.
        /// </summary>
        [Display(Name = "Закрытая территория (ЗАТО)")]
        [JsonProperty("zato")]
        public bool Zato { get; set; }

        [Display(Name = "Населённый пункт")]
        [JsonProperty("idLocality")]
        public string IdLocality { get; set; }

        [Display(Name = "Улица")]
        [JsonProperty("idStreet")]
        public string IdStreet { get; set; }

        [Display(Name = "Дом")]
        [JsonProperty("idHouse")]
        public string IdHouse { get; set; }

        [Display(Name = "Квартира")]
        [JsonProperty("flat")]
        public string Flat { get; set; }

        [Display(Name = "Почтовый индекс")]
        [JsonProperty("postCode")]
        public string PostCode { get; set; }

        /// <summary>
        /// UniqueAddress and FullAddress are separate keys; nothing here derives one from the other
        /// or from the parts above.
        /// </summary>
        [Display(Name = "Уникальное описание адреса")]
        [JsonProperty("uniqueAddress")]
        public string UniqueAddress { get; set; }

        [Display(Name = "Полный адрес")]
        [JsonProperty("fullAddress")]
        public string FullAddress { get; set; }

        [Display(Name = "Иностранный район")]
        [JsonProperty("alienDistrict")]
        public string AlienDistrict { get; set; }

        [Display(Name = "Иностранный город")]
        [JsonProperty("alienCity")]
        public string AlienCity { get; set; }

        [Display(Name = "Иностранный населённый пункт")]
        [JsonProperty("alienLocality")]
        public string AlienLocality { get; set; }

        [Display(Name = "Иностранная улица")]
        [JsonProperty("alienStreet")]
        public string AlienStreet { get; set; }

        [Display(Name = "Иностранный дом")]
        [JsonProperty("alienHouse")]
        public string AlienHouse { get; set; }

        [Display(Name = "Полный адрес на английском")]
        [JsonProperty("fullAddressEng")]
        public string FullAddressEng { get; set; }

        /// <summary>
        /// Stored as a string, unlike the integer IdType and IdCodeOksm.
        /// </summary>
        [Display(Name = "Скан документа")]
        [JsonProperty("idFileScan")]
        public string IdFileScan { get; set; }
    }
}
