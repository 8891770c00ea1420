/*
 * A generic DevExpress search lookup editor that lists records of a model type, fetched through a
 * CRUD service, and lets the user open, create or copy a record in a record form. The Options
 * object set at construction drives all behaviour. The constructor wires the buttons and the
 * add-new handler. Handle creation starts the first load (data, then columns, then sort) and hooks
 * popup reloads. CreatePopupForm adds a refresh button to the popup. A record form opened as a
 * dialog or in the main form reports back, and the editor then reloads or appends to the shared
 * binding source and sets EditValue.
 */
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Editors;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Expert.Controls
{
    /// <summary>
    /// Settings for one editor instance. By default the value member is Id, the display member is
    /// Name, the add and open buttons are shown, and record forms open as dialogs.
    /// </summary>
    public class BaseSearchLookUpEditOptions<T> where T : BaseModel
    {
        public IBaseCrudService<T> CrudService {  get; set; }
        public string ValueMember { get; set; } = "Id";
        public string DisplayMember { get; set; } = "Name";
        public Type EditForm { get; set; }
        public Type ViewForm { get; set; }
        public string QueryConditions { get; set; }
        /// <summary>
        /// Passed together with QueryConditions to GetListAsync on every load.
        /// </summary>
        public Dictionary<string, object> QueryParameters { get; set; } = [];
        /// <summary>
        /// Field names whose grid columns are hidden. SetColumns adds the auto-hidden names into
        /// this same set, so it grows on the first load, and the caller's set is changed if one was
        /// supplied.
        /// </summary>
        public HashSet<string> Hidden { get; set; } = [];
        public string NullText { get; set; } = string.Empty;
        public Dictionary<string, ColumnSortOrder> Sort { get; set; } = [];
        public bool Editable {  get; set; } = true;
        public bool ShowAddBtn { get; set; } = true;
        public bool ShowOpenBtn { get; set; } = true;
        public bool ShowRecordFormAsDialog { get; set; } = true;
        /// <summary>
        /// When true, every popup opening fetches the list again. Otherwise opening the popup only
        /// re-applies the column settings.
        /// </summary>
        public bool LoadDataOnPopup {  get; set; }
        /// <summary>
        /// Field name of the column that SetColumns moves to the first visible position.
        /// </summary>
        public string LeadPropertyName { get; set; }
        // такой параметр потребуется, когда мы создаем новую запись из экземпляра данного контрола и его надо заполнить относительно текущей ситуации: например заполнить ФИО (дебитор\бенефициар)\Физ лицо (договор страховки)
        public Dictionary<string, object> RecordDefaultValues { get; set; } = [];
    }
    /// <summary>
    /// The editor keeps one BindingSource as its data source for its whole life and swaps only that
    /// source's list, so the lookup binding is never rebuilt.
    /// </summary>
    public class BaseSearchLookUpEdit<T> : SearchLookUpEdit where T : BaseModel
    {
        public BaseSearchLookUpEditOptions<T> Options { get; set; }
        /// <summary>
        /// Image options for the glyph button that opens the selected record's form.
        /// </summary>
        protected EditorButtonImageOptions OpenRecordBtn = new()
        {
            Image = DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/open_16x16.png")
        };
        /// <summary>
        /// Loads and ClearData replace this source's DataSource instead of the source itself, so
        /// Properties.DataSource stays valid.
        /// </summary>
        protected readonly BindingSource BindingSource = [];
        /// <summary>
        /// Added hidden and disabled, and protected so subclasses can reach it. This class never
        /// shows it.
        /// </summary>
        protected EditorButton ExtraBtn;
        protected ContextMenuStrip LookUpContextMenu = new();
        public BaseSearchLookUpEdit(BaseSearchLookUpEditOptions<T> options = null)
        {
            // A null argument becomes default options, so Options is non-null from here on.
            Options = options ?? new();
            BindingSource.DataSource = new BindingList<T>();
            Properties.DataSource = BindingSource;
            Properties.ValueMember = Options?.ValueMember ?? "Id";
            Properties.DisplayMember = Options?.DisplayMember ?? "Name";
            Properties.NullText = Options?.NullText ?? string.Empty; 
            // BeginInit/EndInit wrap the button setup so the repository item applies the new
            // buttons together.
            Properties.BeginInit();
            var openBtn = new EditorButton(ButtonPredefines.Glyph, "", -1, true, true, false, OpenRecordBtn,
                new KeyShortcut(Keys.None),
                new SerializableAppearanceObject(), new SerializableAppearanceObject(),
                new SerializableAppearanceObject(), new SerializableAppearanceObject(),
                "Открыть карточку", null, null, ToolTipAnchor.Default);
            openBtn.Click += OpenBtnOnClick;
            ExtraBtn = new EditorButton()
            {
                Kind = ButtonPredefines.Glyph,
                ToolTip = "Экстра действие",
                Visible = false,
                Enabled = false
            };
            // Buttons in order: dropdown combo, open record, extra.
            Properties.Buttons.AddRange([
                new EditorButton(ButtonPredefines.Combo),
                openBtn,
                ExtraBtn
                ]);
            Properties.EndInit();

            // The open button is always created so the button layout is the same, and is only
            // hidden and disabled when the options turn it off.
            if (!Options.ShowOpenBtn)
            {
                openBtn.Visible = false;
                openBtn.Enabled = false;
            }

            // Adding is offered only when the editor is editable and the add button is allowed.
            // OnHandleCreated uses the same pair of conditions to enable the copy context menu.
            if (Options.Editable && Options.ShowAddBtn)
            {
                Properties.ShowAddNewButton = true;
                // In the dialog path, a null Record clears the selection and reloads, a positive
                // Id is appended and selected, and anything else cancels. In the non-dialog path
                // the form opens in the main form and the result arrives later through RecordSaved
                // or RecordDeleted.
                AddNewValue += async (a, args) =>
                {
                    var form = UiExts.GetRecordForm<T>(Options.EditForm, Options.CrudService);
                    if (form == null) return;

                    // Defaults are copied into the new form, overwriting any value the form
                    // already had under the same key.
                    if (Options.RecordDefaultValues != null)
                    {
                        foreach (var rec in Options.RecordDefaultValues)
                        {
                            form.Options.DefaultValues.AddOrUpdate(rec.Key, rec.Value);
                        }
                    }
                    if (Options.ShowRecordFormAsDialog)
                    {
                        form.ShowDialog();
                        // A null record after the dialog closes resets the selection and refetches
                        // the whole list.
                        if (form.Record == null)
                        {
                            EditValue = null;
                            await LoadDataAsync();
                            return;
                        }
                        else if (form.Record.Id > 0)
                        {
                            // Only the new record is fetched and appended, with no full reload.
                            // For example, a saved Id 42 triggers GetAsync(42), adds that record,
                            // and sets EditValue to 42.
                            await AddNewRecordToSource(form.Record.Id);
                            args.NewValue = form.Record.Id;
                            args.Cancel = false;
                            EditValue = form.Record.Id;
                        }
                        else
                        {
                            // An Id of zero or less means no saved record, so the new value is
                            // rejected.
                            args.Cancel = true;
                        }
                    }
                    else
                    {
                        // The form key joins the form type, the model type and a fresh Guid, so no
                        // two add actions share a key. The open button builds its key from the
                        // record id instead.
                        Program.MainForm.OpenForm(form, $"{form.GetType().Name}_{typeof(T).Name}_{Guid.NewGuid():N}");

                        // Each save with a positive id appends the fetched record and selects it.
                        form.RecordSaved += async (_, recordIdEventArgs) =>
                        {
                            if (recordIdEventArgs.RecordId > 0)
                            {
                                await AddNewRecordToSource(recordIdEventArgs.RecordId);
                                args.NewValue = recordIdEventArgs.RecordId;
                                args.Cancel = false;
                                EditValue = recordIdEventArgs.RecordId;
                            }
                            else
                            {
                                args.Cancel = true;
                            }
                        };
                        form.RecordDeleted += async (_, _) =>
                        {
                            EditValue = null;
                            await LoadDataAsync();
                        };
                    }
                };
            }
            HandleCreated += OnHandleCreated;
        }

        /// <summary>
        /// Fetches one record by id and appends it. A null result leaves the list unchanged. The
        /// method does not check whether the id is already listed.
        /// </summary>
        protected async Task AddNewRecordToSource(int id)
        {
            var record = await Options.CrudService.GetAsync(id);
            if (record != null)
            {
                // BeginUpdate/EndUpdate group the list change into a single editor refresh.
                BeginUpdate();
                BindingSource.Add(record);
                EndUpdate();
            }
        }
        /// <summary>
        /// Removes the row whose Id equals id. An unknown id changes nothing, and any exception
        /// from the lookup or the removal is logged and swallowed.
        /// </summary>
        protected void DeleteRecordFromSource(int id)
        {
            try
            {
                var index = BindingSource.Find("Id", id);
                if (index >= 0)
                {
                    BeginUpdate();
                    BindingSource.RemoveAt(index);
                    EndUpdate();
                }
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex);
            }
        }

        /// <summary>
        /// Data loads first so that SetColumns builds columns from the new list. SetSort runs last
        /// so that sorting applies to the columns SetColumns leaves behind.
        /// </summary>
        public async Task LoadDataAsync()
        {
            await GetDataAsync();
            SetColumns();
            SetSort();

        }
        /// <summary>
        /// Adds a Copy menu item and a right-click handler on the popup grid. The two lambdas share
        /// clickedRowData: the mouse handler stores the row under the cursor and the menu action
        /// reads it.
        /// </summary>
        protected virtual void FillContextMenu()
        {
            object? clickedRowData = null;
            EventHandler copyAction = async (_, _) =>
            {
                // The guards are checked again at click time because Options can change after the
                // menu is built.
                if (Options.CrudService == null) return;
                if (!Options.Editable || !Options.ShowAddBtn) return;
                if (clickedRowData is not BaseModel record) return;
                // The service builds the copy. The form opens with that copy, with InitialRecord
                // set to the source id, and always as a dialog whatever ShowRecordFormAsDialog
                // says. Saving or deleting reloads the whole list.
                T copy = await Options.CrudService.GetCopyAsync(record.Id);
                var form = UiExts.GetRecordForm<T>(Options.EditForm, Options.CrudService, copy,
                    new BaseRecordFormOptions { Editable = Options.Editable, InitialRecord = record.Id });
                if (form == null) return;
                form.RecordSaved += async (_, _) => { await LoadDataAsync(); };
                form.RecordDeleted += async (_, _) => { await LoadDataAsync(); };
                form.ShowDialog();
            };
            LookUpContextMenu.Items.Add("Скопировать", DevExpress.Images.ImageResourceCache.Default.GetImage("office2013/edit/copy_16x16.png"), copyAction);
            ((GridView)Properties.View).MouseUp += (s, e) =>
            {
                // Only a right click on a data row opens the menu. Focusing that row first makes
                // the highlighted row match the row being copied.
                if (e.Button != MouseButtons.Right) return;
                if (s is not GridView view) return;
                var hit = view.CalcHitInfo(e.Location);
                if (!hit.InRow) return;
                view.FocusedRowHandle = hit.RowHandle;
                // Достаем запись
                clickedRowData = view.GetRow(hit.RowHandle);
                // Shown at the screen cursor position rather than at grid coordinates.
                LookUpContextMenu.Show(Control.MousePosition);
            };
        }
        /// <summary>
        /// Runs once the window handle exists. Because the method is async void, the Popup handler
        /// is attached only after the first load has finished.
        /// </summary>
        private async void OnHandleCreated(object? sender, EventArgs e)
        {
            if (Options.Editable && Options.ShowAddBtn)
            {
                FillContextMenu();
            }
            await LoadDataAsync();
            Popup += async (_, _) =>
            {
                if (Options.LoadDataOnPopup)
                {
                    await LoadDataAsync();
                }
                // Column settings are re-applied on every popup opening, even when no data is
                // reloaded.
                SetColumns();
            };
        }
        /// <summary>
        /// Extends the default popup. If the popup has a layout control, that control must contain
        /// the lciButtonFind item, otherwise this throws. A refresh button that reloads the list is
        /// placed to the right of it.
        /// </summary>
        protected override PopupBaseForm CreatePopupForm()
        {
            var form = base.CreatePopupForm();

            var popup = form.Controls.OfType<SearchEditLookUpPopup>().FirstOrDefault();
            var popupControl = popup?.Controls.OfType<LayoutControl>().FirstOrDefault();
            if (popupControl != null)
            {
                var existingButton = (LayoutControlItem?)popupControl.Items.FirstOrDefault(f => f.Name == "lciButtonFind")
                    ?? throw new Exception("Не нашли кнопку Поиск на searchlookuppopup");

                // MaximumSize matches the find button, so the refresh button is never larger than
                // it.
                var refreshButton = new SimpleButton
                {
                    Text = "Обновить",
                    ToolTip = "Обновить список",
                    Name = "RefreshData",
                    StyleController = popupControl,
                    MaximumSize = new(existingButton.Control.Size.Width, existingButton.Control.Size.Height),
                };
                refreshButton.Click += async (_, _) => await LoadDataAsync();
                popupControl.Controls.Add(refreshButton);

                // The new layout item hides its caption and uses a zero text size, so only the
                // button takes space.
                var lcItem = popupControl.Root.AddItem();
                lcItem.Control = refreshButton;
                lcItem.TextAlignMode = TextAlignModeItem.CustomSize;
                lcItem.Name = "layoutCtrlItm";
                lcItem.TextSize = new(0, 0);
                lcItem.TextVisible = false;
                lcItem.Move(existingButton, InsertType.Right);
            }
            return form;
        }
        /// <summary>
        /// Does nothing unless EditValue holds an int. ViewForm is used when set, otherwise
        /// EditForm. In dialog mode a null Record clears the selection, and the list reloads in
        /// every case.
        /// </summary>
        private async void OpenBtnOnClick(object? sender, EventArgs e)
        {
            int id;
            if (EditValue is int i) id = i;
            else return;

            var options = new BaseRecordFormOptions { Editable = Options.Editable };
            var form = Options.ViewForm != null
                ? UiExts.GetRecordForm<T>(Options.ViewForm, Options.CrudService, id, options)
                : UiExts.GetRecordForm<T>(Options.EditForm, Options.CrudService, id, options);
            form.Options.Editable = Options.Editable;

            if (Options.ShowRecordFormAsDialog)
            {
                form.ShowDialog();
                if (form.Record == null)
                {
                    EditValue = null;
                }
                await LoadDataAsync();
            }
            else
            {
                // The key ends with the record id, unlike the Guid-based key used when adding.
                Program.MainForm.OpenForm(form, $"{form.GetType().Name}_{typeof(T).Name}_{id}");

                form.RecordSaved += async (_, _) =>
                {
                    await LoadDataAsync();
                };

                form.RecordDeleted += async (_, _) =>
                {
                    EditValue = null;
                    await LoadDataAsync();
                };
            }
        }

        /// <summary>
        /// Without a service nothing happens and the current list stays. A new BindingList replaces
        /// the source's list. On failure the error is logged and shown in a message box, and the
        /// previous list stays.
        /// </summary>
        protected virtual async Task GetDataAsync()
        {
            if (Options.CrudService == null) return;
            try
            {
                var items = await Options.CrudService.GetListAsync(
                     conditions: Options.QueryConditions,
                     parameters: Options.QueryParameters
                    );
                BindingList<T> bindingList = [.. items];
                BeginUpdate();
                BindingSource.DataSource = bindingList;
                EndUpdate();
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex);
                XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Each Sort entry is matched to a column by field name, and entries with no such column
        /// are skipped. For example, {"Name": Ascending} sorts the Name column ascending.
        /// </summary>
        private void SetSort()
        {
            if (Options?.Sort == null) return;
            foreach (var sort in Options.Sort)
            {
                var col = Properties?.View?.Columns[sort.Key];
                if (col == null) continue;
                col.SortOrder = sort.Value;
            }
        }
        /// <summary>
        /// forceEmpty stores the SQL-style condition 1=0, which is false for every row, for later
        /// loads. Otherwise the conditions are reset to empty. QueryParameters are left as they
        /// are.
        /// </summary>
        public void ClearData(bool forceEmpty = false)
        {
            Options.QueryConditions = forceEmpty ? " 1=0 " : "";
            BindingSource.DataSource = new BindingList<T>();
            EditValue = null;
        }
        /// <summary>
        /// Rebuilds the view columns from the data source and then hides some of them. Auto-hidden
        /// columns are properties marked Browsable(false) or ColumnInvisible, plus Created and
        /// CreatedBy. Because &amp;&amp; binds tighter than ||, each attribute is tested on its
        /// own.
        /// </summary>
        private void SetColumns()
        {
            Properties.PopulateViewColumns();
            var autoHide = typeof(T).GetProperties()
                .Where(w => w.GetCustomAttribute<BrowsableAttribute>() is BrowsableAttribute browsable &&
                !browsable.Browsable || w.GetCustomAttribute<ColumnInvisibleAttribute>() is ColumnInvisibleAttribute inv && inv.ColumnInvisible)
                .Select(s => s.Name)
                .ToList();
            autoHide.AddRange(["Created", "CreatedBy"]);
            // Hidden may have been set to null through the public setter, so an empty set replaces
            // it here.
            Options.Hidden ??= [];

            foreach (var item in autoHide)
            {
                if (!Options.Hidden.Contains(item))
                {
                    Options.Hidden.Add(item);
                }
            }
            // Names with no matching column are ignored.
            foreach (var column in Options.Hidden)
            {
                var col = Properties.View.Columns.ColumnByFieldName(column);
                if (col != null) col.Visible = false;
            }
            var idColumn = Properties.View.Columns.ColumnByFieldName("Id");
            if (idColumn != null)
            {
                // The Id column is capped at 60 pixels so the other columns keep the width.
                idColumn.MaxWidth = 60;
            }
            if (!string.IsNullOrWhiteSpace(Options.LeadPropertyName))
            {
                var nameColumn = Properties.View.Columns.ColumnByFieldName(Options.LeadPropertyName);
                if (nameColumn != null)
                {
                    nameColumn.VisibleIndex = 0;
                }
            }
        }
    }
}
