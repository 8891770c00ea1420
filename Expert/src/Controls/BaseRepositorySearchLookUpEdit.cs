/*
 * Provides a grid-cell search lookup editor whose list of T records is loaded through the options'
 * CRUD service and bound via Data, then BindingSource, then DataSource. The constructor sets
 * value, display and null text from the options and reloads the list each time the popup opens.
 * When editing and the add button are both enabled, adding opens a record form, either as a dialog
 * or as a main-form tab. A saved record with a positive Id is appended to the list and written to
 * the owner grid's focused cell. An extra editor button opens the record that the focused cell
 * points to, and LoadDataAsync always fetches first and then rebuilds the columns.
 */
using System.ComponentModel;
using System.Drawing.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Attributes;

namespace Expert.Controls;

public class BaseRepositorySearchLookUpEdit<T> : RepositoryItemSearchLookUpEdit where T : BaseModel
{
    public BaseSearchLookUpEditOptions<T> Options { get; set; }
    /// <summary>
    /// The grid that hosts this editor: its focused value is read by the open button and written
    /// after a record is added.
    /// </summary>
    protected readonly GridView OwnerGridView;
    protected readonly Type RecordType = typeof(T);
    protected readonly BindingSource BindingSource = new BindingSource();
    public EditorButton OpenValueFormBtn { get; } = new EditorButton();

    /// <summary>
    /// Replaced by a new list on every successful fetch, so a reference taken before a reload
    /// points to the old list.
    /// </summary>
    public BindingList<T> Data = new BindingList<T>();

    public BaseRepositorySearchLookUpEdit(GridView ownerGridView, BaseSearchLookUpEditOptions<T> options = null)
    {
        Options = options ?? new BaseSearchLookUpEditOptions<T>();
        OwnerGridView = ownerGridView;
        BindingSource.DataSource = Data;
        DataSource = BindingSource;
        // Falls back to "Id", "Name" and empty text when the options leave these null.
        ValueMember = Options?.ValueMember ?? "Id";
        DisplayMember = Options?.DisplayMember ?? "Name";
        NullText = Options?.NullText ?? string.Empty;

        // The handler returns at its first await, so the popup can open before the fresh list
        // arrives.
        BeforePopup += async (_, _) =>
        {
            await LoadDataAsync();
        };

        if (Options.Editable && Options.ShowAddBtn)
        {
            ShowAddNewButton = true;

            AddNewValue += async (sender, args) =>
            {
                var form = Expert.Utils.UiExts.GetRecordForm<T>(Options.EditForm, Options.CrudService);
                if (form != null)
                {
                    // Each default is added to the form's DefaultValues, overwriting any key
                    // already present.
                    if (Options.RecordDefaultValues != null)
                    {
                        foreach (var item in Options.RecordDefaultValues)
                        {
                            form.Options.DefaultValues.AddOrUpdate(item.Key, item.Value);
                        }
                    }

                    // In the dialog path a null Record after closing means nothing was kept, so
                    // the list is reloaded; an Id above 0 is fetched, appended and made the new
                    // value, while 0 or less cancels the add.
                    if (Options.ShowRecordFormAsDialog)
                    {
                        form.ShowDialog();

                        if (form.Record == null)
                        {
                            await LoadDataAsync();
                        }
                        else
                        {
                            if (form.Record.Id > 0)
                            {
                                args.NewValue = form.Record.Id;
                                args.Cancel = false;
                                await AddNewRecordToSource(form.Record.Id);

                                OwnerGridView.SetFocusedValue(form.Record.Id);
                            }
                            else
                            {
                                args.Cancel = true;
                            }
                        }
                    }
                    else
                    {
                        // The tab key ends in a fresh GUID, so every add opens its own tab; the
                        // handler returns before any save, so args are only set later in
                        // RecordSaved.
                        Program.MainForm
                            .OpenForm(form, $"{form.GetType().Name}_{typeof(T).Name}_{Guid.NewGuid():N}");
                        form.RecordSaved += async (_, recordIdEventArgs) =>
                        {
                            if (recordIdEventArgs.RecordId > 0)
                            {
                                await AddNewRecordToSource(recordIdEventArgs.RecordId);
                                args.NewValue = recordIdEventArgs.RecordId;
                                args.Cancel = false;
                                OwnerGridView.SetFocusedValue(form.Record.Id);
                            }
                            else
                            {
                                args.Cancel = true;
                            }
                        };

                        form.RecordDeleted += async (_, _) => { await LoadDataAsync(); };
                    }
                }
            };
        }

        OpenValueFormBtn.Click += async (sender, args) =>
        {
            // The value is cast to int, so the value member must hold ints; a null value means no
            // selection, and nothing opens.
            var focusedValue = OwnerGridView.GetFocusedValue();
            if (focusedValue != null)
            {
                var id = (int)focusedValue;

                var formOptions = new BaseRecordFormOptions() { Editable = Options.Editable };
                // ViewForm is preferred, and EditForm is used only when ViewForm is null.
                var form = Options.ViewForm != null
                    ? UiExts.GetRecordForm<T>(Options.ViewForm, Options.CrudService, id, formOptions)
                    : UiExts.GetRecordForm<T>(Options.EditForm, Options.CrudService, id, formOptions);

                form.Options.Editable = Options.Editable;

                if (Options.ShowRecordFormAsDialog)
                {
                    form.ShowDialog();
                    // Reloads after every dialog close, whether or not anything changed.
                    await LoadDataAsync();
                }
                else
                {
                    // Unlike the add path, this tab key ends in the record Id rather than a GUID.
                    Program.MainForm.OpenForm(form, $"{form.GetType().Name}_{typeof(T).Name}_{id}");
                    form.RecordSaved += async (_, _) => { await LoadDataAsync(); };
                    form.RecordDeleted += async (_, _) => { await LoadDataAsync(); };
                }
            }
        };

        Buttons.Add(OpenValueFormBtn);
        // The first load is started from the constructor without waiting, so its result can arrive
        // after a popup has already triggered a load.
        _ = LoadDataAsync();
    }

