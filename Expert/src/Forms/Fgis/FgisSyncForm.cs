/*
 * Each laboratory that has FGIS settings is synchronised with the registry, and then the
 * registry's shared NSI dictionaries are loaded, with progress written as time-stamped lines to
 * the form's log box. SyncAsync walks the settings rows. For each laboratory with a registration
 * number and a valid token, it runs SyncLaboratoryAsync for addresses, employees, their roles and
 * equipment. After the loop it runs SyncNsiAsync once, using the first laboratory's API that got
 * through. Paged NSI lists are read with ReadAllAsync, and most results are written with
 * UpsertAsync, which matches rows by FgisId. Any exception ends the whole run.
 */
using DevExpress.XtraEditors;
using Expert.Forms.Utils;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Fgis;
using ExpertModels.Laboratory;
using FgisLibV2;
using FgisLibV2.Utils;
using FgisLibV2.Models.Request;

namespace Expert.Forms.Fgis;

/// <summary>
/// Загрузка справочников реестра ФГИС в локальные таблицы fgis_*: по каждой лаборатории с
/// настройками ФГИС - адреса, сотрудники с их функциями (роли) и оборудование; общие справочники
/// НСИ - функции сотрудников, показатели, единицы измерения, нормативные документы, методы и
/// условия испытаний. Запись ищется по FgisId (и лаборатории): найденная обновляет наименование,
/// новая добавляется; локальные записи не удаляются, так как на них ссылаются сопоставления.
/// </summary>
public class FgisSyncForm : XtraForm
{
    /// <summary>
    /// The Limit of each NSI page request. Without a server total, a page shorter than this is
    /// taken as the last one.
    /// </summary>
    private const int PageSize = 500;
    private readonly TextBox _logBox = new() { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
    private readonly Button _syncBtn = new() { Text = "Синхронизировать", Width = 140 };
    private readonly Button _closeBtn = new() { Text = "Закрыть", Width = 100, DialogResult = DialogResult.Cancel };

    public FgisSyncForm()
    {
        Text = "Синхронизация с ФГИС";
        StartPosition = FormStartPosition.CenterParent;
        ClientSize = new Size(640, 420);
        var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
        buttons.Controls.AddRange([_closeBtn, _syncBtn]);
        Controls.Add(_logBox);
        Controls.Add(buttons);
        CancelButton = _closeBtn;
        _syncBtn.Click += async (_, _) => await SyncAsync();
    }

    private void Log(string text) => _logBox.AppendText($"{DateTime.Now:HH:mm:ss} {text}\r\n");

    private async Task SyncAsync()
    {
        // Both buttons stay disabled while a run is in progress, so a second run cannot start and
        // the close button cannot be used; the finally block turns them back on.
        _syncBtn.Enabled = false;
        _closeBtn.Enabled = false;
        try
        {
            var settings = await UiExts.GetCrudService<FgisLaboratorySettingsModel>().GetListAsync();
            FgisApiCached nsiApi = null;
            foreach (var setting in settings)
            {
                var lab = await UiExts.GetCrudService<LaboratoryModel>().GetAsync(setting.LaboratoryId);
                // A settings row whose laboratory is missing or has a blank LicenseNo is logged
                // and skipped.
                if (string.IsNullOrWhiteSpace(lab?.LicenseNo))
                {
                    Log($"Лаборатория #{setting.LaboratoryId}: не указан рег.номер, пропущена");
                    continue;
                }

                var api = Program.FgisBiApi.GetApiCached(lab.LicenseNo);
                // Without a working token the laboratory is skipped, and the loop goes on with the
                // next one.
                if (!await EnsureTokenAsync(api, lab))
                {
                    Log($"{lab.Name}: нет токена, пропущена");
                    continue;
                }

                await SyncLaboratoryAsync(api, lab);
                // The NSI dictionaries are shared, so they are read once, after the loop, with the
                // first laboratory's API that passed the token check.
                nsiApi ??= api;
            }

            // When no laboratory got through, the NSI step is skipped.
            if (nsiApi == null)
            {
                Log("Нет лабораторий для синхронизации");
                return;
            }

            await SyncNsiAsync(nsiApi);
            Log("Синхронизация завершена");
        }
        catch (Exception e)
        {
            // The error goes to the program log, to the form's log box and to a message box;
            // laboratories after the failing one are not processed.
            Program.Log.Error(e);
            Log("Ошибка: " + e.Message);
            XtraMessageBox.Show(e.Message, "Синхронизация с ФГИС", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            _syncBtn.Enabled = true;
            _closeBtn.Enabled = true;
        }
    }

    /// <summary>
    /// A stored token is checked first; otherwise the user pastes one in TokenForm.
    /// </summary>
    private static async Task<bool> EnsureTokenAsync(FgisApiCached api, LaboratoryModel lab)
    {
        // A stored token is reused only when it is not blank and Actual.GetAsync confirms it.
        if (!string.IsNullOrWhiteSpace(api.Api.Token) && await api.Api.Actual.GetAsync())
            return true;

        var tokenForm = new TokenForm();
        tokenForm.Text = $"{tokenForm.Text}: {lab.Name} {lab.LicenseNo}";
        // Cancelling the token dialog returns false, and SyncAsync skips this laboratory.
        if (tokenForm.ShowDialog() != DialogResult.OK)
            return false;

        api.Api.Token = tokenForm.Token;
        if (await api.Api.Actual.GetAsync())
            return true;
        // A pasted token that fails the check throws, which ends the whole run in SyncAsync.
        throw new FgisException("Переданный токен не действителен");
    }

    private async Task SyncLaboratoryAsync(FgisApiCached api, LaboratoryModel lab)
    {
        // The first registry laboratory found for the license number is used; if there is none, an
        // exception is thrown.
        var laboratory = (await api.Api.Nsi.LaboratoryAsync(lab.LicenseNo))?.Items?.FirstOrDefault()
                         ?? throw new FgisLogicException($"Не найдена лаборатория '{lab.LicenseNo}'");
        var company = await api.Api.Nsi.CompanyAsync(laboratory.Id);

        // A null company or null address list gives an empty list, so nothing is upserted and the
        // log shows 0.
        var addresses = company?.Addresses ?? [];
        await UpsertAsync(UiExts.GetCrudService<FgisAddressModel>(), addresses, a => a.Id, a => a.FullAddress, lab.Id,
            x => x.LaboratoryId, (x, l) => x.LaboratoryId = l);
        Log($"{lab.Name}: адреса - {addresses.Count}");

        var employees = await api.Api.Nsi.EmployeesAsync(laboratory.Id) ?? [];
        var employeesService = UiExts.GetCrudService<FgisEmployeeModel>();
        await UpsertAsync(employeesService, employees, e => e.Id,
            e => string.Join(" ", new[] { e.SecondName, e.FirstName, e.Patronymic }.Where(w => !string.IsNullOrWhiteSpace(w))),
            lab.Id, x => x.LaboratoryId, (x, l) => x.LaboratoryId = l);
        Log($"{lab.Name}: сотрудники - {employees.Count}");

        // Roles are the functions of each employee's workplace, kept per local employee row.
        var localEmployees = await employeesService.GetListAsync(" LaboratoryId = @Id ", lab);
        var rolesService = UiExts.GetCrudService<FgisEmployeeRoleModel>();
        var roles = 0;
        foreach (var employee in employees)
        {
            var local = localEmployees.FirstOrDefault(f => f.FgisId == employee.Id);
            // An employee from the registry that has no local row for this laboratory is skipped.
            if (local == null)
                continue;
            var functions = employee.Workplaces?.Functions ?? [];
            // Roles are owned by the local employee row, not by the laboratory, so each employee's
            // functions are matched only among that employee's roles.
            await UpsertAsync(rolesService, functions, f => f.Id, f => f.Name, local.Id,
                x => x.FgisEmployeeId, (x, e) => x.FgisEmployeeId = e);
            roles += functions.Count;
        }
        Log($"{lab.Name}: роли сотрудников - {roles}");

        var equipments = await api.Api.Nsi.EquipmentAsync(laboratory.Id) ?? [];
        await UpsertAsync(UiExts.GetCrudService<FgisEquipmentModel>(), equipments, e => e.Id, e => e.EquipmentName, lab.Id,
            x => x.LaboratoryId, (x, l) => x.LaboratoryId = l,
            (x, e) => { x.FactoryNumber = e.FactoryNumber; x.InventoryNumber = e.InventoryNumber; });
        Log($"{lab.Name}: оборудование - {equipments.Count}");
    }

    private async Task SyncNsiAsync(FgisApiCached api)
    {
        var nsi = api.Api.Nsi;
        var functions = await ReadAllAsync<EmployeeFunctionRequestModel, FgisLibV2.Models.Nsi.EmployeeFunctionModel>(nsi.EmployeeFunctionsAsync);
        await UpsertAsync(UiExts.GetCrudService<FgisEmployeeFunctionsModel>(), functions, x => x.Id, x => x.Name);
        Log($"НСИ функции сотрудников - {functions.Count}");

        var measures = await ReadAllAsync<MeasuredPropertyRequestModel, FgisLibV2.Models.Nsi.MeasuredPropertyModel>(nsi.MeasuredPropertiesAsync);
        await UpsertAsync(UiExts.GetCrudService<FgisMeasureModel>(), measures, x => x.Id, x => x.Name);
        Log($"НСИ показатели - {measures.Count}");

        var units = await ReadAllAsync<MeasuringUnitRequestModel, FgisLibV2.Models.Nsi.MeasuringUnitModel>(nsi.MeasuringUnitsAsync);
        await UpsertAsync(UiExts.GetCrudService<FgisUnitModel>(), units, x => x.Id, x => x.Name);
        Log($"НСИ единицы измерения - {units.Count}");

        var normDocs = await ReadAllAsync<NormDocRequestModel, FgisLibV2.Models.Nsi.NormDocModel>(nsi.NormDocsAsync);
        // Documents without an Id are left out, because UpsertAsync needs an int key. The logged
        // count still includes them.
        await UpsertAsync(UiExts.GetCrudService<FgisNormDocModel>(), normDocs.Where(w => w.Id.HasValue).ToList(), x => x.Id!.Value, x => x.Name,
            update: (x, d) => x.IsMethod = d.IsMethod);
        Log($"НСИ нормативные документы - {normDocs.Count}");

        var methods = await ReadAllAsync<TestingMethodRequestModel, FgisLibV2.Models.Nsi.TestingMethodModel>(nsi.TestingMethodsAsync);
        var methodsService = UiExts.GetCrudService<FgisTestingMethodModel>();
        var localMethods = await methodsService.GetListAsync();
        // Testing methods are written directly instead of through UpsertAsync. A method without an
        // Id is skipped, a new one is inserted, and an existing one is updated only when its name
        // has changed.
        foreach (var method in methods.Where(w => w.Id.HasValue))
        {
            var local = localMethods.FirstOrDefault(f => f.FgisId == method.Id);
            if (local == null)
                await methodsService.InsertAsync(new FgisTestingMethodModel { FgisId = method.Id, Name = method.Name });
            else if (local.Name != method.Name)
            {
                local.Name = method.Name;
                await methodsService.UpdateAsync(local);
            }
        }
        Log($"НСИ методы испытаний - {methods.Count}");

        // Test conditions come from the whole tree, each carrying its Path.
        var conditions = await ReadConditionsAsync(nsi);
        await UpsertAsync(UiExts.GetCrudService<FgisTestConditionModel>(), conditions, x => x.Id, x => x.Name,
            update: (x, c) => x.Path = c.Path);
        Log($"НСИ условия испытаний - {conditions.Count}");
    }

    /// <summary>
    /// Reads the test-condition tree level by level (the registry serves the children of parentId);
    /// Path is the chain of names from the root.
    /// </summary>
    private static async Task<List<FgisLibV2.Models.Nsi.TestConditionIndexModel>> ReadConditionsAsync(FgisLibV2.Apis.NsiApi nsi,
        FgisLibV2.Models.Nsi.TestConditionIndexModel parent = null)
    {
        var result = new List<FgisLibV2.Models.Nsi.TestConditionIndexModel>();
        // The registry is asked for the children of parentId, which is null at the root.
        foreach (var item in await ReadAllAsync<TestConditionIndexRequestModel, FgisLibV2.Models.Nsi.TestConditionIndexModel>(
                     r => { r.ParentId = parent?.Id; return nsi.TestConditionIndexesAsync(r); }))
        {
            // For a root "A" and its child "B", the paths are "A" and "A / B".
            item.Path = parent == null ? item.Name : $"{parent.Path} / {item.Name}";
            result.Add(item);
            // An item whose Leaf is false or null is descended into at once, so each item comes
            // just before its subtree (depth first).
            if (item.Leaf != true)
                result.AddRange(await ReadConditionsAsync(nsi, item));
        }
        return result;
    }

    /// <summary>
    /// Reads every page of an NSI list, as far as the server's total (an empty page, or without a
    /// total a short one, ends it too).
    /// </summary>
    private static async Task<List<T>> ReadAllAsync<TRequest, T>(Func<TRequest, Task<FgisLibV2.Models.ResponseModel<T>>> read)
        where TRequest : NsiRequestModel, new()
    {
        var result = new List<T>();
        // The next offset is the number of items read so far. With PageSize 500 and a total of
        // 1200, the offsets are 0, 500 and 1000, and the third page brings the count to 1200,
        // which ends the loop.
        for (var offset = 0; ; offset = result.Count)
        {
            var page = await read(new TRequest { Offset = offset, Limit = PageSize });
            // A null page gives no items, and the empty-page test ends the loop before page.Total
            // is read.
            var items = page?.Items ?? [];
            result.AddRange(items);
            if (items.Count == 0 || (page.Total is { } total ? result.Count >= total : items.Count < PageSize))
                return result;
        }
    }

    /// <summary>
    /// Matches local rows to registry rows by FgisId (within the owner, when one is given):
    /// changed names are updated, missing rows inserted.
    /// </summary>
    private static async Task UpsertAsync<TLocal, TRemote>(IBaseCrudService<TLocal> service, IEnumerable<TRemote> remote,
        Func<TRemote, int> id, Func<TRemote, string> name, int? ownerId = null,
        Func<TLocal, int> owner = null, Action<TLocal, int> setOwner = null, Action<TLocal, TRemote> update = null)
        where TLocal : FgisBaseModel, new()
    {
        // All rows of the table are read, then filtered in memory by owner; a null ownerId keeps
        // every row, as for the NSI dictionaries.
        var local = (await service.GetListAsync()).Where(w => ownerId == null || owner(w) == ownerId).ToList();
        foreach (var item in remote)
        {
            var fgisId = id(item);
            var row = local.FirstOrDefault(f => f.FgisId == fgisId);
            if (row == null)
            {
                row = new TLocal { FgisId = fgisId, Name = name(item) };
                // When ownerId is given, setOwner must be given too, so the new row belongs to
                // that owner.
                if (ownerId != null)
                    setOwner(row, ownerId.Value);
                update?.Invoke(row, item);
                row.Id = await service.InsertAsync(row);
                // The inserted row joins the local list, so a repeated FgisId later in the same
                // remote list updates this row instead of inserting a duplicate.
                local.Add(row);
            }
            else
            {
                // A matched row is written back even when its name has not changed.
                row.Name = name(item);
                update?.Invoke(row, item);
                await service.UpdateAsync(row);
            }
        }
    }
}
