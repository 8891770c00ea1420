using Newtonsoft.Json;

namespace FgisLibV2.Models.Request;

/// <summary>
/// Сущность записи фильтра запросов НСИ
/// </summary>
public class NsiAttrModel
{
    /// <summary>
    /// Поле фильтра по которому необходимо произвести поиск
    /// </summary>
    [JsonProperty("name")]
    public string? Name { get; set; }
    
    /// <summary>
    /// Not serialized itself; the wire value comes from OperationValue, so a new enum member must
    /// also be mapped there.
    /// </summary>
    [JsonIgnore]
    public NsiOperation Operation { get; set; }
    
    /// <summary>
    /// Операция фильтра по полю (приравнено, содержит и тд.)
    /// </summary>
    [JsonProperty("operation")]
    public string OperationValue => NsiOperationValue(Operation);
    
    /// <summary>
    /// Значение для фильтра
    /// </summary>
    [JsonProperty("value")]
    public object? Value { get; set; }
    
    /// <summary>
    /// Maps the enum to the operator string sent in "operation"; an unmapped value throws
    /// ArgumentOutOfRangeException during serialization.
    /// </summary>
    private static string NsiOperationValue(NsiOperation operation)
    {
        return operation switch
        {
            NsiOperation.Equal => "=",
            NsiOperation.In => "in",
            NsiOperation.Between => "between",
            NsiOperation.Like => "like",
            _ => throw new ArgumentOutOfRangeException(nameof(operation), operation, null)
        };
    }
}
