/*
 * Address reference records are read from JSON through Newtonsoft key bindings, and each field
 * also carries a Russian Display caption. Three of the four types have a method that copies a
 * subset of their fields into a matching protocol model from the Request.Protocol namespace. Each
 * call builds a new object, and the copy runs one way only. OksmModel has no such conversion and
 * only holds data. Fields a conversion leaves out, such as region code, parent id or dates, do not
 * reach the protocol side.
 */
using System.ComponentModel.DataAnnotations;
using FgisLibV2.Models.Request.Protocol;
using Newtonsoft.Json;

namespace FgisLibV2.Models.Nsi.Address
{
    /// <summary>
    /// Address type entry built on BaseNsiModel, whose Id, Name and DisplayName feed the protocol
    /// conversion below.
    /// </summary>
    public class AddressTypeModel : BaseNsiModel
    {
        [JsonProperty("isActive")]
        [Display(Name = "Активен")]
        public bool IsActive { get; set; }

        [JsonProperty("masterId")]
        [Display(Name = "Идентификатор мастера")]
        public string MasterId { get; set; }

        /// <summary>
        /// Copies the identifiers and name straight across and puts the base DisplayName into
        /// NsiName; IsActive is not carried over.
        /// </summary>
        public ProtocolAddressTypeModel ToProtocolAddressType()
        {
            return new ProtocolAddressTypeModel
            {
                Id = this.Id,
                Name = this.Name,
                MasterId = this.MasterId,
                NsiName = this.DisplayName
            };
        }
    }

    /// <summary>
    /// Address object record whose level and actuality status stay integers as read from JSON.
    /// </summary>
    public class FiasAddrObjModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        [Display(Name = "#")]
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("shortname")]
        [Display(Name = "Краткое наименование")]
        public string ShortName { get; set; }

        [JsonProperty("aolevel")]
        [Display(Name = "Уровень адресного объекта")]
        public int AoLevel { get; set; }

        [JsonProperty("regionCode")]
        [Display(Name = "Код региона")]
        public string RegionCode { get; set; }

        [JsonProperty("masterId")]
        [Display(Name = "Идентификатор мастера")]
        public string MasterId { get; set; }

        [JsonProperty("actStatus")]
        [Display(Name = "Статус актуальности")]
        public int ActStatus { get; set; }

        [JsonProperty("offname")]
        [Display(Name = "Официальное наименование")]
        public string OffName { get; set; }

        [JsonProperty("parentId")]
        [Display(Name = "Родитель #")]
        public string ParentId { get; set; }

        [JsonProperty("postcode")]
        [Display(Name = "Почтовый индекс")]
        public string Postcode { get; set; }

        /// <summary>
        /// Name joins the short and official names with one space, e.g. ShortName "ul" and OffName
        /// "Lenina" give "ul Lenina". A null part becomes empty in C# concatenation, so a missing
        /// ShortName leaves a leading space. OffName also fills Nsiname, while RegionCode,
        /// ActStatus and ParentId are dropped.
        /// </summary>
        public ProtocolFiasAddrObjModel ToProtocolFiasAddrObj()
        {
            return new ProtocolFiasAddrObjModel
            {
                Id = this.Id,
                MasterId = this.MasterId,
                Name = this.ShortName + " " + this.OffName,
                Offname = this.OffName,
                Shortname = this.ShortName,
                Nsiname = this.OffName,
                Aolevel = this.AoLevel,
                PostCode = this.Postcode
            };
        }
    }

    public class FiasHouseModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        [JsonProperty("postcode")]
        [Display(Name = "Почтовый индекс")]
        public string Postcode { get; set; }

        [JsonProperty("displayName")]
        [Display(Name = "Отображаемое имя")]
        public string DisplayName { get; set; }

        [JsonProperty("id")]
        [Display(Name = "Идентификатор")]
        public string Id { get; set; }

        [JsonProperty("parentId")]
        [Display(Name = "Идентификатор родителя")]
        public string ParentId { get; set; }

        /// <summary>
        /// Both dates are kept as the raw JSON strings; nothing in this type parses them.
        /// </summary>
        [JsonProperty("startDate")]
        [Display(Name = "Дата начала")]
        public string StartDate { get; set; }

        [JsonProperty("endDate")]
        [Display(Name = "Дата окончания")]
        public string EndDate { get; set; }

        [JsonProperty("strStatus")]
        [Display(Name = "Статус строки")]
        public int StrStatus { get; set; }

        [JsonProperty("possession")]
        [Display(Name = "Тип владения")]
        public int Possession { get; set; }

        [JsonProperty("id2")]
        [Display(Name = "Вторичный идентификатор")]
        public string? Id2 { get; set; }

        [JsonProperty("name")]
        [Display(Name = "Название")]
        public string? Name { get; set; }

        [JsonProperty("fullName")]
        [Display(Name = "Полное название")]
        public string? FullName { get; set; }

        /// <summary>
        /// Name prefers FullName and falls back to Name when FullName is null, empty or whitespace
        /// only, e.g. FullName "  " with Name "12" yields "12". The fallback may itself be null.
        /// ParentId, both dates and Id2 are not copied.
        /// </summary>
        public ProtocolFiasHouseModel ToFiasHouse()
        {
            return new ProtocolFiasHouseModel
            {
                Id = this.Id,
                Name = string.IsNullOrWhiteSpace(this.FullName) ? this.Name : this.FullName,
                StrStatus = this.StrStatus,
                Possession = this.Possession,
                Nsiname = this.DisplayName,
                PostCode = this.Postcode
            };
        }
    }

    /// <summary>
    /// Country entry with an ISO alpha-2 code and an EAEU membership flag; it has no protocol
    /// conversion.
    /// </summary>
    public class OksmModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        [JsonProperty("name")]
        [Display(Name = "Название")]
        public string Name { get; set; }

        [JsonProperty("shortName")]
        [Display(Name = "Краткое название")]
        public string ShortName { get; set; }

        [JsonProperty("id")]
        [Display(Name = "Идентификатор")]
        public string Id { get; set; }

        [JsonProperty("displayName")]
        [Display(Name = "Отображаемое имя")]
        public string DisplayName { get; set; }

        /// <summary>
        /// MasterId is an int here, unlike the string MasterId of the other models in this file.
        /// </summary>
        [JsonProperty("masterId")]
        [Display(Name = "ID мастера")]
        public int MasterId { get; set; }

        [JsonProperty("isActual")]
        [Display(Name = "Актуальна")]
        public bool IsActual { get; set; }

        [JsonProperty("eeuMember")]
        [Display(Name = "Член ЕАЭС")]
        public bool EeuMember { get; set; }

        [JsonProperty("alpha2")]
        [Display(Name = "Код ISO Alpha-2")]
        public string Alpha2 { get; set; }
    }
}
