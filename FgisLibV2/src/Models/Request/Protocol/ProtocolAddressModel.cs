using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using FgisLibV2.Models.Nsi.Address;
using Newtonsoft.Json;
using PropertyChanged;

namespace FgisLibV2.Models.Request.Protocol;

/// <summary>
/// Адрес в протоколе
/// </summary>
public class ProtocolAddressModel : INotifyPropertyChanged
{
    /// <summary>
    /// Raised by PropertyChanged.Fody weaving into the setters; no code here raises it directly.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Id
    /// </summary>
    [Display(Name = "#")]
    [JsonProperty("id")]
    public int? Id { get; set; }

    /// <summary>
    /// Тип адреса
    /// </summary>
    [Display(Name = "Тип адреса")]
    [JsonProperty("idAddrType")]
    public ProtocolAddressTypeModel? IdAddrType { get; set; }

    /// <summary>
    /// Страна
    /// </summary>
    [Display(Name = "Страна")]
    [JsonProperty("idCodeOksm")]
    public OksmModel? IdCodeOksm { get; set; }

    /// <summary>
    /// Признак, по которому определяется отображение кода страны (без кода или с кодом) в карточке адреса
    /// true - отображается без кода
    /// false - отображается с кодом
    /// </summary>
    [Display(Name = "Сокращенное имя страны")]
    [JsonProperty("isOksmShort")]
    public bool IsOksmShort { get; } = true;

    /// <summary>
    /// Регион
    /// </summary>
    [Display(Name = "Регион")]
    [JsonProperty("idSubject")]
    public ProtocolFiasAddrObjModel? IdSubject { get; set; }

    /// <summary>
    /// Район
    /// </summary>
    [Display(Name = "Район")]
    [JsonProperty("idDistrict")]
    public ProtocolFiasAddrObjModel? IdDistrict { get; set; }

    /// <summary>
    /// Город
    /// </summary>
    [Display(Name = "Город")]
    [JsonProperty("idCity")]
    public ProtocolFiasAddrObjModel? IdCity { get; set; }

    /// <summary>
    /// Населенный пункт
    /// </summary>
    [Display(Name = "Населенный пункт")]
    [JsonProperty("idLocality")]
    public ProtocolFiasAddrObjModel? IdLocality { get; set; }

    /// <summary>
    /// Улица
    /// </summary>
    [Display(Name = "Улица")]
    [JsonProperty("idStreet")]
    public ProtocolFiasAddrObjModel? IdStreet { get; set; }

    /// <summary>
    /// Дом
    /// </summary>
    [Display(Name = "Дом")]
    [JsonProperty("idHouse")]
    public ProtocolFiasHouseModel? IdHouse { get; set; }

    /// <summary>
    /// Квартира, помещение, в котором выполнено испытание
    /// </summary>
    [Display(Name = "Квартира")]
    [JsonProperty("flat")]
    public string? Flat { get; set; }

    /// <summary>
    /// Почтовый индекс
    /// </summary>
    [Display(Name = "Почтовый индекс")]
    [JsonProperty("postcode")]
    public string? Postcode { get; set; }

    /// <summary>
    /// Является ли поселение ЗАТО
    /// <br></br>
    /// - Да, является ЗАТО
    /// <br></br>
    /// - Нет, не является закрытым административно территориальным образованием
    /// </summary>
    [Display(Name = "ЗАТО")]
    [JsonProperty("zato")]
    public bool? Zato { get; set; }

    /// <summary>
    /// Добавлять ли данный адрес в хранилище
    /// <br></br>
    /// - Да, необходимо добавить в хранилище
    /// <br></br>
    /// - Нет, не нужно добавлять в хранилище
    /// </summary>
    [Display(Name = "Является уникальным адресом")]
    [JsonProperty("isUniqueAddress")]
    public bool? IsUniqueAddress { get; set; }
    
    /// <summary>
    /// Уникальный адрес
    /// </summary>
    [Display(Name = "Уникальный адрес")]
    [JsonProperty("uniqueAddress")]
    public string? UniqueAddress { get; set; }

    /// <summary>
    /// Адрес, получаемый с сервиса нормализации (полный адрес)
    /// </summary>
    [Display(Name = "Полный адрес")]
    [JsonProperty("fullAddress")]
    public string? FullAddress { get; set; }
    
    /// <summary>
    /// The alien* fields, glns, idFileScan, otherGln and glonass are untyped and carried through as
    /// whatever JSON is received or assigned.
    /// </summary>
    [JsonProperty("alienDistrict")]
    public object? AlienDistrict { get; set; }
    
    [JsonProperty("alienCity")]
    public object? AlienCity { get; set; }
    
    [JsonProperty("alienLocality")]
    public object? AlienLocality { get; set; }
    
    [JsonProperty("alienStreet")]
    public object? AlienStreet { get; set; }
    
    [JsonProperty("alienHouse")]
    public object? AlienHouse { get; set; }
    
    /// <summary>
    /// Starts as a list holding one null, so it serializes as [null] rather than [] or null unless
    /// replaced.
    /// </summary>
    [JsonProperty("glns")]
    public List<object?>? Glns { get; set; } = [null];
            
    [JsonProperty("idFileScan")]
    public object? IdFileScan { get; set; }
    
    [JsonProperty("otherGln")]
    public object? OtherGln { get; set; }
    
    [JsonProperty("glonass")]
    public object? Glonass { get; set; }
}
