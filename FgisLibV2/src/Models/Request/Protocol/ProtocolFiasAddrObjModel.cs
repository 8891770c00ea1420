using System.ComponentModel;
using Newtonsoft.Json;
using PropertyChanged;

namespace FgisLibV2.Models.Request.Protocol;

/// <summary>
/// Данные о строении / шоссе / квартал и тд.
/// </summary>
public class ProtocolFiasAddrObjModel : INotifyPropertyChanged
{
    /// <summary>
    /// Filled in by PropertyChanged.Fody at build time; setters raise it for each property change.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Id (из ФИАС, всегда просит "Id" или "Idx" поле)
    /// </summary>
    [JsonProperty("id")]
    public string? Id { get; set; }

    /// <summary>
    /// Id (из ФИАС)
    /// </summary>
    [JsonProperty("masterId")]
    public string? MasterId { get; set; }

    /// <summary>
    /// Название объекта адреса (сокращенное)
    /// </summary>
    [JsonProperty("name")]
    public string? Name { get; set; }

    /// <summary>
    /// Наименование
    /// </summary>
    [JsonProperty("offname")]
    public string? Offname { get; set; }

    /// <summary>
    /// Пометка (обласит, поселение, улица и тд.)
    /// </summary>
    [JsonProperty("shortname")]
    public string? Shortname { get; set; }

    /// <summary>
    /// Наименование
    /// </summary>
    [JsonProperty("nsiName")]
    public string? Nsiname { get; set; }

    /// <summary>
    /// Тип адресного объекта (уровень)
    /// </summary>
    [JsonProperty("aolevel")]
    public int Aolevel { get; set; }
    
    /// <summary>
    /// Почтовый индекс
    /// </summary>
    [JsonIgnore]
    public string? PostCode { get; set; }
}
