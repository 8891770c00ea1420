/*
 * Maps the JSON shape of a test protocol onto plain Newtonsoft classes with no behavior: consumer
 * details, person records with workplaces, equipment groups, protocol requisites and per-indicator
 * research data. The classes nest by reference: ConsumerModel holds ProtocolConsumerType, an
 * address and PhoneModel entries, ProtocolEquipmentModel holds GroupModel, which holds NameModel,
 * and ResearchObjInfoModel reaches into the Nsi models for its method document. Some collections
 * are pre-filled in their initializers, so a newly built object already serializes with
 * placeholder entries. Many fields typed object accept any JSON token, and protocol dates go
 * through a custom converter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using FgisLibV2.Models.Request.Protocol;
using Newtonsoft.Json;

namespace FgisLibV2.Models.Protocol;

/// <summary>
/// Snils, the three name parts and workplaces carry NullValueHandling.Ignore and are omitted from
/// output when null whatever the serializer settings; Id, an int, is always written, and Name
/// follows the serializer's own null setting.
/// </summary>
public class FioModel
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("snils", NullValueHandling = NullValueHandling.Ignore)]
    public string? Snils { get; set; }

    [JsonProperty("secondName", NullValueHandling = NullValueHandling.Ignore)]
    public string? SecondName { get; set; }

    [JsonProperty("firstName", NullValueHandling = NullValueHandling.Ignore)]
    public string? FirstName { get; set; }

    [JsonProperty("patronymic", NullValueHandling = NullValueHandling.Ignore)]
    public string? Patronymic { get; set; }

    [JsonProperty("workplaces", NullValueHandling = NullValueHandling.Ignore)]
    public WorkplacesModel? Workplaces { get; set; }
}

/// <summary>
/// Properties typed object, such as inn, kpp or ogrn, take whatever JSON token arrives: a
/// primitive, or a Newtonsoft JObject or JArray for nested values. Check the runtime type before
/// use.
/// </summary>
public class ConsumerModel
{
    [JsonProperty("statementDate")]
    public DateTime? StatementDate { get; set; }

    [JsonProperty("type")]
    public ProtocolConsumerType? Type { get; set; }

    [JsonProperty("fullName")]
    public string? FullName { get; set; }

    [JsonProperty("fullALName")]
    public object? FullAlName { get; set; }

    [JsonProperty("regNumber")]
    public object? RegNumber { get; set; }

    [JsonProperty("fullYLName")]
    public object? FullYlName { get; set; }

    [JsonProperty("inn")]
    public object? Inn { get; set; }

    [JsonProperty("kpp")]
    public object? Kpp { get; set; }

    [JsonProperty("ogrn")]
    public object? Ogrn { get; set; }

    [JsonProperty("IPfio")]
    public object? IpFio { get; set; }

    [JsonProperty("ogrnip")]
    public object? Ogrnip { get; set; }

    [JsonProperty("FLfio")]
    public string? FLfio { get; set; }

    [JsonProperty("foreignYL")]
    public object? ForeignYl { get; set; }

    [JsonProperty("address")]
    public ProtocolAddressModel? Address { get; set; }

    /// <summary>
    /// A new consumer already holds one phone with null number and annex and IsRf true, so it
    /// serializes as "phones": [{"number": null, "annex": null, "isRf": true}]. Under Newtonsoft's
    /// default ObjectCreationHandling.Auto, phones read from JSON are added to this existing list
    /// after that entry.
    /// </summary>
    [JsonProperty("phones")]
    public List<PhoneModel?>? Phones { get; set; } = new() { new PhoneModel { Number = null, Annex = null, IsRf = true } };

    /// <summary>
    /// Emails likewise start as a one-element list holding null, written as "emails": [null].
    /// </summary>
    [JsonProperty("emails")]
    public List<string?>? Emails { get; set; } = new() { null };
}

/// <summary>
/// Annex is object, so it may arrive as a string or a number; IsRf is non-nullable and reads false
/// when the key is absent.
/// </summary>
public class PhoneModel
{
    [JsonProperty("number")]
    public string? Number { get; set; }

    [JsonProperty("annex")]
    public object? Annex { get; set; }

    [JsonProperty("isRf")]
    public bool IsRf { get; set; }
}

public class PositionModel
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }
}

public class FunctionModel
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }
}

/// <summary>
/// DateIn stays a raw string and DateFire an object, so workplace dates are never parsed; AlId is
/// read from "al_id", while NameModel uses "alId".
/// </summary>
public class WorkplacesModel
{
    [JsonProperty("al_id")]
    public string AlId { get; set; }

    [JsonProperty("dateIn")]
    public string DateIn { get; set; }

    [JsonProperty("dateFire")]
    public object? DateFire { get; set; }

    [JsonProperty("functions")]
    public List<FunctionModel?>? Functions { get; set; }
}

/// <summary>
/// Group starts as an empty list rather than null, so a new instance writes "group": [] and callers
/// can add to it without a null check.
/// </summary>
public class ProtocolEquipmentModel
{
    [JsonProperty("isSpecify")]
    public bool IsSpecify { get; set; }

    [JsonProperty("group")]
    public List<GroupModel?>? Group { get; set; } = new();
}

public class GroupModel
{
    [JsonProperty("name")]
    public NameModel? Name { get; set; }

    [JsonProperty("inventoryNumber")]
    public string? InventoryNumber { get; set; }

    [JsonProperty("explotationYear")]
    public string? ExplotationYear { get; set; }

    [JsonProperty("factoryNumber")]
    public string? FactoryNumber { get; set; }
}

/// <summary>
/// Keys mix camelCase ("alId", "dateIn") and snake_case ("equipment_name", "factory_number"); the
/// attributes, not the property names, decide what is matched.
/// </summary>
public class NameModel
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("alId")]
    public string? AlId { get; set; }

    [JsonProperty("equipment_name")]
    public string? EquipmentName { get; set; }

    [JsonProperty("dateIn")]
    public string? DateIn { get; set; }

    [JsonProperty("factory_number")]
    public string? FactoryNumber { get; set; }

    [JsonProperty("inventory_number")]
    public string? InventoryNumber { get; set; }
}

public class ProtocolAdd
{
    [JsonProperty("id")]
    public object? Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }
}

public class RequisitesModel
{
    [JsonProperty("dataStatus")]
    public DataStatusModel? DataStatus { get; set; }

    [JsonProperty("createDate")]
    public object? CreateDate { get; set; }

    [JsonProperty("userDidChange")]
    public object? UserDidChange { get; set; }

    [JsonProperty("certificateNumber")]
    public ProtocolCertificateNumber? CertificateNumber { get; set; }

    [JsonProperty("protocolNumber")]
    public string? ProtocolNumber { get; set; }

    /// <summary>
    /// Reading and writing of this date go through ProtocolDateFormatConverter rather than
    /// Newtonsoft's default date handling; as a non-nullable DateTime it stays DateTime.MinValue
    /// when the key is absent.
    /// </summary>
    [JsonProperty("protocolDate")]
    [JsonConverter(typeof(Utils.ProtocolDateFormatConverter))]
    public DateTime ProtocolDate { get; set; }

    [JsonProperty("isDataDelay")]
    public object? IsDataDelay { get; set; }

    /// <summary>
    /// Uses the same converter, but the property is nullable, so it stays null when the payload
    /// omits the key.
    /// </summary>
    [JsonProperty("researchStartDate")]
    [JsonConverter(typeof(Utils.ProtocolDateFormatConverter))]
    public DateTime? ResearchStartDate { get; set; }

    [JsonProperty("sendDate")]
    public object? SendDate { get; set; }

    [JsonProperty("researchEndDate")]
    [JsonConverter(typeof(Utils.ProtocolDateFormatConverter))]
    public DateTime? ResearchEndDate { get; set; }

    [JsonProperty("researchAddress")]
    public List<ResearchAddressModel?>? ResearchAddress { get; set; }

    [JsonProperty("isResOnCustTerritory")]
    public bool IsResOnCustTerritory { get; set; }

    [JsonProperty("protocolScan")]
    public ProtocolScanModel? ProtocolScan { get; set; }

    [JsonProperty("protocolStatus")]
    public object? ProtocolStatus { get; set; }

    [JsonProperty("accredScope353")]
    public bool AccredScope353 { get; set; }

    /// <summary>
    /// Starts as an empty list and writes [], whereas ResearchAddress starts null and is written
    /// according to the serializer's null setting.
    /// </summary>
    [JsonProperty("researchAddressOnCustTerr")]
    public List<ProtocolAddressModel?>? ResearchAddressOnCustTerr { get; set; } = new();
}

public class DataStatusModel
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }
}

public class ProtocolCertificateNumber
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }
}

public class ProtocolScanModel
{
    [JsonProperty("id")]
    public string? Id { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }
}

public class ResearchAddressModel
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }
}

/// <summary>
/// Pairs free text with a structured reference: Method with IdMethod, a NormDocModel, and Methodik
/// with IdMethodik. The Missing flags are plain bools that read false unless the payload sets them.
/// </summary>
public class ResearchObjInfoModel
{
    [JsonProperty("factValue")]
    public object? FactValue { get; set; }

    [JsonProperty("measuredProperty")]
    public ProtocolMeasuredPropertyModel? MeasuredProperty { get; set; }

    [JsonProperty("dangerousProdFactor")]
    public object? DangerousProdFactor { get; set; }

    [JsonProperty("indicatorName")]
    public string? IndicatorName { get; set; }

    [JsonProperty("idIndicator")]
    public int? IdIndicator { get; set; }

    [JsonProperty("mark")]
    public ProtocolMarkModel? Mark { get; set; }

    [JsonProperty("method")]
    public string? Method { get; set; }

    [JsonProperty("idMethod")]
    public FgisLibV2.Models.Nsi.NormDocModel? IdMethod { get; set; }

    [JsonProperty("methodik")]
    public string? Methodik { get; set; }

    [JsonProperty("idMethodik")]
    public FgisLibV2.Models.Nsi.TestingMethodModel? IdMethodik { get; set; }

    [JsonProperty("missingMeasuredPropertyDocument")]
    public bool MissingMeasuredPropertyDocument { get; set; }

    [JsonProperty("missingMethodDocument")]
    public bool MissingMethodDocument { get; set; }

    [JsonProperty("missingMethodikDocument")]
    public bool MissingMethodikDocument { get; set; }

    [JsonProperty("missingMark")]
    public bool MissingMark { get; set; }

    [JsonProperty("markText")]
    public string? MarkText { get; set; }
}

public class ProtocolMeasuredPropertyModel
{
    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("masterId")]
    public string? MasterId { get; set; }

    [JsonProperty("displayName")]
    public string? DisplayName { get; set; }

    [JsonProperty("id")]
    public int? Id { get; set; }
}

/// <summary>
/// All three fields are dropped from output when null, so a mark with only Id = 2 serializes as
/// {"id":2}.
/// </summary>
public class ProtocolMarkModel
{
    [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
    public string? Name { get; set; }

    [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
    public int? Id { get; set; }

    [JsonProperty("displayName", NullValueHandling = NullValueHandling.Ignore)]
    public string? DisplayName { get; set; }
}

/// <summary>
/// Id is a string here, so a numeric JSON id is read into its text form, e.g. 7 becomes "7".
/// </summary>
public class ProtocolConsumerType
{
    [JsonProperty("masterId")]
    public string? MasterId { get; set; }

    [JsonProperty("displayName")]
    public string? DisplayName { get; set; }

    [JsonProperty("sortIndex")]
    public int SortIndex { get; set; }

    [JsonProperty("id")]
    public string? Id { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }
}
