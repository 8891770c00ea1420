using Newtonsoft.Json;

namespace FgisLibV2.Models.Request.Protocol;

/// <summary>
/// Модель данных типа адреса
/// </summary>
public class ProtocolAddressTypeModel : BaseModel
{
    /// <summary>
    /// Наименование адреса
    /// </summary>
    [JsonProperty("name")]
    public string? Name { get; set; }
    
    /// <summary>
    /// ID типа адреса
    /// </summary>
    [JsonProperty("masterId")]
    public string? MasterId { get; set; }
    
    /// <summary>
    /// НСИ данные о типе адреса
    /// </summary>
    [JsonProperty("nsiName")]
    public string? NsiName { get; set; }
}
