// Stand-in for XtraEditors CheckedComboBoxEdit / RepositoryItemCheckedComboBoxEdit: values checked in a drop-down list, EditValue = the checked values joined by the separator.
using System.Collections;
using System.ComponentModel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Settings of a checked combo: the list (DataSource, DisplayMember, ValueMember) made into Items, the separator of the values.</summary>
    public class RepositoryItemCheckedComboBoxEdit : RepositoryItemPopupBase
    {
        private object _dataSource;
        private string _displayMember = "", _valueMember = "";
        internal event EventHandler ItemsChanged;

        public object DataSource { get => _dataSource; set { _dataSource = value; FillItems(); } }
        public string DisplayMember { get => _displayMember; set { _displayMember = value ?? ""; FillItems(); } }
        public string ValueMember { get => _valueMember; set { _valueMember = value ?? ""; FillItems(); } }
        public char SeparatorChar { get; set; } = ',';
        public bool AllowMultiSelect { get; set; } = true;
        public bool SelectAllItemVisible { get; set; } = true;
        /// <summary>
        /// The popup below adds this caption as its first entry. That entry checks or clears every
        /// item at once, and it is shown only when both SelectAllItemVisible and AllowMultiSelect
        /// are true.
        /// </summary>
        public string SelectAllItemCaption { get; set; } = "(Выбрать все)";
        public CheckedListBoxItemCollection Items { get; } = new();

        private void FillItems()
        {
            if (_dataSource == null) return;
            var list = ListBindingHelper.GetList(_dataSource) as IEnumerable;
            if (list == null) return;
            var old = Items.Where(i => i.CheckState == CheckState.Checked).Select(i => Convert.ToString(i.Value)).ToList();
            Items.Clear();
            foreach (var row in list)
            {
                var value = RepositoryItemSearchLookUpEdit.Field(row, ValueMember);
                var item = new CheckedListBoxItem(value, Convert.ToString(RepositoryItemSearchLookUpEdit.Field(row, DisplayMember)));
                if (old.Contains(Convert.ToString(value))) item.CheckState = CheckState.Checked;
                Items.Add(item);
            }
            ItemsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The values held by an edit value (the separated text, trimmed).</summary>
        internal List<string> Split(object editValue) =>
            (Convert.ToString(editValue) ?? "").Split(SeparatorChar).Select(s => s.Trim()).Where(s => s.Length > 0).ToList();

        /// <summary>The edit value for the checked items.</summary>
        internal object Join() =>
            Items.Any(i => i.CheckState == CheckState.Checked)
                ? string.Join(SeparatorChar + " ", Items.Where(i => i.CheckState == CheckState.Checked).Select(i => Convert.ToString(i.Value)))
                : null;

        public override string GetDisplayText(object value)
        {
            var values = Split(value);
            if (values.Count == 0) return NullText ?? "";
            var names = values.Select(v => Items.FirstOrDefault(i => Convert.ToString(i.Value) == v)?.ToString() ?? v);
            return base.GetDisplayText(string.Join(SeparatorChar + " ", names));
        }

        protected override BaseEdit NewEditor() => new CheckedComboBoxEdit();
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>Editor whose drop-down lists the items with check boxes; EditValue holds the checked values joined by SeparatorChar.</summary>
    public class CheckedComboBoxEdit : PopupBaseEdit
    {
        private RepositoryItemCheckedComboBoxEdit _hooked;

        protected override RepositoryItem CreateProperties() => new RepositoryItemCheckedComboBoxEdit();
        public new RepositoryItemCheckedComboBoxEdit Properties => (RepositoryItemCheckedComboBoxEdit)base.Properties;
        protected override bool IsTextLocked => true;

        protected override void ApplyProperties()
        {
            if (_hooked != base.Properties)
            {
                if (_hooked != null) _hooked.ItemsChanged -= OnItemsChanged;
                _hooked = (RepositoryItemCheckedComboBoxEdit)base.Properties;
                _hooked.ItemsChanged += OnItemsChanged;
            }
            base.ApplyProperties();
        }

        private void OnItemsChanged(object sender, EventArgs e) { Updating = true; try { ShowValue(); } finally { Updating = false; } }

        /// <summary>Checks the items of the value and shows their names.</summary>
        protected override void ShowValue()
        {
            var values = Properties.Split(EditValue);
            foreach (var i in Properties.Items)
                i.CheckState = values.Contains(Convert.ToString(i.Value)) ? CheckState.Checked : CheckState.Unchecked;
            var text = GetDisplayText(EditValue);
            if (Box.Text != text) Box.Text = text;
        }

        protected override Control CreatePopupControl()
        {
            var props = Properties;
            var box = new CheckedListBox { CheckOnClick = true, IntegralHeight = false, BorderStyle = System.Windows.Forms.BorderStyle.None };
            var all = props.SelectAllItemVisible && props.AllowMultiSelect;
            if (all) box.Items.Add(props.SelectAllItemCaption ?? "", props.Items.Count > 0 && props.Items.All(i => i.CheckState == CheckState.Checked));
            foreach (var item in props.Items) box.Items.Add(item, item.CheckState == CheckState.Checked);
            box.Size = new Size(Math.Max(Width, 160), Math.Min(400, (box.Items.Count + 1) * (box.ItemHeight + 2) + 4));
            var busy = false;
            box.ItemCheck += (_, e) =>
            {
                if (busy) return;
                busy = true;
                try
                {
                    var state = e.NewValue;
                    if (all && e.Index == 0)
                    {
                        foreach (var i in props.Items) i.CheckState = state;
                        for (var k = 1; k < box.Items.Count; k++) box.SetItemCheckState(k, state);
                    }
                    else
                    {
                        var item = (CheckedListBoxItem)box.Items[e.Index];
                        if (!props.AllowMultiSelect && state == CheckState.Checked)
                            for (var k = 0; k < box.Items.Count; k++)
                                if (k != e.Index && box.Items[k] is CheckedListBoxItem other) { other.CheckState = CheckState.Unchecked; box.SetItemCheckState(k, CheckState.Unchecked); }
                        item.CheckState = state;
                        if (all) box.SetItemCheckState(0, props.Items.All(i => i.CheckState == CheckState.Checked) ? CheckState.Checked : CheckState.Unchecked);
                    }
                    // Each check sets EditValue at once. This drop-down has no OK or Cancel
                    // buttons, unlike DevExpress CheckedComboBoxEdit, whose popup shows them by
                    // default and applies the checks only when it is closed with OK.
                    SetValue(props.Join(), true);
                    var text = GetDisplayText(EditValue);
                    if (Box.Text != text) { Updating = true; try { Box.Text = text; } finally { Updating = false; } }
                }
                finally { busy = false; }
            };
            box.KeyDown += (_, e) => { if (e.KeyCode == Keys.Enter) ClosePopup(); };
            return box;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _hooked != null) _hooked.ItemsChanged -= OnItemsChanged;
            base.Dispose(disposing);
        }
    }
}
