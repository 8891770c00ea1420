/*
 * Shows records of a BaseModel type in a DevExpress grid and lets the user create, copy, edit,
 * view and delete them through the services and forms given in Options. LoadDataAsync fetches the
 * list from Options.CrudService, using the filter stored by SetConditions and the sort from
 * Options, then refills BindingList, which reaches the grid through BindingSource. Record forms
 * open either as modal dialogs, after which the list is reloaded or extended, or as main-form tabs
 * whose RecordSaved and RecordDeleted events update the list later. Buttons, keys, the context
 * menu and double clicks all route to the same handlers. Column setup and panel layout wait for
 * the Load event.
 */
using System.ComponentModel;
using System.Data;
using Microsoft.Data.SqlClient;
using DevExpress.Data;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Expert.Forms;
using Expert.Forms.Utils;
using Expert.Utils;
using ExpertModels;

namespace Expert.Controls;

public partial class BaseListControl<T> : XtraUserControl where T: BaseModel
{
    /// <summary>
    /// Raised from the grid's FocusedRowChanged handler with whatever GetFocusedRowData returns for
    /// the newly focused row.
    /// </summary>
    public delegate void FocusedRecordChanged(T? newRecord);
    public event FocusedRecordChanged? OnFocusedRecordChanged;
    
    /// <summary>
    /// Drives nearly every decision below (service, forms, permissions, sort, visibility). Both
    /// constructors assign it, and the Load handler reads it again, so changes made before Load
    /// still affect columns and the panel.
    /// </summary>
    public BaseListFormOptions<T> Options = null!;
    
    /// <summary>
    /// The only data store behind the grid. LoadDataAsync clears and refills this same instance
    /// rather than replacing it, so the BindingSource and grid binding set up in InitSource stays
    /// valid.
    /// </summary>
    protected BindingList<T> BindingList = new ();
    protected BindingSource BindingSource = new ();
    /// <summary>
    /// Passed unchanged to GetListAsync on every load. Only SetConditions changes it, so a new
    /// filter shows up on the next LoadDataAsync.
    /// </summary>
    private string? _conditions;
    private object? _parameters;
    
    // Создать запись является асинхронной операцией - во избежании двойного открытия формы при 2х кликах/нажатиях кнопки флаг означает, очор запись уже открывается
    private bool _creating;
    
    // Загрузки идут по очереди, в порядке запуска: последняя начатая показывается последней
    private readonly SemaphoreSlim _loadTurn = new(1, 1);
    
    // Layout (высоты/координаты кнопок) снимается после создания handle и масштабирования контролов
    private int _panelHeight0;
    private int _buttonsTop0;
    private int _buttonsLeft0;
    /// <summary>
    /// Spacing between adjacent buttons, taken from the first two buttons. At design size this is
    /// 127 - (11 + 106) = 10.
    /// </summary>
    private int _buttonsGap0;
    private int _labelTop0;
    /// <summary>
    /// Ensures the baseline is captured only once. Later calls move the buttons, so measuring again
    /// would pick up shifted positions and not the original ones.
    /// </summary>
    private bool _panelMeasured;
    
    /// <summary>
    /// Builds its own Options, asking UiExts for a CrudService for T. The other constructor takes
    /// the service from the options it is given.
    /// </summary>
    public BaseListControl()
    {
        InitializeComponent();
        InitSource();
        InitImages();
        
        Options = new()
        {
            CrudService = UiExts.GetCrudService<T>()
        };
        
        // Replaces the designer's placeholder caption with the title from Options.
        Lbl.Text = Options.Title;
    }
    
    /// <summary>
    /// A null argument falls back to default options, so Options is never left null.
    /// </summary>
    public BaseListControl(BaseListFormOptions<T>? options)
    {
        InitializeComponent();
        InitSource();
        InitImages();
        
        Options = options ?? new ();
        Lbl.Text = Options.Title;
    }
    
    /// <summary>
    /// Builds the grid columns from T through SetGridColumns and then hides the fields named in
    /// Options.HiddenColumns. Names with no matching column are skipped silently. Runs from the
    /// Load handler, so it sees the final Options.
    /// </summary>
    protected virtual
        void SetColumns()
    {
        GridVw.SetGridColumns(typeof(T), false);
        
        if(Options?.HiddenColumns == null || Options.HiddenColumns.Count == 0)
            return;
        
        foreach(var column in Options.HiddenColumns)
        {
            var gridColumn = GridVw.Columns.ColumnByFieldName(column);
            if(gridColumn != null) gridColumn.Visible = false;
        }
    }
    
