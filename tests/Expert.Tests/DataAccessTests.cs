using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using Dapper;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Xpo.DB.Exceptions;
using Expert.Controls;
using Expert.Controls.QueryReport.Attributes;
using Expert.Forms.Refs;
using Expert.ParametersControls;
using Expert.Reports.QueryReports.GaugeCheckSchedule;
using Expert.Reports.QueryReports.MetrologyPrintForms;
using Expert.Services;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Documents;
using ExpertModels.Laboratory;
using ExpertModels.Parameters;
using ExpertModels.Vehicle;
using Microsoft.Data.SqlClient;
using Xunit;

namespace Expert.Tests;

/// <summary>The program's services and report queries on the SQL Server stand-in, as its forms call them.</summary>
[Collection("Database")]
public class DataAccessTests(SchemaDatabase database)
{
    [Fact]
    public async Task ReferenceBook_RoundTripsThroughBaseCrudService()
    {
        // A reference book with no service of its own gets BaseCrudService, as its list and record forms do.
        var positions = UiExts.GetCrudService<StaffPositionModel>();
        var expertId = await positions.InsertAsync(new StaffPositionModel { Name = "Эксперт" });
        var leadId = await positions.InsertAsync(new StaffPositionModel { Name = "Ведущий эксперт" });
        Assert.True(expertId > 0 && leadId > expertId);

        var lead = (await positions.GetAsync(leadId))!;
        Assert.Equal(("Ведущий эксперт", SchemaDatabase.Login, (int?)null), (lead.Name, lead.CreatedBy, lead.OptimisticLockField));
        // Filtered and in the order asked for.
        Assert.Equal(["Ведущий эксперт", "Эксперт"],
            (await positions.GetListAsync("x.Id in @ids", new { ids = new[] { expertId, leadId } }, orderBy: " x.Name ")).Select(p => p.Name));

        // Saved once, the version goes up; a copy read before the save is refused.
        var stale = (await positions.GetAsync(leadId))!;
        lead.Name = "Главный эксперт";
        Assert.True(await positions.UpdateAsync(lead));
        var saved = (await positions.GetAsync(leadId))!;
        Assert.Equal(("Главный эксперт", (int?)1), (saved.Name, saved.OptimisticLockField));
        await Assert.ThrowsAsync<LockingException>(() => positions.UpdateAsync(stale));

        Assert.True(await positions.DeleteAsync(leadId));
        Assert.True(await positions.DeleteAsync(expertId));
        Assert.Null(await positions.GetAsync(leadId));
    }

    [Fact]
    public async Task StaffPlan_SignersFoundByTheirClaimAndConfigTypeLists()
    {
        // The signers a checklist's parameters take (ParametersValuesService): plan rows whose comma
        // lists are empty or hold the claim type and the config type.
        var configTypes = UiExts.GetCrudService<VehicleConfigTypeModel>();
        var sedan = await configTypes.InsertAsync(new VehicleConfigTypeModel { Name = "Седан" });
        var truck = await configTypes.InsertAsync(new VehicleConfigTypeModel { Name = "Грузовой" });
        var positionId = await UiExts.GetCrudService<StaffPositionModel>().InsertAsync(new StaffPositionModel { Name = "Эксперт-техник" });
        var staff = UiExts.GetCrudService<StaffModel>();
        async Task<int> Staff(string name) => await staff.InsertAsync(new StaffModel { LaboratoryId = database.LaboratoryId, NameFull = name, NameShort = name });

        var plans = new StaffPlanService();
        var plan = new StaffPlanModel
        {
            StaffType = StaffPlanType.Эксперт, PositionId = positionId, StaffId = await Staff("Иванов"), LaboratoryAddressId = database.AddressId,
            ClaimTypes = "1,3", ConfigTypes = $"{sedan}, {truck}", Start = new DateTime(2024, 1, 1), Sort = 2,
        };
        var planId = await plans.InsertAsync(plan);
        await plans.InsertAsync(new StaffPlanModel { StaffType = StaffPlanType.Руководитель, PositionId = positionId, StaffId = await Staff("Петров"), ConfigTypes = $"{truck}", Start = new DateTime(2024, 1, 1), Sort = 1 });
        var saved = (await plans.GetAsync(planId))!;
        Assert.Equal(("Иванов", "Седан, Грузовой"), (saved.StaffName, saved.ConfigTypesName));

        async Task<string> Signers(ClaimType claim, int configType) => string.Join(" ",
            (await plans.GetStaffPlanNamesAsync(database.LaboratoryId, database.AddressId, new DateTime(2024, 6, 1), claim, configType)).Select(s => s.NameFull));
        Assert.Equal("Иванов", await Signers(ClaimType.ЗаявкаЮридическогоЛица, sedan));
        Assert.Equal("Петров", await Signers(ClaimType.ЗаявкаФизическогоЛица, truck));
        Assert.Equal("Петров Иванов", await Signers(ClaimType.ЗаявкаЮридическогоЛицаИспытания, truck));

        // A row that has expired by the date is left out.
        saved.Expired = new DateTime(2024, 5, 31);
        Assert.True(await plans.UpdateAsync(saved));
        Assert.Equal("Петров", await Signers(ClaimType.ЗаявкаЮридическогоЛицаИспытания, truck));
    }

