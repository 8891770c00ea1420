/*
 * Edit form for a gauge card with detail lists for checks, maintenance kinds, placement and state,
 * and ownership, plus attached files. A new check, placement or ownership row is not added
 * directly. Instead, a document form opens prefilled with the gauge and its laboratory address,
 * and its type depends on which state or owner rows already exist in the database. A flag blocks a
 * second creation while one is running. After the document dialog closes, the card re-reads its
 * laboratory address and reloads three detail lists. On unsaved cards, the Tag is suggested from
 * laboratory address and gauge type until the operator types their own.
 */
using System.Windows.Forms;
using Dapper;
using DevExpress.Data;
using DevExpress.XtraEditors;
using Expert.Controls;
using Expert.Services;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Documents;
using ExpertModels.Laboratory;
using Microsoft.Data.SqlClient;

namespace Expert.Forms.Refs;

public class GaugesRecordForm : BaseMasterDetailRecordForm<GaugeModel>
{
    /// <summary>
    /// These lists are kept so CreateDocumentAsync can reload them after a document closes; the
    /// maintenance kinds detail is not stored because it is never reloaded.
    /// </summary>
    private DetailListControl<GaugesCheckModel>? _checks;
    private DetailListControl<GaugeStateModel>? _states;
    private DetailListControl<GaugeOwnerModel>? _owners;

    /// <summary>
    /// True while a document is being created; only CreateExclusiveAsync sets and clears it.
    /// </summary>
    private bool _creatingDocument;

    /// <summary>Обозначение последнего автопредложенного значения (WYSIWYG — не затирает вручную введённое).</summary>
    private string? _suggestedTag;

    public GaugesRecordForm(BaseRecordFormOptions? parameters = null) : base(new GaugesService(), parameters)
    {
    }

    public GaugesRecordForm(int id, BaseRecordFormOptions? parameters = null) : base(new GaugesService(), id, parameters)
    {
    }

    public GaugesRecordForm(GaugeModel record, BaseRecordFormOptions? parameters = null) : base(new GaugesService(), record, parameters)
    {
    }

    protected override Task BeforeFormOnLoadAsync()
    {
        // Options is null when the constructor got none, so it is created before the files are
        // configured; FilesParameters is replaced on every load.
        Options ??= new BaseRecordFormOptions();
        Options.FilesParameters = new BaseRecordFormFilesParameters()
        {
            HasFiles = true,
            DefaultFileType = FileType.ФотоОборудования,
            AvailableFileTypeNames = new HashSet<FileType>([FileType.ФотоОборудования, FileType.РуководствоПоЭксплуатации, FileType.ПаспортОборудования, FileType.ДокументСобственности, FileType.Прочее]),
        };

        _checks =
            this.RegisterDetail<GaugesCheckModel>("Поверки", "GaugeId", true,
                o =>
                {
                    o.Editable = true;
                    // A new check is created through a check document rather than as a row typed
                    // into the grid.
                    o.CreateAction = CreateCheckAsync;
                    o.HiddenColumns.Add("LaboratoryName");
                    o.HiddenColumns.Add("Delimeter");
                    o.HiddenColumns.Add("Format");
                    o.HiddenColumns.Add("HeaderId");
                    o.Sort.Add("Start", ColumnSortOrder.Descending);
                });
        this.RegisterDetail<GaugeMaintenanceKindModel>("Виды ТО", "GaugeId", true,
            o =>
            {
                o.HiddenColumns.Add("LaboratoryAddressId");
                o.HiddenColumns.Add("LaboratoryAddressName");
            });
        // Placement and ownership pass false as the third argument, unlike the two details above,
        // and each gets its own CreateAction.
        _states = this.RegisterDetail<GaugeStateModel>("Размещение и состояние", "GaugeId", false,
            o =>
            {
                o.CreateAction = CreatePlacementAsync;
                o.HiddenColumns.Add("HeaderId");
                o.HiddenColumns.Add("StateKindId");
                o.HiddenColumns.Add("LaboratoryAddressId");
                o.Sort.Add("Period", ColumnSortOrder.Descending);
            });
        _owners = this.RegisterDetail<GaugeOwnerModel>("Владение", "GaugeId", false,
            o =>
            {
                o.CreateAction = CreateOwnershipAsync;
                o.HiddenColumns.Add("HeaderId");
                o.HiddenColumns.Add("LaboratoryAddressId");
                o.HiddenColumns.Add("OwnerId");
                o.HiddenColumns.Add("OwnershipTypeId");
                o.HiddenColumns.Add("ContractId");
                o.Sort.Add("Period", ColumnSortOrder.Descending);
            });

        return base.BeforeFormOnLoadAsync();
    }

