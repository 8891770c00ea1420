/*
 * Runs the equipment forms report. It first fills parameter defaults from the current user's
 * stored default values. It then builds the document by passing the chosen form kind, laboratory
 * address, as-of date and the loaded data rows to the metrology report builder, which returns the
 * template path and document name.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.XtraLayout.Utils;
using Expert.Controls;
using Expert.Controls.QueryReport;
using Expert.Services;
using ExpertModels;
using ReportLib;

namespace Expert.Reports.QueryReports.EquipmentForms;

public class EquipmentFormsReportForm : BaseDocxReportForm<EquipmentFormsReportModel, EquipmentFormsReportParametersModel>
{
    protected override async Task<Dictionary<string, object>> GetParametersDefaultValuesAsync()
    {
        Dictionary<string, object> defaultValues = new();
        UsersDefaultValuesService usersValuesService = new();
        // Looks up stored defaults filtered by the current user and uses only the first record
        // returned. If none is found, the returned dictionary stays empty.
        UsersDefaultValueModel? usersValues = (await usersValuesService.GetListAsync("UserId = @Id", Program.CurrentUser, null, null, true)).FirstOrDefault();
        if (usersValues != null)
        {
            // A null address is skipped, so the key is left out rather than mapped to null. The
            // key is the parameter property's name.
            if (usersValues.LaboratoryAddressId != null)
                defaultValues.Add(nameof(EquipmentFormsReportParametersModel.LaboratoryAddressId), usersValues.LaboratoryAddressId.Value);
        }
        return defaultValues;
    }

    protected override async Task<(string FilePath, string Title)> BuildDocumentAsync()
    {
        // Kind is converted by numeric value, so the enum's order must stay aligned with
        // GaugeKind. Each row is turned into an item with ToItem before the call.
        Expert.Reports.Metrology.EquipmentFormReport equipmentFormReport = new();
        (string templatePath, string documentName) = await equipmentFormReport.ExecuteAsync(
            (ExpertModels.Laboratory.GaugeKind)Parameters.Kind,
            Parameters.LaboratoryAddressId,
            Parameters.Dated,
            Data.Select(s => s.ToItem()).ToList()
        );
        return (templatePath, documentName);
    }
}