    /// <summary>
    /// Gives the copy button an icon instead of text. The designer leaves its caption empty and
    /// only sets a tooltip.
    /// </summary>
    protected void InitImages()
    {
        CreateCopyBtn.Image = DevExpress.Images.ImageResourceCache.Default.GetImage("office2013/edit/copy_16x16.png");
    }

    /// <summary>
    /// Инициализация источника данных
    /// </summary>
    protected void InitSource()
    {
        // The grid is bound to the BindingSource, not the list itself. Add and Remove calls on
        // BindingSource in ItemAddedAsync and the delete handlers therefore show in the grid at
        // once.
        BindingSource.DataSource = BindingList;
        GridCtrl.DataSource      = BindingSource;
        
        // Subscribed once per constructor, so each focus change raises OnFocusedRecordChanged
        // exactly once.
        GridVw.FocusedRowChanged += GridVwOnFocusedRowChanged;
        
        // Alternating row colours: odd rows white, even rows AliceBlue.
        GridVw.Appearance.OddRow.BackColor = System.Drawing.Color.White;
        GridVw.OptionsView.EnableAppearanceOddRow = true;
        GridVw.Appearance.EvenRow.BackColor = System.Drawing.Color.AliceBlue;
        GridVw.OptionsView.EnableAppearanceEvenRow = true;
    }

    /// <summary>
    /// Меняем выбранную строку в гриде
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void GridVwOnFocusedRowChanged(object? sender, FocusedRowChangedEventArgs e)
    {
        var row = GridVw.GetFocusedRowData<T>();
        OnFocusedRecordChanged?.Invoke(row);
    }

    /// <summary>
    /// Устанавливает условия выборки и параметры
    /// </summary>
    /// <param name="conditions"></param>
    /// <param name="parameters"></param>
    public void SetConditions(string? conditions, object? parameters)
    {
        // Only stores the values. Nothing is reloaded until LoadDataAsync is called.
        _conditions = conditions;
        _parameters = parameters;
    }
    
