using Newtonsoft.Json;

namespace FgisLibV2.Models.Request;

/// <summary>
/// Сущность записи одной строки для фильтра по полям в запросах НСИ 
/// </summary>
public class NsiColumnSearchModel
{
    /// <summary>
    /// Поля для фильтра
    /// </summary>
    [JsonProperty("names")]
    public List<string> Names { get; set; }
    
    /// <summary>
    /// Строка для поиска
    /// </summary>
    [JsonProperty("search")]
    public string Search { get; set; }
}
