/*
 * Base NSI query plus parentId, which is written even when null.
 */
using Newtonsoft.Json;

namespace FgisLibV2.Models.Request;

public class TestConditionIndexRequestModel : NsiRequestModel
{
    [JsonProperty("parentId")]
    public int? ParentId { get; set; }
}
