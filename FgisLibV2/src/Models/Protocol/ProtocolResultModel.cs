/*
 * Maps the JSON for a protocol send confirmation and for research results onto plain Newtonsoft
 * classes with no logic. ResearchResultModel ties the rest together: it holds a
 * ProtocolObjectType, a list of DocNameModel entries and a list of AnotherDocModel entries, each
 * bound through JsonProperty keys.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FgisLibV2.Models.Protocol;

/// <summary>
/// SendDate has no custom converter, so it is parsed with Newtonsoft's default date handling and
/// stays DateTime.MinValue if the key is missing.
/// </summary>
public class ProtocolSentResponseModel
{
    [JsonProperty("sendDate")]
    public DateTime SendDate { get; set; }
}

public class RoleModel
{
    [JsonProperty("displayName", NullValueHandling = NullValueHandling.Ignore)]
    public string? DisplayName { get; set; }

    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("masterId", NullValueHandling = NullValueHandling.Ignore)]
    public string? MasterId { get; set; }
}

/// <summary>
/// Carries the same fourteen JSON keys as NormDocModel, but without Display attributes and with a
/// non-nullable Id that reads 0 when absent.
/// </summary>
public class DocNameModel
{
    [JsonProperty("displayName")]
    public string? DisplayName { get; set; }

    [JsonProperty("docTypeId")]
    public int? DocTypeId { get; set; }

    [JsonProperty("docDesignation")]
    public string? DocDesignation { get; set; }

    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("masterId")]
    public string? MasterId { get; set; }

    [JsonProperty("isRequirement")]
    public bool? IsRequirement { get; set; }

    [JsonProperty("sortIndex")]
    public string? SortIndex { get; set; }

    [JsonProperty("isActual")]
    public bool IsActual { get; set; }

    [JsonProperty("docTypeId_CAPTION")]
    public string? DocTypeIdCaption { get; set; }

    [JsonProperty("isUndatedVersion")]
    public bool? IsUndatedVersion { get; set; }

    [JsonProperty("docStatusId")]
    public int? DocStatusId { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("isMethod")]
    public bool? IsMethod { get; set; }

    [JsonProperty("docStatusId_CAPTION")]
    public string? DocStatusIdCaption { get; set; }
}

public class ProtocolObjectType
{
    [JsonProperty("masterId")]
    public string? MasterId { get; set; }

    [JsonProperty("displayName")]
    public string? DisplayName { get; set; }

    [JsonProperty("sortIndex")]
    public int SortIndex { get; set; }

    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("isUsedForTestReport")]
    public bool IsUsedForTestReport { get; set; }

    [JsonProperty("isActual")]
    public bool IsActual { get; set; }

    /// <summary>
    /// The total arrives on each item under "NSI__TOTAL__COUNT"; being an int, it reads 0 when that
    /// key is absent.
    /// </summary>
    [JsonProperty("NSI__TOTAL__COUNT")]
    public int NsiTotalCount { get; set; }
}

public class ResearchResultModel
{
    [JsonProperty("type")]
    public ProtocolObjectType Type { get; set; }

    [JsonProperty("fullName")]
    public string? FullName { get; set; }

    [JsonProperty("isAnotherDoc")]
    public bool IsAnotherDoc { get; set; }

    [JsonProperty("docName")]
    public List<DocNameModel?>? DocName { get; set; } = new();

    [JsonProperty("modelGetDate")]
    public DateTime? ModelGetDate { get; set; }

    /// <summary>
    /// A new result already holds one AnotherDocModel with null name and number, so it serializes
    /// with that placeholder, while DocName starts empty.
    /// </summary>
    [JsonProperty("anotherDocs")]
    public List<AnotherDocModel?>? AnotherDocs { get; set; } = new() { new AnotherDocModel { AnotherDocName = null, AnotherDocNumber = null } };

    [JsonProperty("isLab")]
    public bool IsLab { get; set; }

    [JsonProperty("labSelectionDate")]
    public object? LabSelectionDate { get; set; }

    [JsonProperty("labSelectionAddress")]
    public object? LabSelectionAddress { get; set; }

    /// <summary>
    /// Non-nullable, so an absent key yields 0 samples rather than null.
    /// </summary>
    [JsonProperty("samplesCount")]
    public int SamplesCount { get; set; }
}
