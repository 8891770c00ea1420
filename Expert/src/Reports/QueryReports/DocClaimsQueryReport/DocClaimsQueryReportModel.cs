/*
 * Describes one row of the claims report. The class-level attribute holds the SQL text, whose
 * @StartDate, @EndDate and @LaboratoryAddressId names match the parameters model's properties.
 * Display names become column headers, and ReportColumnHidden keeps a column out of the export.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Expert.Controls.QueryReport.Attributes;
using ExpertModels.Parameters;

namespace Expert.Reports.QueryReports.DocClaimsQueryReport;

/// <summary>
/// The query joins claims to their checklists and keeps only rows where both have a HeaderId. Dated
/// must fall inclusively between the two dates, and the checklist's address must equal the chosen
/// one. Rn numbers rows in No, then Id order, and FORMAT pads No to five digits, e.g. 42 becomes
/// "00042".
/// </summary>
[Display(Name = "Отчет для ФГИС")]
[ReportSqlQuery(
    """
    SELECT a.Id,
           row_number () OVER (ORDER BY a.[No], a.Id) AS Rn,
           FORMAT (a.No, '00000') AS No,
           a.Dated,
           a.ClaimType,
           a.Client,
           a.Ogrn,
           a.BrandName,
           a.ModelName,
           a.FrameName,
           a.ConfigName,
           a.Vin,
           a.ReleaseYear,
           a.LaboratoryName,
           x.LaboratoryAddressName
    FROM doc_claims_vw a INNER JOIN doc_checklists_vw x ON x.Id = a.CheckListId
    WHERE     a.HeaderId IS NOT NULL
          AND x.HeaderId IS NOT NULL
          AND a.Dated BETWEEN @StartDate AND @EndDate
          AND x.LaboratoryAddressId = @LaboratoryAddressId
    ORDER BY [No], Id
    """
)]
public class DocClaimsQueryReportModel
{
    /// <summary>
    /// Hidden from export, but the form uses it to open the claim record on double-click.
    /// </summary>
    [Display(Name = "Документ заявителя #")]
    [ReportColumnHidden(true)]
    public int Id { get; set; }

    [Display(Name = "№ п/п")]
    public int Rn { get; set; }

    /// <summary>
    /// A string because the query returns the zero-padded text rather than the number.
    /// </summary>
    [Display(Name = "Номер")]
    public string No { get; set; }

    [Display(Name = "Дата")]
    public DateTime Dated { get; set; }

    [Display(Name = "Тип заявки")]
    public ClaimType ClaimType { get; set; }

    [Display(Name = "Заявитель")]
    public string Client { get; set; }

    [Display(Name = "ОГРН")]
    public string Ogrn { get; set; }

    [Display(Name = "Марка")]
    public string BrandName { get; set; }
    
    [Display(Name = "Модель")]
    public string ModelName { get; set; }
    
    [Display(Name = "Кузов")]
    public string FrameName { get; set; }
    
    [Display(Name = "Исполнение")]
    public string ConfigName { get; set; }
    
    [Display(Name = "Номер кузова/VIN")]
    public string Vin { get; set; }
    
    /// <summary>
    /// Nullable because the year may be missing; the export writes an empty cell for it.
    /// </summary>
    [Display(Name = "Год выпуска")]
    public int? ReleaseYear { get; set; }
    
    /// <summary>
    /// Selected by the query but hidden, as is the address name below.
    /// </summary>
    [Display(Name = "Лаборатория")]
    [ReportColumnHidden(true)]
    public string LaboratoryName { get; set; }
    
    [Display(Name = "Адрес лаборатории")]
    [ReportColumnHidden(true)]
    public string LaboratoryAddressName { get; set; }
}