    [Fact]
    public async Task CheckSchedule_TakesTheFirstLaterCheckAsDone()
    {
        // As MetrologyPrintReportForm reads the check schedule: the fixture's check expires within
        // the period; the earliest of the valid checks after it (outer apply … top (1)) is the one done.
        using var db = new SqlConnection(database.ConnectionString);
        const string add = "insert into gauges_checks (GaugeId, Document, Start, Expired, Delimeter, Format, IsSuitable) values (@GaugeId, @document, @start, @expired, 0, 0, 1)";
        db.Execute(add, new { database.GaugeId, document = "С-3", start = DateTime.Today.AddDays(5), expired = DateTime.Today.AddDays(400) });
        db.Execute(add, new { database.GaugeId, document = "С-2", start = DateTime.Today.AddDays(3), expired = DateTime.Today.AddDays(400) });
        try
        {
            var query = typeof(GaugeCheckScheduleReportModel).GetCustomAttribute<ReportSqlQueryAttribute>()!.Value;
            var parameters = new MetrologyPrintParametersModel { Kind = MetrologyPrintKind.ГрафикПоверок, LaboratoryAddressId = database.AddressId, PeriodFrom = DateTime.Today, PeriodTo = DateTime.Today.AddDays(30) };
            var row = Assert.Single(await db.QueryAsync<GaugeCheckScheduleReportModel>(query, parameters));
            Assert.Equal(("Манометр", "Давление: 0-10 МПа"), (row.TypeName, row.RangesText));
            Assert.Equal((new DateTime(2024, 2, 1), DateTime.Today.AddDays(20), DateTime.Today.AddDays(3)), (row.CheckStart, row.CheckExpired, row.CheckDone));
        }
        finally
        {
            db.Execute("delete from gauges_checks where Document in (N'С-2', N'С-3')");
        }
    }

    internal static int Parameter(SqlConnection db, string name, SourceType source, ParameterType type = ParameterType.Число) => db.ExecuteScalar<int>(
        "insert into parameters (Name, Start, IsActive, Tag, Source, Type, Fraction, OutputFormat, DelimeterType, ParameterView, Sort) values (@name, '2024-01-01', 1, @name, @source, @type, 1, 0, 0, @view, 1); select max(Id) from parameters",
        new { name, source, type, view = ParameterView.ИзменяемыеХарактеристики });

    /// <summary>The conditions document's parameters tab, filled for its date and shown in a form, as DocConditionRecordForm has it.</summary>
    private async Task<(int DocId, DocConditionsParametersControl Control)> ConditionsTab(Form form)
    {
        var docId = await new DocConditionsCrudService().InsertAsync(new DocConditionModel { Dated = new DateTime(2024, 3, 1), LaboratoryAddressId = database.AddressId });
        var control = new DocConditionsParametersControl(new BaseRecordFormParametersOptions { SourceTypes = [SourceType.ДокументИзменениеДанныхОкружения] });
        control.SetFillParametersAction(() => new ParameterFillListControlFillPayload { Dated = new DateTime(2024, 3, 1) });
        form.Controls.Add(control);
        form.Show();
        await control.FillAsync();
        return (docId, control);
    }

    /// <summary>The table of the parameters tab with a parameter's Значение cell current, as the user leaves it selected.</summary>
    private static async Task<DataGridView> ValueCell(DocConditionsParametersControl control, int parameterId)
    {
        var view = (GridView)typeof(ParametersListControl<DocConditionParameterModel>).GetField("GridVw", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(control)!;
        view.FocusedRowHandle = view.LocateByValue(nameof(BaseEntityParameterModel.ParameterId), parameterId);
        var table = All(control).OfType<DataGridView>().Single();
        for (var i = 0; i < 100 && table.CurrentRow == null; i++) await Task.Delay(10); // the table takes the focused row once shown
        table.CurrentCell = table.CurrentRow!.Cells.Cast<DataGridViewCell>().Single(c => (table.Columns[c.ColumnIndex].Tag as GridColumn)?.FieldName == nameof(BaseEntityParameterModel.Value));
        return table;
    }

    internal static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => All(x).Prepend(x));

