/*
 * Lists the rows of other tables that reference one record through a foreign key, and lets the
 * user open or delete any of them. Load builds the grid columns from the row model, and Shown then
 * runs the first load and groups the rows. Each load asks the database metadata for the
 * referencing keys, unions one query per key and binds the result as a new list. Open and Delete
 * work on the focused row and reach the row type's CRUD service by reflection. Open reloads the
 * list afterwards, while Delete removes only that row through the current BindingSource.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dapper;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Expert.Controls;
using Expert.Services;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels.Attributes;
using Microsoft.Data.SqlClient;
using BindingSource = System.Windows.Forms.BindingSource;

namespace Expert.Forms.Utils;

/// <summary>
/// Lists every row in other tables whose foreign key points at one record of the source type, found
/// by reading the database's foreign-key metadata at run time.
/// </summary>
public class RecordsLinksListForm : XtraForm
{
    #region Private Fields

    /// <summary>
    /// Set only by the two-argument constructor; with the parameterless one it stays null and every
    /// load returns at once.
    /// </summary>
    private readonly Type _sourceType;
    private readonly int _sourceId;

    #endregion

    #region Protected Fields

    protected BindingSource BindingSource;
    /// <summary>
    /// Bound only by the constructors, so the grid has a source before any load; LoadDataAsync
    /// binds a new list and does not reassign this field.
    /// </summary>
    protected BindingList<Models.RecordLinkModel> Data = [];

    #endregion

    #region Private Components

    private System.ComponentModel.IContainer components;
    private DevExpress.XtraBars.BarManager barManager1;
    private DevExpress.XtraBars.Bar Toolbar;
    private DevExpress.XtraBars.Bar bar3;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private BarLargeButtonItem CloseBtn;
    private BarLargeButtonItem OpenBtn;
    private BarLargeButtonItem DeleteBtn;
    private BarLargeButtonItem RefreshBtn;
    private GridControl GridCtrl;
    private GridView GridVw;

    #endregion

    #region Construstor & Destructor

    // ReSharper disable once NotNullMemberIsNotInitialized
    public RecordsLinksListForm()
    {
        // InitializeComponent must run first, because SetDataSource uses GridVw and GridCtrl,
        // which it creates.
        InitializeComponent();
        IconOptions.Icon = Properties.Resources.expert_512;
        SetDataSource(Data);
    }

    // ReSharper disable once NotNullMemberIsNotInitialized
    public RecordsLinksListForm(Type sourceType, int sourceId)
    {
        InitializeComponent();
        IconOptions.Icon = Properties.Resources.expert_512;
        // Both values are read only in LoadDataAsync, which first runs from the Shown handler,
        // after construction.
        _sourceType = sourceType;
        _sourceId = sourceId;
        SetDataSource(Data);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// The grid is detached and rebound inside one data update so it redraws once. A new
    /// BindingSource is made on each load, so the BindingSource field always wraps the list now
    /// shown, which the delete handler relies on.
    /// </summary>
    private void SetDataSource(BindingList<Models.RecordLinkModel> data)
    {
        GridVw.BeginDataUpdate();
        // Clearing the old source before the new BindingSource is attached keeps the grid from
        // briefly pointing at a source that is being replaced.
        GridCtrl.DataSource = null;
        BindingSource = new BindingSource { DataSource = data };
        GridCtrl.DataSource = BindingSource;
        GridVw.EndDataUpdate();
    }

    /// <summary>
    /// When recordIdToMove is given and that Id is still listed, focus returns to that row after
    /// the reload; otherwise the first row is focused.
    /// </summary>
    protected virtual async Task LoadDataAsync(int? recordIdToMove = null)
    {
        // The parameterless constructor leaves the source type unset, so loading does nothing
        // there.
        if (_sourceType == null!)
            return;

        // The source table is taken from the model's [Table] attribute; a type without one cannot
        // be searched.
        var sourceTableName = _sourceType.GetCustomAttribute<TableAttribute>()?.Name;

        // A null name from a type without [Table] is caught here, as is an empty or blank name.
        if (string.IsNullOrWhiteSpace(sourceTableName))
        {
            XtraMessageBox.Show("Не найден таблица-источник данных", "Стоп", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        // Connection and query errors are shown and logged here rather than thrown, so the event
        // handlers that await this method get no exception from these steps.
        try
        {
            GridVw.ShowLoadingPanel();

            // The connection is disposed when the try block ends, before the finally block hides
            // the panel.
            await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);

            // Produces one SELECT per foreign key that references the source table, limited to
            // constraints in the catalog named by the local settings. For a key on Orders.ClientId
            // this gives "select '<constraint>' as ConstraintName, 'Orders' as TableName,
            // 'ClientId' as ColumnName, x.Id, x.Created, x.CreatedBy from Orders x where ClientId
            // = @id". Every referencing table therefore needs Id, Created and CreatedBy columns.
            var selectsSql = await db.QueryAsync<string>("""
                                                         SELECT concat('select ''',rc.CONSTRAINT_NAME,''' as ConstraintName, ''',t.TABLE_NAME,''' as TableName, 
                                                                     ''',t.COLUMN_NAME,''' as ColumnName, x.Id, x.Created, x.CreatedBy from ',t.TABLE_NAME, ' x where ', 
                                                                     t.COLUMN_NAME, ' = @id') as SelectSql
                                                                     FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS rc
                                                                          INNER JOIN INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE t
                                                                             ON     rc.CONSTRAINT_CATALOG = t.CONSTRAINT_CATALOG
                                                                                AND rc.CONSTRAINT_SCHEMA = t.CONSTRAINT_SCHEMA
                                                                                AND rc.CONSTRAINT_NAME = t.CONSTRAINT_NAME
                                                                          INNER JOIN INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE r
                                                                             ON     rc.UNIQUE_CONSTRAINT_CATALOG = r.CONSTRAINT_CATALOG
                                                                                AND rc.UNIQUE_CONSTRAINT_SCHEMA = r.CONSTRAINT_SCHEMA
                                                                                AND rc.UNIQUE_CONSTRAINT_NAME = r.CONSTRAINT_NAME
                                                                     WHERE     rc.CONSTRAINT_CATALOG = @Name
                                                                           AND r.TABLE_NAME = @sourceTableName
                                                         """,
                new { Name = Program.LocalSettings.Name, sourceTableName });

            // Two keys, for example, give "select … UNION ALL select …". Every branch has the same
            // six columns, so they line up in the union. No keys gives an empty string.
            var unionSql = string.Join(" UNION ALL ", selectsSql);


            // All branches share the single @id parameter.
            var data = string.IsNullOrWhiteSpace(unionSql)
                ? new List<Models.RecordLinkModel>()
                : (await db.QueryAsync<Models.RecordLinkModel>(unionSql, new { id = _sourceId })).ToList();
            // The grid is bound even when the list is empty, so an earlier result is cleared.
            SetDataSource(new BindingList<Models.RecordLinkModel>(data));

            // Columns grouped earlier stay grouped, because grouping is kept on the columns and
            // not on the bound list.
            if (recordIdToMove.HasValue)
            {
                // LocateByValue returns int.MinValue when no row has that Id.
                var handle = GridVw.LocateByValue("Id", recordIdToMove);
                if (handle != int.MinValue)
                    GridVw.FocusedRowHandle = handle;
                else
                    GridVw.MoveFirst();
            }
            else
            {
                GridVw.MoveFirst();
            }

            // Widths are fitted after binding, as auto column width is off.
            GridVw.BestFitColumns();
        }
        catch (Exception e)
        {
            XtraMessageBox.Show(e.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            Program.Log.Error(e);
        }
        finally
        {
            // Runs on success, on a caught error and on the early exits inside the try block.
            GridVw.HideLoadingPanel();
        }
    }


    #endregion

    #region Event Handlers

    /// <summary>
    /// Loading shows and logs its own errors, so the grouping below still runs when a load fails.
    /// </summary>
    private async void RecordsLinksListForm_Shown(object sender, EventArgs e)
    {
        // Grouping comes after the load. Name becomes the outer group level and PropertyName the
        // inner one.
        await LoadDataAsync();

        var prpColumn = GridVw.Columns.ColumnByFieldName("Name");
        var objectColumn = GridVw.Columns.ColumnByFieldName("PropertyName");

        prpColumn.Group();
        objectColumn.Group();
    }

    private void RecordsLinksListForm_Load(object sender, EventArgs e)
    {
        // Columns come from the model type before Shown loads any data.
        GridVw.SetGridColumns(typeof(Models.RecordLinkModel), true);
    }

    private void CloseBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        Close();
    }

    private async void RefreshBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        // No Id is passed, so after a refresh focus moves to the first row.
        await LoadDataAsync();
    }

    /// <summary>
    /// The link's type is known only at run time, so the generic form factory and the type's CRUD
    /// service are reached by reflection. Types marked with RegisterAttribute open read-only.
    /// </summary>
    private async void OpenBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        // Null when no row is focused, for example when the list is empty; the guard below then
        // ends the handler.
        var link = GridVw.GetFocusedRowData<Models.RecordLinkModel>();

        if (link?.Type == null!)
            return;

        // The service is built through its parameterless constructor and is passed to the form
        // factory below.
        var instance = Activator.CreateInstance(link.Type.GetCrudServiceType());
        if (instance == null)
            return;

        var mi = typeof(UiExts).GetMethod(nameof(UiExts.GetRecordForm));
        if (mi == null)
            return;

        var genericMethod = mi.MakeGenericMethod(link.Type);

        // For a link with Id 42 this gives [service, 42] or, for a RegisterAttribute type,
        // [service, 42, options].
        var param = link.Type.GetCustomAttribute<RegisterAttribute>() == null
            ? [instance, link.Id] :
            new object[] { instance, link.Id, new BaseRecordFormOptions { Editable = false } };

        // The factory's first argument is passed as null; the second receives the service, the Id
        // and any options.
        var paramsArray = new object?[] { null, param };

        // The factory is static, so the call has no target; paramsArray supplies its two
        // parameters in order.
        var result = genericMethod.Invoke(null, paramsArray);

        // With no form returned, nothing opens and the list is not reloaded.
        if (result == null)
            return;
        // ShowDialog blocks until the editor closes, so the reload picks up its changes.
        _ = ((XtraForm)result).ShowDialog();
        // The reload passes no Id, so focus moves to the first row after the editor closes.
        await LoadDataAsync();
    }

    private async void DeleteBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        var row = GridVw.GetFocusedRowData<Models.RecordLinkModel>();
        if (row?.Type == null!)
            return;

        // Only Yes goes on; No or closing the box leaves the row and the database untouched.
        if (XtraMessageBox.Show($"Удалить связанную запись из '{row.Name}' #{row.Id}?", "Удаление", MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) != DialogResult.Yes)
            return;

        // The grid and buttons stay disabled while the delete runs, so no second open or delete
        // can start meanwhile.
        GridVw.ShowLoadingPanel();
        GridCtrl.Enabled = false;
        OpenBtn.Enabled = false;
        DeleteBtn.Enabled = false;

        try
        {
            var serviceType = row.Type.GetCrudServiceType();
            var serviceInstance = Activator.CreateInstance(serviceType);
            // A return inside try still runs the finally block, so the controls are enabled again.
            if (serviceInstance == null)
                return;

            // nameof only supplies the method name; the lookup runs on the concrete service type.
            var mi = serviceType.GetMethod(nameof(BaseCrudService<ExpertModels.BaseModel>.DeleteAsync));
            if (mi == null)
                return;

            // Exceptions thrown before the returned task exists arrive wrapped in
            // TargetInvocationException; faults of the awaited task arrive unwrapped in the
            // general catch.
            var task = mi.Invoke(serviceInstance, [row.Id, null]) as Task;
            // When Invoke returns something other than a Task, there is nothing to await, and the
            // row is removed at once.
            if (task != null)
                await task;

            // The row is removed only after the delete completes, without a reload, so the grid
            // keeps its place.
            BindingSource.Remove(row);
        }
        catch (TargetInvocationException tie)
        {
            // The inner exception is preferred, so the message shows the service's own error and
            // not the reflection wrapper.
            var err = tie.InnerException ?? tie;
            Program.Log.Error(err);
            XtraMessageBox.Show(err.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            // Controls are enabled again whether the delete succeeded, failed or ended early.
            OpenBtn.Enabled = true;
            DeleteBtn.Enabled = true;
            GridCtrl.Enabled = true;
            GridVw.HideLoadingPanel();
        }
    }

    #endregion

    #region Dispose

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            // The bar manager was created in this container, so it is disposed with it.
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion

    #region Windows Form Designer generated code

    /// <summary>
    /// Button icons and caption placement follow the ShowSmallIcons setting as read at construction
    /// time. The true flag in LinkPersistInfo starts a new group before Open and before Refresh.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(RecordsLinksListForm));
        barManager1 = new DevExpress.XtraBars.BarManager(components);
        Toolbar = new DevExpress.XtraBars.Bar();
        CloseBtn = new BarLargeButtonItem();
        OpenBtn = new BarLargeButtonItem();
        DeleteBtn = new BarLargeButtonItem();
        RefreshBtn = new BarLargeButtonItem();
        bar3 = new DevExpress.XtraBars.Bar();
        barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        GridCtrl = new GridControl();
        GridVw = new GridView();
        ((ISupportInitialize)barManager1).BeginInit();
        ((ISupportInitialize)GridCtrl).BeginInit();
        ((ISupportInitialize)GridVw).BeginInit();
        SuspendLayout();
        barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] { Toolbar, bar3 });
        barManager1.DockControls.Add(barDockControlTop);
        barManager1.DockControls.Add(barDockControlBottom);
        barManager1.DockControls.Add(barDockControlLeft);
        barManager1.DockControls.Add(barDockControlRight);
        barManager1.Form = this;
        barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] { CloseBtn, OpenBtn, DeleteBtn, RefreshBtn });
        barManager1.MaxItemId = 4;
        barManager1.StatusBar = bar3;
        // 
        // Toolbar
        // 
        Toolbar.BarName = "Инструменты";
        Toolbar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
        Toolbar.DockCol = 0;
        Toolbar.DockRow = 0;
        Toolbar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
        Toolbar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(CloseBtn), new DevExpress.XtraBars.LinkPersistInfo(OpenBtn, true), new DevExpress.XtraBars.LinkPersistInfo(DeleteBtn), new DevExpress.XtraBars.LinkPersistInfo(RefreshBtn, true) });
        Toolbar.OptionsBar.AllowQuickCustomization = false;
        Toolbar.OptionsBar.DisableClose = true;
        Toolbar.OptionsBar.DisableCustomization = true;
        Toolbar.OptionsBar.DrawDragBorder = false;
        Toolbar.OptionsBar.UseWholeRow = true;
        Toolbar.Text = "Инструменты";
        // 
        // CloseBtn
        // 
        CloseBtn.Caption = "Закрыть";
        CloseBtn.Id = 0;
        CloseBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/close_16x16.png") : DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/close_32x32.png");
        CloseBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? DevExpress.XtraBars.BarItemCaptionAlignment.Right : DevExpress.XtraBars.BarItemCaptionAlignment.Bottom;
        CloseBtn.Name = "CloseBtn";
        CloseBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
        CloseBtn.ItemClick += CloseBtn_ItemClick;
        // 
        // OpenBtn
        // 
        OpenBtn.Caption = "Изменить";
        OpenBtn.Id = 1;
        OpenBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? DevExpress.Images.ImageResourceCache.Default.GetImage("images/edit/edit_16x16.png") : DevExpress.Images.ImageResourceCache.Default.GetImage("images/edit/edit_32x32.png");
        OpenBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? DevExpress.XtraBars.BarItemCaptionAlignment.Right : DevExpress.XtraBars.BarItemCaptionAlignment.Bottom;
        OpenBtn.Name = "OpenBtn";
        OpenBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
        OpenBtn.ItemClick += OpenBtn_ItemClick;
        // 
        // DeleteBtn
        // 
        DeleteBtn.Caption = "Удалить";
        DeleteBtn.Id = 2;
        DeleteBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/deletelist_16x16.png") : DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/deletelist_32x32.png");
        DeleteBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? DevExpress.XtraBars.BarItemCaptionAlignment.Right : DevExpress.XtraBars.BarItemCaptionAlignment.Bottom;
        DeleteBtn.Name = "DeleteBtn";
        DeleteBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
        DeleteBtn.ItemClick += DeleteBtn_ItemClick;
        // 
        // RefreshBtn
        // 
        RefreshBtn.Caption = "Обновить";
        RefreshBtn.Id = 3;
        RefreshBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? DevExpress.Images.ImageResourceCache.Default.GetImage("office2013/actions/refresh_16x16.png") : DevExpress.Images.ImageResourceCache.Default.GetImage("office2013/actions/refresh_32x32.png");
        RefreshBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? DevExpress.XtraBars.BarItemCaptionAlignment.Right : DevExpress.XtraBars.BarItemCaptionAlignment.Bottom;
        RefreshBtn.Name = "RefreshBtn";
        RefreshBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
        RefreshBtn.ItemClick += RefreshBtn_ItemClick;
        // 
        // bar3
        // 
        bar3.BarName = "Status bar";
        bar3.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
        bar3.DockCol = 0;
        bar3.DockRow = 0;
        bar3.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
        bar3.OptionsBar.AllowQuickCustomization = false;
        bar3.OptionsBar.DrawDragBorder = false;
        bar3.OptionsBar.UseWholeRow = true;
        bar3.Text = "Status bar";
        // 
        // barDockControlTop
        // 
        barDockControlTop.CausesValidation = false;
        barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
        barDockControlTop.Location = new System.Drawing.Point(0, 0);
        barDockControlTop.Manager = barManager1;
        barDockControlTop.Size = new System.Drawing.Size(751, 56);
        // 
        // barDockControlBottom
        // 
        barDockControlBottom.CausesValidation = false;
        barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
        barDockControlBottom.Location = new System.Drawing.Point(0, 386);
        barDockControlBottom.Manager = barManager1;
        barDockControlBottom.Size = new System.Drawing.Size(751, 20);
        // 
        // barDockControlLeft
        // 
        barDockControlLeft.CausesValidation = false;
        barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
        barDockControlLeft.Location = new System.Drawing.Point(0, 56);
        barDockControlLeft.Manager = barManager1;
        barDockControlLeft.Size = new System.Drawing.Size(0, 330);
        // 
        // barDockControlRight
        // 
        barDockControlRight.CausesValidation = false;
        barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
        barDockControlRight.Location = new System.Drawing.Point(751, 56);
        barDockControlRight.Manager = barManager1;
        barDockControlRight.Size = new System.Drawing.Size(0, 330);
        // 
        // GridCtrl
        // 
        GridCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
        GridCtrl.Location = new System.Drawing.Point(0, 56);
        GridCtrl.MainView = GridVw;
        GridCtrl.MenuManager = barManager1;
        GridCtrl.Name = "GridCtrl";
        GridCtrl.Size = new System.Drawing.Size(751, 330);
        GridCtrl.TabIndex = 4;
        GridCtrl.ViewCollection.AddRange(new BaseView[] { GridVw });
        // 
        // GridVw
        // 
        GridVw.GridControl = GridCtrl;
        GridVw.Name = "GridVw";
        GridVw.OptionsBehavior.Editable = false;
        GridVw.OptionsBehavior.ReadOnly = true;
        GridVw.OptionsView.ColumnAutoWidth = false;
        // 
        // RecordsLinksListForm
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(751, 406);
        Controls.Add(GridCtrl);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        Name = "RecordsLinksListForm";
        Text = "Список связей записей";
        Load += RecordsLinksListForm_Load;
        Shown += RecordsLinksListForm_Shown;
        ((ISupportInitialize)barManager1).EndInit();
        ((ISupportInitialize)GridCtrl).EndInit();
        ((ISupportInitialize)GridVw).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
    #endregion
}
