using Newtonsoft.Json;

namespace FgisLibV2.Models.Request;

/// <summary>
/// Сущность запроса в НСИ
/// </summary>
public class NsiRequestModel
{
    /// <summary>
    /// Правила сортировки 
    /// </summary>
    [JsonProperty("sort", NullValueHandling = NullValueHandling.Ignore)]
    public string? Sort { get; set; }
    
    /// <summary>
    /// Смещение от начала выборки
    /// </summary>
    [JsonProperty("offset", NullValueHandling = NullValueHandling.Ignore)]
    public int? Offset { get; set; }
    
    /// <summary>
    /// Количество записей которое необходимо получить
    /// </summary>
    [JsonProperty("limit", NullValueHandling = NullValueHandling.Ignore)]
    public int? Limit { get; set; }
    
    /// <summary>
    /// Фильтры запроса по полям
    /// </summary>
    [JsonProperty("attrs", NullValueHandling = NullValueHandling.Ignore)]
    public List<NsiAttrModel>? Attrs { get; set; }
    
    /// <summary>
    /// Фильтры по имени поля и последующему за ним поиска
    /// По сути единственный параметр который передается на "строку поиска"
    /// </summary>
    [JsonProperty("columns", NullValueHandling = NullValueHandling.Ignore)]
    public List<NsiColumnSearchModel>? Columns { get; set; }
    
    /// <summary>
    /// Какие поля с записи получить
    /// </summary>
    [JsonProperty("fields", NullValueHandling = NullValueHandling.Ignore)]
    public List<string>? Fields { get; set; }
}