    /// <summary>The editor that start opens on the table's current cell (a text box not open before).</summary>
    private static async Task<TextBox> EditorOpenedBy(DataGridView table, Action start)
    {
        var open = All(table).OfType<TextBox>().ToList();
        start();
        for (var i = 0; i < 100 && !All(table).OfType<TextBox>().Any(b => b.Visible && !open.Contains(b)); i++) await Task.Delay(10);
        return All(table).OfType<TextBox>().Single(b => b.Visible && !open.Contains(b));
    }

    /// <summary>Types text into a parameter's Значение cell as a user does: the cell clicked into edit, its text box typed into, the cell left open.</summary>
    internal static async Task TypeIntoValueCell(DocConditionsParametersControl control, int parameterId, string text)
    {
        var table = await ValueCell(control, parameterId);
        (await EditorOpenedBy(table, () => table.BeginEdit(true))).Text = text;
    }

    /// <summary>Types digits on a parameter's selected Значение cell with no editor open, each key's press and character reaching the table
    /// as the keyboard's do; the cell is left open.</summary>
    private static async Task TypeKeysOnValueCell(DocConditionsParametersControl control, int parameterId, string digits)
    {
        var table = await ValueCell(control, parameterId);
        var processKey = typeof(Control).GetMethod("ProcessKeyMessage", BindingFlags.Instance | BindingFlags.NonPublic)!;
        await EditorOpenedBy(table, () =>
        {
            foreach (var ch in digits)
            foreach (var (msg, key) in new[] { (0x100, Keys.D0 + (ch - '0')), (0x102, (Keys)ch) }) // WM_KEYDOWN, WM_CHAR
                processKey.Invoke(table, [Message.Create(table.Handle, msg, (IntPtr)key, IntPtr.Zero)]);
        });
    }

    [Fact]
    public void ConditionsDocument_KeepsTheParameterValuesEntered() => RecordFormsDatabaseTests.UiThread.Run(async () =>
    {
        // As DocConditionRecordForm saves: its parameters tab filled for the document's date, values entered, saved under the document,
        // the value typed last still in its cell's editor: typed into a clicked cell (a decimal more than shown: saved as shown), and keyed on a selected cell over its value.
        using var db = new SqlConnection(database.ConnectionString);
        var temperature = Parameter(db, "Температура", SourceType.ДокументИзменениеДанныхОкружения);
        var humidity = Parameter(db, "Влажность", SourceType.ДокументИзменениеДанныхОкружения);
        using var form = new Form();
        var (docId, control) = await ConditionsTab(form);
        control.BindingList.Single(p => p.ParameterId == humidity).Value = 52m;
        await TypeIntoValueCell(control, temperature, 21.55m.ToString(CultureInfo.CurrentCulture));
        await TypeKeysOnValueCell(control, humidity, "47");
        await control.SaveAsync(docId);

        var saved = await UiExts.GetEntityService<DocConditionParameterModel>().GetListAsync("MasterId = @docId", new { docId });
        Assert.Equal([21.6m, 47m], new[] { temperature, humidity }.Select(id => saved.Single(p => p.ParameterId == id).Value));
    });

    [Fact]
    public void ConditionsDocument_KeepsAStringTypedIntoItsCell() => RecordFormsDatabaseTests.UiThread.Run(async () =>
    {
        // A Строка parameter has no editor of its own: the table's text box, still open when the document is saved.
        using var db = new SqlConnection(database.ConnectionString);
        var protocol = Parameter(db, "Номер протокола", SourceType.ДокументИзменениеДанныхОкружения, ParameterType.Строка);
        using var form = new Form();
        var (docId, control) = await ConditionsTab(form);
        await TypeIntoValueCell(control, protocol, "P-002");
        await control.SaveAsync(docId);

        var saved = await UiExts.GetEntityService<DocConditionParameterModel>().GetListAsync("MasterId = @docId", new { docId });
        Assert.Equal("P-002", saved.Single(p => p.ParameterId == protocol).Value);
    });

