// Stand-in for XtraEditors.Repository / XtraEditors.Controls basics: editor settings objects (RepositoryItem*), editor buttons, event args and option enums.
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Glyph, Ellipsis, Combo, DropDown, Close, Clear, Search, Delete, OK, Plus, Minus }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum ShowDropDown { SingleClick, DoubleClick, Never }
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
    public enum PictureSizeMode { Clip, Stretch, Zoom, StretchHorizontal, StretchVertical, Squeeze }
    public enum EditValueChangedFiringMode { Default, Buffered }

    /// <summary>Carries the old and new value of an edit value change; Cancel (of Changing) keeps the old one.</summary>
    public class ChangingEventArgs : CancelEventArgs
    {
        public ChangingEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public object OldValue { get; }
        public object NewValue { get; set; }
    }
    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

    public class CustomDisplayTextEventArgs : EventArgs
    {
        public CustomDisplayTextEventArgs(object value, string displayText) { Value = value; DisplayText = displayText; }
        public object Value { get; }
        public string DisplayText { get; set; }
    }
    public delegate void CustomDisplayTextEventHandler(object sender, CustomDisplayTextEventArgs e);

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }
    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class EditorButtonImageOptions
    {
        public Image Image { get; set; }
    }

    /// <summary>A button shown at the right of a button editor; Click and the editor's ButtonClick/ButtonPressed fire when pressed.</summary>
    public class EditorButton
    {
        private bool _visible = true, _enabled = true;
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
            EditorButtonImageOptions imageOptions, KeyShortcut shortcut, SerializableAppearanceObject appearance,
            SerializableAppearanceObject appearanceHovered, SerializableAppearanceObject appearancePressed,
            SerializableAppearanceObject appearanceDisabled, string toolTip, object tag, object superTip, ToolTipAnchor toolTipAnchor)
        {
            Kind = kind; Caption = caption; Width = width; _enabled = enabled; _visible = visible; IsLeft = isLeft;
            ImageOptions = imageOptions ?? new(); Shortcut = shortcut; ToolTip = toolTip; Tag = tag;
        }
        internal bool IsDefault;
        internal event EventHandler Changed;
        public ButtonPredefines Kind { get; set; }
        public string Caption { get; set; }
        public int Width { get; set; } = -1;
        public bool IsLeft { get; set; }
        public EditorButtonImageOptions ImageOptions { get; set; } = new();
        public KeyShortcut Shortcut { get; set; }
        public string ToolTip { get; set; }
        public object Tag { get; set; }
        public bool Visible { get => _visible; set { _visible = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public bool Enabled { get => _enabled; set { _enabled = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public event EventHandler Click;
        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>The buttons of a button editor; the first added button replaces the editor's default one.</summary>
    public class EditorButtonCollection : Collection<EditorButton>
    {
        internal event EventHandler Changed;
        public void AddRange(EditorButton[] buttons) { foreach (var b in buttons) Add(b); }
        protected override void InsertItem(int index, EditorButton item)
        {
            if (!item.IsDefault && Count == 1 && this[0].IsDefault) { base.RemoveItem(0); index = 0; }
            base.InsertItem(Math.Min(index, Count), item);
            item.Changed += OnChanged;
            OnChanged(this, EventArgs.Empty);
        }
        protected override void RemoveItem(int index) { this[index].Changed -= OnChanged; base.RemoveItem(index); OnChanged(this, EventArgs.Empty); }
        protected override void ClearItems() { foreach (var b in this) b.Changed -= OnChanged; base.ClearItems(); OnChanged(this, EventArgs.Empty); }
        private void OnChanged(object s, EventArgs e) => Changed?.Invoke(this, e);
    }

    public class MaskProperties
    {
        public string EditMask { get; set; }
        public bool UseMaskAsDisplayFormat { get; set; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Settings and events of an editor; an editor raises the item's events with itself as sender. CreateEditor gives an editor working with these settings (used in-place by grids).</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        private bool _readOnly;
        private int _lock;
        internal event EventHandler PropertiesChanged;
        public string Name { get; set; }
        public bool ReadOnly { get => _readOnly; set { _readOnly = value; OnPropertiesChanged(); } }
        public bool AllowMouseWheel { get; set; } = true;
        public bool AllowFocused { get; set; } = true;
        public bool AutoHeight { get; set; } = true;
        public string NullText { get; set; }
        public BorderStyles BorderStyle { get; set; }
        public AppearanceObject Appearance { get; } = new();
        public EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }
        public int EditValueChangedDelay { get; set; }
        /// <summary>Display format of values (from [DisplayFormat] or a mask); used for the display text.</summary>
        internal string FormatString { get; set; }

        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;
        public event CustomDisplayTextEventHandler CustomDisplayText;

        internal void RaiseEditValueChanged(object editor, EventArgs e) => EditValueChanged?.Invoke(editor, e);
        internal void RaiseEditValueChanging(object editor, ChangingEventArgs e) => EditValueChanging?.Invoke(editor, e);

        /// <summary>The text shown for a value: formatted, then offered to CustomDisplayText handlers.</summary>
        public virtual string GetDisplayText(object value)
        {
            string text;
            if (value == null || value is DBNull) text = "";
            else if (!string.IsNullOrEmpty(FormatString) && value is IFormattable f) text = f.ToString(FormatString, null);
            else text = Convert.ToString(value);
            if (CustomDisplayText == null) return text;
            var args = new CustomDisplayTextEventArgs(value, text);
            CustomDisplayText(this, args);
            return args.DisplayText;
        }

        /// <summary>A new editor that works with this item as its Properties.</summary>
        public BaseEdit CreateEditor()
        {
            var edit = NewEditor();
            edit.SetProperties(this);
            return edit;
        }
        protected virtual BaseEdit NewEditor() => new TextEdit();

        public void BeginInit() => _lock++;
        public void EndInit() { if (_lock > 0) _lock--; OnPropertiesChanged(); }
        public void BeginUpdate() => BeginInit();
        public void EndUpdate() => EndInit();
        protected internal void OnPropertiesChanged() { if (_lock == 0) PropertiesChanged?.Invoke(this, EventArgs.Empty); }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public MaskProperties Mask { get; } = new();
        public int MaxLength { get; set; }
        public char PasswordChar { get; set; }
        public bool UseSystemPasswordChar { get; set; }
        public string EditMask { get => Mask.EditMask; set => Mask.EditMask = value; }
        protected override BaseEdit NewEditor() => new TextEdit();
        public override string GetDisplayText(object value)
        {
            if (string.IsNullOrEmpty(FormatString) && Mask.UseMaskAsDisplayFormat) FormatString = Mask.EditMask;
            return base.GetDisplayText(value);
        }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit()
        {
            Buttons.Changed += (_, _) => OnPropertiesChanged();
            var def = DefaultButton();
            if (def != null) { def.IsDefault = true; Buttons.Add(def); }
        }
        protected virtual EditorButton DefaultButton() => new(ButtonPredefines.Ellipsis);
        public EditorButtonCollection Buttons { get; } = new();
        private TextEditStyles _style;
        public TextEditStyles TextEditStyle { get => _style; set { _style = value; OnPropertiesChanged(); } }
        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;
        internal void RaiseButton(object editor, EditorButton b)
        {
            var e = new ButtonPressedEventArgs(b);
            ButtonPressed?.Invoke(editor, e);
            b.RaiseClick();
            ButtonClick?.Invoke(editor, e);
        }
        protected override BaseEdit NewEditor() => new ButtonEdit();
    }

    /// <summary>Settings of a drop-down editor (combo button opens a popup).</summary>
    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        protected override EditorButton DefaultButton() => new(ButtonPredefines.Combo);
        public ShowDropDown ShowDropDown { get; set; }
        public Size PopupFormMinSize { get; set; }
        public event CancelEventHandler QueryPopUp;
        public event EventHandler BeforePopup;
        internal bool RaiseQueryPopUp(object editor)
        {
            var e = new CancelEventArgs();
            QueryPopUp?.Invoke(editor, e);
            if (!e.Cancel) BeforePopup?.Invoke(editor, EventArgs.Empty);
            return !e.Cancel;
        }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        public int LinesCount { get; set; }
        public bool WordWrap { get; set; } = true;
        public ScrollBars ScrollBars { get; set; } = ScrollBars.Vertical;
        protected override BaseEdit NewEditor() => new MemoEdit();
    }

    public class RepositoryItemDateEdit : RepositoryItemPopupBase
    {
        public DefaultBoolean AllowNullInput { get; set; }
        /// <summary>The date shown as empty (null: none but null itself).</summary>
        public object NullDate { get; set; }
        public RepositoryItemButtonEdit CalendarTimeProperties { get; } = new RepositoryItemButtonEdit();
        public DefaultBoolean VistaDisplayMode { get; set; }
        public DefaultBoolean VistaEditTime { get; set; }
        protected override BaseEdit NewEditor() => new DateEdit();
        public override string GetDisplayText(object value)
        {
            if (value is DateTime d && NullDate is DateTime nd && d == nd) value = null;
            if (value is DateTime && string.IsNullOrEmpty(Mask.EditMask) && string.IsNullOrEmpty(FormatString)) FormatString = "d";
            return base.GetDisplayText(value);
        }
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        protected override EditorButton DefaultButton() => null;
        public bool IsFloatValue { get; set; } = true;
        public decimal Increment { get; set; } = 1;
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public DefaultBoolean AllowNullInput { get; set; }
        protected override BaseEdit NewEditor() => new SpinEdit();
        public override string GetDisplayText(object value)
        {
            if (string.IsNullOrEmpty(FormatString) && !string.IsNullOrEmpty(Mask.EditMask)) FormatString = Mask.EditMask;
            return base.GetDisplayText(value);
        }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public string Caption { get; set; }
        protected override BaseEdit NewEditor() => new CheckEdit();
        public override string GetDisplayText(object value) => value is true ? "✓" : "";
    }

    public class ComboBoxItemCollection : Collection<object>
    {
        internal event EventHandler Changed;
        public void AddRange(object[] items) { foreach (var i in items) Add(i); }
        protected override void InsertItem(int index, object item) { base.InsertItem(index, item); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(this, EventArgs.Empty); }
    }

    public class CustomItemDisplayTextEventArgs : EventArgs
    {
        public CustomItemDisplayTextEventArgs(object item, object value, string text) { Item = item; Value = value; DisplayText = text; }
        public object Item { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
    }

    public class RepositoryItemComboBox : RepositoryItemPopupBase
    {
        public RepositoryItemComboBox() { Items.Changed += (_, _) => OnPropertiesChanged(); }
        public ComboBoxItemCollection Items { get; } = new();
        public event EventHandler<CustomItemDisplayTextEventArgs> CustomItemDisplayText;
        internal string GetItemText(object item)
        {
            var text = base.GetDisplayText(item);
            if (CustomItemDisplayText == null) return text;
            var e = new CustomItemDisplayTextEventArgs(item, item, text);
            CustomItemDisplayText(this, e);
            return e.DisplayText;
        }
        protected override BaseEdit NewEditor() => new ComboBoxEdit();
    }

    public class RepositoryItemImageComboBox : RepositoryItemComboBox
    {
        public new ImageComboBoxItemCollection Items { get; } = new();
        public RepositoryItemImageComboBox() { Items.Changed += (_, _) => OnPropertiesChanged(); }
        protected override BaseEdit NewEditor() => new ImageComboBoxEdit();
        public override string GetDisplayText(object value)
        {
            var item = Items.FirstOrDefault(i => Equals(i.Value, value));
            return item != null ? item.Description : base.GetDisplayText(value);
        }
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        public PictureSizeMode SizeMode { get; set; }
        public bool ShowMenu { get; set; } = true;
        public SvgImageColorizationMode SvgImageColorizationMode { get; set; }
        protected override BaseEdit NewEditor() => new PictureEdit();
        public override string GetDisplayText(object value) => "";
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public class ImageComboBoxItem
    {
        public ImageComboBoxItem() { }
        public ImageComboBoxItem(object value) : this(Convert.ToString(value), value) { }
        public ImageComboBoxItem(string description, object value) : this(description, value, -1) { }
        public ImageComboBoxItem(string description, object value, int imageIndex) { Description = description; Value = value; ImageIndex = imageIndex; }
        public string Description { get; set; }
        public object Value { get; set; }
        public int ImageIndex { get; set; }
        public override string ToString() => Description;
    }

    public class ImageComboBoxItemCollection : Collection<ImageComboBoxItem>
    {
        internal event EventHandler Changed;
        public void AddRange(ImageComboBoxItem[] items) { foreach (var i in items) Add(i); }
        /// <summary>One item per value of the enum, described by its [Display]/[Description] name.</summary>
        public void AddEnum(Type enumType)
        {
            foreach (var v in Enum.GetValues(enumType)) Add(new ImageComboBoxItem(EnumText.Of(v), v));
        }
        protected override void InsertItem(int index, ImageComboBoxItem item) { base.InsertItem(index, item); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(this, EventArgs.Empty); }
    }

    internal static class EnumText
    {
        public static string Of(object value)
        {
            var f = value.GetType().GetField(value.ToString());
            if (f == null) return value.ToString();
            var d = (System.ComponentModel.DataAnnotations.DisplayAttribute)Attribute.GetCustomAttribute(f, typeof(System.ComponentModel.DataAnnotations.DisplayAttribute));
            var name = d?.GetName();
            if (!string.IsNullOrEmpty(name)) return name;
            var desc = (DescriptionAttribute)Attribute.GetCustomAttribute(f, typeof(DescriptionAttribute));
            return desc?.Description ?? value.ToString();
        }
    }
}
