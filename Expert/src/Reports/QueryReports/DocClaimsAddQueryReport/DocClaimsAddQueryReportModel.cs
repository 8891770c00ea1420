/*
 * Describes one row of the extended report and the SQL that produces it. The query joins claims
 * with their checklists, keeps rows whose both header Ids are set, and filters by date range and
 * laboratory address. The @StartDate, @EndDate and @LaboratoryAddressId placeholders share names
 * with the properties of the parameters model. Display names become column captions and export
 * headers. Properties marked ReportColumnHidden are left out of the export.
 */
using System.ComponentModel.DataAnnotations;
using Expert.Controls.QueryReport.Attributes;
using ExpertModels;
using ExpertModels.Parameters;

namespace Expert.Reports.QueryReports.DocClaimsAddQueryReport
{
    [Display(Name = "Отчет для ФГИС (расширенный)")]
    [ReportSqlQuery($"""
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
                            x.LaboratoryAddressName,
                            a.BrokerName,
                            a.CategoryCode
                     FROM doc_claims_vw a INNER JOIN doc_checklists_vw x ON x.Id = a.CheckListId
                     WHERE     a.HeaderId IS NOT NULL
                           AND x.HeaderId IS NOT NULL
                           AND a.Dated BETWEEN @StartDate AND @EndDate
                           AND x.LaboratoryAddressId = @LaboratoryAddressId
                     ORDER BY [No], Id

                     """)]
    public class DocClaimsAddQueryReportModel
    {
        /// <summary>
        /// Hidden from the export, but the form uses it as the cache key and to open the claim
        /// record.
        /// </summary>
        [Display(Name = "Документ заявителя #")]
        [ReportColumnHidden(true)]
        public int Id { get; set; }

        [Display(Name = "№ п/п")]
        public int Rn { get; set; }

        /// <summary>
        /// A string because the query formats the number with five digits, e.g. 42 becomes "00042".
        /// </summary>
        [Display(Name = "Номер")]
        public string? No { get; set; }

        [Display(Name = "Дата")]
        public DateTime Dated { get; set; }

        /// <summary>
        /// An enum; the export writes its Display name when one is set.
        /// </summary>
        [Display(Name = "Тип заявки")]
        public ClaimType ClaimType { get; set; }

        [Display(Name = "Заявитель")]
        public string? Client { get; set; }

        [Display(Name = "ОГРН")]
        public string? Ogrn { get; set; }

        [Display(Name = "Марка")]
        public string? BrandName { get; set; }

        [Display(Name = "Модель")]
        public string? ModelName { get; set; }

        [Display(Name = "Кузов")]
        public string? FrameName { get; set; }

        [Display(Name = "Исполнение")]
        public string? ConfigName { get; set; }

        [Display(Name = "Номер кузова/VIN")]
        public string? Vin { get; set; }

        [Display(Name = "Год выпуска")]
        public int? ReleaseYear { get; set; }

        [Display(Name = "Брокер")]
        public string? BrokerName { get; set; }

        [Display(Name = "Категория ТС")]
        public string? CategoryCode { get; set; }

        /// <summary>
        /// Hidden from the export; the query already filters to one laboratory address.
        /// </summary>
        [Display(Name = "Лаборатория")]
        [ReportColumnHidden(true)]
        public string? LaboratoryName { get; set; }

        [Display(Name = "Адрес лаборатории")]
        [ReportColumnHidden(true)]
        public string? LaboratoryAddressName { get; set; }
    }
}
