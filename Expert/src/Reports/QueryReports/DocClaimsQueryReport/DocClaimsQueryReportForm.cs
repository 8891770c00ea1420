/*
 * Runs a query report of claim documents in a grid, opens the matching claim record when a row is
 * double-clicked, pre-fills the laboratory address filter from the current user's saved defaults,
 * and exports the visible columns to a spreadsheet file. The export reads the row model's
 * properties by reflection twice over. The first pass writes the header row and builds a map from
 * column index to property name. The second pass walks every loaded row through that map, so data
 * cells land under the same headers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using Expert.Controls.QueryReport;
using Expert.Controls.QueryReport.Attributes;
using Expert.Forms.Documents;
using Expert.Services;
using ExpertModels.Documents;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Laboratory;
using ExpertModels.Parameters;

namespace Expert.Reports.QueryReports.DocClaimsQueryReport;

public class DocClaimsQueryReportForm : BaseQueryReportForm<DocClaimsQueryReportModel, DocClaimsQueryReportParametersModel>
{
    public DocClaimsQueryReportForm()
    {
        // Double-clicks on the grid are routed to the handler below, which receives the row model
        // and the field name.
        OnCellDoubleClick += OnOnCellDoubleClick;
    }
    private void OnOnCellDoubleClick(DocClaimsQueryReportModel data, string fieldname)
    {
        // Id is a non-nullable int in the row model, so this only returns when no row was
        // supplied.
        if (data?.Id is null) return;
        var form = new DocClaimRecordForm(data.Id, null);
        // The key joins the form type, model name and row Id, e.g.
        // "DocClaimRecordForm_DocClaimModel_42", so each record gets its own key.
        Program.MainForm.OpenForm(form, $"{form.GetType().Name}_{nameof(DocClaimModel)}_{data.Id}");
    }

    protected override async Task<Dictionary<string, object>?> GetParametersDefaultValuesAsync()
    {
        var result = new Dictionary<string, object>();
        var valueService = new UsersDefaultValuesService();
        // Takes the first default-values row stored for the current user; if there is none, no
        // defaults are returned.
        var usersDefaultValueModel = (await valueService.GetListAsync("UserId = @Id",Program.CurrentUser)).FirstOrDefault();
        // Only the laboratory address is defaulted, keyed by the parameter property's name; the
        // dates keep their own initial values.
        if (usersDefaultValueModel?.LaboratoryAddressId is not null)
        {
            //Получаем модель адреса лаборатории
            var laboratoryAddressModel = await UiExts.GetCrudService<LaboratoryAddressModel>().GetAsync(usersDefaultValueModel.LaboratoryAddressId.Value);
            result.Add(nameof(DocClaimsQueryReportParametersModel.LaboratoryAddressId), laboratoryAddressModel.Id);
        }

        return result;
    }

    protected override async Task ExportReportAsync(string filename)
    {
        using var workbook = new Workbook();
        var worksheet = workbook.Worksheets[0];
        worksheet.Name = "Отчет для ФГИС";
        workbook.Unit = DevExpress.Office.DocumentUnit.Centimeter;
        gridVw.ShowLoadingPanel();
        // EndDate and HideLoadingPanel sit in finally, so the grid's loading panel is cleared even
        // if filling fails; saving below is then skipped.
        workbook.BeginUpdate();
        try
        {
            // r and c track the current row and column; cols maps each written column index to its
            // property name, in header order.
            int r = 0, c = 0;
            var cols = new Dictionary<int, string>();

            //Инициализация заголовков для экспорта
            foreach (var property in typeof(DocClaimsQueryReportModel).GetProperties())
            {
                //Пропускаем скрытые поля
                var hidden=property.GetCustomAttribute<ReportColumnHiddenAttribute>()?.Value;
                // Skips Id, LaboratoryName and LaboratoryAddressName, so 12 of the 15 properties
                // become columns and c ends at 12.
                if (hidden is true) continue;

                //Проверяем названия поля локализации
                var localization =
                    property.GetCustomAttribute<System.ComponentModel.DataAnnotations.DisplayAttribute>()?.Name;
                // Falls back to the raw property name when no Display name is set.
                localization = string.IsNullOrWhiteSpace(localization) ? property.Name : localization;
                var columnCell = worksheet.Cells[r, c];
                columnCell.SetValue(localization);
                cols.Add(c, property.Name);
                c++;
            }
            //Заливка заголовков для экспорта
            var columnTitleRange = worksheet.Range.FromLTRB(0, r, c - 1, r);
            columnTitleRange.FillColor = Color.LightGray;
            columnTitleRange.Font.Bold = true;
            columnTitleRange.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
            r++;

            //Вывод данных на лист
            foreach (var row in Data)
            {
                foreach (var col in cols)
                {
                    var val = row.GetValue(col.Value);
                    // Null values such as a missing ReleaseYear become empty cells.
                    if (val is null)
                    {
                        worksheet.Cells[r, col.Key].Value = "";
                        continue;
                    }
                    // Enum values such as ClaimType are written as their member's Display name, or
                    // as the member name ("G" format) when no Display name is set.
                    if (val is Enum newEnum)
                    {
                        var localization = newEnum.GetAttribute<System.ComponentModel.DataAnnotations.DisplayAttribute>()?
                                       .Name;
                        worksheet.Cells[r, col.Key].SetValue(string.IsNullOrWhiteSpace(localization)
                            ? newEnum.ToString("G")
                            : localization);
                        continue;
                    }
                    worksheet.Cells[r, col.Key].SetValue(val);
                }
                r++;
            }
            // Fits the widths of columns 0 through c to their contents.
            worksheet.Columns.AutoFit(0, c);
            workbook.CalculateFullRebuild();
        }
        finally
        {
            workbook.EndUpdate();
            gridVw.HideLoadingPanel();
        }
        // Written as Open XML after the update block has closed, while the workbook is still alive
        // inside its using scope.
        await workbook.SaveDocumentAsync(filename, DocumentFormat.OpenXml);
    }
}