    /// <summary>
    /// Загрузка данных
    /// </summary>
    /// <param name="recordIdToMove">Id записи, на которую нужно перейти</param>
    /// <param name="transaction">Транзакция</param>
    public async Task LoadDataAsync(int? recordIdToMove = null, IDbTransaction? transaction = null)
    {
        // Returns before taking the semaphore, so a control without a service never blocks other
        // loads.
        if (Options?.CrudService == null) return;

        // The semaphore is held across the awaited GetListAsync. A second load, for example from
        // F5 pressed twice, waits until the first has filled the list, so results appear in the
        // order the loads started.
        await _loadTurn.WaitAsync();
        GridVw.ShowLoadingPanel();

        try
        {
            // Turns Options.Sort into an ORDER BY style string and drops entries with no
            // direction. Example: {Name: Ascending, Date: Descending, Code: None} gives "Name asc,
            // Date desc". A null Sort passes null; a Sort whose entries are all None passes an
            // empty string.
            var sorting = Options.Sort is null ? null : string.Join(", ", Options.Sort.Where(w => w.Value != ColumnSortOrder.None).Select(s => s.Key + " " + (s.Value == ColumnSortOrder.Ascending ? "asc" : "desc")));
        
            var records = await Options.CrudService!.GetListAsync(_conditions, _parameters, transaction, sorting);
            BindingList.Clear();
            BindingList.AddRange(records);
        
            if(Options.AutoFitColumns)
                GridVw.BestFitColumns();
            
            // LocateByValue returns int.MinValue when no row has that Id. Focus then falls back to
            // the first row, as it does when no Id is requested.
            if(recordIdToMove != null)
            {
                var rowHandle = GridVw.LocateByValue("Id", recordIdToMove);
                if (rowHandle != int.MinValue)
                    GridVw.FocusedRowHandle = rowHandle;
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
            // Runs even after a failed fetch, so the loading panel is hidden and the next queued
            // load can take its turn.
            GridVw.HideLoadingPanel();
            _loadTurn.Release();
        }
    }

    /// <summary>
    /// Looks up a record currently loaded in the grid by Id and returns null when no row matches.
    /// The RecordDeleted handlers use this to decide between removing one row and reloading
    /// everything.
    /// </summary>
    protected T? GetRecordById(int recordId)
    {
        var rowHandle = GridVw.LocateByValue("Id", recordId);
        if(rowHandle == int.MinValue) return default(T?);
        return (T?)GridVw.GetRow(rowHandle);
    }
    
    /// <summary>
    /// After a record is created, fetches only that record and appends it instead of reloading the
    /// whole list, then focuses it.
    /// </summary>
    protected virtual async Task ItemAddedAsync(int recordId)
    {
        var rowHandle = GridVw.LocateByValue("Id", recordId);
        // The record may already be present, for example after a reload triggered elsewhere.
        // The list is then reloaded instead, so the same Id is not added twice.
        if(rowHandle != int.MinValue) { await LoadDataAsync(recordId); return; }
        
        var record = await Options.CrudService.GetAsync(recordId);
        // If the service no longer returns the record, the list is left as it is.
        if(record == null) return;
        
        // Added through BindingSource so the bound grid shows the new row.
        BindingSource.Add(record);
        
        // The handle is looked up again after adding, because the view's sorting and filtering
        // decide where the new row lands.
        rowHandle = GridVw.LocateByValue("Id", recordId);
        if(rowHandle != int.MinValue)
            GridVw.FocusedRowHandle = rowHandle;
    }
    
    private void CreateBtn_Click(object sender, EventArgs e)
    {
        // The task is discarded, so every exception is caught inside the local function. Otherwise
        // it would go unobserved.
        _ = HandleCreateBtnClick();
        return;

        async Task HandleCreateBtnClick()
        {
            try
            {
                // A custom CreateAction replaces the record form entirely. Afterwards the list is
                // fully reloaded, because no new Id is known to focus.
                if(Options?.CreateAction != null)
                {
                    if(_creating) return;
                    _creating = true;
                    // The disabled button is a visual sign of the in-progress flag. Both are
                    // restored in finally, even when the action throws.
                    CreateBtn.Enabled = false;

                    try
                    {
                        await Options.CreateAction.Invoke();
                        await LoadDataAsync();
                    }
                    catch(Exception ex)
                    {
                        Program.Log.Error(ex);
                        XtraMessageBox.Show(ex.Message, "Создание", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    finally
                    {
                        _creating = false;
                        CreateBtn.Enabled = true;
                    }
                    
                    return;
                }

                // Without a CreateAction or a service there is nothing to create with.
                if(Options?.CrudService == null) return;

                // No record is passed, so the form starts a new record, filled from
                // RecordDefaultValues.
                var form = UiExts.GetRecordForm<T>(Options.EditForm, Options.CrudService, new BaseRecordFormOptions
                {
                    Editable = Options.Editable,
                    DefaultValues = Options.RecordDefaultValues,
                });

                // Modal case. If the form has no Record, the list is reloaded. If the record has a
                // positive Id, only that record is added. Any other Id leaves the list untouched.
                if(Options.ShowRecordFormAsDialog)
                {
                    form?.ShowDialog(this);
                    if(form?.Record == null)
                    {
                        await LoadDataAsync();
                    }
                    else if(form.Record.Id > 0)
                    {
                        await ItemAddedAsync(form.Record.Id);
                    }
                }
                else
                {
                    // Opens the form as a main-form tab. The key includes a fresh Guid, so
                    // repeated create clicks never produce the same key.
                    Program.MainForm.OpenForm(form, $"{form.GetType().Name}_{typeof(T).Name}_{Guid.NewGuid()}");
                    // Every save goes through ItemAddedAsync. A second save of the same record
                    // finds it already present and reloads instead of adding a duplicate.
                    form.RecordSaved   += (_, args) => _ = ItemAddedAsync(args.RecordId);
                    // The row is removed locally if it is still loaded; otherwise the whole list
                    // is reloaded.
                    form.RecordDeleted += (_, args) =>
                    {
                        var record = GetRecordById(args.RecordId);
                        if(record == null) { _ = LoadDataAsync(); }
                        else BindingSource.Remove(record);
                    };
                }
            }
            catch(Exception ex)
            {
                Program.Log.Error(ex);
                XtraMessageBox.Show(ex.Message, "Создание", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
    
    /// <summary>
    /// rowData comes from the context menu. Without it the focused row is copied. Like
    /// CreateBtn_Click, it is fire-and-forget with its own catch.
    /// </summary>
    protected void CreateCopy(T? rowData = null)
    {
        _ = HandleCreateCopy();
        return;

        async Task HandleCreateCopy()
        {
          try
          {
            if(Options?.CrudService == null) return;
            var focusedRowData = (rowData ?? GridVw.GetFocusedRowData<T>());
            if (focusedRowData == null) return;
            
            // The service builds the copy from the source Id. The form receives that copy, and
            // InitialRecord tells it which record it came from.
            var recordCopy = await Options.CrudService.GetCopyAsync(focusedRowData.Id);
            
            var form = UiExts.GetRecordForm<T>(Options.EditForm, Options.CrudService, recordCopy, new BaseRecordFormOptions
            {
                Editable = Options.Editable,
                InitialRecord = focusedRowData.Id,
            });
            
            // Modal case. After the dialog the list is reloaded, focusing the saved copy when its
            // Id is positive, and the focused row is redrawn.
            if(Options.ShowRecordFormAsDialog)
            {
                form?.ShowDialog(this);
                if(form?.Record == null)
                {
                    await LoadDataAsync();
                }
                else if(form.Record.Id > 0)
                {
                    await LoadDataAsync(form.Record.Id);
                }

                GridVw.RefreshRow(GridVw.FocusedRowHandle);
            }
            else
            {
                Program.MainForm.OpenForm(form, $"{form.GetType().Name}_{typeof(T).Name}_{focusedRowData.Id}");
                // A non-modal save reloads the list and focuses the saved record, rather than
                // appending it as the create path does.
                form.RecordSaved += (_, args) => _ = LoadDataAsync(args.RecordId);
                form.RecordDeleted += (_, args) =>
                {
                    var record = GetRecordById(args.RecordId);
                    if(record == null) { _ = LoadDataAsync(); }
                    else BindingSource.Remove(record);
                };
            }
          }
          catch(Exception ex)
          {
              Program.Log.Error(ex);
              XtraMessageBox.Show(ex.Message, "Создание", MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
        }
    }
    
    private void CreateCopyBtn_Click(object sender, EventArgs e)
    {
        CreateCopy();
    }
    
    private void DeleteBtn_Click(object sender, EventArgs e)
    {
        // The button is ignored for read-only lists even if it was shown. DeleteAsync is async
        // void, so this returns at once.
        if(Options.Editable == false) return;
        
        DeleteAsync();
    }

    /// <summary>
    /// Columns and layout are deferred to Load so the handle exists and the controls have been
    /// scaled, and so Options assigned after construction are used.
    /// </summary>
    private void BaseListControl_Load(object sender, EventArgs e)
    {
        SetColumns();
        ApplyPanelLayout();
    }

    /// <summary>
    /// Показывает только включённые кнопки внутри верхней панели, выстраивая их подряд слева.
    /// Панель скрывается полностью, если не видны ни кнопки панели, ни заголовок grid'а.
    /// </summary>
    protected void ApplyPanelLayout()
    {
        if(Options == null || !IsHandleCreated) return; // нужные размеры/координаты — только после реального масштабирования контролов в обработчике загрузки формы

        if(!_panelMeasured)
        {
            _panelHeight0    = panelControl1.Height;
            _buttonsTop0     = CreateBtn.Top;
            _buttonsLeft0    = CreateBtn.Left;
            _buttonsGap0     = CreateCopyBtn.Left - CreateBtn.Right;
            _labelTop0       = Lbl.Top;
            _panelMeasured   = true;
        }

        // CreateCopyBtn needs both AllowCreate and AllowCopy, and DeleteBtn needs both
        // ShowDeleteButton and Editable to be true.
        CreateBtn.Visible      = Options.AllowCreate;
        CreateCopyBtn.Visible  = Options.AllowCreate == true && Options.AllowCopy == true;
        DeleteBtn.Visible      = Options.ShowDeleteButton == true && Options.Editable == true;

        // Packs the visible buttons left to right from the baseline left edge, using the baseline
        // gap. At design size, with Create hidden, Copy goes to 11 and Delete to 11 + 35 + 10 =
        // 56.
        int x = _buttonsLeft0;
        foreach(var ctrl in new Control[] { CreateBtn, CreateCopyBtn, DeleteBtn })
        {
            if(!ctrl.Visible) continue;
            ctrl.Left = x;
            x += ctrl.Width + _buttonsGap0;
        }

        var anyButtons = CreateBtn.Visible || CreateCopyBtn.Visible || DeleteBtn.Visible;
        // Hides the whole panel when there are no buttons and no visible caption. The grid, docked
        // Fill, then takes the freed space.
        if(!anyButtons && !Lbl.Visible)
        {
            panelControl1.Visible = false;
            return;
        }

        panelControl1.Visible = true;
        // The gap below the buttons in the baseline layout, reused as the top and bottom margin
        // for single-row layouts. At design size it is 58 - 25 - 23 = 10.
        int marginUniversal = _panelHeight0 - _buttonsTop0 - CreateBtn.Height;
        // Caption and buttons together restore the baseline positions and height, because an
        // earlier call may have shifted them.
        if(Lbl.Visible && anyButtons)
        {
            Lbl.Top             = _labelTop0;
            CreateBtn.Top       = CreateCopyBtn.Top = DeleteBtn.Top = _buttonsTop0;
            panelControl1.Height = _panelHeight0;
        }
        else if(!anyButtons) // только заголовок grid'а — вертикально по центру себя
        {
            // Caption only: at design size the label sits at 10 and the panel is 10 + 13 + 10 = 33
            // high.
            Lbl.Top             = marginUniversal;
            panelControl1.Height = marginUniversal + Lbl.Height + marginUniversal;
        }
        else
        {
            // Buttons only: the buttons move up to the margin, and the panel becomes 10 + 23 + 10
            // = 43 high at design size.
            CreateBtn.Top = CreateCopyBtn.Top = DeleteBtn.Top = marginUniversal;
            panelControl1.Height = marginUniversal + CreateBtn.Height + marginUniversal;
        }
    }

    private async void ReloadDataAsync()
    {
        // Reloads while keeping the current record in focus. If it has disappeared, LoadDataAsync
        // focuses the first row.
        int? recordId = GridVw.GetFocusedRowDataId<T>();
        await LoadDataAsync(recordId);
    }

    /// <summary>
    /// Opens the row passed from the context menu, or else the focused row, in the edit form with
    /// the options' Editable flag.
    /// </summary>
    protected virtual async void EditClickAsync(T? rowData = null)
    {
        try
        {
            var focusedRowData = (rowData ?? GridVw.GetFocusedRowData<T>());
            if (focusedRowData == null) return;

            var form = UiExts.GetRecordForm<T>(Options.EditForm, Options.CrudService!, focusedRowData, new BaseRecordFormOptions{ Editable = Options.Editable });

            // Modal case. The list is reloaded, focusing the edited record when its Id is
            // positive, and the focused row is redrawn.
            if(Options.ShowRecordFormAsDialog)
            {
                form?.ShowDialog(this);
                if(form?.Record == null)
                {
                    await LoadDataAsync();
                }
                else if(form.Record.Id > 0)
                {
                    await LoadDataAsync(form.Record.Id);
                }

                GridVw.RefreshRow(GridVw.FocusedRowHandle);
            }
            else
            {
                Program.MainForm.OpenForm(form, $"{form.GetType().Name}_{typeof(T).Name}_{focusedRowData.Id}");
                form.RecordSaved += (_, args) => _ = LoadDataAsync(args.RecordId);
                form.RecordDeleted += (_, args) =>
                {
                    var record = GetRecordById(args.RecordId);
                    if(record == null) { _ = LoadDataAsync(); }
                    else BindingSource.Remove(record);
                };
            }
        }
        catch(Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Создание", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    protected void ViewClickAsync()
    {
        _ = HandleViewAsync();
        return;

        async Task HandleViewAsync()
        {
            try
            {
                var focusedRowData = GridVw.GetFocusedRowData<T>();
                if (focusedRowData == null) return;

                var formOptions = new BaseRecordFormOptions { Editable = Options.Editable };
                // ViewForm is used when it is set; otherwise the edit form is used.
                var form = Options.ViewForm == null
                    ? UiExts.GetRecordForm<T>(Options.EditForm, Options.CrudService!, focusedRowData, formOptions)
                    : UiExts.GetRecordForm<T>(Options.ViewForm, Options.CrudService!, focusedRowData, formOptions);

                // Forces the form read-only after it is built, whatever Options.Editable says.
                form!.Options.Editable = false;

                if(Options.ShowRecordFormAsDialog)
                {
                    form.ShowDialog(this);
                    if(form.Record == null)
                    {
                        await LoadDataAsync();
                    }
                    else if(form.Record.Id > 0)
                    {
                        await LoadDataAsync(form.Record.Id);
                    }

                    GridVw.RefreshRow(GridVw.FocusedRowHandle);
                }
                else
                {
                    Program.MainForm.OpenForm(form, $"{form.GetType().Name}_{typeof(T).Name}_{focusedRowData.Id}");
                    form.RecordSaved   += (_, args) => _ = LoadDataAsync(args.RecordId);
                    form.RecordDeleted += (_, args) =>
                    {
                        var record = GetRecordById(args.RecordId);
                        if(record == null) { _ = LoadDataAsync(); }
                        else BindingSource.Remove(record);
                    };
                }
            }
            catch(Exception ex)
            {
                Program.Log.Error(ex);
                XtraMessageBox.Show(ex.Message, "Создание", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
    
    /// <summary>
    /// Действие по нажатию клавиши ввода
    /// </summary>
    protected virtual void KeyEnterAction()
    {
        // A read-only list opens the view form; every other state opens the edit form.
        if(Options.Editable == false)
        {
            ViewClickAsync();
        }
        else
        {
            EditClickAsync();
        }
    }

    protected async void DeleteAsync(T? rowData = null)
    {
        try
        {
            // Deletes the selected rows plus the explicit row passed from the context menu, so a
            // right-clicked row is included even if it is not selected.
            var rows = GridVw.GetSelectedFocusedRowsData<T>();
            if(rowData != null) rows.Add(rowData);
            
            if(rows == null || rows.Count == 0) return;

            // Removes the duplicate that appears when the right-clicked row is also selected, so
            // it is neither counted nor deleted twice. A single row gets the singular prompt.
            rows = [.. rows.Distinct()];
            string message = "Удалить выделенные записи?";
            if(rows.Count == 1)
                message = "Удалить запись?";
            
            var deleteConfirm = XtraMessageBox.Show(message, "Удаление", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if(deleteConfirm != DialogResult.Yes) return;
            
            // The grid and every button are disabled during deletion, so no other action can
            // change the list while rows are being removed.
            GridVw.ShowLoadingPanel();
            GridCtrl.Enabled        = false;
            CreateBtn.Enabled       = false;
            CreateCopyBtn.Enabled   = false;
            DeleteBtn.Enabled       = false;

            try
            {
                // Rows are deleted one at a time, and each success is removed from the grid at
                // once. A later failure therefore leaves the earlier deletions applied and
                // visible.
                foreach(var row in rows)
                {
                    try
                    {
                        await Options.CrudService!.DeleteAsync(row.Id);
                        BindingSource.Remove(row);
                    }
                    catch(SqlException ex)
                    {
                        Program.Log.Error(ex);
                        // SQL Server error 547 is a constraint conflict, such as a row still
                        // referenced by a foreign key. Any other SqlException is rethrown to the
                        // outer catch, which stops the remaining deletions.
                        if(ex.Number != 547) throw;
                        // Cancel skips this row and goes on to the next. OK shows the linked
                        // records and stops deleting altogether.
                        if(XtraMessageBox.Show($"Существуют записи ссылающиеся на запись #{row.Id}. Открыть список связей?", "Связанные записи", MessageBoxButtons.OKCancel, MessageBoxIcon.Error) != DialogResult.OK) continue;
                        new RecordsLinksListForm(typeof(T), row.Id).ShowDialog(this);
                        break;
                    }
                    catch(Exception ex)
                    {
                        // Errors that are not SQL errors are reported, and the loop moves on to
                        // the next row.
                        Program.Log.Error(ex);
                        XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch(SqlException ex)
            {
                Program.Log.Error(ex);
                XtraMessageBox.Show(ex.Message, "Ошибка БД", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex);
                XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Re-enables everything even after an error. DeleteBtn is enabled here whatever
                // its visibility.
                CreateBtn.Enabled     = true;
                CreateCopyBtn.Enabled = true;
                DeleteBtn.Enabled     = true;
                GridCtrl.Enabled      = true;
                GridVw.HideLoadingPanel();
            }
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void GridVw_KeyDown(object? sender, KeyEventArgs e)
    {
        // F5 reloads and Enter opens the row. F9 copies and Insert creates, but only when the list
        // is editable and the button is shown. Delete needs an editable list. The click handlers
        // ignore their arguments, so null is passed.
        switch(e.KeyCode)
        {
            case Keys.F5:
                ReloadDataAsync();
                break;
            
            case Keys.Enter:
                KeyEnterAction();
                break;
            case Keys.F9:
                if(Options.Editable == true && Options.AllowCopy == true && CreateCopyBtn.Visible)
                    CreateCopyBtn_Click(this, null!);
                break;
            case Keys.Delete:
                if(Options.Editable == true)
                    DeleteAsync();
                break;
            case Keys.Insert:
                if(Options.Editable == true && CreateBtn.Visible)
                    CreateBtn_Click(this, null!);
                break;
        }
    }
    
    /// <summary>
    /// Returns row handle 0 of the view, so the view's current sort and filter decide the row, not
    /// the order of BindingList. An empty list returns null.
    /// </summary>
    public T? GetFirstRowData() => BindingList.Any() ? GridVw.GetRow(0) as T : null!;

    private void GridVw_PopupMenuShowing(object? sender, PopupMenuShowingEventArgs e)
    {
        // A read-only list keeps the grid's own menu, and only row menus are replaced.
        if(Options.Editable == false) return;

        if(e.MenuType != GridMenuType.Row && e.MenuType != GridMenuType.RowCell) return;
    
        var hitInfo = (((GridView)sender!).CalcHitInfo(e.Point));
        T? rowData = null;
        // rowData is the row under the mouse, not necessarily the focused one. The menu actions
        // capture it and apply to that row.
        if(hitInfo.InRow || hitInfo.InRowCell)
        {
            var rowHandle = hitInfo.RowHandle;
            rowData = ((GridView)sender).GetRow(rowHandle) as T;
        }

        e.Menu ??= new DevExpress.XtraGrid.Menu.GridViewMenu((GridView)sender);
        // Clears the default items, so only the entries below appear.
        e.Menu.Items.Clear();
        
        if (Options.AllowCreate)
        {
            var createItem = new DXMenuItem("Создать");
            createItem.Image = DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/additem_16x16.png");
            createItem.Click += (_, _) => CreateBtn_Click(this, null!);
            e.Menu.Items.Add(createItem);
        }
        
        // Over empty grid space, only Create is offered.
        if (rowData == null) return;
        
        if (Options.AllowCreate && Options.AllowCopy)
        {
            var copyItem = new DXMenuItem("Скопировать");
            copyItem.Image = DevExpress.Images.ImageResourceCache.Default.GetImage("office2013/edit/copy_16x16.png");
            copyItem.Click += (_, _) => CreateCopy(rowData);
            e.Menu.Items.Add(copyItem);
        }
                
        var editItem = new DXMenuItem("Изменить");
        editItem.Image = DevExpress.Images.ImageResourceCache.Default.GetImage("images/edit/edit_16x16.png");
        editItem.Click += (_, _) => EditClickAsync(rowData);
        e.Menu.Items.Add(editItem);

        var deleteItem = new DXMenuItem("Удалить");
        deleteItem.Image = DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/deletelist_16x16.png");
        deleteItem.Click += (_, _) => DeleteAsync(rowData);
        e.Menu.Items.Add(deleteItem);
    }

    protected virtual void GridVw_DoubleClick(object? sender, EventArgs? e)
    {
        // Only double clicks on a data row open a record. Clicks on headers, group rows or empty
        // space are ignored.
        if (e is not DevExpress.Utils.DXMouseEventArgs ea || sender is not GridView view) return;
        if (!view.CalcHitInfo(ea.Location).InDataRow) return;
        KeyEnterAction();
    }
}
