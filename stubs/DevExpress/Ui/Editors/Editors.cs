// Stand-in for the XtraEditors value editors DateEdit, SpinEdit, CheckEdit, ComboBoxEdit, ImageComboBoxEdit, PictureEdit and RadioGroup, over WinForms controls.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>Date editor: the text shows the date, the drop-down a month calendar (a Clear button when null is allowed). EditValue is a DateTime or null.</summary>
    public class DateEdit : PopupBaseEdit
    {
        protected override RepositoryItem CreateProperties() => new RepositoryItemDateEdit();
        public new RepositoryItemDateEdit Properties => (RepositoryItemDateEdit)base.Properties;

        [Bindable(true)]
        public DateTime DateTime
        {
            get => EditValue is DateTime d ? d : DateTime.MinValue;
            set => EditValue = value;
        }
        public event EventHandler DateTimeChanged;

        public override object EditValue
        {
            get => base.EditValue;
            set => base.EditValue = value is DateTime d && Properties.NullDate is DateTime n && d == n ? null : value is string s ? Parse(s) : value;
        }

        private static object Parse(string s) =>
            DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out var d) ? d : null;

        protected override void OnEditValueChanged(EventArgs e)
        {
            base.OnEditValueChanged(e);
            DateTimeChanged?.Invoke(this, e);
        }

        protected override void OnTextTyped(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) SetValue(null, true);
            else if (Parse(text) is DateTime d) SetValue(d, true);
        }

        protected override void ShowValue()
        {
            var text = GetDisplayText(EditValue);
            if (Box.Text != text) Box.Text = text;
        }

        protected override Control CreatePopupControl()
        {
            var panel = new Panel { Size = new Size(230, 210) };
            var cal = new MonthCalendar { MaxSelectionCount = 1, Location = new Point(4, 4) };
            if (EditValue is DateTime d && d >= cal.MinDate && d <= cal.MaxDate) cal.SetDate(d);
            var time = new DateTimePicker { Format = DateTimePickerFormat.Time, ShowUpDown = true, Width = 100, Visible = Properties.VistaEditTime == DefaultBoolean.True };
            if (EditValue is DateTime t && t >= time.MinDate && t <= time.MaxDate) time.Value = t;
            var ok = new Button { Text = "OK", Width = 60 };
            var clear = new Button { Text = "Очистить", Width = 80, Visible = Properties.AllowNullInput != DefaultBoolean.False };
            var bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 30, FlowDirection = FlowDirection.RightToLeft };
            bottom.Controls.AddRange(new Control[] { ok, clear, time });
            panel.Controls.Add(cal);
            panel.Controls.Add(bottom);
            panel.Size = new Size(Math.Max(cal.Width + 8, 230), cal.Height + 40);
            void Commit()
            {
                var date = cal.SelectionStart.Date;
                if (time.Visible) date = date.Add(time.Value.TimeOfDay);
                SetValue(date, true); ShowValue(); ClosePopup();
            }
            cal.DateSelected += (_, _) => { if (!time.Visible) Commit(); };
            ok.Click += (_, _) => Commit();
            clear.Click += (_, _) => { SetValue(null, true); ShowValue(); ClosePopup(); };
            return panel;
        }
    }

    /// <summary>Number editor over a NumericUpDown; EditValue is a decimal (or null when null input is allowed and the text is cleared).
    /// The typed number is the value, rounded to the decimals shown; a null value shows an empty text; entered, its text is selected.</summary>
    public class SpinEdit : BaseEdit
    {
        private readonly NumBox _num;

        public SpinEdit()
        {
            // The ±10^12 range belongs to this stub. A real SpinEdit with MinValue and MaxValue
            // both 0 sets no limit, but here the value stays within these bounds unless
            // ApplyProperties replaces them.
            _num = new NumBox(this) { Minimum = -1000000000000m, Maximum = 1000000000000m, ThousandsSeparator = false };
            _num.ValueChanged += (_, _) => { if (!Updating) SetValue(Shown(_num.Value), true); };
            _num.TextChanged += (_, _) => { if (!Updating) OnTextTyped(_num.Text); };
            _num.Enter += (_, _) => _num.Select(0, _num.Text.Length);
            Host(_num);
            base.EditValue = 0m;
        }

        private void OnTextTyped(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) { if (Properties.AllowNullInput == DefaultBoolean.True) SetValue(null, true); }
            else if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var d)) SetValue(Shown(d), true);
        }

        /// <summary>The number as the editor shows it: rounded to its decimal places.</summary>
        private decimal Shown(decimal d) => Math.Round(d, _num.DecimalPlaces, MidpointRounding.AwayFromZero);

        /// <summary>The NumericUpDown keeps an empty text while the value is null, where it would put back its last number.</summary>
        private sealed class NumBox(SpinEdit owner) : NumericUpDown
        {
            protected override void ValidateEditText() { if (!string.IsNullOrWhiteSpace(Text) || owner.EditValue != null) base.ValidateEditText(); }
            protected override void UpdateEditText() { if (owner.EditValue == null) Text = ""; else base.UpdateEditText(); }
        }

        protected override RepositoryItem CreateProperties() => new RepositoryItemSpinEdit();
        public new RepositoryItemSpinEdit Properties => (RepositoryItemSpinEdit)base.Properties;

        [Bindable(true)]
        public decimal Value { get => EditValue == null ? 0m : Convert.ToDecimal(EditValue); set => EditValue = value; }
        public event EventHandler ValueChanged;

        public override object EditValue
        {
            get => base.EditValue;
            set => base.EditValue = value == null || value is DBNull || value is string { Length: 0 } ? null : Convert.ToDecimal(value);
        }

        protected override void OnEditValueChanged(EventArgs e) { base.OnEditValueChanged(e); ValueChanged?.Invoke(this, e); }

        protected override void ApplyProperties()
        {
            var p = Properties;
            var mask = p.Mask.EditMask ?? "";
            // Only the character at index 1 of the mask is read as the decimal count. "n3" gives 3
            // places, and a float mask without a digit there gives 2. A real SpinEdit formats by
            // the whole mask.
            _num.DecimalPlaces = !p.IsFloatValue ? 0 : mask.Length > 1 && char.IsDigit(mask[1]) ? mask[1] - '0' : 2;
            _num.Increment = p.Increment > 0 ? p.Increment : 1;
            if (p.MaxValue != 0 || p.MinValue != 0) { _num.Minimum = p.MinValue; _num.Maximum = Math.Max(p.MinValue, p.MaxValue); }
            _num.ReadOnly = p.ReadOnly;
            _num.Increment = p.ReadOnly ? 0 : _num.Increment;
        }

        protected override void ShowValue()
        {
            if (EditValue == null) { _num.Text = ""; return; }
            var v = Convert.ToDecimal(EditValue);
            _num.Value = Math.Min(_num.Maximum, Math.Max(_num.Minimum, v));
            _num.Text = v.ToString("F" + _num.DecimalPlaces, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>Check box; EditValue is a bool.</summary>
    public class CheckEdit : BaseEdit
    {
        private readonly CheckBox _box = new() { AutoSize = false };
        public CheckEdit()
        {
            _box.CheckedChanged += (_, _) => { if (!Updating) SetValue(_box.Checked, true); };
            Host(_box);
            base.EditValue = false;
        }
        protected override RepositoryItem CreateProperties() => new RepositoryItemCheckEdit();
        public new RepositoryItemCheckEdit Properties => (RepositoryItemCheckEdit)base.Properties;

        [Bindable(true)]
        public bool Checked { get => EditValue is true; set => EditValue = value; }
        public event EventHandler CheckedChanged;
        /// <summary>
        /// Null and DBNull become false here, so there is no grayed third state. A real CheckEdit
        /// can hold null as its grayed state when grayed values are allowed.
        /// </summary>
        public override object EditValue { get => base.EditValue; set => base.EditValue = value is null or DBNull ? false : Convert.ToBoolean(value); }
        protected override void OnEditValueChanged(EventArgs e) { base.OnEditValueChanged(e); CheckedChanged?.Invoke(this, e); }
        protected override void ApplyProperties() { _box.Text = Properties.Caption ?? ""; _box.AutoCheck = !Properties.ReadOnly; }
        protected override void ShowValue() => _box.Checked = EditValue is true;
        public override string Text { get => _box.Text; set => Properties.Caption = _box.Text = value; }
    }

    /// <summary>Drop-down list editor: the combo button opens the item list; EditValue is the chosen item (or the typed text in Standard style).</summary>
    public class ComboBoxEdit : PopupBaseEdit
    {
        public ComboBoxEdit()
        {
            Box.KeyDown += (_, e) =>
            {
                if (!IsTextLocked || Properties.ReadOnly || e.Alt || e.KeyCode is not (Keys.Up or Keys.Down)) return;
                var items = ListItems();
                if (items.Count == 0) return;
                var i = IndexOfValue(EditValue) + (e.KeyCode == Keys.Down ? 1 : -1);
                Choose(items[Math.Max(0, Math.Min(items.Count - 1, i))]);
                e.Handled = true;
            };
        }
        protected override RepositoryItem CreateProperties() => new RepositoryItemComboBox();
        public new RepositoryItemComboBox Properties => (RepositoryItemComboBox)base.Properties;

        /// <summary>The list entries (item objects) shown in the popup.</summary>
        protected virtual IList<object> ListItems() => Properties.Items.ToList();
        protected virtual object ValueOf(object item) => item;
        protected virtual string ItemText(object item) => Properties.GetItemText(item);
        private int IndexOfValue(object value) => ListItems().Select(ValueOf).ToList().FindIndex(v => Equals(v, value));

        [Bindable(true)]
        public object SelectedItem
        {
            get { var i = SelectedIndex; return i < 0 ? null : ListItems()[i]; }
            set => EditValue = value == null ? null : ValueOf(value);
        }
        public event EventHandler SelectedItemChanged;
        public event EventHandler SelectedIndexChanged;
        public int SelectedIndex
        {
            get => IndexOfValue(EditValue);
            set { var items = ListItems(); EditValue = value >= 0 && value < items.Count ? ValueOf(items[value]) : null; }
        }

        protected override void OnEditValueChanged(EventArgs e)
        {
            base.OnEditValueChanged(e);
            SelectedItemChanged?.Invoke(this, e);
            SelectedIndexChanged?.Invoke(this, e);
        }

        protected void Choose(object item) { SetValue(ValueOf(item), true); ShowValue(); }

        protected override void ShowValue()
        {
            var i = IndexOfValue(EditValue);
            var text = GetDisplayTextOf(i >= 0 ? ListItems()[i] : null, EditValue);
            if (Box.Text != text) Box.Text = text;
        }

        private string GetDisplayTextOf(object item, object value)
        {
            var text = item != null ? ItemText(item) : Properties.GetDisplayText(value);
            return base.GetDisplayText(value) is var shown && shown != Properties.GetDisplayText(value) ? shown : text;
        }

        public override string GetDisplayText(object value)
        {
            var i = IndexOfValue(value);
            return i >= 0 ? ItemText(ListItems()[i]) : base.GetDisplayText(value);
        }

        protected override Control CreatePopupControl()
        {
            var items = ListItems();
            var list = new ListBox { IntegralHeight = false, BorderStyle = System.Windows.Forms.BorderStyle.None };
            list.Font = Font;
            foreach (var it in items) list.Items.Add(ItemText(it));
            list.SelectedIndex = IndexOfValue(EditValue);
            list.Height = Math.Min(Math.Max(1, items.Count), 12) * list.ItemHeight + 4;
            void Pick() { if (list.SelectedIndex >= 0) Choose(items[list.SelectedIndex]); ClosePopup(); }
            list.MouseClick += (_, _) => Pick();
            list.KeyDown += (_, e) => { if (e.KeyCode == Keys.Enter) Pick(); else if (e.KeyCode == Keys.Escape) ClosePopup(); };
            return list;
        }
    }

    /// <summary>Combo of ImageComboBoxItem entries (description shown, Value as EditValue).</summary>
    public class ImageComboBoxEdit : ComboBoxEdit
    {
        protected override RepositoryItem CreateProperties() => new RepositoryItemImageComboBox();
        public new RepositoryItemImageComboBox Properties => (RepositoryItemImageComboBox)base.Properties;
        protected override IList<object> ListItems() => Properties.Items.Cast<object>().ToList();
        protected override object ValueOf(object item) => item is ImageComboBoxItem i ? i.Value : item;
        /// <summary>
        /// Only the description is listed in the popup and the item's image is never drawn. A real
        /// ImageComboBoxEdit shows the image beside the text.
        /// </summary>
        protected override string ItemText(object item) => item is ImageComboBoxItem i ? i.Description : Convert.ToString(item);
    }

    /// <summary>Image viewer; EditValue is an Image or the bytes of one.</summary>
    public class PictureEdit : BaseEdit
    {
        private readonly PictureBox _pic = new();
        public PictureEdit() { Host(_pic); }
        protected override RepositoryItem CreateProperties() => new RepositoryItemPictureEdit();
        public new RepositoryItemPictureEdit Properties => (RepositoryItemPictureEdit)base.Properties;
        public Image Image { get => _pic.Image; set => EditValue = value; }

        protected override void ApplyProperties()
        {
            // Squeeze maps to Zoom here, so a small image is enlarged to fill the box. A real
            // PictureEdit in Squeeze mode shows an image that fits at its own size and only
            // shrinks larger ones.
            _pic.SizeMode = Properties.SizeMode switch
            {
                PictureSizeMode.Stretch => PictureBoxSizeMode.StretchImage, PictureSizeMode.Zoom or PictureSizeMode.Squeeze => PictureBoxSizeMode.Zoom, _ => PictureBoxSizeMode.Normal,
            };
            if (Properties.Appearance.Options.UseBackColor) _pic.BackColor = Properties.Appearance.BackColor;
        }

        protected override void ShowValue()
        {
            _pic.Image = EditValue switch
            {
                Image i => i,
                byte[] { Length: > 0 } b => TryLoad(b),
                _ => null,
            };
        }

        private static Image TryLoad(byte[] bytes)
        {
            try { return Image.FromStream(new MemoryStream(bytes)); } catch { return null; }
        }
    }

    /// <summary>Radio buttons, one per item, in Properties.Columns columns; EditValue is the chosen item's Value.</summary>
    public class RadioGroup : BaseEdit
    {
        private readonly TableLayoutPanel _panel = new() { AutoScroll = true };
        public RadioGroup() { Host(_panel); Size = new Size(200, 60); }
        protected override RepositoryItem CreateProperties() => new RepositoryItemRadioGroup();
        public new RepositoryItemRadioGroup Properties => (RepositoryItemRadioGroup)base.Properties;
        /// <summary>
        /// This value is only stored and nothing reads it. In DevExpress it lets a layout control
        /// size the group to its items.
        /// </summary>
        public bool AutoSizeInLayoutControl { get; set; }

        public int SelectedIndex
        {
            get => Properties.Items.GetItemIndexByValue(EditValue);
            set => EditValue = value >= 0 && value < Properties.Items.Count ? Properties.Items[value].Value : null;
        }
        public event EventHandler SelectedIndexChanged;
        protected override void OnEditValueChanged(EventArgs e) { base.OnEditValueChanged(e); SelectedIndexChanged?.Invoke(this, e); }

        protected override void ApplyProperties()
        {
            _panel.SuspendLayout();
            _panel.Controls.Clear();
            var items = Properties.Items;
            var cols = Properties.Columns > 0 ? Properties.Columns : Math.Max(1, items.Count);
            _panel.ColumnCount = cols;
            _panel.ColumnStyles.Clear();
            for (var c = 0; c < cols; c++) _panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / cols));
            for (var i = 0; i < items.Count; i++)
            {
                var item = items[i];
                var rb = new RadioButton { Text = item.Description, AutoSize = true, Enabled = item.Enabled && !Properties.ReadOnly };
                rb.CheckedChanged += (_, _) => { if (!Updating && rb.Checked) SetValue(item.Value, true); };
                _panel.Controls.Add(rb, i % cols, i / cols);
            }
            _panel.ResumeLayout();
        }

        protected override void ShowValue()
        {
            var idx = SelectedIndex;
            for (var i = 0; i < _panel.Controls.Count; i++) ((RadioButton)_panel.Controls[i]).Checked = i == idx;
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public class RadioGroupItem
    {
        public RadioGroupItem() { }
        public RadioGroupItem(object value, string description) { Value = value; Description = description; }
        public object Value { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; } = true;
    }

    public class RadioGroupItemCollection : Collection<RadioGroupItem>
    {
        internal event EventHandler Changed;
        public void AddRange(RadioGroupItem[] items) { foreach (var i in items) Add(i); }
        public int GetItemIndexByValue(object value)
        {
            for (var i = 0; i < Count; i++) if (Equals(this[i].Value, value)) return i;
            return -1;
        }
        protected override void InsertItem(int index, RadioGroupItem item) { base.InsertItem(index, item); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(this, EventArgs.Empty); }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemRadioGroup : RepositoryItem
    {
        private int _columns;
        public RepositoryItemRadioGroup() { Items.Changed += (_, _) => OnPropertiesChanged(); }
        public RadioGroupItemCollection Items { get; } = new();
        public int Columns { get => _columns; set { _columns = value; OnPropertiesChanged(); } }
        public void AddEnum<T>() => AddEnum<T>(v => EnumText.Of(v));
        public void AddEnum<T>(Converter<T, string> displayText)
        {
            foreach (T v in Enum.GetValues(typeof(T))) Items.Add(new RadioGroupItem(v, displayText(v)));
        }
        protected override BaseEdit NewEditor() => new RadioGroup();
        public override string GetDisplayText(object value) => Items.FirstOrDefault(i => Equals(i.Value, value))?.Description ?? base.GetDisplayText(value);
    }
}