    /// <summary>
    /// If any gauge_states row exists for this gauge, a move document is opened; otherwise a
    /// receipt document is opened.
    /// </summary>
    private Task CreatePlacementAsync() => CreateExclusiveAsync(async () =>
    {
        //Новое поступление или перемещение — по наличию строк состояния в базе
        if (await HasRowsAsync("select 1 from dbo.gauge_states where GaugeId = @id"))
            await CreateDocumentAsync<DocEquipmentMoveModel>();
        else
            await CreateDocumentAsync<DocEquipmentReceiptModel>();
    });

    /// <summary>
    /// The union all query is true if either an owner row or a state row exists. For example, a
    /// gauge with a state row but no owner gets an ownership document, while a gauge with neither
    /// gets a receipt.
    /// </summary>
    private Task CreateOwnershipAsync() => CreateExclusiveAsync(async () =>
    {
        //Принятие на баланс или передача — по наличию владельца/состояния в базе
        if (await HasRowsAsync(@"select 1 from dbo.gauge_owners where GaugeId = @id
                  union all
                  select 1 from dbo.gauge_states where GaugeId = @id"))
            await CreateDocumentAsync<DocEquipmentOwnerModel>();
        else
            await CreateDocumentAsync<DocEquipmentReceiptModel>();
    });

    private Task CreateCheckAsync() => CreateExclusiveAsync(CreateDocumentAsync<DocGaugeCheckModel>);

    /// <summary>Кнопка «Создать» не должна запускаться повторно, пока открыт документ предыдущего нажатия.</summary>
    private async Task CreateExclusiveAsync(Func<Task> create)
    {
        // A call made while an earlier one is still awaiting returns at once without opening a
        // second document.
        if (_creatingDocument)
            return;

        _creatingDocument = true;
        try
        {
            await create();
        }
        finally
        {
            // The flag is cleared in finally, so an exception from create does not leave creation
            // blocked.
            _creatingDocument = false;
        }
    }

    private async Task<bool> HasRowsAsync(string sql)
    {
        await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);
        return await db.ExecuteScalarAsync<bool>(
            $"select cast(case when exists ({sql}) then 1 else 0 end as bit)",
            new {id = Record!.Id});
    }

    /// <summary>
    /// Оператор не задаёт прибор и лабораторию — их берёт на себя карточка прибора (WYSIWYG).
    /// </summary>
    private async Task CreateDocumentAsync<TDoc>() where TDoc : BaseModel
    {
        // A card with Id 0 or less has no database row for the document to point at, so this
        // throws instead of opening a form.
        if (Record == null || Record.Id <= 0)
            throw new InvalidOperationException("Сначала сохраните карточку прибора: документ заводится на существующий прибор.");

        //Документ проверяется по записи в базе — не по незакоммиченным правкам в карточке
        if (HasRecordChanged)
        {
            // The existence checks and the document use saved data, so pending edits would be
            // ignored; the operator is asked to save first.
            XtraMessageBox.Show(
                "В карточке прибора есть несохранённые изменения. Сохраните карточку и нажмите «Создать» ещё раз: документ проверяется по сохранённым данным прибора.",
                "Создание документа", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        // The address is synced first so the prefilled LaboratoryAddressId matches the saved
        // gauge.
        await SyncAddressAsync();

        var formTask = UiExts.GetRecordForm<TDoc>(null,
            UiExts.GetCrudService<TDoc>(),
            new BaseRecordFormOptions
            {
                Editable = true,
                DefaultValues = new Dictionary<string, object?>
                {
                    ["GaugeId"] = Record.Id,
                    ["LaboratoryAddressId"] = Record.LaboratoryAddressId,
                },
            });
        // Returns quietly when no form exists for TDoc or when the card was closed during the
        // awaits.
        if (formTask == null || IsDisposed)
            return;

        // ShowDialog blocks until the document form closes, so the refresh below sees whatever
        // that document saved.
        formTask.ShowDialog(this);

        //Прибор мог уехать в документе — подтягиваем новую лабораторию в карточку
        await SyncAddressAsync();
        // Only the three stored detail lists are reloaded; maintenance kinds are left as they are.
        if (_checks != null)
            await _checks.LoadDataAsync();
        if (_states != null)
            await _states.LoadDataAsync();
        if (_owners != null)
            await _owners.LoadDataAsync();
    }

    /// <summary>Лаборатория карточки обязана быть равна лаборатории последнего проведённого документа.</summary>
    private async Task SyncAddressAsync()
    {
        var actual = await new GaugesService().GetAsync(Record!.Id);
        // Nothing changes when the gauge is no longer found or its saved address already matches
        // the card.
        if (actual == null || actual.LaboratoryAddressId == Record.LaboratoryAddressId)
            return;

        // HasRecordChanged is saved and restored around the assignments so that copying the
        // address from the database does not mark the card as edited.
        var changed = HasRecordChanged;
        Record.LaboratoryAddressId = actual.LaboratoryAddressId;
        Record.LaboratoryAddressName = actual.LaboratoryAddressName;
        HasRecordChanged = changed;

        // The title is refreshed only when the card had no pending edits.
        if (!changed)
            SetTitle();
    }

    protected override void SetToolbar()
    {
        base.SetToolbar();

        BarMng.BeginInit();
        Toolbar.BeginUpdate();

        //Только для выбранного прибора — на карточке нового ещё нет id
        GaugeCardToolbar.Attach(BarMng, Toolbar, 5,
            () => Record is { Id: > 0 } ? [Record] : null,
            busy => Cursor = busy ? Cursors.WaitCursor : Cursors.Default);

        Toolbar.EndUpdate();
        BarMng.EndInit();
    }

    protected override async Task AfterFormOnLoad()
    {
        //Лаборатория прибора с движениями меняется только документами
        if (Record is { Id: > 0 }
            && DataLayout.GetControlByFieldName("LaboratoryAddressId") is BaseEdit ctrl
            && await GaugesService.HasMovementsAsync(Record.Id, null))
        {
            // The address editor is locked in three ways (properties read-only, editor read-only,
            // and disabled) only for a saved gauge with movements; new cards keep it editable.
            ctrl.Properties.ReadOnly = true;
            ctrl.ReadOnly = true;
            ctrl.Enabled = false;
        }

        // Tag suggestion is wired up only for cards not yet saved.
        if (Record is { Id: <= 0 })
            WatchTagSuggestion();

        await base.AfterFormOnLoad();
    }

    /// <summary>Обозначение предлагается на лету (тип + лаборатория) и обновляется, пока оператор его не правит.</summary>
    private void WatchTagSuggestion()
    {
        // Nothing is wired when either editor is missing or is not a BaseEdit.
        if (DataLayout.GetControlByFieldName("LaboratoryAddressId") is not BaseEdit address
            || DataLayout.GetControlByFieldName("GaugeTypeId") is not BaseEdit type)
            return;

        // Declared async void so it can be called from event handlers, and it catches and logs
        // every exception itself because no caller awaits it.
        async void Suggest()
        {
            try
            {
                // Suggests only for an unsaved card whose Tag is blank or still equals the last
                // suggestion. For example, once the operator types their own tag it differs from
                // _suggestedTag and is left alone.
                if (Record is not { Id: <= 0 } || !(string.IsNullOrWhiteSpace(Record.Tag) || Record.Tag == _suggestedTag))
                    return;

                var tag = await GaugesService.SuggestTagAsync(GetId(address), GetId(type));
                // The same checks are repeated after the await, because the form may have closed,
                // been saved, or received a typed tag in the meantime.
                if (IsDisposed || Record is not { Id: <= 0 } || !(string.IsNullOrWhiteSpace(Record.Tag) || Record.Tag == _suggestedTag))
                    return;

                // The flag is restored so that a suggestion alone does not count as an unsaved
                // edit.
                var changed = HasRecordChanged;
                _suggestedTag = tag;
                Record.Tag = tag;
                HasRecordChanged = changed;
            }
            catch (Exception ex)
            {
                Program.Log.Warn(ex, "Обозначение прибора не предложено");
            }
        }

        // Every change of address or type asks for a new suggestion, and the direct call below
        // fills one in at load.
        address.EditValueChanged += (_, _) => Suggest();
        type.EditValueChanged += (_, _) => Suggest();
        Suggest();
    }

    /// <summary>
    /// EditValue is turned into text and parsed, so "12" gives 12, while null or non-numeric values
    /// give 0.
    /// </summary>
    private static int GetId(BaseEdit edit) => int.TryParse(Convert.ToString(edit.EditValue), out var id) ? id : 0;
}