    [Fact]
    public async Task ConditionsDocument_DeletedAsItsFormDoes_TakesItsParameterRows()
    {
        // BaseRecordForm's Удалить calls the document's service on the master row alone; the rows saved with it go with it.
        using var db = new SqlConnection(database.ConnectionString);
        var docs = new DocConditionsCrudService();
        var docId = await docs.InsertAsync(new DocConditionModel { Dated = new DateTime(2024, 3, 2), LaboratoryAddressId = database.AddressId });
        await UiExts.GetEntityService<DocConditionParameterModel>().InsertAsync(new DocConditionParameterModel
            { MasterId = docId, ParameterId = Parameter(db, "Давление", SourceType.ДокументИзменениеДанныхОкружения), Value = 101m });

        Assert.True(await docs.DeleteAsync(docId));
        Assert.Equal(0, db.ExecuteScalar<int>("select (select count(*) from doc_conditions where Id = @docId) + (select count(*) from doc_conditions_parameters where MasterId = @docId)", new { docId }));
    }

    [Fact]
    public void ChecklistParameters_FillWithNoDate() => RecordFormsDatabaseTests.UiThread.Run(async () =>
    {
        // DocChecklistRecordForm's tabs fill by the parameter view alone: the date goes as a null parameter.
        using var db = new SqlConnection(database.ConnectionString);
        var mileage = Parameter(db, "Пробег", SourceType.ДокументЧекЛист);
        using var control = new DocChecklistParametersControl(new BaseRecordFormParametersOptions { SourceTypes = [SourceType.ДокументЧекЛист] });
        control.SetFillParametersAction(() => new ParameterFillListControlFillPayload { ParameterView = ParameterView.ИзменяемыеХарактеристики });
        await control.FillAsync();
        Assert.Contains(control.BindingList, p => p.ParameterId == mileage);
    });

    [Fact]
    public void AttachedFiles_AreDeletedWithTheirLinks_AsTheFilesTabDoes() => RecordFormsDatabaseTests.UiThread.Run(async () =>
    {
        const BindingFlags instance = BindingFlags.Instance | BindingFlags.NonPublic;
        ((LocalSettings)SchemaDatabase.Program.GetField("LocalSettings", BindingFlags.Static | BindingFlags.NonPublic)!.GetValue(null)!).PathToFiles = Path.GetTempPath();
        using var db = new SqlConnection(database.ConnectionString);
        var files = new FilesCrudService();
        var ids = new List<int>();
        foreach (var name in new[] { "акт.txt", "фото.txt" })
        {
            ids.Add(await files.InsertAsync(new FileModel { Type = FileType.Прочее, Filename = name, MimeType = "text/plain", Data = [1, 2, 3] }));
            db.Execute("insert into files_sources (Source, SourceId, FileId) values (N'staff', 1, @fileId)", new { fileId = ids.Last() });
        }
        using var form = new StaffRecordForm(UiExts.GetCrudService<StaffModel>(), new StaffModel { Id = 1 }, new BaseRecordFormOptions { FilesParameters = new BaseRecordFormFilesParameters { HasFiles = true } });
        typeof(BaseRecordForm<StaffModel>).GetMethod("SetFilesTab", instance)!.Invoke(form, null);
        var grid = (FileGridControl)typeof(BaseRecordForm<StaffModel>).GetField("FilesCtrl", instance)!.GetValue(form)!;
        bool Stored(int id) => File.Exists(FilesCrudService.GetStorageFilePath(id));

        // A delete whose transaction is rolled back keeps the stored body with its row.
        await using (var connection = new SqlConnection(database.ConnectionString))
        {
            await connection.OpenAsync();
            await using var transaction = await connection.BeginTransactionAsync();
            await connection.ExecuteAsync("delete from files_sources where FileId = @id", new { id = ids[0] }, transaction);
            Assert.True(await files.DeleteAsync(ids[0], transaction));
            await transaction.RollbackAsync();
        }
        Assert.True(Stored(ids[0]));

        // Both files selected in the tab and deleted with its Удалить button, answered Yes: the record form's
        // handler unlinks each, and the rows and then the bodies go.
        using var tab = new Form();
        tab.Controls.Add(grid);
        tab.Show();
        await grid.RefreshAsync();
        ((GridView)typeof(FileGridControl).GetField("GridVw", instance)!.GetValue(grid)!).SelectAll();
        using var boxes = new Boxes(DialogResult.Yes);
        ((BarItem)typeof(FileGridControl).GetField("DeleteBtn", instance)!.GetValue(grid)!).PerformClick();
        for (var i = 0; i < 1000 && ids.Any(Stored); i++) await Task.Delay(10);

        Assert.Equal(["Удаление: Удалить выделенные записи?"], boxes.Shown);
        Assert.Equal(0, db.ExecuteScalar<int>("select count(*) from files_sources where FileId in @ids", new { ids }));
        Assert.Equal(0, db.ExecuteScalar<int>("select count(*) from files where Id in @ids", new { ids }));
        Assert.DoesNotContain(ids, Stored);
    });
}
