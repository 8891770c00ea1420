// Stand-in for XtraEditors SearchLookUpEdit / RepositoryItemSearchLookUpEdit: a value picked from a list shown in a popup with a search box and a grid.
using System.Collections;
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Editors;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>Asks for a new value to add to a lookup's list; NewValue becomes the editor's value unless Cancel.</summary>
    public class AddNewValueEventArgs : EventArgs
    {
        public object NewValue { get; set; }
        public bool Cancel { get; set; }
    }
    public delegate void AddNewValueEventHandler(object sender, AddNewValueEventArgs e);
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Settings of a search lookup: the list (DataSource), the field kept as value and the one shown, the popup's grid view.</summary>
    public class RepositoryItemSearchLookUpEdit : RepositoryItemPopupBase
    {
        private object _dataSource;
        private IBindingList _hooked;
        private GridView _view;
        private string _valueMember = "", _displayMember = "";
        internal event EventHandler DataChanged;

        public object DataSource
        {
            get => _dataSource;
            set
            {
                if (_hooked != null) _hooked.ListChanged -= OnListChanged;
                _dataSource = value;
                _hooked = value as IBindingList;
                if (_hooked != null) _hooked.ListChanged += OnListChanged;
                _view?.OnDataSourceChanged(value);
                DataChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnListChanged(object sender, ListChangedEventArgs e) => DataChanged?.Invoke(this, EventArgs.Empty);

        public string ValueMember { get => _valueMember; set { _valueMember = value ?? ""; DataChanged?.Invoke(this, EventArgs.Empty); } }
        public string DisplayMember { get => _displayMember; set { _displayMember = value ?? ""; DataChanged?.Invoke(this, EventArgs.Empty); } }
        public bool ShowAddNewButton { get; set; }
        public bool ShowClearButton { get; set; } = true;

        /// <summary>The grid view of the popup (its columns are made from the list by PopulateViewColumns).</summary>
        public GridView View
        {
            get
            {
                if (_view != null) return _view;
                _view = new GridView();
                _view.OptionsBehavior.Editable = false;
                _view.OptionsView.ShowGroupPanel = false;
                _view.OnDataSourceChanged(_dataSource);
                return _view;
            }
        }

        /// <summary>Makes the view's columns from the list's fields.</summary>
        public void PopulateViewColumns()
        {
            View.OnDataSourceChanged(_dataSource);
            View.PopulateColumns();
        }

        public event AddNewValueEventHandler AddNewValue;
        internal void RaiseAddNewValue(object editor, AddNewValueEventArgs e) => AddNewValue?.Invoke(editor, e);

        internal IList List => _dataSource == null ? null : ListBindingHelper.GetList(_dataSource) as IList;

        internal static object Field(object row, string name)
        {
            if (row == null) return null;
            if (string.IsNullOrEmpty(name)) return row;
            var pd = TypeDescriptor.GetProperties(row).Find(name, true);
            return pd?.GetValue(row);
        }

        /// <summary>The list row whose value field equals the value.</summary>
        public object GetRowByKeyValue(object value)
        {
            if (value == null || value is DBNull) return null;
            var list = List;
            if (list == null) return null;
            try
            {
                foreach (var row in list.Cast<object>().ToList())
                {
                    var v = Field(row, ValueMember);
                    if (Equals(v, value) || v != null && GridView.CompareValues(v, value) == 0) return row;
                }
            }
            catch (InvalidOperationException) { }
            return null;
        }

        public override string GetDisplayText(object value)
        {
            if (value == null || value is DBNull) return NullText ?? "";
            var row = GetRowByKeyValue(value);
            var shown = row == null ? value : Field(row, DisplayMember);
            return base.GetDisplayText(shown);
        }

        protected override BaseEdit NewEditor() => new SearchLookUpEdit();
    }
}

namespace DevExpress.XtraEditors.Popup
{
    /// <summary>The window of an editor's popup.</summary>
    public class PopupBaseForm : Form
    {
        public PopupBaseForm(Control ownerEdit)
        {
            OwnerEdit = ownerEdit;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
        }
        public Control OwnerEdit { get; }
    }
}

namespace DevExpress.XtraGrid.Editors
{
    /// <summary>The content of a search lookup's popup: a layout with the search box, Find/Clear/Add buttons and the grid of the list.</summary>
    public class SearchEditLookUpPopup : UserControl
    {
        private readonly SearchLookUpEdit _owner;
        private readonly TextBox _find = new();
        internal readonly GridControl Grid = new() { Dock = DockStyle.Fill };

        public SearchEditLookUpPopup(SearchLookUpEdit owner)
        {
            _owner = owner;
            Size = new Size(Math.Max(owner.Width, 520), 320);
            var props = owner.Properties;
            var layout = new LayoutControl { Dock = DockStyle.Fill, Name = "layoutControl" };
            var findBtn = new SimpleButton { Text = "Найти", Name = "btFind", Size = new Size(70, 23) };
            // This Clear button is always shown, whatever ShowClearButton says, and only empties
            // the search box and its filter. In the library, ShowClearButton decides whether the
            // popup's Clear button appears, and that button clears the editor's value.
            var clearBtn = new SimpleButton { Text = "Очистить", Name = "btClear", Size = new Size(70, 23) };
            var addBtn = new SimpleButton { Text = "Добавить", Name = "btAddNew", Size = new Size(80, 23), Visible = props.ShowAddNewButton };
            var gridHost = new Panel { Name = "gridHost", Size = new Size(500, 260) };
            gridHost.Controls.Add(Grid);
            layout.Controls.AddRange(new Control[] { _find, findBtn, clearBtn, addBtn, gridHost });
            var findItem = Item(layout, _find, "lciFindEdit");
            var btnFind = Item(layout, findBtn, "lciButtonFind");
            btnFind.Move(findItem, InsertType.Right);
            var btnClear = Item(layout, clearBtn, "lciButtonClear");
            btnClear.Move(btnFind, InsertType.Right);
            if (props.ShowAddNewButton) Item(layout, addBtn, "lciButtonAddNew").Move(btnClear, InsertType.Right);
            Item(layout, gridHost, "lciGrid");
            Controls.Add(layout);

            var view = props.View;
            Grid.DataSource = props.DataSource;
            Grid.MainView = view;
            view.OnDataSourceChanged(props.DataSource);
            view.ClearFindFilter();
            FocusCurrent();
            // A list put in anew (a lookup that reloads when it opens) is shown from its current value's row too.
            var source = props.DataSource as IBindingList;
            ListChangedEventHandler reloaded = (_, e) => { if (e.ListChangedType == ListChangedType.Reset) FocusCurrent(); };
            if (source != null) source.ListChanged += reloaded;

            findBtn.Click += (_, _) => view.ApplyFindFilter(_find.Text);
            clearBtn.Click += (_, _) => { _find.Text = ""; view.ApplyFindFilter(""); };
            addBtn.Click += (_, _) => owner.AddNew();
            _find.TextChanged += (_, _) => view.ApplyFindFilter(_find.Text);
            _find.KeyDown += (_, e) =>
            {
                if (e.KeyCode == Keys.Down) { Grid.Table.Focus(); e.Handled = true; }
                else if (e.KeyCode == Keys.Enter) { Pick(); e.Handled = true; }
                else if (e.KeyCode == Keys.Escape) owner.ClosePopup();
            };
            view.DoubleClick += OnViewDoubleClick;
            view.KeyDown += OnViewKeyDown;
            Disposed += (_, _) => { view.DoubleClick -= OnViewDoubleClick; view.KeyDown -= OnViewKeyDown; if (source != null) source.ListChanged -= reloaded; };
        }

        /// <summary>Focuses the row of the editor's value.</summary>
        private void FocusCurrent()
        {
            var props = _owner.Properties;
            var current = props.GetRowByKeyValue(_owner.EditValue);
            if (current != null && props.List is { } list) props.View.FocusedRowHandle = props.View.GetRowHandle(list.IndexOf(current));
        }

        private static LayoutControlItem Item(LayoutControl layout, Control control, string name)
        {
            var item = layout.Root.AddItem();
            item.Control = control;
            item.Name = name;
            item.TextVisible = false;
            return item;
        }

        private void OnViewDoubleClick(object sender, EventArgs e)
        {
            if (e is MouseEventArgs m && !_owner.Properties.View.CalcHitInfo(m.Location).InDataRow) return;
            Pick();
        }

        private void OnViewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter) { Pick(); e.Handled = true; }
            else if (e.KeyCode == Keys.Escape) _owner.ClosePopup();
        }

        protected override void OnVisibleChanged(EventArgs e) { base.OnVisibleChanged(e); if (Visible) _find.Focus(); }

        /// <summary>Takes the focused row's value into the editor and closes the popup.</summary>
        private void Pick()
        {
            var row = _owner.Properties.View.GetFocusedRow();
            if (row == null) return;
            _owner.SetPicked(RepositoryItemSearchLookUpEdit.Field(row, _owner.Properties.ValueMember));
        }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>An editor whose value is picked from a list in a popup (search box and grid); the text shows the picked row's display field.</summary>
    public class SearchLookUpEdit : PopupBaseEdit
    {
        private RepositoryItemSearchLookUpEdit _hooked;
        private PopupBaseForm _form;

        protected override RepositoryItem CreateProperties() => new RepositoryItemSearchLookUpEdit();
        public new RepositoryItemSearchLookUpEdit Properties => (RepositoryItemSearchLookUpEdit)base.Properties;

        public event AddNewValueEventHandler AddNewValue;

        protected override bool IsTextLocked => true;

        protected override void ApplyProperties()
        {
            if (_hooked != base.Properties)
            {
                if (_hooked != null) _hooked.DataChanged -= OnDataChanged;
                _hooked = (RepositoryItemSearchLookUpEdit)base.Properties;
                _hooked.DataChanged += OnDataChanged;
            }
            base.ApplyProperties();
        }

        private void OnDataChanged(object sender, EventArgs e)
        {
            if (IsDisposed) return;
            if (InvokeRequired) { if (IsHandleCreated) BeginInvoke(new Action(RefreshText)); return; }
            RefreshText();
        }

        private void RefreshText() { if (!IsDisposed) { Updating = true; try { ShowValue(); } finally { Updating = false; } } }

        protected override void ShowValue()
        {
            var text = GetDisplayText(EditValue);
            if (Box.Text != text) Box.Text = text;
        }

        /// <summary>The list row of the current value.</summary>
        public object GetSelectedDataRow() => Properties.GetRowByKeyValue(EditValue);

        /// <summary>
        /// Does nothing in this stub, so changes to the list, ValueMember or DisplayMember still
        /// refresh the text at once. EndUpdate only refreshes the text again, whereas the library
        /// holds back updates from BeginUpdate until EndUpdate.
        /// </summary>
        public void BeginUpdate() { }
        public void EndUpdate() { RefreshText(); }

        /// <summary>The popup window; its SearchEditLookUpPopup is what the popup shows.</summary>
        protected virtual PopupBaseForm CreatePopupForm()
        {
            var form = new PopupBaseForm(this);
            var popup = new SearchEditLookUpPopup(this) { Dock = DockStyle.Fill };
            form.Size = popup.Size;
            form.Controls.Add(popup);
            return form;
        }

        private SearchEditLookUpPopup _popup;

        protected override Control CreatePopupControl()
        {
            if (_popup != null) { _popup.Grid.MainView = null; _popup.Dispose(); }
            _form?.Dispose();
            _form = CreatePopupForm();
            var popup = _form.Controls.OfType<SearchEditLookUpPopup>().FirstOrDefault();
            if (popup == null) return null;
            _form.Controls.Remove(popup);
            popup.Dock = DockStyle.None;
            return _popup = popup;
        }

        /// <summary>Puts a value picked in the popup (a user change) and closes it.</summary>
        internal void SetPicked(object value)
        {
            ClosePopup();
            SetValue(value, true);
            RefreshText();
        }

        /// <summary>Asks the AddNewValue handlers for a new value; takes it unless cancelled.</summary>
        internal void AddNew()
        {
            ClosePopup();
            var e = new AddNewValueEventArgs();
            AddNewValue?.Invoke(this, e);
            Properties.RaiseAddNewValue(this, e);
            if (!e.Cancel && e.NewValue != null) SetValue(e.NewValue, true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { if (_popup != null) { _popup.Grid.MainView = null; _popup.Dispose(); } _form?.Dispose(); if (_hooked != null) _hooked.DataChanged -= OnDataChanged; }
            base.Dispose(disposing);
        }
    }
}