    /// <summary>
    /// Fetches one record and adds it through BindingSource, so it lands in the current Data list;
    /// a null result leaves the list unchanged.
    /// </summary>
    private async Task AddNewRecordToSource(int id)
    {
        var item = await Options.CrudService.GetAsync(id);
        if (item != null)
        {
            BeginUpdate();
            BindingSource.Add(item);
            EndUpdate();
        }
    }

    public async Task LoadDataAsync()
    {
        await GetDataAsync();
        SetColumns();
    }

    private void SetColumns()
    {
        // Columns are regenerated first so the hiding below acts on the current columns.
        this.PopulateViewColumns();

        // A property is hidden when it carries Browsable(false) or a ColumnInvisible attribute set
        // to true.
        var forHide = typeof(T).GetProperties()
            .Where(w
                => (w.GetCustomAttribute<BrowsableAttribute>() != null && !w.GetCustomAttribute<BrowsableAttribute>()
                   .Browsable)
                   || (w.GetCustomAttribute<ColumnInvisibleAttribute>() != null && w
                       .GetCustomAttribute<ColumnInvisibleAttribute>().ColumnInvisible))
            .Select(s => s.Name).ToList();
        forHide.AddRange(["Created", "CreatedBy"]);

        // Hidden names accumulate in Options.Hidden across loads, and duplicates are skipped.
        Options.Hidden ??= new HashSet<string>();

        foreach (var item in forHide)
        {
            if (!Options.Hidden.Contains(item))
            {
                Options.Hidden.Add(item);
            }
        }

        foreach (var item in Options.Hidden)
        {
            // Names that have no matching column are ignored.
            var col = View.Columns.ColumnByFieldName(item);
            if (col != null)
            {
                col.Visible = false;
            }
        }

        var idCol = View.Columns.ColumnByFieldName("Id");
        if (idCol != null)
        {
            idCol.MaxWidth = 60;
        }
    }

    protected virtual async Task GetDataAsync()
    {
        // Without a service nothing is fetched and Data keeps its contents, but SetColumns still
        // runs afterwards.
        if (Options.CrudService == null)
        {
            return;
        }

        try
        {
            BeginUpdate();
            // Sort entries set to None, or naming a property T lacks, are skipped. For example,
            // Name Ascending and Date Descending yield " Name asc , Date desc ".
            var order = new List<string>();

            if (Options.Sort != null)
            {
                foreach (var kvp in Options.Sort)
                {
                    if (kvp.Value != ColumnSortOrder.None && Expert.Utils.Exts.IsPropertyExists(typeof(T), kvp.Key))
                    {
                        order.Add($" {kvp.Key} {(kvp.Value == ColumnSortOrder.Ascending ? "asc" : "desc")} ");
                    }
                }
            }

            var data = await Options.CrudService.GetListAsync(Options.QueryConditions, Options.QueryParameters, null,
                order.Any() ? string.Join(",", order) : null,
                true);

            // Only a successful fetch replaces Data; on an exception the previous list stays
            // bound.
            Data = new BindingList<T>(data);
            BindingSource.DataSource = Data;
        }
        catch (Exception e)
        {
            XtraMessageBox.Show(e.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            // Placed in finally so every BeginUpdate is matched, even when the fetch throws.
            EndUpdate();
        }
    }
}
