/*
 * Shows the records of one model type in a DevExpress grid and handles adding, copying, editing,
 * viewing and deleting them through the CRUD service in Options. For document types it also
 * handles committing and rolling back. On Shown the form captures the grid layout built from the
 * columns as the default. It then restores the user's saved layout and period, and loads data if
 * Options asks for it. LoadDataAsync is the hub: it builds a WHERE and ORDER BY from
 * QueryConditions, the period and Options.Sort, rebinds the grid, refocuses a row and updates the
 * status bar. On closing, the layout is written back only if it changed or must be rewritten, and
 * the period is saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using ExpertModels;
using Microsoft.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Images;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Dapper;
using Expert.Forms.Utils;
using Expert.Models;
using Expert.Services;
using Expert.Services.Interfaces;
using Expert.Utils;

namespace Expert.Controls
{
  /// <summary>
  /// Features depend on T: implementing an interface named ICreatedIndexModel turns on the period
  /// filter and period button. Being a strict subclass of BaseDocModel turns on commit, rollback
  /// and the HeaderId-driven toolbar state.
  /// </summary>
  public class BaseListForm<T> : XtraForm where T : BaseModel
  {
    /// <summary>
    /// Owns BarMng, which is created with this container, and is disposed in Dispose.
    /// </summary>
    private System.ComponentModel.IContainer components;

    private DevExpress.XtraBars.BarDockControl _barDockControlTop;
    private DevExpress.XtraBars.BarDockControl _barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl _barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl _barDockControlRight;

    protected DevExpress.XtraBars.BarManager BarMng;

    /// <summary>
    /// Created at most once, in SetToolbar, by RegisterMovementsMenu.Attach. SetDocToolbar enables
    /// or disables it for the focused document.
    /// </summary>
    protected DevExpress.XtraBars.BarSubItem MovementsMenu;
    protected DevExpress.XtraBars.Bar Toolbar;
    protected DevExpress.XtraBars.Bar StatusBar;
    protected DevExpress.XtraGrid.GridControl GridCtrl;
    protected DevExpress.XtraGrid.Views.Grid.GridView GridVw;
    protected DevExpress.XtraBars.BarLargeButtonItem CloseBtn;
    protected DevExpress.XtraBars.BarLargeButtonItem AddBtn;
    protected DevExpress.XtraBars.BarLargeButtonItem EditBtn;
    protected DevExpress.XtraBars.BarLargeButtonItem DeleteBtn;
    protected DevExpress.XtraBars.BarLargeButtonItem CommitBtn;
    protected DevExpress.XtraBars.BarLargeButtonItem RollbackBtn;
    protected DevExpress.XtraBars.BarLargeButtonItem ViewBtn;
    protected DevExpress.XtraBars.BarLargeButtonItem PeriodBtn;
    protected DevExpress.XtraBars.BarLargeButtonItem CopyBtn;

    protected DevExpress.XtraBars.BarSubItem MoreMenu;

    protected DevExpress.XtraBars.BarButtonItem ReloadDataBtn;
    protected DevExpress.XtraBars.BarButtonItem ShowHistoryBtn;
    protected DevExpress.XtraBars.BarButtonItem ShowHistoryRecordBtn;
    protected DevExpress.XtraBars.BarButtonItem RestoreLayoutBtn;

    /// <summary>
    /// Its caption is rewritten after every load, add, delete and selection change. It always
    /// starts from BindingSource.Count.
    /// </summary>
    private DevExpress.XtraBars.BarStaticItem _recordsCntItm;
    private DevExpress.XtraBars.BarStaticItem _periodItm;

    /// <summary>
    /// The constructors bind this list. LoadDataAsync later binds a fresh list and does not assign
    /// it here, so after a load BindingSource holds the rows that are shown.
    /// </summary>
    protected BindingList<T> Data = new BindingList<T>();
    /// <summary>
    /// SetDataSource replaces it on every call. Its Count feeds the record counters and the
    /// empty-list check in FitColumnsOnce.
    /// </summary>
    protected BindingSource BindingSource;
    /// <summary>
    /// Stored as passed in and read without null checks in FormOnLoad and FormOnShown, so callers
    /// must supply an instance.
    /// </summary>
    public BaseListFormOptions<T> Options;
    /// <summary>
    /// SetAsync replaces this instance with the saved period, a copy of Options.StartPeriod, or an
    /// empty period. Its PropertyChanged event keeps the period button's font in step.
    /// </summary>
    protected PeriodModel Period = new PeriodModel();
    protected SysUserPeriodsService<T> PeriodService = new SysUserPeriodsService<T>();
    protected SysUserLayoutsService<T> LayoutService = new SysUserLayoutsService<T>();

    public string QueryConditions = "";
    public DynamicParameters QueryParameters = new DynamicParameters();

    /// <summary>
    /// Assigned to the grid's layout version. Restoring a layout saved under another version raises
    /// LayoutUpgrade, which caps the column widths.
    /// </summary>
    private const string LayoutVersion = "2";
    /// <summary>
    /// Width cap in pixels used by LimitColumnWidths. For example, a best-fit width of 730 becomes
    /// 500, while 320 is left as it is.
    /// </summary>
    private const int MaxFittedWidth = 500;

    /// <summary>
    /// The layout that SetColumns produced before any saved layout was applied. The restore-layout
    /// button applies it again.
    /// </summary>
    private string _defaultLayout;
    /// <summary>
    /// Set once a saved layout is applied, so that FitColumnsOnce never overrides widths the user
    /// chose.
    /// </summary>
    private bool _layoutRestored;
    /// <summary>
    /// Set the first time FitColumnsOnce meets a non-empty list, so best fit runs at most once
    /// until the layout is reset.
    /// </summary>
    private bool _columnsFitted;
    /// <summary>
    /// The layout XML as last restored, fitted or reset. SaveLayout compares against it to skip
    /// writing when the user changed nothing.
    /// </summary>
    private string _baselineLayout;
    /// <summary>
    /// Set when the stored layout could not be read or applied for a reason other than a database
    /// error. It forces SaveLayout to write even when the layout is unchanged, which replaces the
    /// stored value.
    /// </summary>
    private bool _mustRewrite;

    /// <summary>
    /// Set when reading the layout raised a SqlException. SaveLayout then writes nothing, so a
    /// layout that could not be read is left in place.
    /// </summary>
    private bool _layoutUnknown;

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the bars, grid and buttons and wires their handlers; the form events are attached
    /// last. Icon size and caption placement are chosen from Program.LocalSettings.ShowSmallIcons
    /// once, at construction. The grid starts read-only with checkbox multi-select and an
    /// always-visible find panel; FormOnLoad may switch it to single-row selection.
    /// </summary>
    private void InitializeComponent()
    {
      #region Инициализация компонентов формы

      components = new System.ComponentModel.Container();

      BarMng = new DevExpress.XtraBars.BarManager(components);
      Toolbar = new DevExpress.XtraBars.Bar();
      StatusBar = new DevExpress.XtraBars.Bar();

      _barDockControlTop = new DevExpress.XtraBars.BarDockControl();
      _barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
      _barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
      _barDockControlRight = new DevExpress.XtraBars.BarDockControl();

      GridCtrl = new DevExpress.XtraGrid.GridControl();
      GridVw = new DevExpress.XtraGrid.Views.Grid.GridView();
      CloseBtn = new DevExpress.XtraBars.BarLargeButtonItem();
      AddBtn = new DevExpress.XtraBars.BarLargeButtonItem();
      EditBtn = new DevExpress.XtraBars.BarLargeButtonItem();
      DeleteBtn = new DevExpress.XtraBars.BarLargeButtonItem();
      CommitBtn = new DevExpress.XtraBars.BarLargeButtonItem();
      RollbackBtn = new DevExpress.XtraBars.BarLargeButtonItem();
      ViewBtn = new DevExpress.XtraBars.BarLargeButtonItem();
      MoreMenu = new DevExpress.XtraBars.BarSubItem();
      PeriodBtn = new DevExpress.XtraBars.BarLargeButtonItem();
      CopyBtn = new DevExpress.XtraBars.BarLargeButtonItem();
      _recordsCntItm = new DevExpress.XtraBars.BarStaticItem();
      _periodItm = new DevExpress.XtraBars.BarStaticItem();
      ShowHistoryBtn = new DevExpress.XtraBars.BarButtonItem();
      ShowHistoryRecordBtn = new DevExpress.XtraBars.BarButtonItem();
      ReloadDataBtn = new DevExpress.XtraBars.BarButtonItem();
      RestoreLayoutBtn = new DevExpress.XtraBars.BarButtonItem();

      ((System.ComponentModel.ISupportInitialize)(BarMng)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(GridCtrl)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(GridVw)).BeginInit();
      this.SuspendLayout();
      // 
      // BarMng
      // 
      BarMng.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
      Toolbar,
      StatusBar});
      BarMng.DockControls.Add(this._barDockControlTop);
      BarMng.DockControls.Add(this._barDockControlBottom);
      BarMng.DockControls.Add(this._barDockControlLeft);
      BarMng.DockControls.Add(this._barDockControlRight);
      BarMng.Form = this;
      BarMng.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
      CloseBtn,
      AddBtn,
      EditBtn,
      DeleteBtn,
      CommitBtn,
      RollbackBtn,
      ViewBtn,
      CopyBtn,
      PeriodBtn,
      MoreMenu,
      ReloadDataBtn,
      ShowHistoryBtn,
      ShowHistoryRecordBtn,
      RestoreLayoutBtn,
      _recordsCntItm,
      _periodItm});
      BarMng.MaxItemId = 5;
      BarMng.StatusBar = StatusBar;
      // 
      // Toolbar
      // 
      Toolbar.BarName = "Инструменты";
      Toolbar.CanDockStyle = (DevExpress.XtraBars.BarCanDockStyle)(BarCanDockStyle.Top);
      Toolbar.DockCol = 0;
      Toolbar.DockRow = 0;
      Toolbar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
      Toolbar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
      new DevExpress.XtraBars.LinkPersistInfo(CloseBtn),
      new DevExpress.XtraBars.LinkPersistInfo(AddBtn, true),
      new DevExpress.XtraBars.LinkPersistInfo(EditBtn),
      new DevExpress.XtraBars.LinkPersistInfo(DeleteBtn),
      new DevExpress.XtraBars.LinkPersistInfo(ViewBtn),
      new DevExpress.XtraBars.LinkPersistInfo(CommitBtn, true),
      new DevExpress.XtraBars.LinkPersistInfo(RollbackBtn),
      new DevExpress.XtraBars.LinkPersistInfo(CopyBtn, true),
      new DevExpress.XtraBars.LinkPersistInfo(PeriodBtn, true),
      new DevExpress.XtraBars.LinkPersistInfo(MoreMenu, true)});
      Toolbar.OptionsBar.AllowQuickCustomization = false;
      Toolbar.OptionsBar.DisableClose = true;
      Toolbar.OptionsBar.DisableCustomization = true;
      Toolbar.OptionsBar.UseWholeRow = true;
      Toolbar.OptionsBar.DrawDragBorder = false;
      Toolbar.Text = "Инструменты";
      // 
      // StatusBar
      // 
      StatusBar.BarName = "Строка состояния";
      StatusBar.CanDockStyle = (DevExpress.XtraBars.BarCanDockStyle)(DevExpress.XtraBars.BarCanDockStyle.Bottom);
      StatusBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
      new DevExpress.XtraBars.LinkPersistInfo(_recordsCntItm),
      new DevExpress.XtraBars.LinkPersistInfo(_periodItm)});
      StatusBar.DockCol = 0;
      StatusBar.DockRow = 0;
      StatusBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
      StatusBar.OptionsBar.AllowQuickCustomization = false;
      StatusBar.OptionsBar.DrawDragBorder = false;
      StatusBar.OptionsBar.UseWholeRow = true;
      StatusBar.Text = "Строка состояния";
      // 
      // _barDockControlTop
      // 
      _barDockControlTop.CausesValidation = false;
      _barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
      _barDockControlTop.Location = new System.Drawing.Point(0, 0);
      _barDockControlTop.Manager = BarMng;
      _barDockControlTop.Size = new System.Drawing.Size(940, 22);
      // 
      // _barDockControlBottom
      // 
      _barDockControlBottom.CausesValidation = false;
      _barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
      _barDockControlBottom.Location = new System.Drawing.Point(0, 439);
      _barDockControlBottom.Manager = BarMng;
      _barDockControlBottom.Size = new System.Drawing.Size(940, 20);
      // 
      // _barDockControlLeft
      // 
      _barDockControlLeft.CausesValidation = false;
      _barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
      _barDockControlLeft.Location = new System.Drawing.Point(0, 22);
      _barDockControlLeft.Manager = BarMng;
      _barDockControlLeft.Size = new System.Drawing.Size(0, 417);
      // 
      // _barDockControlRight
      // 
      _barDockControlRight.CausesValidation = false;
      _barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
      _barDockControlRight.Location = new System.Drawing.Point(940, 22);
      _barDockControlRight.Manager = BarMng;
      _barDockControlRight.Size = new System.Drawing.Size(0, 417);
      // 
      // GridCtrl
      // 
      this.GridCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.GridCtrl.Location = new System.Drawing.Point(0, 22);
      this.GridCtrl.MainView = GridVw;
      this.GridCtrl.MenuManager = BarMng;
      this.GridCtrl.Name = "GridCtrl";
      this.GridCtrl.Size = new System.Drawing.Size(940, 417);
      this.GridCtrl.TabIndex = 4;
      this.GridCtrl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
      this.GridVw});
      // 
      // GridVw
      // 
      this.GridVw.GridControl = this.GridCtrl;
      this.GridVw.Name = "GridVw";
      this.GridVw.OptionsBehavior.ReadOnly = true;
      this.GridVw.OptionsBehavior.Editable = false;
      this.GridVw.OptionsView.ColumnAutoWidth = false;
      this.GridVw.OptionsSelection.MultiSelect = true;
      this.GridVw.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CheckBoxRowSelect;
      this.GridVw.DoubleClick += GridVw_DoubleClick;
      this.GridVw.OptionsSelection.EnableAppearanceFocusedCell = false;
      this.GridVw.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
      this.GridVw.FocusedRowChanged += GridVwOnFocusedRowChanged;
      this.GridVw.OptionsLayout.LayoutVersion = LayoutVersion;
      this.GridVw.LayoutUpgrade += GridVwOnLayoutUpgrade;
      this.GridVw.OptionsFind.FindMode = FindMode.Always;
      // 
      // CloseBtn
      // 
      this.CloseBtn.Caption = "Закрыть";
      this.CloseBtn.Id = 0;
      this.CloseBtn.Name = "CloseBtn";
      this.CloseBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? ImageResourceCache.Default.GetImage("images/actions/close_16x16.png") : ImageResourceCache.Default.GetImage("images/actions/close_32x32.png");
      this.CloseBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
      this.CloseBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;
      this.CloseBtn.ItemClick += CloseBtnOnItemClick;
      // 
      // AddBtn
      // 
      this.AddBtn.Caption = "Добавить";
      this.AddBtn.Id = 1;
      this.AddBtn.Name = "AddBtn";
      this.AddBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? ImageResourceCache.Default.GetImage("images/actions/additem_16x16.png") : ImageResourceCache.Default.GetImage("images/actions/additem_32x32.png");
      this.AddBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
      this.AddBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;
      this.AddBtn.ItemClick += AddBtnOnItemClick;
      // 
      // EditBtn
      // 
      this.EditBtn.Caption = "Изменить";
      this.EditBtn.Id = 2;
      this.EditBtn.Name = "EditBtn";
      this.EditBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? ImageResourceCache.Default.GetImage("images/edit/edit_16x16.png") : ImageResourceCache.Default.GetImage("images/edit/edit_32x32.png");
      this.EditBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
      this.EditBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;
      this.EditBtn.ItemClick += EditBtnOnItemClick;
      // 
      // DeleteBtn
      // 
      this.DeleteBtn.Caption = "Удалить";
      this.DeleteBtn.Id = 3;
      this.DeleteBtn.Name = "DeleteBtn";
      this.DeleteBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? ImageResourceCache.Default.GetImage("images/actions/deletelist_16x16.png") : ImageResourceCache.Default.GetImage("images/actions/deletelist_32x32.png");
      this.DeleteBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
      this.DeleteBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;
      this.DeleteBtn.ItemClick += DeleteBtnOnItemClick;
      // 
      // CommitBtn
      // 
      this.CommitBtn.Caption = "Провести";
      this.CommitBtn.Id = 9;
      this.CommitBtn.Name = "CommitBtn";
      this.CommitBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? ImageResourceCache.Default.GetImage("images/xaf/action_validation_validate_16x16.png") : ImageResourceCache.Default.GetImage("images/xaf/action_validation_validate_32x32.png");
      this.CommitBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
      this.CommitBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;
      this.CommitBtn.ItemClick += CommitBtnOnItemClick;
      // 
      // RollbackBtn
      // 
      this.RollbackBtn.Caption = "Откатить";
      this.RollbackBtn.Id = 10;
      this.RollbackBtn.Name = "RollbackBtn";
      this.RollbackBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? ImageResourceCache.Default.GetImage("images/xaf/action_delete_16x16.png") : ImageResourceCache.Default.GetImage("images/xaf/action_delete_32x32.png");
      this.RollbackBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
      this.RollbackBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;
      this.RollbackBtn.ItemClick += RollbackBtnOnItemClick;
      // 
      // ViewBtn
      // 
      this.ViewBtn.Caption = "Просмотр";
      this.ViewBtn.Id = 11;
      this.ViewBtn.Name = "ViewBtn";
      this.ViewBtn.Enabled = false;
      this.ViewBtn.Visibility = BarItemVisibility.Never;
      this.ViewBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? ImageResourceCache.Default.GetImage("images/actions/show_16x16.png") : ImageResourceCache.Default.GetImage("images/actions/show_32x32.png");
      this.ViewBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
      this.ViewBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;
      this.ViewBtn.ItemClick += ViewBtnOnItemClick;
      // 
      // CopyBtn
      // 
      this.CopyBtn.Caption = "Скопировать";
      this.CopyBtn.Id = 88;
      this.CopyBtn.Name = "CopyBtn";
      this.CopyBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? ImageResourceCache.Default.GetImage("office2013/edit/copy_16x16.png") : ImageResourceCache.Default.GetImage("office2013/edit/copy_32x32.png");
      this.CopyBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
      this.CopyBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;
      this.CopyBtn.ItemClick += CopyBtnOnItemClick;
      // 
      // PeriodBtn
      // 
      this.PeriodBtn.Caption = "Период";
      this.PeriodBtn.Id = 5;
      this.PeriodBtn.Name = "PeriodBtn";
      this.PeriodBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? ImageResourceCache.Default.GetImage("images/scheduling/calendar_16x16.png") : ImageResourceCache.Default.GetImage("images/scheduling/calendar_32x32.png");
      this.PeriodBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
      this.PeriodBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;
      this.PeriodBtn.ItemClick += PeriodBtnOnItemClick;
      // 
      // MoreMenu
      // 
      this.MoreMenu.Caption = "Еще";
      this.MoreMenu.Id = 4;
      this.MoreMenu.Name = "MoreMenu";
      this.MoreMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
      new DevExpress.XtraBars.LinkPersistInfo(ReloadDataBtn),
      new DevExpress.XtraBars.LinkPersistInfo(ShowHistoryBtn, true),
      new DevExpress.XtraBars.LinkPersistInfo(ShowHistoryRecordBtn),
      new DevExpress.XtraBars.LinkPersistInfo(RestoreLayoutBtn)});
      this.MoreMenu.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? ImageResourceCache.Default.GetImage("images/support/feature_16x16.png") : ImageResourceCache.Default.GetImage("images/support/feature_32x32.png");
      this.MoreMenu.PaintStyle = BarItemPaintStyle.CaptionGlyph;
      // 
      // ShowHistoryBtn
      // 
      this.ShowHistoryBtn.Caption = "История изменений";
      this.ShowHistoryBtn.Id = 6;
      this.ShowHistoryBtn.Name = "ShowHistoryBtn";
      this.ShowHistoryBtn.ItemClick += ShowHistoryBtnOnItemClick;
      // 
      // ShowHistoryRecordBtn
      // 
      this.ShowHistoryRecordBtn.Caption = "История изменений записи";
      this.ShowHistoryRecordBtn.Id = 8;
      this.ShowHistoryRecordBtn.Name = "ShowHistoryRecordBtn";
      this.ShowHistoryRecordBtn.ItemClick += ShowHistoryRecordBtnOnItemClick;
      // 
      // ReloadDataBtn
      // 
      this.ReloadDataBtn.Caption = "Обновить данные";
      this.ReloadDataBtn.Id = 10;
      this.ReloadDataBtn.Name = "ReloadDataBtn";
      this.ReloadDataBtn.ItemClick += ReloadDataBtnOnItemClick;
      // 
      // RestoreLayoutBtn
      // 
      this.RestoreLayoutBtn.Caption = "Восстановить вид списка";
      this.RestoreLayoutBtn.Id = 7;
      this.RestoreLayoutBtn.Name = "RestoreLayoutBtn";
      this.RestoreLayoutBtn.ItemClick += RestoreLayoutBtnOnItemClick;
      // 
      // _recordsCntItm
      // 
      _recordsCntItm.Caption = "Количество записей: 0";
      _recordsCntItm.Id = 0;
      _recordsCntItm.Name = "_recordsCntItm";
      // 
      // _periodItm
      // 
      _periodItm.Caption = "";
      _periodItm.Id = 1;
      _periodItm.Name = "_periodItm";
      // 
      // BaseListForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(940, 459);
      this.Controls.Add(this.GridCtrl);
      this.Controls.Add(this._barDockControlLeft);
      this.Controls.Add(this._barDockControlRight);
      this.Controls.Add(this._barDockControlBottom);
      this.Controls.Add(this._barDockControlTop);
      this.Name = "BaseListForm";
      this.Text = "Список";
      this.KeyPreview = true;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.KeyDown += Form_KeyDown;
      ((System.ComponentModel.ISupportInitialize)(BarMng)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(GridCtrl)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(GridVw)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
      this.Shown += FormOnShown;
      this.Load += FormOnLoad;
      this.FormClosed += OnFormClosed;
      this.FormClosing += FormOnFormClosing;

      #endregion
    }
        
    /// <summary>
    /// Binds the empty Data list at once, so the grid has a source before Load and Shown run.
    /// </summary>
    public BaseListForm()
    {
      InitializeComponent();

      Options = new BaseListFormOptions<T>();
      SetDataSource(Data);
    }

    /// <summary>
    /// The options object is kept by reference, so later changes the caller makes to it are seen by
    /// this form.
    /// </summary>
    public BaseListForm(BaseListFormOptions<T> options)
    {
      InitializeComponent();

      Options = options;
      SetDataSource(Data);
    }

    #region Свойства и методы

    /// <summary>
    /// MinValue counts as unset, just as in LoadDataAsync. For example, with Start null and End
    /// set, the button is bold; with both unset it is regular.
    /// </summary>
    private void SetPeriodBtnFontStyle()
    {
      bool hasStart = Period.Start.HasValue
        && Period.Start.Value != DateTime.MinValue;
      bool hasEnd = Period.End.HasValue
        && Period.End.Value != DateTime.MinValue;

      PeriodBtn.Appearance.FontStyleDelta = hasStart || hasEnd
        ? System.Drawing.FontStyle.Bold
        : System.Drawing.FontStyle.Regular;
    }

    /// <summary>
    /// The type is checked by interface name only, so any interface called ICreatedIndexModel
    /// qualifies. A saved period wins over Options.StartPeriod. The start period is copied into a
    /// new PeriodModel, so later edits leave the options untouched. Each call creates a new Period
    /// and subscribes the font handler to it.
    /// </summary>
    private async Task SetPeriodAsync()
    {
      // Если тип строки не поддерживает временные рамки, скрыть кнопку "временного интервала"
      if (typeof(T).GetInterface("ICreatedIndexModel") == null)
      {
        PeriodBtn.Visibility = BarItemVisibility.Never;
        PeriodBtn.Enabled = false;
        _periodItm.Visibility = BarItemVisibility.Never;
        return;
      }

      var startPeriod = Options?.StartPeriod;
      var saved = await PeriodService.GetAsync();
      Period = saved ?? (startPeriod != null
        ? new PeriodModel { Start = startPeriod.Start, End = startPeriod.End }
        : new PeriodModel());

      SetPeriodBtnFontStyle();
      Period.PropertyChanged += (_, _) => SetPeriodBtnFontStyle();
    }

    /// <summary>
    /// BeginDataUpdate and EndDataUpdate batch the grid refresh. Clearing DataSource first detaches
    /// the old source before the new BindingSource is bound. Code holding the previous
    /// BindingSource keeps a stale list.
    /// </summary>
    private void SetDataSource(BindingList<T> data)
    {
      GridVw.BeginDataUpdate();
      GridCtrl.DataSource = null;
      BindingSource = new BindingSource { DataSource = data };
      GridCtrl.DataSource = BindingSource;
      GridVw.EndDataUpdate();
    }

    /// <summary>
    /// The order matters. The default is captured before the saved layout is applied, otherwise it
    /// would equal the user's layout. The layout is restored before loading, so FitColumnsOnce
    /// knows whether to best-fit. The period is set before loading, so the first query is filtered.
    /// </summary>
    protected virtual async void FormOnShown(object sender, EventArgs e)
    {
      _defaultLayout = CaptureLayout();
      _baselineLayout = _defaultLayout;
      await RestoreLayoutAsync();
      await SetPeriodAsync();

      if (Options.LoadDataOnShown)
      {
        await LoadDataAsync();
      }
    }

    /// <summary>
    /// Runs in FormOnLoad, before FormOnShown captures the default layout, so an override also
    /// shapes the layout that the reset button restores.
    /// </summary>
    protected virtual void SetColumns()
    {
      UiExts.SetGridColumns(GridVw, typeof(T), false);
    }

    /// <summary>
    /// IsSubclassOf is strict, so T equal to BaseDocModel itself does not get commit or rollback.
    /// The movements menu receives GetFocusedDocumentId as a callback to read the focused
    /// document's HeaderId.
    /// </summary>
    protected virtual void SetToolbar()
    {
      CommitBtn.Enabled = typeof(T).IsSubclassOf(typeof(BaseDocModel));
      CommitBtn.Visibility = typeof(T).IsSubclassOf(typeof(BaseDocModel))
        ? BarItemVisibility.Always
        : BarItemVisibility.Never;
      RollbackBtn.Enabled = typeof(T).IsSubclassOf(typeof(BaseDocModel));
      RollbackBtn.Visibility = typeof(T).IsSubclassOf(typeof(BaseDocModel))
        ? BarItemVisibility.Always
        : BarItemVisibility.Never;

      if (MovementsMenu == null)
      {
        MovementsMenu = RegisterMovementsMenu.Attach(BarMng, MoreMenu, typeof(T), GetFocusedDocumentId);
      }
    }

    /// <summary>
    /// SetToolbar runs before SetEditable, so a non-editable list hides commit and rollback even
    /// for documents. The selection counter is only wired when multi-select stays on.
    /// </summary>
    private void FormOnLoad(object sender, EventArgs e)
    {
      SetToolbar();

      if (!Options.UseMultiSelect)
      {
        GridVw.OptionsSelection.MultiSelect = false;
        GridVw.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
      }
      else
      {
        GridVw.SelectionChanged += GridVwOnSelectionChanged;
      }

      Text = UiExts.GetBusinessName(typeof(T), Options.Title);
      SetColumns();
      SetEditable();
    }

    /// <summary>
    /// Group rows are skipped, so only data rows are counted. For example, selecting three data
    /// rows and one group row shows 3 selected; with none selected only the total is shown.
    /// Failures are logged and the caption keeps its last value.
    /// </summary>
    private void GridVwOnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      try
      {
        var selected = 0;

        for (var r = 0; r < GridVw.SelectedRowsCount; r++)
        {
          var rh = GridVw.GetSelectedRows()[r];
          if (GridVw.IsGroupRow(rh)) continue;
          selected++;
        }

        _recordsCntItm.Caption = selected > 0
          ? $"Количество записей: {BindingSource.Count}, выбранных: {selected}"
          : $"Количество записей: {BindingSource.Count}";
      }
      catch (Exception exception)
      {
        Program.Log.Error(exception);
      }
    }

    /// <summary>
    /// Copy is hidden unless the list is both Editable and AllowCopy. The view button is hidden in
    /// InitializeComponent, and only ViewEnabled shows it here.
    /// </summary>
    protected virtual void SetEditable()
    {
      CopyBtn.Enabled = false;
      CopyBtn.Visibility = BarItemVisibility.Never;

      if (!Options.Editable)
      {
        AddBtn.Enabled = false;
        AddBtn.Visibility = BarItemVisibility.Never;
        EditBtn.Enabled = false;
        EditBtn.Visibility = BarItemVisibility.Never;
        DeleteBtn.Enabled = false;
        DeleteBtn.Visibility = BarItemVisibility.Never;
        CopyBtn.Enabled = false;
        CopyBtn.Visibility = BarItemVisibility.Never;
        CommitBtn.Enabled = false;
        CommitBtn.Visibility = BarItemVisibility.Never;
        RollbackBtn.Enabled = false;
        RollbackBtn.Visibility = BarItemVisibility.Never;
      }

      if (Options.Editable && Options.AllowCopy)
      {
        CopyBtn.Enabled = true;
        CopyBtn.Visibility = BarItemVisibility.Always;
      }

      if (Options.ViewEnabled)
      {
        ViewBtn.Enabled = true;
        ViewBtn.Visibility = BarItemVisibility.Always;
      }
    }

    /// <summary>
    /// Saves the period synchronously; a failure is only logged, so the form still closes.
    /// </summary>
    protected virtual void OnFormClosed(object sender, FormClosedEventArgs e)
    {
      try
      {
        PeriodService.Set(Period);
      }
      catch (Exception exception)
      {
        Program.Log.Error(exception, "Период списка не сохранён");
      }
    }

    /// <summary>
    /// Runs on FormClosing, while the grid still exists, so its layout can be serialized.
    /// </summary>
    protected virtual void FormOnFormClosing(object sender, FormClosingEventArgs e)
    {
      SaveLayout();
    }

    /// <summary>
    /// Cancelling leaves the period and the list untouched. Setting Start and End raises
    /// PropertyChanged, which updates the button font before the reload.
    /// </summary>
    protected virtual async void PeriodBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
      var formPer = new PeriodInputForm { StartPeriod = Period.Start, EndPeriod = Period.End };
      if (formPer.ShowDialog() != DialogResult.OK)
      {
        return;
      }
      Period.Start = formPer.StartPeriod;
      Period.End = formPer.EndPeriod;

      await LoadDataAsync();
    }

    protected virtual void CloseBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Keeps the focus on the same record by Id when it is still present after the reload;
    /// otherwise the first row is focused.
    /// </summary>
    private async void ReloadDataBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
      var rowId = UiExts.GetFocusedRowDataId<T>(GridVw);
      await LoadDataAsync(rowId);
    }

    /// <summary>
    /// Three cases. If the stored layout could not be read, nothing is written. If the layout is
    /// unchanged since the baseline and no rewrite is pending, nothing is written. Otherwise the
    /// current XML is saved. For example, opening and closing the list without touching it writes
    /// nothing.
    /// </summary>
    private void SaveLayout()
    {
      if (_layoutUnknown) return;

      try
      {
        var xml = CaptureLayout();
        if (!_mustRewrite && xml == _baselineLayout) return;

        LayoutService.Set(xml);
      }
      catch (Exception exception)
      {
        Program.Log.Error(exception, "Вид списка не сохранён");
      }
    }

    /// <summary>
    /// A SqlException marks the stored layout as unknown, so it is not overwritten. Any other read
    /// or apply failure schedules a rewrite instead. An empty stored value keeps the default layout
    /// and leaves _layoutRestored false, so the first load best-fits. After applying, the baseline
    /// is taken from the grid, so SaveLayout compares two outputs of SaveLayoutToStream.
    /// </summary>
    private async Task RestoreLayoutAsync()
    {
      string xml;

      try
      {
        xml = await LayoutService.GetAsync();
      }
      catch (SqlException exception)
      {
        _layoutUnknown = true;
        Program.Log.Error(exception, "Вид списка не прочитан");
        return;
      }
      catch (Exception exception)
      {
        _mustRewrite = true;
        Program.Log.Error(exception, "Вид списка испорчен и будет перезаписан");
        return;
      }

      if (string.IsNullOrWhiteSpace(xml))
      {
        return;
      }

      try
      {
        ApplyLayout(xml);
        _layoutRestored = true;
        _baselineLayout = CaptureLayout();
      }
      catch (Exception exception)
      {
        _mustRewrite = true;
        Program.Log.Error(exception, "Вид списка испорчен и будет перезаписан");
      }
    }

    /// <summary>
    /// Position must go back to 0 after saving, otherwise the reader starts at the end and returns
    /// an empty string. The text is read back through StreamReader, and ApplyLayout encodes it as
    /// UTF-8 for the return trip.
    /// </summary>
    private string CaptureLayout()
    {
      using (var stream = new MemoryStream())
      {
        GridVw.SaveLayoutToStream(stream);
        stream.Position = 0;
        using (var reader = new StreamReader(stream))
          return reader.ReadToEnd();
      }
    }

    /// <summary>
    /// Malformed XML raises from RestoreLayoutFromStream; RestoreLayoutAsync catches this and marks
    /// the layout for rewrite.
    /// </summary>
    private void ApplyLayout(string xml)
    {
      using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
        GridVw.RestoreLayoutFromStream(stream);
    }

    /// <summary>
    /// Layouts saved under an older LayoutVersion get their column widths capped at MaxFittedWidth
    /// when they are restored.
    /// </summary>
    private void GridVwOnLayoutUpgrade(object sender, LayoutUpgradeEventArgs e)
    {
      LimitColumnWidths();
    }

    /// <summary>
    /// Called after every load, but acts once. An empty list does not use up the flag, so the next
    /// non-empty load still fits. If the user changed the layout before data arrived, the flag is
    /// set and widths stay. After fitting, the baseline is recaptured, so automatic widths alone
    /// never trigger a save.
    /// </summary>
    private void FitColumnsOnce()
    {
      if (_layoutRestored || _columnsFitted) return;
      if (BindingSource.Count == 0) return;
      _columnsFitted = true;

      if (CaptureLayout() != _baselineLayout) return;

      GridVw.BestFitColumns();
      LimitColumnWidths();
      _baselineLayout = CaptureLayout();
    }

    /// <summary>
    /// Goes through every column in the view, hidden ones included, and only narrows those wider
    /// than the cap.
    /// </summary>
    private void LimitColumnWidths()
    {
      foreach (GridColumn column in GridVw.Columns)
      {
        if (column.Width > MaxFittedWidth)
          column.Width = MaxFittedWidth;
      }
    }

    /// <summary>
    /// Clears the stored period and layout, applies the default layout again (or only clears
    /// sorting and grouping if none was captured) and clears the header search. It then resets all
    /// layout flags, so best fit and saving work afresh. The baseline is recaptured, so closing
    /// without changes leaves the stored layout empty. The period is rebuilt without a saved value,
    /// then the list reloads.
    /// </summary>
    protected virtual async void RestoreLayoutBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
      await PeriodService.SetAsync(null);
      await LayoutService.SetAsync(null);  
      
      if (string.IsNullOrWhiteSpace(_defaultLayout))
      {
        GridVw.ClearSorting();
        GridVw.ClearGrouping();
      }
      else
      {
        ApplyLayout(_defaultLayout);
      }

      GridVw.ClearInHeaderSearchText();

      _layoutRestored = false;
      _columnsFitted = false;
      _layoutUnknown = false;
      _mustRewrite = false;
      _baselineLayout = CaptureLayout();

      await SetPeriodAsync();
      await LoadDataAsync();
    }

    /// <summary>
    /// A modal list opens the history as a dialog it owns. Otherwise the history opens in the main
    /// form under a key built from the type name.
    /// </summary>
    protected virtual void ShowHistoryBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
      LogsListForm logsListForm = new LogsListForm(typeof(T));

      if (Modal)
      {
        logsListForm.ShowDialog(this);
      }
      else
      {
        Program.MainForm.OpenForm(logsListForm, $"LogsListForm_{typeof(T).Name}");
      }
    }

    /// <summary>
    /// The id is null when no row is focused; it is part of the main form key, so histories of
    /// different records get different keys.
    /// </summary>
    protected virtual void ShowHistoryRecordBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
      int? id = UiExts.GetFocusedRowDataId<T>(GridVw);

      LogsListForm logsListForm = new LogsListForm(typeof(T), id);

      if (Modal)
      {
        logsListForm.ShowDialog(this);
      }
      else
      {
        Program.MainForm.OpenForm(logsListForm, $"LogsListForm_{typeof(T).Name}_{id}");
      }
    }

    /// <summary>
    /// A modal list always opens record forms as dialogs, whatever the option says.
    /// </summary>
    private bool RecordFormAsDialog => Options.ShowRecordFormAsDialog || Modal;

    /// <summary>
    /// Returns an empty list, never null. Row handles whose row is not a T, such as group rows, are
    /// skipped.
    /// </summary>
    public List<T> GetSelectedRowsData()
    {
      var selectedRecords = new List<T>();
      var selectedRows = GridVw.GetSelectedRows();
      if (selectedRows == null || selectedRows.Length == 0)
        return selectedRecords;

      foreach (var rowHandle in selectedRows)
      {
        if (GridVw.GetRow(rowHandle) is T row)
          selectedRecords.Add(row);
      }

      return selectedRecords;
    }

    /// <summary>
    /// If the Id is already in the grid, a full reload refreshes its values and focuses it.
    /// Otherwise the single record is fetched and appended, which avoids a reload; a null fetch
    /// changes nothing. The appended row is not checked against QueryConditions or the period, so
    /// it stays visible until the next reload.
    /// </summary>
    protected virtual async Task ItemAddedAsync(int recordId)
    {
      // Если в списке такая запись есть - перечитываю список, чтобы показать её новые значения
      var rowHandle = GridVw.LocateByValue("Id", recordId);
      if (rowHandle != int.MinValue) { await LoadDataAsync(recordId); return; }

      // Если нет - получить из бд и вставить
      var item = await Options.CrudService.GetAsync(recordId);
      if (item == null) return;
      BindingSource.Add(item);

      // переотыскиваю только что вставленную запись и подвожу грид к ней
      rowHandle = GridVw.LocateByValue("Id", recordId);
      if (rowHandle != int.MinValue) GridVw.FocusedRowHandle = rowHandle;
    }

    /// <summary>
    /// The form is built from Options.EditForm with constructor arguments of the service and record
    /// options only, without a record. As a dialog: no record reloads the list, and a positive Id
    /// goes through ItemAddedAsync. As a tab, a GUID in the key lets several add forms be open, and
    /// their save and delete events patch this list.
    /// </summary>
    protected virtual async void AddBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
      var frm =
        UiExts.GetRecordForm<T>(Options.EditForm, [
          Options.CrudService,
          new BaseRecordFormOptions
          {
            Editable = Options.Editable, 
            DefaultValues = Options.RecordDefaultValues
          }
        ]);

      if (frm != null && typeof(T).IsSubclassOf(typeof(BaseDocModel)))
      {
        frm.DocumentCommited += FormOnDocumentCommitedRollbacked;
        frm.DocumentRollbacked += FormOnDocumentCommitedRollbacked;
      }

      if (RecordFormAsDialog)
      {
        frm?.ShowDialog();
        var record = frm?.Record;
        if (record == null)
        {
          // ничего не сохранили - обновить все записи с текущими параметрами фильтрации
          await LoadDataAsync();
        }
        else if (frm.Record.Id > 0)
        {
          await ItemAddedAsync(frm.Record.Id);
        }

        _recordsCntItm.Caption = $"Количество записей: {BindingSource.Count}";
      }
      else
      {
        Program.MainForm.OpenForm(frm, $"{frm.GetType().Name}_{typeof(T).Name}_{Guid.NewGuid()}");

        frm.RecordSaved += async (_, args) =>
        {
          await ItemAddedAsync(args.RecordId);
          _recordsCntItm.Caption = $"Количество записей: {BindingSource.Count}";
        };

        frm.RecordDeleted += async (_, args) =>
        {
          var item = GetRecordById(args.RecordId);
          if (item == null)
          {
            await LoadDataAsync();
          }
          else
          {
            BindingSource.Remove(item);
          }

          _recordsCntItm.Caption = $"Количество записей: {BindingSource.Count}";
        };
      }
    }

    /// <summary>
    /// GetCopyAsync prepares a new record from the focused one; InitialRecord passes the source Id
    /// along. After a save the list reloads and focuses the saved Id. The tab key uses the source
    /// row's Id.
    /// </summary>
    protected virtual async void CopyBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
      var row = UiExts.GetFocusedRowData<T>(GridVw);
      if (row == null) return;

      var item = await Options.CrudService.GetCopyAsync(row.Id);

      var frm = UiExts.GetRecordForm<T>(Options.EditForm, [
        Options.CrudService, 
        item,
        new BaseRecordFormOptions
        {
          Editable = Options.Editable,
          InitialRecord = row.Id
        }
      ]);

      if (frm != null && typeof(T).IsSubclassOf(typeof(BaseDocModel)))
      {
        frm.DocumentCommited += FormOnDocumentCommitedRollbacked;
        frm.DocumentRollbacked += FormOnDocumentCommitedRollbacked;
      }

      if (RecordFormAsDialog)
      {
        frm?.ShowDialog();
        var record = frm?.Record;
        if (record == null)
        {
          // ничего не сохранили - обновить все записи с текущими параметрами фильтрации
          await LoadDataAsync();
        }
        else if (frm.Record.Id > 0)
        {
          await LoadDataAsync(frm.Record.Id);
        }

        GridVw.RefreshRow(GridVw.FocusedRowHandle);
        _recordsCntItm.Caption = $"Количество записей: {BindingSource.Count}";
      }
      else
      {
        Program.MainForm.OpenForm(frm, $"{frm.GetType().Name}_{typeof(T).Name}_{row.Id}");

        frm.RecordSaved += async (_, args) =>
        {
          await LoadDataAsync(args.RecordId);
        };

        frm.RecordDeleted += async (_, args) =>
        {
          var item = GetRecordById(args.RecordId);
          if (item == null)
          {
            await LoadDataAsync();
          }
          else
          {
            BindingSource.Remove(item);
          }

          _recordsCntItm.Caption = $"Количество записей: {BindingSource.Count}";
        };
      }
    }

    /// <summary>
    /// Returns null when the Id is not among the grid's current rows; LocateByValue reports this as
    /// int.MinValue.
    /// </summary>
    protected T GetRecordById(int recordId)
    {
      var rowHandle = GridVw.LocateByValue("Id", recordId);
      return rowHandle == int.MinValue ? null : (T)GridVw.GetRow(rowHandle);
    }

    /// <summary>
    /// Passes the grid's own row object to the form. In dialog mode the whole list is reloaded
    /// afterwards, focused on the saved Id, and the focused row is then redrawn.
    /// </summary>
    protected virtual async void EditBtnOnItemClick(object sender, ItemClickEventArgs e) 
    {
      var row = UiExts.GetFocusedRowData<T>(GridVw);

      if (row == null)
        return;

      var frm = UiExts.GetRecordForm<T>(Options.EditForm, [
        Options.CrudService, 
        row, 
        new BaseRecordFormOptions
        {
          Editable = Options.Editable
        }
      ]);

      if (frm != null && typeof(T).IsSubclassOf(typeof(BaseDocModel)))
      {
        frm.DocumentCommited += FormOnDocumentCommitedRollbacked;
        frm.DocumentRollbacked += FormOnDocumentCommitedRollbacked;
      }

      if (RecordFormAsDialog)
      {
        frm?.ShowDialog();
        var record = frm?.Record;
        if (record == null)
        {
          // ничего не сохранили - обновить все записи с текущими параметрами фильтрации
          await LoadDataAsync();
        }
        else if (frm.Record.Id > 0)
        {
          await LoadDataAsync(frm.Record.Id);
        }

        GridVw.RefreshRow(GridVw.FocusedRowHandle);
        _recordsCntItm.Caption = $"Количество записей: {BindingSource.Count}";
      }
      else
      {
        Program.MainForm.OpenForm(frm, $"{frm.GetType().Name}_{typeof(T).Name}_{row.Id}");

        frm.RecordSaved += async (_, args) =>
        {
          await LoadDataAsync(args.RecordId);
        };

        frm.RecordDeleted += async (_, args) =>
        {
          var item = GetRecordById(args.RecordId);
          if (item == null)
          {
            await LoadDataAsync();
            _recordsCntItm.Caption = $"Количество записей: {BindingSource.Count}";
          }
          else
          {
            BindingSource.Remove(item);
            _recordsCntItm.Caption = $"Количество записей: {BindingSource.Count}";
          }
        };
      }
    }

    /// <summary>
    /// Uses ViewForm when set, otherwise EditForm. It forces the created form's Options.Editable to
    /// false after construction, whatever the list allows. The rest follows EditBtnOnItemClick.
    /// </summary>
    private async void ViewBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
      var row = UiExts.GetFocusedRowData<T>(GridVw);

      if (row == null)
        return;

      var recordFormOptions = new BaseRecordFormOptions
      {
        Editable = Options.Editable
      };

      var frm = Options.ViewForm != null
        ? UiExts.GetRecordForm<T>(Options.ViewForm, [Options.CrudService, row, recordFormOptions])
        : UiExts.GetRecordForm<T>(Options.EditForm, [Options.CrudService, row, recordFormOptions]);

      if (frm != null && typeof(T).IsSubclassOf(typeof(BaseDocModel)))
      {
        frm.DocumentCommited += FormOnDocumentCommitedRollbacked;
        frm.DocumentRollbacked += FormOnDocumentCommitedRollbacked;
      }

      frm.Options.Editable = false;

      if (RecordFormAsDialog)
      {
        frm.ShowDialog();
        var record = frm.Record;
        if (record == null)
        {
          // ничего не сохранили - обновить все записи с текущими параметрами фильтрации
          await LoadDataAsync();
        }
        else if (frm.Record.Id > 0)
        {
          await LoadDataAsync(frm.Record.Id);
        }

        GridVw.RefreshRow(GridVw.FocusedRowHandle);
        _recordsCntItm.Caption = $"Количество записей: {BindingSource.Count}";
      }
      else
      {
        Program.MainForm.OpenForm(frm, $"{frm.GetType().Name}_{typeof(T).Name}_{row.Id}");

        frm.RecordSaved += async (_, args) =>
        {
          await LoadDataAsync(args.RecordId);
        };

        frm.RecordDeleted += async (_, args) =>
        {
          var item = GetRecordById(args.RecordId);
          if (item == null)
          {
            await LoadDataAsync();
            _recordsCntItm.Caption = $"Количество записей: {BindingSource.Count}";
          }
          else
          {
            BindingSource.Remove(item);
            _recordsCntItm.Caption = $"Количество записей: {BindingSource.Count}";
          }
        };
      }
    }

    /// <summary>
    /// Works on the selected rows or the focused row. Distinct drops duplicates, for example when
    /// the focused row is also selected. The grid and buttons are disabled during the loop. Each
    /// row is removed from the list right after its delete succeeds, so partial progress stays
    /// visible.
    /// </summary>
    private async void DeleteBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
      var rows = UiExts.GetSelectedFocusedRowsData<T>(GridVw);

      if (rows == null || rows.Count == 0)
        return;

      rows = rows.Distinct().ToList();

      var text = "Удалить выделенные записи?";
      if (rows.Count == 1)
        text = "Удалить запись?";

      if (XtraMessageBox.Show(text, "Удаление",
            MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
        return;

      GridVw.ShowLoadingPanel();
      GridCtrl.Enabled = false;
      EditBtn.Enabled = false;
      DeleteBtn.Enabled = false;
      CommitBtn.Enabled = false;
      RollbackBtn.Enabled = false;

      try
      {
        foreach (var row in rows)
        {
          try
          {
            await Options.CrudService.DeleteAsync(row.Id);
            BindingSource.Remove(row);
            _recordsCntItm.Caption = $"Количество записей: {BindingSource.Count}";
          }
          catch (SqlException exception)
          {
            Program.Log.Error(exception);

            // Any other SQL error goes to the outer catch, which shows it and stops the remaining
            // deletes. For number 547 the message tells the user that other records refer to this
            // one. OK opens the links list and ends the loop, while Cancel moves on to the next
            // row.
            if (exception.Number != 547)
              throw;

            if (XtraMessageBox.Show($"Существуют записи ссылающиеся на запись #{row.Id}. Открыть список связей?",
                  "Связанные записи", MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.OK)
            {
              var frm = new RecordsLinksListForm(typeof(T), row.Id);
              frm.ShowDialog();
              return;
            }
          }
        }
      }
      catch (SqlException exception)
      {
        Program.Log.Error(exception);
        XtraMessageBox.Show(exception.Message, "Ошибка БД", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      catch (Exception exception)
      {
        Program.Log.Error(exception);
        XtraMessageBox.Show(exception.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally
      {
        // These buttons are enabled again regardless of the state SetEditable or SetDocToolbar
        // gave them before the delete.
        EditBtn.Enabled = true;
        DeleteBtn.Enabled = true;
        CommitBtn.Enabled = true;
        RollbackBtn.Enabled = true;
        GridCtrl.Enabled = true;
        GridVw.HideLoadingPanel();
      }
    }

    /// <summary>
    /// Суть в том, чтобы получить данные и поместить их в <see cref="Data"/>.
    /// Поэтому можно куда-то сохранять свои данные и изменять Data как захочу
    /// </summary>
    protected virtual async Task LoadDataAsync(int? recordIdToMove = null)
    {
      // Without a CRUD service the list stays as it is and no query runs.
      if (Options?.CrudService == null) return;

      try
      {
        GridVw.ShowLoadingPanel();

        // The caller's QueryParameters object itself receives @start and @end, and it is reused on
        // every load.
        var queryParams = QueryParameters ?? new DynamicParameters();
        var queryConditions = new List<string>();
        
        // Условия установленные вызывающей стороной, если есть
        if (!string.IsNullOrWhiteSpace(QueryConditions))
        {
          queryConditions.Add(QueryConditions);
        }

        // Остальные обязательные условия и параметры
        if (typeof(T).GetInterface("ICreatedIndexModel") != null)
        {
          // The period column defaults to CreatedIndex and is bracketed as an identifier; both
          // bounds are inclusive. For example, with QueryConditions "A = @a" and both bounds set,
          // the result is "A = @a AND [CreatedIndex] >= @start AND [CreatedIndex] <= @end". A
          // caller condition using OR needs its own parentheses, because AND binds tighter.
          var periodProperty = string.IsNullOrWhiteSpace(Options.PeriodProperty)
            ? "CreatedIndex"
            : Options.PeriodProperty;

          // Если задано Period.Start, устанавливаем параметр "@start"
          if (Period?.Start != null && Period.Start.Value != DateTime.MinValue)
          {
            queryConditions.Add($"[{periodProperty}] >= @start");
            queryParams.Add("@start", Period.Start.Value);
          }

          // Если задано Period.End, устанавливаем параметр "@end"
          if (Period?.End != null && Period.End.Value != DateTime.MinValue)
          {
            queryConditions.Add($"[{periodProperty}] <= @end");
            queryParams.Add("@end", Period.End.Value);
          }
        }

        var conditions = string.Join(" AND ", queryConditions);

        var orderConditions = new List<string>();

        // Entries set to None are dropped. For example, Name ascending and Date descending give
        // "Name asc,Date desc"; no Sort gives an empty orderBy string.
        if (Options.Sort != null)
        {
          orderConditions =
            [
              ..Options.Sort
                .Where(w => w.Value != ColumnSortOrder.None)
                .Select(s => s.Key + " " + (s.Value == ColumnSortOrder.Ascending ? "asc" : "desc"))
            ];
        }

        var data = await Options.CrudService.GetListAsync(
          conditions: conditions,
          parameters: queryParams,
          orderBy: string.Join(',', orderConditions));

        // Binds a new BindingList built from the results, which also resets BindingSource.
        SetDataSource([..data]);

        // Focuses the requested record when it is loaded; otherwise, and when no Id was given, the
        // first row.
        if (recordIdToMove != null)
        {
          var rowHandle = GridVw.LocateByValue("Id", recordIdToMove);
          if (rowHandle != int.MinValue)
          {
            GridVw.FocusedRowHandle = rowHandle;
          }
          else
          {
            GridVw.MoveFirst();
          }
        }
        else
        {
          GridVw.MoveFirst();
        }

        _recordsCntItm.Caption = $"Количество записей: {BindingSource.Count}";
        _periodItm.Caption = $"Период: {Period}";

        // Runs after the data is bound, so best fit can measure real cell content.
        FitColumnsOnce();
      }
      catch (Exception exception)
      {
        // Errors are shown and logged; the finally block always hides the loading panel.
        XtraMessageBox.Show(exception.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        Program.Log.Error(exception);
      }
      finally
      {
        GridVw.HideLoadingPanel();
      }
    }

    /// <summary>
    /// Shared by Enter and double-click. It views when editing is hidden but viewing is visible,
    /// edits when editing is visible, and does nothing otherwise.
    /// </summary>
    protected virtual void KeyEnterAction()
    {
      if (EditBtn.Visibility == BarItemVisibility.Never && ViewBtn.Visibility != BarItemVisibility.Never)
      {
        ViewBtnOnItemClick(this, null);
      }
      else if (EditBtn.Visibility != BarItemVisibility.Never)
      {
        EditBtnOnItemClick(this, null);
      }
    }

    /// <summary>
    /// KeyPreview is on, so the form gets these keys before the grid. Each shortcut checks the same
    /// options and visibility as its button. The handlers are called with null event arguments, and
    /// none of them reads them.
    /// </summary>
    protected virtual void Form_KeyDown(Object sender, KeyEventArgs e)
    {
      switch (e.KeyCode)
      {
        case Keys.F5:
          ReloadDataBtnOnItemClick(this, null);
          break;
        case Keys.F9:
          if (Options.Editable && Options.AllowCopy && CopyBtn.Visibility != BarItemVisibility.Never)
          {
            CopyBtnOnItemClick(null, null);
          }
          break;
        case Keys.Delete:
          if (Options.Editable && DeleteBtn.Visibility != BarItemVisibility.Never)
          {
            DeleteBtnOnItemClick(this, null);
          }
          break;
        case Keys.Insert:
          if (Options.Editable && AddBtn.Visibility != BarItemVisibility.Never)
          {
            AddBtnOnItemClick(this, null);
          }
          break;
        case Keys.Enter:
          KeyEnterAction();
          break;
      }
    }

    /// <summary>
    /// Acts only when the double-click hits a data row, not a header, group row or the find panel.
    /// </summary>
    protected virtual void GridVw_DoubleClick(object sender, EventArgs e)
    {
      if (e is DXMouseEventArgs ea)
      {
        if (sender is GridView view)
        {
          GridHitInfo info = view.CalcHitInfo(ea.Location);
          if (info.InDataRow)
          {
            KeyEnterAction();
          }
        }
      }
    }
    
    /// <summary>
    /// Returning false skips that row's commit without adding an error.
    /// </summary>
    protected virtual Task<bool> CheckBeforeCommitAsync(T row)
    {
      return Task.FromResult(true);
    }

    /// <summary>
    /// The service is checked at run time for any closed IBaseDocCrudService&lt;&gt; and
    /// CommitAsync is looked up by name. Each row's Id is passed to it, and the task is awaited.
    /// Its Result, cast to int, becomes the row's HeaderId, and the toolbar is updated. One row's
    /// failure is collected and the rest continue. All errors are shown together at the end.
    /// </summary>
    protected virtual async void CommitBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
      if (!typeof(T).IsSubclassOf(typeof(BaseDocModel))) return;

      // Проверить на реализацию IBaseDocCrudService<>
      var interfaces = Options.CrudService.GetType().GetInterfaces();

      var implementsInterface = interfaces
        .Any(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IBaseDocCrudService<>));

      if (!implementsInterface)
      {
        XtraMessageBox.Show(Options.CrudService.GetType().Name
          + " не реализует " + typeof(IBaseDocCrudService<>).Name);
        return;
      }

      var rows = UiExts.GetSelectedFocusedRowsData<T>(GridVw);

      if (rows == null || rows.Count == 0)
        return;

      rows = rows.Distinct().ToList();
      if (!rows.Any())
        return;

      var methodInfo = Options.CrudService.GetType().GetMethod("CommitAsync");
      if (methodInfo == null)
        return;

      var errors = new List<string>();

      try
      {
        GridVw.ShowLoadingPanel();

        foreach (var row in rows)
        {
          try
          {
            if (!await CheckBeforeCommitAsync(row))
              continue;

            var result = methodInfo.Invoke(Options.CrudService, [row.Id]);

            if (result == null)
              return;

            await (Task)result;

            // After each row the toolbar reflects that row, so after a batch it shows the last
            // committed row, not necessarily the focused one.
            var newHeaderId = (int)result.GetValue("Result");
            row.SetValue("HeaderId", newHeaderId);

            SetDocToolbar(row);
          }
          catch (Exception exception)
          {
            Program.Log.Error(exception);
            errors.Add($"Документ #{row.Id}: {exception.Message}");
          }
        }
        
        if (errors.Any())
        {
          XtraMessageBox.Show(string.Join("\r\n", errors), "Ошибка проведения документов", 
            MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
      finally
      {
        GridVw.HideLoadingPanel();
      }
    }
      
    /// <summary>
    /// Mirrors the commit flow with RollbackAsync, whose Result is read as a bool. Only true clears
    /// HeaderId and updates the toolbar; false leaves the row unchanged with no message.
    /// </summary>
    protected virtual async void RollbackBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
      if (!typeof(T).IsSubclassOf(typeof(BaseDocModel))) return;

      // Проверить на реализацию IBaseDocCrudService<>
      var interfaces = Options.CrudService.GetType().GetInterfaces();

      var implementsInterface = interfaces
        .Any(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IBaseDocCrudService<>));

      if (!implementsInterface)
      {
        XtraMessageBox.Show(Options.CrudService.GetType().Name
          + " не реализует " + typeof(IBaseDocCrudService<>).Name);
        return;
      }

      var rows = UiExts.GetSelectedFocusedRowsData<T>(GridVw);

      if (rows == null || rows.Count == 0)
        return;

      rows = rows.Distinct().ToList();
      if (!rows.Any())
        return;

      var methodInfo = Options.CrudService.GetType().GetMethod("RollbackAsync");
      if (methodInfo == null)
        return;

      var errors = new List<string>();

      try
      {
        GridVw.ShowLoadingPanel();

        foreach (var row in rows)
        {
          try
          {
            var result = methodInfo.Invoke(Options.CrudService, [row.Id]);

            if (result == null)
              return;

            await (Task)result;

            var good = (bool)result.GetValue("Result");
            if (good)
            {
              row.SetValue("HeaderId", null);

              SetDocToolbar(row);
            }
          }
          catch (Exception exception)
          {
            Program.Log.Error(exception);
            errors.Add($"Документ #{row.Id}: {exception.Message}");
          }
        }

        if (errors.Any())
        {
          XtraMessageBox.Show(string.Join("\r\n", errors), "Ошибка отмены проведения документов", 
            MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
      finally
      {
        GridVw.HideLoadingPanel();
      }
    }

    /// <summary>
    /// Only document lists react. A focused handle with no row gives null, which SetDocToolbar
    /// ignores.
    /// </summary>
    private void GridVwOnFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
    {
      if (!typeof(T).IsSubclassOf(typeof(BaseDocModel))) return;

      if (sender is not GridView view)
        return;

      var row = view.GetRow(e.FocusedRowHandle);
      SetDocToolbar(row);
    }

    /// <summary>
    /// A positive HeaderId marks the document as committed. For example, HeaderId 12 disables
    /// delete and commit and enables rollback, while null or 0 does the opposite. The movements
    /// menu gets the same HeaderId to decide its own state.
    /// </summary>
    protected virtual void SetDocToolbar(object row)
    {
      if (row == null) return;

      var headerId = (int?)row.GetValue("HeaderId");

      DeleteBtn.Enabled = !(headerId != null && headerId > 0);
      CommitBtn.Enabled = !(headerId != null && headerId > 0);
      RollbackBtn.Enabled = (headerId != null && headerId > 0);
      RegisterMovementsMenu.SetEnabled(MovementsMenu, headerId);
    }

    /// <summary>
    /// Обновить HeaderId у строки списка, не перечитывая все записи таблицы,
    /// а обновив конкретную запись по её Id
    /// </summary>
    private void FormOnDocumentCommitedRollbacked(object sender, DocumentIdEventArgs e)
    {
      // Records not present in the current grid are ignored; the list is not reloaded.
      var item = GetRecordById(e.RecordId);
      if (item == null) return;
      item.SetValue("HeaderId", e.HeaderId);

      SetDocToolbar(item);
    }

    /// <summary>
    /// Null when nothing is focused or the focused row's HeaderId is not an int.
    /// </summary>
    private int? GetFocusedDocumentId() => UiExts.GetFocusedRowData<T>(GridVw)?.GetValue("HeaderId") as int?;
    #endregion
  }
}
