/*
 * Models a full protocol document as exchanged in JSON, with nested types for the laboratory user,
 * approving users and measurement conditions. ProtocolModel starts most of its collections and
 * nested objects as new empty instances, so code can add to them right after construction.
 * ProtocolAdd, Requisites and Equipment start null and must be set before use.
 */
using Newtonsoft.Json;

namespace FgisLibV2.Models.Protocol;

public class ProtocolModel
{
    [JsonProperty("id")]
    public int? Id { get; set; }
    
    /// <summary>
    /// Typed object, so the value is kept in whatever form Newtonsoft produces for an untyped JSON
    /// value.
    /// </summary>
    [JsonProperty("idFgisRaV1")]
    public object? IdFgisRaV1 { get; set; }
    
    [JsonProperty("protocolAdd")]
    public ProtocolAdd ProtocolAdd { get; set; }
    
    [JsonProperty("requisites")]
    public RequisitesModel Requisites { get; set; }
    
    [JsonProperty("equipment")]
    public ProtocolEquipmentModel Equipment { get; set; }
    
    [JsonProperty("ALUserInfo")]
    public AlUserInfoModel AlUserInfo { get; set; } = new AlUserInfoModel();
    
    [JsonProperty("researchObjInfo")]
    public List<ResearchObjInfoModel> ResearchObjInfo { get; set; } = new List<ResearchObjInfoModel>();
    
    [JsonProperty("conditions")]
    public List<ConditionModel> Conditions { get; set; } = new List<ConditionModel>();
    
    [JsonProperty("consumer")]
    public ConsumerModel Consumer { get; set; } = new ConsumerModel();
    
    [JsonProperty("researchResult")]
    public ResearchResultModel ResearchResult { get; set; } = new ResearchResultModel();
    
    /// <summary>
    /// StatusChanges and ApprovedUser are nullable yet start empty; a JSON null for either key
    /// replaces the empty list with null.
    /// </summary>
    [JsonProperty("statusChanges")]
    public List<object>? StatusChanges { get; set; } = new List<object>();
    
    [JsonProperty("approvedUser")]
    public List<ApprovedUserModel>? ApprovedUser { get; set; } = new List<ApprovedUserModel>();
}

public class AlUserInfoModel
{
    [JsonProperty("id")]
    public int Id { get; set; }
    
    [JsonProperty("alregNumber")]
    public string AlregNumber { get; set; }
    
    [JsonProperty("alname")]
    public string Alname { get; set; }
}

public class AnotherDocModel
{
    /// <summary>
    /// Both fields are object, so names and numbers of other documents are taken in any JSON shape.
    /// </summary>
    [JsonProperty("anotherDocName")]
    public object AnotherDocName { get; set; }
    
    [JsonProperty("anotherDocNumber")]
    public object AnotherDocNumber { get; set; }
}

public class ApprovedUserModel
{
    [JsonProperty("id")]
    public object Id { get; set; }
    
    [JsonProperty("fio")]
    public FioModel Fio { get; set; }
    
    [JsonProperty("position")]
    public PositionModel Position { get; set; }
    
    [JsonProperty("roles")]
    public List<RoleModel> Roles { get; set; }
}

public class ConditionModel
{
    /// <summary>
    /// Measure is a non-nullable int, so a missing key leaves it 0.
    /// </summary>
    [JsonProperty("measure")]
    public int Measure { get; set; }
    
    [JsonProperty("conditionIndex")]
    public ConditionIndexModel ConditionIndex { get; set; }
    
    [JsonProperty("actualValue")]
    public string ActualValue { get; set; }
}

public class ConditionIndexModel
{
    [JsonProperty("displayName")]
    public string DisplayName { get; set; }
    
    [JsonProperty("idParent")]
    public int IdParent { get; set; }
    
    [JsonProperty("name")]
    public string Name { get; set; }
    
    [JsonProperty("idVvf")]
    public string IdVvf { get; set; }
    
    [JsonProperty("id")]
    public int Id { get; set; }
    
    /// <summary>
    /// Leaf alone is nullable here; Id, IdParent and Level fall back to 0 when absent.
    /// </summary>
    [JsonProperty("leaf")]
    public bool? Leaf { get; set; }
    
    [JsonProperty("idParent_CAPTION")]
    public string IdParentCaption { get; set; }
    
    [JsonProperty("level")]
    public int Level { get; set; }
}
