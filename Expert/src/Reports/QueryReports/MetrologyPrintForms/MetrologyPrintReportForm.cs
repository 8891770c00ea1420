/*
 * A DOCX report form with one parameter set that chooses between four outputs: a check schedule,
 * an attestation schedule, a maintenance schedule, or an equipment form. SetControls renders the
 * Kind combo box with enum display names and shows or hides date fields on each Kind change.
 * BuildDocumentAsync reads rows with the SQL attached to the chosen kind's row model, maps them to
 * items and passes them to the matching report builder. The returned file name becomes the window
 * title.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using Expert.Controls.QueryReport;
using Expert.Controls.QueryReport.Attributes;
using Expert.Reports.Metrology;
using Expert.Reports.QueryReports.EquipmentForms;
using Expert.Reports.QueryReports.GaugeCheckSchedule;
using Expert.Reports.QueryReports.MaintenanceSchedule;
using Expert.Services;
using ReportLib;
using ExpertModels.Laboratory;
using Dapper;
using Microsoft.Data.SqlClient;
using Expert.Utils;

namespace Expert.Reports.QueryReports.MetrologyPrintForms;

public class MetrologyPrintReportForm : BaseDocxReportForm<MetrologyPrintReportModel, MetrologyPrintParametersModel>
{
  protected override async Task<Dictionary<string, object>> GetParametersDefaultValuesAsync()
  {
    var result = new Dictionary<string, object>();
    var service = new UsersDefaultValuesService();
    // Loads the current user's saved defaults and pre-fills LaboratoryAddressId only when a record
    // exists and its address is set; otherwise no defaults are returned.
    var item = (await service.GetListAsync("UserId = @Id", Program.CurrentUser)).FirstOrDefault();
    if (item is { LaboratoryAddressId: not null })
      result.Add("LaboratoryAddressId", item.LaboratoryAddressId.Value);
    return result;
  }

  protected override bool BuildWhenEmpty => true;

  protected override void SetControls()
  {
    base.SetControls();
    // Searches nested controls for the editor by its name; if it is not found, the display
    // customisation is skipped.
    if (layoutCtrl.Controls.Find("KindCtrl", true).FirstOrDefault() is ComboBoxEdit kind)
    {
      kind.Properties.CustomItemDisplayText += (_, e) =>
      {
        // Dropdown entries may arrive with a null Value, so Item is used as the fallback; any enum
        // is shown by its display name rather than its identifier.
        if ((e.Value ?? e.Item) is Enum value)
          e.DisplayText = value.GetDisplayName();
      };
      kind.CustomDisplayText += (_, e) =>
      {
        if (e.Value is Enum value)
          e.DisplayText = value.GetDisplayName();
      };
      // Widens the dropdown to at least 320 pixels.
      kind.Properties.PopupFormMinSize = new Size(320, 0);
    }

    Parameters.PropertyChanged += (_, e) =>
    {
      if (e.PropertyName == nameof(MetrologyPrintParametersModel.Kind))
        ShowFieldsOfKind();
    };
    // Runs once here so field visibility matches the initial Kind before any change event fires.
    ShowFieldsOfKind();
  }

  /// <summary>
  /// Форма2, Форма3 and Форма4 are the equipment forms; every other kind is a schedule built over a
  /// period.
  /// </summary>
  private static bool IsEquipmentForm(MetrologyPrintKind kind) =>
    kind is MetrologyPrintKind.Форма2 or MetrologyPrintKind.Форма3 or
      MetrologyPrintKind.Форма4;

  private void ShowFieldsOfKind()
  {
    // Equipment forms use a single Dated field, and schedules use PeriodFrom and PeriodTo;
    // FirstDate appears only for ГрафикТО.
    var equipment = IsEquipmentForm(Parameters.Kind);
    ShowField(nameof(MetrologyPrintParametersModel.Dated), equipment);
    ShowField(nameof(MetrologyPrintParametersModel.PeriodFrom), !equipment);
    ShowField(nameof(MetrologyPrintParametersModel.PeriodTo), !equipment);
    ShowField(nameof(MetrologyPrintParametersModel.FirstDate), Parameters.Kind == MetrologyPrintKind.ГрафикТО);
  }

  private void ShowField(string property, bool visible)
  {
    // Layout items are matched by the property name plus "LayoutCtrl"; a missing item is ignored.
    var item = layoutCtrl.Items.OfType<BaseLayoutItem>().FirstOrDefault(i => i.Name == property + "LayoutCtrl");
    if (item != null)
      item.Visibility = visible ? LayoutVisibility.Always : LayoutVisibility.Never;
  }

  protected override async Task<(string FilePath, string Title)> BuildDocumentAsync()
  {
    var (data, fileName) = await BuildSelectedAsync();
    // The title changes only when a non-blank file name comes back.
    if (!string.IsNullOrWhiteSpace(fileName))
      Text = Path.GetFileNameWithoutExtension(fileName);
    return (data, fileName);
  }

  private async Task<(string docxData, string fileName)> BuildSelectedAsync()
  {
    switch (Parameters.Kind)
    {
      // Each schedule case reads its own row model, so the query executed depends on the type
      // argument given to ReadAsync.
      case MetrologyPrintKind.ГрафикПоверок:
      {
        var scheduleReport = new GaugeCheckScheduleReport(GaugeScheduleKind.Checks);
        var laboratoryAddressId = Parameters.LaboratoryAddressId;
        var periodFrom = Parameters.PeriodFrom;
        var periodTo = Parameters.PeriodTo;
        var rows = await ReadAsync<GaugeCheckScheduleReportModel>();
        var result = await scheduleReport.ExecuteAsync(laboratoryAddressId, periodFrom, periodTo,
          rows.Select(s => s.ToItem()).ToList());
        return result;
      }
      case MetrologyPrintKind.ГрафикАттестации:
      {
        var scheduleReport = new GaugeCheckScheduleReport(GaugeScheduleKind.Attestations);
        var laboratoryAddressId = Parameters.LaboratoryAddressId;
        var periodFrom = Parameters.PeriodFrom;
        var periodTo = Parameters.PeriodTo;
        var rows = await ReadAsync<GaugeAttestationScheduleReportModel>();
        var result = await scheduleReport.ExecuteAsync(laboratoryAddressId, periodFrom, periodTo,
          rows.Select(s => s.ToItem()).ToList());
        return result;
      }
      case MetrologyPrintKind.ГрафикТО:
      {
        var scheduleReport = new MaintenanceScheduleReport();
        var laboratoryAddressId = Parameters.LaboratoryAddressId;
        var periodFrom = Parameters.PeriodFrom;
        var periodTo = Parameters.PeriodTo;
        var firstDate = Parameters.FirstDate;
        var rows = await ReadAsync<MaintenanceScheduleReportModel>();
        var result = await scheduleReport.ExecuteAsync(laboratoryAddressId, periodFrom, periodTo, firstDate,
          rows.Select(s => s.ToItem()).ToList());
        return result;
      }
      // Every kind that is not a schedule reaches this branch.
      default:
      {
        var formReport = new EquipmentFormReport();
        var kind = Parameters.Kind;
        var laboratoryAddressId = Parameters.LaboratoryAddressId;
        DateTime? dated = Parameters.Dated;
        var rows = await ReadAsync<EquipmentFormsReportModel>();
        // The cast keeps the numeric value, so each equipment-form kind must share its underlying
        // value with the GaugeKind it stands for.
        var result = await formReport.ExecuteAsync((GaugeKind)kind, laboratoryAddressId, dated,
          rows.Select(s => s.ToItem()).ToList());
        return result;
      }
    }
  }

  private async Task<List<TRow>> ReadAsync<TRow>()
  {
    // The query comes from the row type's ReportSqlQuery attribute; a row type without one throws
    // a NullReferenceException here.
    var query = typeof(TRow).GetCustomAttribute<ReportSqlQueryAttribute>().Value;
    await using var connection = new SqlConnection(Program.LocalSettings.ConnectionString);
    // Dapper binds the public properties of Parameters to the query's @ names, such as @PeriodTo
    // and @LaboratoryAddressId.
    var rows = await connection.QueryAsync<TRow>(query, Parameters);
    // The rows are materialised before the connection is disposed at the end of the method.
    return rows.ToList();
  }
}
