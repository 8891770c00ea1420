/*
 * Maps rows of a laboratory equipment report onto this model. The SQL takes the equipment snapshot
 * for @Dated from equipment_form_at and adds range and error-limit text through an outer apply. It
 * keeps only rows for one laboratory address and one @Kind that are not retired. The query's
 * column names, including the alias on Address1, match the property names one for one. ToItem then
 * copies every property into the report library's equipment item.
 */
using System.ComponentModel.DataAnnotations;
using Dapper;
using Expert.Controls.QueryReport.Attributes;

namespace Expert.Reports.QueryReports.EquipmentForms;

/// <summary>
/// Оснащённость лаборатории на дату @Dated по одному адресу; @Kind выбирает вид
/// оборудования, выбывшие приборы в выборку не попадают.
/// </summary>
[Display(Name = "Оснащенность лаборатории")]
[ReportSqlQuery("""
    select e.InvNo,
           e.FactoryNo,
           e.TypeName,
           e.GrsiNo,
           e.SoftwareName,
           e.SoftwareVersion,
           e.ProductCharacteristics,
           e.TestedObjectGroups,
           e.TechnicalCharacteristics,
           e.Purpose,
           e.ManufacturerCountry,
           e.Manufacturer,
           e.ProducedYear,
           e.CommissionedOn,
           e.AccuracyClass,
           r.RangesText,
           r.ErrorLimitsText,
           e.CheckIntervalMonths,
           e.CheckDocument,
           e.CheckStart,
           e.CheckExpired,
           e.CheckArshinId,
           e.OwnershipTypeName,
           e.OwnerName,
           e.ContractName,
           e.InstallLocation,
           e.Address1 as LaboratoryAddress
      from dbo.equipment_form_at(@Dated) e
           outer apply dbo.gauge_type_ranges_text(e.GaugeTypeId) r
     where e.LaboratoryAddressId = @LaboratoryAddressId
       and e.GaugeType = @Kind
       and e.IsRetired = 0
     order by e.InvNo, e.TypeName
    """)]
public class EquipmentFormsReportModel
{
    /// <summary>
    /// InvNo is the first sort key and TypeName the second, so equipment sharing an inventory
    /// number is ordered by name; rows equal in both have no defined order.
    /// </summary>
    [Display(Name = "Инвентарный номер")]
    public string? InvNo { get; set; }
    [Display(Name = "Заводской номер")]
    public string? FactoryNo { get; set; }
    [Display(Name = "Наименование")]
    public string? TypeName { get; set; }
    [Display(Name = "Номер в Госреестре")]
    public string? GrsiNo { get; set; }
    [Display(Name = "Программное обеспечение")]
    public string? SoftwareName { get; set; }
    [Display(Name = "Версия ПО")]
    public string? SoftwareVersion { get; set; }
    [Display(Name = "Характеристики продукции")]
    public string? ProductCharacteristics { get; set; }
    [Display(Name = "Испытуемые группы")]
    public string? TestedObjectGroups { get; set; }
    [Display(Name = "Технические характеристики")]
    public string? TechnicalCharacteristics { get; set; }
    [Display(Name = "Назначение")]
    public string? Purpose { get; set; }
    [Display(Name = "Страна")]
    public string? ManufacturerCountry { get; set; }
    [Display(Name = "Изготовитель")]
    public string? Manufacturer { get; set; }
    [Display(Name = "Год выпуска")]
    public int? ProducedYear { get; set; }
    [Display(Name = "Введён в эксплуатацию"), DisplayFormat(DataFormatString = "dd.MM.yyyy")]
    public DateTime? CommissionedOn { get; set; }
    [Display(Name = "Класс точности")]
    public string? AccuracyClass { get; set; }
    /// <summary>
    /// RangesText and ErrorLimitsText are the only columns taken from gauge_type_ranges_text.
    /// Because it is joined by outer apply, equipment whose type yields no row there still keeps
    /// its row, with both values null.
    /// </summary>
    [Display(Name = "Диапазон измерений")]
    public string? RangesText { get; set; }
    [Display(Name = "Пределы погрешности")]
    public string? ErrorLimitsText { get; set; }
    [Display(Name = "Интервал, мес.")]
    public int? CheckIntervalMonths { get; set; }
    [Display(Name = "Свидетельство")]
    public string? CheckDocument { get; set; }
    [Display(Name = "Поверка от"), DisplayFormat(DataFormatString = "dd.MM.yyyy")]
    public DateTime? CheckStart { get; set; }
    [Display(Name = "Поверка до"), DisplayFormat(DataFormatString = "dd.MM.yyyy")]
    public DateTime? CheckExpired { get; set; }
    [Display(Name = "Запись в фонде")]
    public string? CheckArshinId { get; set; }
    [Display(Name = "Вид владения")]
    public string? OwnershipTypeName { get; set; }
    [Display(Name = "Владелец")]
    public string? OwnerName { get; set; }
    [Display(Name = "Документ-основание")]
    public string? ContractName { get; set; }
    [Display(Name = "Место установки")]
    public string? InstallLocation { get; set; }
    /// <summary>
    /// Адрес подставляется фильтром @LaboratoryAddressId — строка нужна в шаблоне.
    /// </summary>
    [Display(Name = "Адрес лаборатории"), ReportColumnHidden(true)]
    public string? LaboratoryAddress { get; set; }

    /// <summary>
    /// Copies all 27 properties into the report library's item by name with no conversion,
    /// including LaboratoryAddress, which is hidden from the table. A property added to this model
    /// reaches the item only if it is also assigned here.
    /// </summary>
    public ReportLib.EquipmentFormTags.Item ToItem() => new()
    {
        TypeName = TypeName,
        GrsiNo = GrsiNo,
        SoftwareName = SoftwareName,
        SoftwareVersion = SoftwareVersion,
        Manufacturer = Manufacturer,
        ManufacturerCountry = ManufacturerCountry,
        ProducedYear = ProducedYear,
        FactoryNo = FactoryNo,
        InvNo = InvNo,
        CommissionedOn = CommissionedOn,
        ProductCharacteristics = ProductCharacteristics,
        TestedObjectGroups = TestedObjectGroups,
        TechnicalCharacteristics = TechnicalCharacteristics,
        Purpose = Purpose,
        AccuracyClass = AccuracyClass,
        RangesText = RangesText,
        ErrorLimitsText = ErrorLimitsText,
        CheckIntervalMonths = CheckIntervalMonths,
        CheckDocument = CheckDocument,
        CheckStart = CheckStart,
        CheckExpired = CheckExpired,
        CheckArshinId = CheckArshinId,
        OwnershipTypeName = OwnershipTypeName,
        OwnerName = OwnerName,
        ContractName = ContractName,
        InstallLocation = InstallLocation,
        LaboratoryAddress = LaboratoryAddress,
    };
}
