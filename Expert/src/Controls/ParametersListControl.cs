/*
 * Shows and edits, in a grid, the parameter-value rows of type T that belong to one master record,
 * binding the grid through BindingSource to BindingList. A caller first sets the master with
 * LoadAsync, which stores MasterId and fetches that master's rows; SaveAsync later writes every
 * row back under a given master id. Rows can also be added by FillAsync, which copies another
 * master's rows or creates one row per active parameter definition, and by the create button,
 * which lets the user pick one definition. The grid builds a cell editor for each row's Value from
 * its ParameterType, and DatedAction supplies the date and view filter for definition queries.
 * Every change to BindingList is re-raised as ListChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Images;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Expert.Forms.Utils;
using Expert.Models;
using Expert.Services;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Parameters;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;

namespace Expert.Controls;

public class ParametersListControl<T> : XtraUserControl, IRecordFormAddService
    where T : BaseEntityParameterModel
{
    /// <summary>
    /// Row service for T, assigned in InitSource; loading, saving and deleting all go through it.
    /// </summary>
    protected IBaseEntityParameterService<T> Crud;

    /// <summary>
    /// The rows on screen; load, fill, create and save all work on this one list.
    /// </summary>
    public BindingList<T> BindingList = new();
    protected int? MasterId;
    /// <summary>
    /// Asked by GetFillParameters for the date and view filter; while it is null, definition
    /// queries are not filtered by date or view.
    /// </summary>
    public Func<ParameterFillListControlFillPayload?>? DatedAction;
    /// <summary>
    /// Not null once either constructor has run; SourceTypes limits which definitions are offered,
    /// and Editable gates the Delete and Insert keys and the context menu.
    /// </summary>
    public BaseRecordFormParametersOptions Options;

    /// <summary>
    /// Sits between BindingList and the grid; DeleteAsync removes rows through it.
    /// </summary>
    protected BindingSource BindingSource = new();

    /// <summary>
    /// Grid columns whose field name is not in this set are hidden on Load; a subclass can change
    /// the set before that.
    /// </summary>
    protected HashSet<string> VisibleFields = ["ParameterName", "Value"];

    private IContainer? components = null;
    private GridControl GridCtrl;
    private GridView GridVw;
    private PanelControl panelControl1;
    private SimpleButton FillBtn;
    private SimpleButton CreateBtn;
    private SimpleButton RefreshBtn;

    public event EventHandler? ListChanged;

    /// <summary>
    /// InitializeComponent must come before InitSource, which uses the grid fields it creates.
    /// </summary>
    public ParametersListControl()
    {
        InitializeComponent();
        Options = new BaseRecordFormParametersOptions();
        InitSource();
    }

    public ParametersListControl(BaseRecordFormParametersOptions options)
    {
        InitializeComponent();
        // A null argument falls back to default options, so Options is never null afterwards.
        Options = options ?? new BaseRecordFormParametersOptions();
        InitSource();
    }

    /// <summary>
    /// Resolves the row service, binds list, source and grid together, styles the grid and hooks
    /// the editor, load and list-change handlers.
    /// </summary>
    protected void InitSource()
    {
        Crud = UiExts.GetEntityService<T>();
        BindingSource.DataSource = BindingList;
        GridCtrl.DataSource = BindingSource;

        GridVw.CustomRowCellEdit += GridVwOnCustomRowCellEdit;

        GridVw.OptionsView.ShowIndicator = false;
        GridVw.OptionsView.ShowGroupPanel = false;
        GridVw.Appearance.OddRow.BackColor = System.Drawing.Color.White;
        GridVw.OptionsView.EnableAppearanceOddRow = true;
        GridVw.Appearance.EvenRow.BackColor = System.Drawing.Color.AliceBlue;
        GridVw.OptionsView.EnableAppearanceEvenRow = true;
        GridVw.ShowFindPanel();

        Load += OnLoad;
        // The parameter name is shown read-only; only Value is edited, and the null-conditional
        // skips this if the column does not exist.
        GridVw.Columns.ColumnByFieldName(nameof(BaseEntityParameterModel.ParameterName))?.OptionsColumn.AllowEdit =
            false;

        BindingList.ListChanged += (_, _) => ListChanged?.Invoke(this, EventArgs.Empty);

        LogicalName = Options?.LogicalName;
    }

    /// <summary>
    /// Only hides columns; a column listed in VisibleFields keeps whatever visibility it already
    /// had.
    /// </summary>
    protected virtual void OnLoad(object sender, EventArgs e)
    {
        foreach (GridColumn c in GridVw.Columns)
        {
            if (!VisibleFields.Contains(c.FieldName))
                c.Visible = false;
        }
    }

    /// <summary>
    /// Does nothing until MasterId is set. Otherwise it replaces the whole list with that master's
    /// rows and then focuses recordIdToMove or, if not given or not found, the first row. With
    /// useRefresh, per-item list events are muted during Clear and the refill, and one
    /// ResetBindings in finally raises a single reset instead. Errors are logged and shown here and
    /// not rethrown, so an awaiting caller does not see them.
    /// </summary>
    public async Task LoadDataAsync(int? recordIdToMove = null, IDbTransaction? transaction = null,
        bool useRefresh = false)
    {
        if (!MasterId.HasValue) return;

        GridVw.ShowLoadingPanel();

        try
        {
            // The master id is bound as a named parameter from the anonymous object.
            var l = await Crud.GetListAsync($" MasterId = @MasterId",
                new { MasterId }, transaction);

            if (useRefresh)
                BindingList.RaiseListChangedEvents = false;

            BindingList.Clear();
            BindingList.AddRange(l);

            if (recordIdToMove.HasValue)
            {
                var newHand = GridVw.LocateByValue(nameof(BaseEntityParameterModel.Id), recordIdToMove);

                // int.MinValue is the handle returned when no row has that Id.
                if (newHand != int.MinValue)
                    GridVw.FocusedRowHandle = newHand;
                else
                    GridVw.MoveFirst();
            }
            else
                GridVw.MoveFirst();
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            // Runs even after a failure, so the list never stays muted.
            if (useRefresh)
            {
                BindingList.RaiseListChangedEvents = true;
                BindingList.ResetBindings();
            }

            GridVw.HideLoadingPanel();
        }
    }

    public string? LogicalName { get; set; }

    /// <summary>
    /// PostEditor first commits the cell being edited, so its value is saved too. Each row is
    /// stamped with masterId; rows with a positive Id are updated, the others inserted and given
    /// the new Id, so a second save updates them rather than inserting again. Rows removed from the
    /// list are not touched here, because DeleteAsync deletes them at once.
    /// </summary>
    public virtual async Task SaveAsync(int masterId, IDbTransaction? transaction = null)
    {
        GridVw.PostEditor();

        foreach (var record in BindingList)
        {
            record.MasterId = masterId;

            if (record.Id > 0)
                await Crud.UpdateAsync(record, transaction);
            else
                record.Id = await Crud.InsertAsync(record, transaction);
        }
    }

    /// <summary>
    /// Returns null when there is no callback or it returns null. A date earlier than 1 January
    /// 1800 is raised to that date, e.g. a default 0001-01-01 becomes 1800-01-01, so the query
    /// never gets an earlier date.
    /// </summary>
    protected virtual ParameterFillListControlFillPayload? GetFillParameters()
    {
        var result = DatedAction?.Invoke();
        if (result == null) return null;

        if (result.Dated is { } v && v < new DateTime(1800, 1, 1))
            result.Dated = new DateTime(1800, 1, 1);

        return result;
    }

    /// <summary>
    /// Has two modes. With a positive initialRecord it copies that master's rows, except those
    /// whose definition has source Предопределенный, and returns. Otherwise it adds one empty row
    /// per active definition that passes the source, date and view filters.
    /// </summary>
    public virtual async Task FillAsync(int? initialRecord = null, IDbTransaction? transaction = null)
    {
        var pService = new ParametersService();

        if (initialRecord != null && initialRecord > 0)
        {
            foreach (var row in await Crud.GetListAsync($@" {nameof(BaseEntityParameterModel.MasterId)} = @{
                    nameof(initialRecord)} 
                            AND NOT EXISTS
                             (SELECT NULL
                              FROM parameters p
                              WHERE p.Id = x.{nameof(BaseEntityParameterModel.ParameterId)} 
                                AND p.{nameof(ParameterModel.Source)} = {(int)SourceType.Предопределенный})",
                         new { initialRecord }, transaction))
            {
                // Zeroing Id and MasterId makes SaveAsync insert the copies as new rows under the
                // current master.
                row.Id = 0;
                row.MasterId = 0;
                BindingList.Add(row);
            }

            return;
        }

        // A neutral condition keeps the AND chain valid when no source types are set; with source
        // types cast to 1 and 3 it becomes " Source in (1,3) ".
        var str = " 1=1 ";

        if (Options.SourceTypes.Any())
        {
            var ids = Options.SourceTypes.Select(s => (int)s);
            str = $" {nameof(ParameterModel.Source)} in ({string.Join(',', ids)}) ";
        }

        var payload = GetFillParameters();

        // A null @dated disables the date test; otherwise the date must lie between Start and
        // Expired, with a null Expired treated as open-ended. A null @view accepts any
        // ParameterView.
        foreach (var row in await pService.GetListAsync($@" {str} AND IsActive = 1 AND (@dated IS NULL OR (@dated BETWEEN [Start] AND isnull (Expired, @dated)))  AND (@view IS NULL OR (@view = ParameterView)) ",
                     new { dated = payload?.Dated, view = payload?.ParameterView }, transaction))
        {
            // Definitions already in the list are skipped, so pressing Fill again only adds the
            // missing ones.
            if (BindingList.FirstOrDefault(f => f.ParameterId == row.Id) != null) continue;

            // T is created through its public parameterless constructor and filled from the
            // definition; Value stays null for the user to enter.
            var v = Activator.CreateInstance<T>();
            v.ParameterId = row.Id;
            v.ParameterName = row.Name;
            v.ParameterType = row.Type;
            v.ParameterFraction = row.Fraction;
            v.ParameterComboValues = row.ComboValues;
            v.Sort = row.Sort;
            v.Value = null;
            v.OutputFormat = row.OutputFormat;
            v.RangeFrom = row.RangeFrom;
            v.RangeTo = row.RangeTo;
            BindingList.Add(v);
        }
    }

    public virtual async Task LoadAsync(int masterId, IDbTransaction? transaction = null)
    {
        MasterId = masterId;
        await LoadDataAsync(transaction: transaction);
    }

    /// <summary>
    /// Runs FillAsync in definition mode; as an async void handler it must catch and show its own
    /// errors.
    /// </summary>
    private async void FillBtn_Click(object sender, EventArgs e)
    {
        try
        {
            GridVw.ShowLoadingPanel();
            await FillAsync();
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
    }

    /// <summary>
    /// Reloads with a single reset event; LoadDataAsync reports its own errors.
    /// </summary>
    private async void RefreshBtn_Click(object sender, EventArgs e)
    {
        await LoadDataAsync(useRefresh: true);
    }

    /// <summary>
    /// Runs for each cell and, for the Value column only, builds a new repository item that suits
    /// that row's ParameterType. Строка keeps the default editor, and any other type not listed
    /// throws.
    /// </summary>
    private void GridVwOnCustomRowCellEdit(object? sender, CustomRowCellEditEventArgs e)
    {
        if (sender is not GridView view) return;

        if (e.Column.FieldName != nameof(BaseEntityParameterModel.Value)) return;

        var rowData = view.GetRow(e.RowHandle) as BaseEntityParameterModel;

        if (rowData == null) return;

        var errorProvider = new DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider();

        switch (rowData.ParameterType)
        {
            case ParameterType.Число:
            {
                // A Fraction of 0 gives whole numbers; a Fraction of 2 gives the mask "n2" and
                // decimal input.
                var repo = new RepositoryItemSpinEdit
                {
                    IsFloatValue = rowData.ParameterFraction > 0,
                    EditMask = $"n{rowData.ParameterFraction}"
                };

                // Puts a plus sign before positive decimals, e.g. 5 shows as "+5"; zero and
                // negatives are unchanged.
                if (rowData.OutputFormat == OutputFormat.ЧислоПлюс)
                {
                    repo.CustomDisplayText += (_, args) =>
                    {
                        if (args.Value is decimal v && v > 0) args.DisplayText = $"+{args.DisplayText}";
                    };
                }

                // Buffered mode with a 5000 ms delay runs the handler below only once typing has
                // paused.
                repo.EditValueChangedFiringMode = EditValueChangedFiringMode.Buffered;
                repo.EditValueChangedDelay = 5000;

                // Checks the entered number against RangeFrom, then RangeTo. With RangeFrom 1,
                // entering 0 shows a message, clears the value, sets an error mark and skips the
                // upper check. A value within both bounds clears the mark.
                repo.EditValueChanged += (o, _) =>
                {
                    if (o is not SpinEdit edit) return;
                    if (edit.EditValue == null || edit.EditValue == DBNull.Value) return;

                    var iValue = Convert.ToDecimal(edit.EditValue);

                    if (rowData.RangeFrom.HasValue)
                    {
                        if (iValue < rowData.RangeFrom.Value)
                        {
                            XtraMessageBox.Show($"Значение должно быть больше или равно {rowData.RangeFrom.Value}",
                                "Ввод числа",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);

                            edit.EditValue = null;

                            errorProvider.SetError(edit, $"Значение должно быть больше или равно {rowData.RangeFrom}");

                            return;
                        }
                    }

                    if (rowData.RangeTo.HasValue)
                    {
                        if (iValue > rowData.RangeTo.Value)
                        {
                            XtraMessageBox.Show($"Значение должно быть меньше или равно {rowData.RangeTo.Value}",
                                "Ввод числа",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);

                            edit.EditValue = null;

                            errorProvider.SetError(edit, $"Значение должно быть меньше или равно {rowData.RangeTo}");

                            return;
                        }
                    }

                    errorProvider.SetError(edit, string.Empty);
                };

                e.RepositoryItem = repo;
                break;
            }
            case ParameterType.Выбор:
            {
                // ParameterComboValues holds the choices as JSON; a missing string or an empty
                // list throws from inside this grid event.
                if (string.IsNullOrWhiteSpace(rowData.ParameterComboValues))
                    throw new Exception("Строка с параметрами выбора отсутствует");

                var values = JsonConvert.DeserializeObject<BindingList<IdComboValueModel>?>(
                    rowData.ParameterComboValues);

                if (values == null || values.Count == 0)
                    throw new Exception("Параметры выбора отсутствуют");

                var repo = new RepositoryItemSearchLookUpEdit() { TextEditStyle = TextEditStyles.DisableTextEditor };
                // Name is both the stored and the shown value, so the cell keeps the chosen name,
                // not its Id.
                repo.ValueMember = nameof(IdComboValueModel.Name);
                repo.DisplayMember = nameof(IdComboValueModel.Name);
                repo.DataSource = values;
                repo.NullText = "";
                repo.ShowAddNewButton = true;
                // Opens a record form for a new choice with ParameterId filled in. Saving adds the
                // choice to this editor's list and selects it; deleting removes it from the list,
                // clears the cell and cancels the add.
                repo.AddNewValue += (o, args) =>
                {
                    if (o is not SearchLookUpEdit edt) return;

                    var form = new BaseRecordForm<ParameterComboValueModel>(UiExts
                        .GetCrudService<ParameterComboValueModel>(), new BaseRecordFormOptions
                    {
                        DefaultValues = new Dictionary<string, object?>
                        {
                            { nameof(rowData.ParameterId), rowData.ParameterId }
                        }
                    });

                    form.RecordSaved += (_, _) =>
                    {
                        values.Add(new IdComboValueModel
                        {
                            Id = form.Record.Id,
                            Name = form.Record.Name,
                            IsArchive = form.Record.IsArchive
                        });
                        edt.EditValue = form.Record.Name;
                        args.NewValue = form.Record.Name;
                        args.Cancel = false;
                    };

                    form.RecordDeleted += (_, eventArgs) =>
                    {
                        var rowById = values.FirstOrDefault(item => item.Id == eventArgs.RecordId);
                        if (rowById != null) values.Remove(rowById);
                        edt.EditValue = null;
                        args.Cancel = true;
                    };

                    form.ShowDialog();
                };

                // Picking an archived choice asks for confirmation; OK keeps it, Cancel clears the
                // cell.
                repo.EditValueChanged += (o, _) =>
                {
                    if (o is not SearchLookUpEdit se) return;

                    if (se.GetSelectedDataRow() is not IdComboValueModel row || row.IsArchive == false)
                        return;

                    if (XtraMessageBox.Show(
                            "Данное значение помечено как архивное. Вы уверены что необходимо его использовать?",
                            "Выбор значения реквизита", MessageBoxButtons.OKCancel,
                            MessageBoxIcon.Question) == DialogResult.OK)
                        return;

                    se.EditValue = null;
                };

                e.RepositoryItem = repo;
                break;
            }
            case ParameterType.Дата:
            {
                // The date is picked from the drop-down, which one click opens; typing is
                // disabled.
                var repo = new RepositoryItemDateEdit
                {
                    ShowDropDown = ShowDropDown.SingleClick,
                    TextEditStyle = TextEditStyles.DisableTextEditor
                };

                e.RepositoryItem = repo;
                break;
            }
            case ParameterType.Число2:
            {
                // The button opens a two-part digit input form seeded with the current value; on
                // OK its string result becomes the cell value.
                var repo = new RepositoryItemButtonEdit();

                repo.ButtonClick += (o, _) =>
                {
                    if (o is not ButtonEdit edit) return;
                    var writer = new DigitsInputForm(2, rowData.ParameterFraction)
                        { Values = rowData.Value?.ToString() };

                    if (writer.ShowDialog() != DialogResult.OK) return;

                    edit.EditValue = writer.Values;
                };

                e.RepositoryItem = repo;
                break;
            }
            case ParameterType.Число4:
            {
                // As for Число2, but the digit input form takes four parts.
                var repo = new RepositoryItemButtonEdit();

                repo.ButtonClick += (o, _) =>
                {
                    if (o is not ButtonEdit edit) return;
                    var writer = new DigitsInputForm(4, rowData.ParameterFraction)
                        { Values = rowData.Value?.ToString() };

                    if (writer.ShowDialog() != DialogResult.OK) return;

                    edit.EditValue = writer.Values;
                };

                e.RepositoryItem = repo;
                break;
            }
            case ParameterType.Строка:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Строка leaves no custom editor, so the shared settings below are skipped for it.
        if (e.RepositoryItem == null) return;

        e.RepositoryItem.AllowMouseWheel = false;
        e.RepositoryItem.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
        // Every change is posted to the row at once, so BindingList sees it without leaving the
        // cell; for the spin editor this happens after the buffered delay.
        e.RepositoryItem.EditValueChanged += (_, _) => { GridVw.PostEditor(); };
    }

    /// <summary>
    /// Builds the same definition filter as FillAsync and shows it in a lookup inside an input box
    /// where only the few columns not hidden are listed. The chosen id is loaded again from the
    /// service and added as an empty row unless that parameter is already present. Cancelling the
    /// box returns null and adds nothing.
    /// </summary>
    private async  void CreateBtn_Click(object sender, EventArgs e)
    {
        GridVw.ShowLoadingPanel();

        try
        {
            var str = " 1=1 ";

            if (Options.SourceTypes.Any())
            {
                var ids = Options.SourceTypes.Select(s => (int)s);
                str = $" {nameof(ParameterModel.Source)} in ({string.Join(',', ids)}) ";
            }

            var payload = GetFillParameters();

            var addQueryCondition = " " + str +
                                    " AND IsActive = 1  AND (@dated IS NULL OR (@dated BETWEEN [Start] AND isnull (Expired, @dated)))  AND (@view IS NULL OR (@view = ParameterView)) ";
            
            var sluForLookup = new BaseSearchLookUpEdit<ParameterModel>(new BaseSearchLookUpEditOptions<ParameterModel>
            {
                CrudService = UiExts.GetCrudService<ParameterModel>(),
                QueryConditions = addQueryCondition,
                QueryParameters = new Dictionary<string, object?>
                {
                    { "dated", payload?.Dated },
                    { "view", payload?.ParameterView }
                },
                Hidden = new HashSet<string>
                {
                    nameof(ParameterModel.Id),
                    nameof(ParameterModel.Created), nameof(ParameterModel.CreatedBy),
                    nameof(ParameterModel.OptimisticLockField),
                    nameof(ParameterModel.ComboValues), nameof(ParameterModel.Expression),
                    nameof(ParameterModel.Type), nameof(ParameterModel.Start),
                    nameof(ParameterModel.Expired), nameof(ParameterModel.Source), nameof(ParameterModel.Sort),
                    nameof(ParameterModel.Fraction),
                    nameof(ParameterModel.IsActive), nameof(ParameterModel.OutputFormat),
                    nameof(ParameterModel.DelimeterType), nameof(ParameterModel.RangeFrom),
                    nameof(ParameterModel.RangeTo), nameof(ParameterModel.Path), nameof(ParameterModel.ParameterView),
                }
            });

            var rp = new XtraInputBoxArgs
            {
                Caption = "Выберите реквизит",
                Prompt = "Реквизит",
                DefaultButtonIndex = 0,
                Editor = sluForLookup
            };
            var result = XtraInputBox.Show(rp);
            if (result == null) return;

            var id = (int)result;

            var row = await UiExts.GetCrudService<ParameterModel>().GetAsync(id);
            if (row == null) return;

            if (BindingList.FirstOrDefault(f => f.ParameterId == row.Id) != null) return;

            var v = Activator.CreateInstance<T>();
            v.ParameterId = row.Id;
            v.ParameterName = row.Name;
            v.ParameterType = row.Type;
            v.ParameterFraction = row.Fraction;
            v.ParameterComboValues = row.ComboValues;
            v.Sort = row.Sort;
            v.Value = null;
            v.OutputFormat = row.OutputFormat;
            v.RangeFrom = row.RangeFrom;
            v.RangeTo = row.RangeTo;
            BindingList.Add(v);
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка добавления реквизита", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
    }

    /// <summary>
    /// Delete and Insert act only when the list is editable, and Insert also needs the create
    /// button to be visible; F5 always reloads.
    /// </summary>
    private async void GridVw_KeyDown(object sender, KeyEventArgs e)
    {
        switch (e.KeyCode)
        {
            case Keys.Delete when Options.Editable:
                await DeleteAsync();
                break;
            case Keys.Insert:
            {
                if (Options.Editable && CreateBtn.Visible) CreateBtn_Click(this, null!);
                break;
            }
            case Keys.F5:
                await LoadDataAsync();
                break;
        }
    }

    /// <summary>
    /// Deletes the selected rows plus rowData, if given, after a confirmation whose wording depends
    /// on the count. Distinct drops rowData when it was also selected. Each row is deleted in the
    /// database at once and then removed from the list. A constraint error offers the list of
    /// linked records; opening it stops the loop, so later rows are not deleted, while declining
    /// goes on to the next row. Any other SQL error ends the loop and is shown by the outer catch.
    /// </summary>
    protected virtual async Task DeleteAsync(T? rowData = null)
    {
        var l = UiExts.GetSelectedFocusedRowsData<T>(GridVw);

        if (rowData != null) l.Add(rowData!);

        if (l == null || l.Count == 0) return;

        l = l.Distinct().ToList();

        var q = @"Удалить выделенные записи?";

        if (l.Count == 1)
            q = @"Удалить запись?";

        if (XtraMessageBox.Show(q, "Удаление", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            return;

        GridVw.ShowLoadingPanel();
        GridCtrl.Enabled = false;
        CreateBtn.Enabled = false;

        try
        {
            foreach (var v in l)
                try
                {
                    await Crud.DeleteAsync(v.Id);
                    BindingSource.Remove(v);
                }
                catch (SqlException e)
                {
                    Program.Log.Error(e);
                    if (e.Number != 547) //Constraint
                        throw;

                    if (XtraMessageBox.Show($"Существуют записи ссылающиеся на запись #{v.Id}. Открыть список связей?",
                            "Связанные записи", MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.OK)
                    {
                        var frm = new RecordsLinksListForm(typeof(T), v.Id);
                        frm.ShowDialog();
                        break;
                    }
                }
        }
        catch (SqlException ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            CreateBtn.Enabled = true;
            GridCtrl.Enabled = true;
            GridVw.HideLoadingPanel();
        }
    }

    /// <summary>
    /// Shown only when editable, for row or empty-area menus. The default items are replaced by
    /// Create; when the cursor is over a row, disabled Copy and Edit items and a Delete item that
    /// passes that row to DeleteAsync follow.
    /// </summary>
    private void GridVw_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
    {
        if (!Options.Editable) return;

        if (e.MenuType is not (GridMenuType.Row or GridMenuType.User))
            return;

        var hi = ((GridView)sender).CalcHitInfo(e.Point);

        var rowData = default(T);

        if (hi.InRow || hi.InRowCell)
        {
            var v = hi.RowHandle;
            rowData = ((GridView)sender).GetRow(v) as T;
        }

        e.Menu ??= new GridViewMenu((GridView)sender);

        e.Menu.Items.Clear();

        var m1 = new DXMenuItem("Создать")
        {
            Image = DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/additem_16x16.png")
        };
        m1.Click += (_, _) => { CreateBtn_Click(this, null!); };
        e.Menu.Items.Add(m1);

        if (rowData == null) return;

        var m7 = new DXMenuItem("Скопировать")
        {
            Image = ImageResourceCache.Default.GetImage("office2013/edit/copy_16x16.png"),
            Enabled = false
        };
        e.Menu.Items.Add(m7);

        var m5 = new DXMenuItem("Изменить")
        {
            Image = ImageResourceCache.Default.GetImage("images/edit/edit_16x16.png"),
            Enabled = false
        };
        e.Menu.Items.Add(m5);

        var m2 = new DXMenuItem("Удалить")
        {
            Image = DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/deletelist_16x16.png")
        };
        m2.Click += async (_, _) => { await DeleteAsync(rowData); };
        e.Menu.Items.Add(m2);
    }

    /// <summary>
    /// Replaces the callback used by GetFillParameters.
    /// </summary>
    public void SetFillParametersAction(Func<ParameterFillListControlFillPayload?> action)
    {
        DatedAction = action;
    }

    /// <summary>
    /// Disabling the panel disables all three buttons, refresh included; Options.Editable also
    /// gates the keys and the context menu.
    /// </summary>
    public void SetEditable(bool editable)
    {
        panelControl1.Enabled = editable;
        GridVw.OptionsBehavior.Editable = editable;
        Options.Editable = editable;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();

        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout: button panel docked at the top and grid filling the rest; the grid's menu
    /// and key handlers and the three buttons' click handlers are wired here.
    /// </summary>
    private void InitializeComponent()
    {
        GridCtrl = new GridControl();
        GridVw = new GridView();
        panelControl1 = new PanelControl();
        FillBtn = new SimpleButton();
        CreateBtn = new SimpleButton();
        RefreshBtn = new SimpleButton();
        ((ISupportInitialize)GridCtrl).BeginInit();
        ((ISupportInitialize)GridVw).BeginInit();
        ((ISupportInitialize)panelControl1).BeginInit();
        panelControl1.SuspendLayout();
        SuspendLayout();
        // 
        // GridCtrl
        // 
        GridCtrl.Dock = DockStyle.Fill;
        GridCtrl.Location = new System.Drawing.Point(0, 52);
        GridCtrl.MainView = GridVw;
        GridCtrl.Name = "GridCtrl";
        GridCtrl.Size = new System.Drawing.Size(809, 500);
        GridCtrl.TabIndex = 0;
        GridCtrl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { GridVw });
        // 
        // GridVw
        // 
        GridVw.GridControl = GridCtrl;
        GridVw.Name = "GridVw";
        GridVw.PopupMenuShowing += GridVw_PopupMenuShowing;
        GridVw.KeyDown += GridVw_KeyDown;
        // 
        // panelControl1
        // 
        panelControl1.Controls.Add(FillBtn);
        panelControl1.Controls.Add(CreateBtn);
        panelControl1.Controls.Add(RefreshBtn);
        panelControl1.Dock = DockStyle.Top;
        panelControl1.Location = new System.Drawing.Point(0, 0);
        panelControl1.Name = "panelControl1";
        panelControl1.Size = new System.Drawing.Size(809, 52);
        panelControl1.TabIndex = 1;
        // 
        // FillBtn
        // 
        FillBtn.Location = new System.Drawing.Point(127, 15);
        FillBtn.Name = "FillBtn";
        FillBtn.Size = new System.Drawing.Size(75, 23);
        FillBtn.TabIndex = 1;
        FillBtn.Text = "Заполнить";
        FillBtn.Click += FillBtn_Click;
        // 
        // CreateBtn
        // 
        CreateBtn.Location = new System.Drawing.Point(11, 15);
        CreateBtn.Name = "CreateBtn";
        CreateBtn.Size = new System.Drawing.Size(106, 23);
        CreateBtn.TabIndex = 0;
        CreateBtn.Text = "Создать";
        CreateBtn.Click += CreateBtn_Click;
        // 
        // RefreshBtn
        // 
        RefreshBtn.Location = new System.Drawing.Point(212, 15);
        RefreshBtn.Name = "RefreshBtn";
        RefreshBtn.Size = new System.Drawing.Size(106, 23);
        RefreshBtn.TabIndex = 0;
        RefreshBtn.Text = "Обновить";
        RefreshBtn.Click += RefreshBtn_Click;
        // 
        // ParametersListControl
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(GridCtrl);
        Controls.Add(panelControl1);
        Name = "ParametersListControl";
        Size = new System.Drawing.Size(809, 552);
        ((ISupportInitialize)GridCtrl).EndInit();
        ((ISupportInitialize)GridVw).EndInit();
        ((ISupportInitialize)panelControl1).EndInit();
        panelControl1.ResumeLayout(false);
        ResumeLayout(false);
    }
}
