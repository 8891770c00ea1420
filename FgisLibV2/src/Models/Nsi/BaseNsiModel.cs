/*
 * Defines reference-data models whose attributes give each property a JSON key and a
 * human-readable Display name, built on BaseModel. BaseNsiModel adds Name and DisplayName, which
 * EmployeeFunctionModel, MeasuredPropertyModel and MeasuringUnitModel inherit alongside their own
 * fields. Each of their setters compares the new value with the stored field and calls
 * OnPropertyChanged with the property name only when they differ, so assigning the same value
 * again is silent. NormDocModel does not derive from BaseNsiModel: its auto-properties do no
 * comparison and make no OnPropertyChanged call.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace FgisLibV2.Models.Nsi;

/// <summary>
/// Shared base for the three models below that derive from it; its two strings travel as "name" and
/// "displayName".
/// </summary>
[Display(Name = "Базовый класс для НСИ")]
public class BaseNsiModel : BaseModel
{
    private string? _name;

    [Display(Name = "Наименование")]
    [JsonProperty("name")]
    public string? Name
    {
        get => _name;
        set
        {
            // The ordinal comparison counts a case-only change such as "kg" to "Kg" as different
            // and notifies, while null assigned over null returns here without notifying.
            if (string.Equals(_name, value, StringComparison.Ordinal)) return;
            _name = value;
            OnPropertyChanged(nameof(Name));
        }
    }

    private string? _displayName;

    [Display(Name = "Отображаемое название")]
    [JsonProperty("displayName")]
    public string? DisplayName
    {
        get => _displayName;
        set
        {
            if (string.Equals(_displayName, value, StringComparison.Ordinal)) return;
            _displayName = value;
            OnPropertyChanged(nameof(DisplayName));
        }
    }
}

/// <summary>
/// Adds a MasterId string under "masterId", using the same compare-then-notify setter as the base
/// properties.
/// </summary>
public class EmployeeFunctionModel : BaseNsiModel
{
    private string? _masterId;

    [Display(Name = "ID мастера")]
    [JsonProperty("masterId")]
    public string? MasterId
    {
        get => _masterId;
        set
        {
            if (string.Equals(_masterId, value, StringComparison.Ordinal)) return;
            _masterId = value;
            OnPropertyChanged(nameof(MasterId));
        }
    }
}

/// <summary>
/// Same shape as EmployeeFunctionModel, a single MasterId under "masterId"; the two differ only in
/// their Display label.
/// </summary>
public class MeasuredPropertyModel : BaseNsiModel
{
    private string? _masterId;

    [JsonProperty("masterId")]
    [Display(Name = "Master ID")]
    public string? MasterId
    {
        get => _masterId;
        set
        {
            if (string.Equals(_masterId, value, StringComparison.Ordinal)) return;
            _masterId = value;
            OnPropertyChanged(nameof(MasterId));
        }
    }
}

/// <summary>
/// Unit entry with English and Russian unit strings, an actuality flag, and a numeric code with its
/// caption read from "code_CAPTION".
/// </summary>
public class MeasuringUnitModel : BaseNsiModel
{
    private string? _unitEng;
    private string? _unitRus;
    private bool _isActual;
    private int _code;
    private string? _codeCaption;

    [Display(Name = "Единица измерения (EN)")]
    [JsonProperty("unitEng")]
    public string? UnitEng
    {
        get => _unitEng;
        set
        {
            if (string.Equals(_unitEng, value, StringComparison.Ordinal)) return;
            _unitEng = value;
            OnPropertyChanged(nameof(UnitEng));
        }
    }

    [Display(Name = "Единица измерения (RU)")]
    [JsonProperty("unitRus")]
    public string? UnitRus
    {
        get => _unitRus;
        set
        {
            if (string.Equals(_unitRus, value, StringComparison.Ordinal)) return;
            _unitRus = value;
            OnPropertyChanged(nameof(UnitRus));
        }
    }

    [Display(Name = "Актуально")]
    [JsonProperty("isActual")]
    public bool IsActual
    {
        get => _isActual;
        set
        {
            // Value-type fields compare with ==; _isActual starts false, so a first assignment of
            // false stores nothing new and raises no notification.
            if (_isActual == value) return;
            _isActual = value;
            OnPropertyChanged(nameof(IsActual));
        }
    }

    [Display(Name = "Код")]
    [JsonProperty("code")]
    public int Code
    {
        get => _code;
        set
        {
            // _code starts at 0, so deserializing "code": 0 leaves it untouched and silent,
            // whereas "code": 5 stores the value and notifies.
            if (_code == value) return;
            _code = value;
            OnPropertyChanged(nameof(Code));
        }
    }

    [Display(Name = "Описание кода")]
    [JsonProperty("code_CAPTION")]
    public string? CodeCaption
    {
        get => _codeCaption;
        set
        {
            if (string.Equals(_codeCaption, value, StringComparison.Ordinal)) return;
            _codeCaption = value;
            OnPropertyChanged(nameof(CodeCaption));
        }
    }
}

/// <summary>
/// Normative document record referenced by ResearchObjInfoModel.IdMethod; nearly every field is
/// nullable and stays null when its key is absent, but IsActual is a plain bool and reads false
/// instead.
/// </summary>
public class NormDocModel
{
    public event PropertyChangedEventHandler? PropertyChanged;

    [Display(Name = "#")]
    [JsonProperty("id")]
    public int? Id { get; set; }

    [Display(Name = "Наименование")]
    [JsonProperty("name")]
    public string? Name { get; set; }

    [Display(Name = "Отображаемое название")]
    [JsonProperty("displayName")]
    public string? DisplayName { get; set; }

    [JsonProperty("docTypeId")]
    [Display(Name = "Тип документа")]
    public int? DocTypeId { get; set; }

    [JsonProperty("docDesignation")]
    [Display(Name = "Обозначение документа")]
    public string? DocDesignation { get; set; }

    [JsonProperty("masterId")]
    [Display(Name = "Master ID")]
    public string? MasterId { get; set; }

    [JsonProperty("isRequirement")]
    [Display(Name = "Это требование")]
    public bool? IsRequirement { get; set; }

    [JsonProperty("sortIndex")]
    [Display(Name = "Индекс сортировки")]
    public string? SortIndex { get; set; }

    [JsonProperty("isActual")]
    [Display(Name = "Актуален")]
    public bool IsActual { get; set; }

    [JsonProperty("docTypeId_CAPTION")]
    [Display(Name = "Наименование типа документа")]
    public string? DocTypeIdCaption { get; set; }

    [JsonProperty("isUndatedVersion")]
    [Display(Name = "Без даты")]
    public bool? IsUndatedVersion { get; set; }

    [JsonProperty("docStatusId")]
    [Display(Name = "Статус документа")]
    public int? DocStatusId { get; set; }

    [JsonProperty("isMethod")]
    [Display(Name = "Методика")]
    public bool? IsMethod { get; set; }

    [JsonProperty("docStatusId_CAPTION")]
    [Display(Name = "Наименование статуса документа")]
    public string? DocStatusIdCaption { get; set; }
}
