/*
 * Carries one spreadsheet row of equipment data together with its range rows, as plain
 * auto-properties without change notification. Several values are held both as raw text and as
 * split fields, for example ManufacturerRaw beside ManufacturerCountry and Manufacturer, and
 * CheckRaw beside CheckDocument and the two check dates. Error and GaugeId together decide,
 * through HasError and Action, whether the row is skipped, updated or created.
 */
using System.ComponentModel.DataAnnotations;

namespace ExpertModels;

/// <summary>
/// One range line attached to an equipment row through Ranges, with its range and error limit kept
/// as text rather than numbers.
/// </summary>
public class EquipmentRangeExcelModel
{
    public int RowNo { get; set; }
    public string ParameterName { get; set; }
    public string RangeText { get; set; }
    public string ErrorLimit { get; set; }
    public string Note { get; set; }
}

public class EquipmentExcelModel
{
    [Display(Name = "№")]
    public int RowNo { get; set; }

    [Display(Name = "Строка листа")]
    public int SheetRow { get; set; }

    [Display(Name = "Тип")]
    public string Kind { get; set; }

    [Display(Name = "Измеряемые характеристики")]
    public string ProductCharacteristics { get; set; }

    [Display(Name = "Наименование СИ")]
    public string TypeName { get; set; }

    [Display(Name = "ПО")]
    public string SoftwareName { get; set; }

    [Display(Name = "Комплектность")]
    public string Completeness { get; set; }

    [Display(Name = "Номер ГРСИ")]
    public string GrsiNo { get; set; }

    [Display(Name = "Изготовитель (исходно)")]
    public string ManufacturerRaw { get; set; }

    [Display(Name = "Страна")]
    public string ManufacturerCountry { get; set; }

    [Display(Name = "Изготовитель")]
    public string Manufacturer { get; set; }

    [Display(Name = "Год выпуска")]
    public int? ProducedYear { get; set; }

    [Display(Name = "Год ввода")]
    public int? CommissionedYear { get; set; }

    [Display(Name = "Заводской номер")]
    public string FactoryNo { get; set; }

    [Display(Name = "Инвентарный номер")]
    public string InvNo { get; set; }

    [Display(Name = "Поверка (исходно)")]
    public string CheckRaw { get; set; }

    [Display(Name = "Документ поверки")]
    public string CheckDocument { get; set; }

    [Display(Name = "Поверка с")]
    public DateTime? CheckFrom { get; set; }

    [Display(Name = "Поверка по")]
    public DateTime? CheckTo { get; set; }

    [Display(Name = "МПИ, мес.")]
    public int? CheckIntervalMonths { get; set; }

    [Display(Name = "Запись в Аршине")]
    public string ArshinId { get; set; }

    [Display(Name = "Собственность (исходно)")]
    public string OwnershipRaw { get; set; }

    [Display(Name = "Вид владения")]
    public string OwnershipTypeName { get; set; }

    [Display(Name = "Вид документа")]
    public string ContractKindName { get; set; }

    [Display(Name = "Номер документа")]
    public string ContractNo { get; set; }

    [Display(Name = "Дата документа")]
    public DateTime? ContractDate { get; set; }

    [Display(Name = "Место установки")]
    public string InstallLocation { get; set; }

    [Display(Name = "Доп. характеристики")]
    public string AdditionalCharacteristics { get; set; }

    [Display(Name = "Обозначение в макете")]
    public string Tag { get; set; }

    [Display(Name = "Уже в базе #")]
    public int? GaugeId { get; set; }

    [Display(Name = "Ошибки")]
    public string Error { get; set; }

    /// <summary>
    /// Whitespace-only counts as no error, so an Error of three spaces gives false, just as null or
    /// empty does.
    /// </summary>
    public bool HasError => !string.IsNullOrWhiteSpace(Error);

    /// <summary>
    /// Error takes precedence over GaugeId. An error with GaugeId 5 still gives Пропуск, while
    /// without an error GaugeId 5 gives Обновление and a null GaugeId gives Создание.
    /// </summary>
    [Display(Name = "Действие")]
    public string Action => HasError ? "Пропуск" : (GaugeId.HasValue ? "Обновление" : "Создание");

    /// <summary>
    /// The list is get-only and initialised here, so it is never null and callers add to it rather
    /// than replace it.
    /// </summary>
    public List<EquipmentRangeExcelModel> Ranges { get; } = new();
}
