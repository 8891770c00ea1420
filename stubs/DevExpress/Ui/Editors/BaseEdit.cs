// Stand-in for XtraEditors BaseEdit/TextEdit/ButtonEdit/PopupBaseEdit/MemoEdit: a Control hosting a WinForms editor, with a bindable EditValue.
using System.ComponentModel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>Base of the editors: EditValue (bindable through DataBindings, EditValueChanged raised on every change),
    /// EditValueChanging before a user change, Properties holding the settings and events.</summary>
    public class BaseEdit : Control
    {
        private RepositoryItem _properties;
        private object _value;
        private System.Windows.Forms.Timer _buffer;
        private ChangingEventArgs _pending;
        protected bool Updating;

        public BaseEdit()
        {
            SetStyle(ControlStyles.Selectable, false);
            Size = new Size(100, 20);
            DataBindings.CollectionChanged += OnBindingsChanged;
        }

        private readonly Dictionary<Binding, PropertyChangedEventHandler> _sourceHooks = new();

        /// <summary>A binding to a plain object follows its INotifyPropertyChanged, so a value set in code shows in the editor.</summary>
        private void OnBindingsChanged(object sender, CollectionChangeEventArgs e)
        {
            if (e.Action == CollectionChangeAction.Add && e.Element is Binding added) added.Parse += ToPropertyType;
            foreach (var pair in _sourceHooks.Where(p => !DataBindings.Cast<Binding>().Contains(p.Key)).ToList())
            {
                ((INotifyPropertyChanged)pair.Key.DataSource).PropertyChanged -= pair.Value;
                _sourceHooks.Remove(pair.Key);
            }
            foreach (Binding b in DataBindings)
            {
                if (_sourceHooks.ContainsKey(b) || b.DataSource is not INotifyPropertyChanged npc || b.DataSource is System.Collections.IList || b.DataSource is BindingSource) continue;
                var binding = b;
                PropertyChangedEventHandler h = (_, a) =>
                {
                    if (string.IsNullOrEmpty(a.PropertyName) || a.PropertyName == binding.BindingMemberInfo.BindingField)
                        if (!IsDisposed) binding.ReadValue();
                };
                npc.PropertyChanged += h;
                _sourceHooks[b] = h;
            }
        }

        /// <summary>The source property gets the value in its own type: an empty editor gives a reference or Nullable property null
        /// (Mono's Binding would hand it DBNull, which it cannot take), and a number (a SpinEdit's decimal) becomes the property's
        /// number type (Mono's Binding cannot put a decimal into an int?).</summary>
        private static void ToPropertyType(object sender, ConvertEventArgs e)
        {
            var type = Nullable.GetUnderlyingType(e.DesiredType) ?? e.DesiredType;
            if (e.Value is DBNull && (!e.DesiredType.IsValueType || type != e.DesiredType)) e.Value = null;
            else if (e.Value is decimal d && type != typeof(decimal) && type.IsPrimitive) e.Value = Convert.ChangeType(d, type);
        }

        protected virtual RepositoryItem CreateProperties() => new RepositoryItem();

        [Browsable(false)]
        public RepositoryItem Properties => _properties ?? SetProperties(CreateProperties());

        internal RepositoryItem SetProperties(RepositoryItem item)
        {
            if (_properties != null) _properties.PropertiesChanged -= OnPropertiesChanged;
            _properties = item;
            item.PropertiesChanged += OnPropertiesChanged;
            OnPropertiesChanged(item, EventArgs.Empty);
            return item;
        }

        private void OnPropertiesChanged(object sender, EventArgs e)
        {
            Updating = true;
            try { ApplyProperties(); ShowValue(); }
            finally { Updating = false; }
        }

        /// <summary>Puts the settings on the hosted control.</summary>
        protected virtual void ApplyProperties() { }
        /// <summary>Shows the current EditValue in the hosted control.</summary>
        protected virtual void ShowValue() { }

        public object MenuManager { get; set; }
        public object StyleController { get; set; }
        public string ToolTip { get; set; }
        public bool ReadOnly { get => Properties.ReadOnly; set => Properties.ReadOnly = value; }

        [Bindable(true)]
        public virtual object EditValue
        {
            get => _value;
            set => SetValue(value, false);
        }

        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;
        private CustomDisplayTextEventHandler _customDisplayText;
        /// <summary>The shown text is kept in the hosted control, so a handler added after the value is set shows it again.</summary>
        public event CustomDisplayTextEventHandler CustomDisplayText
        {
            add { _customDisplayText += value; ShowValueSafe(); }
            remove => _customDisplayText -= value;
        }

        /// <summary>Changes the value; a user change may be refused by EditValueChanging. Raises EditValueChanged with a ChangingEventArgs.</summary>
        protected internal bool SetValue(object value, bool byUser)
        {
            if (value is DBNull) value = null;
            var old = _value;
            if (Equals(old, value)) return true;
            var args = new ChangingEventArgs(old, value);
            if (byUser)
            {
                EditValueChanging?.Invoke(this, args);
                Properties.RaiseEditValueChanging(this, args);
                if (args.Cancel) { ShowValueSafe(); return false; }
                value = args.NewValue;
            }
            _value = value;
            if (!byUser) ShowValueSafe();
            if (byUser && Properties.EditValueChangedFiringMode == EditValueChangedFiringMode.Buffered && Properties.EditValueChangedDelay > 0)
            {
                _pending = new ChangingEventArgs(_pending?.OldValue ?? old, value);
                _buffer ??= new System.Windows.Forms.Timer();
                _buffer.Stop();
                _buffer.Interval = Properties.EditValueChangedDelay;
                _buffer.Tick -= FlushBuffer;
                _buffer.Tick += FlushBuffer;
                _buffer.Start();
            }
            else OnEditValueChanged(args);
            return true;
        }

        private void FlushBuffer(object s, EventArgs e)
        {
            _buffer.Stop();
            var a = _pending; _pending = null;
            if (a != null) OnEditValueChanged(new ChangingEventArgs(a.OldValue, _value));
        }

        /// <summary>Raises a buffered change now (the value is about to be read).</summary>
        public virtual bool DoValidate() { if (_pending != null) FlushBuffer(this, EventArgs.Empty); return true; }

        protected virtual void OnEditValueChanged(EventArgs e)
        {
            EditValueChanged?.Invoke(this, e);
            Properties.RaiseEditValueChanged(this, e);
        }

        private void ShowValueSafe()
        {
            var was = Updating; Updating = true;
            try { ShowValue(); } finally { Updating = was; }
        }

        /// <summary>The text for the current value, after CustomDisplayText handlers of the editor.</summary>
        public virtual string GetDisplayText(object value)
        {
            var text = Properties.GetDisplayText(value);
            if (_customDisplayText == null) return text;
            var e = new CustomDisplayTextEventArgs(value, text);
            _customDisplayText(this, e);
            return e.DisplayText;
        }

        public override string Text { get => GetDisplayText(EditValue); set => EditValue = value; }

        /// <summary>Hooks a hosted control so that keys, mouse and focus reach the editor's own events.</summary>
        protected void Host(Control inner)
        {
            inner.Dock = DockStyle.Fill;
            inner.KeyDown += (_, e) => OnKeyDown(e);
            inner.KeyUp += (_, e) => OnKeyUp(e);
            inner.KeyPress += (_, e) => OnKeyPress(e);
            inner.Click += (_, e) => OnClick(e);
            inner.DoubleClick += (_, e) => OnDoubleClick(e);
            inner.MouseUp += (_, e) => OnMouseUp(e);
            inner.MouseDown += (_, e) => OnMouseDown(e);
            inner.Enter += (_, e) => OnEnter(e);
            inner.Leave += (_, e) => OnLeave(e);
            inner.Validated += (_, e) => OnValidated(e);
            inner.MouseWheel += (_, e) => { if (!Properties.AllowMouseWheel && e is HandledMouseEventArgs h) h.Handled = true; };
            Controls.Add(inner);
        }

        /// <summary>Settings given after creation (plain properties) take effect when the editor is shown.</summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            OnPropertiesChanged(Properties, EventArgs.Empty);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (Controls.Count > 0) Controls[0].Focus();
        }

        protected override void OnContextMenuStripChanged(EventArgs e)
        {
            base.OnContextMenuStripChanged(e);
            foreach (Control c in Controls) c.ContextMenuStrip = ContextMenuStrip;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _buffer?.Dispose();
                if (_properties != null) _properties.PropertiesChanged -= OnPropertiesChanged;
                foreach (var pair in _sourceHooks) ((INotifyPropertyChanged)pair.Key.DataSource).PropertyChanged -= pair.Value;
                _sourceHooks.Clear();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>Single-line text editor over a TextBox; EditValue follows the typed text.</summary>
    public class TextEdit : BaseEdit
    {
        protected readonly TextBox Box = new() { BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle };

        public TextEdit()
        {
            Box.TextChanged += (_, _) => { if (!Updating && !Box.ReadOnly) OnTextTyped(Box.Text); };
            Host(Box);
        }

        protected override RepositoryItem CreateProperties() => new RepositoryItemTextEdit();
        public new RepositoryItemTextEdit Properties => (RepositoryItemTextEdit)base.Properties;

        /// <summary>What typing does to the value (a text editor takes the text).</summary>
        protected virtual void OnTextTyped(string text) => SetValue(text, true);

        protected override void ApplyProperties()
        {
            Box.ReadOnly = Properties.ReadOnly || IsTextLocked;
            Box.MaxLength = Properties.MaxLength > 0 ? Properties.MaxLength : 32767;
            Box.UseSystemPasswordChar = Properties.UseSystemPasswordChar;
            if (Properties.PasswordChar != '\0') Box.PasswordChar = Properties.PasswordChar;
            Properties.Appearance.ApplyTo(Box);
        }

        protected virtual bool IsTextLocked => false;

        protected override void ShowValue()
        {
            var text = EditValue is string s ? s : GetDisplayText(EditValue);
            if (Box.Text != text) Box.Text = text;
        }

        public override string Text { get => Box.Text; set => EditValue = value; }
        public void SelectAll() => Box.SelectAll();
    }

    /// <summary>Text editor with buttons at the right (Properties.Buttons); pressing one raises ButtonPressed/ButtonClick.</summary>
    public class ButtonEdit : TextEdit
    {
        private readonly FlowLayoutPanel _buttons = new() { Dock = DockStyle.Right, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Margin = Padding.Empty, Padding = Padding.Empty };
        private readonly ToolTip _tips = new();

        public ButtonEdit() { Controls.Add(_buttons); }

        protected override RepositoryItem CreateProperties() => new RepositoryItemButtonEdit();
        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;

        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;

        protected override bool IsTextLocked => Properties.TextEditStyle != TextEditStyles.Standard;

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            Box.Visible = Properties.TextEditStyle != TextEditStyles.HideTextEditor;
            foreach (var old in _buttons.Controls.Cast<Control>().ToList()) old.Dispose();
            foreach (var b in Properties.Buttons.Where(x => x.Visible))
            {
                var arrow = b.Kind is ButtonPredefines.Combo or ButtonPredefines.DropDown && b.ImageOptions?.Image == null && string.IsNullOrEmpty(b.Caption);
                var btn = new Button
                {
                    Text = b.Caption is { Length: > 0 } c ? c : b.ImageOptions?.Image != null || arrow ? "" : Glyph(b.Kind),
                    Image = arrow ? Arrow : b.ImageOptions?.Image, Enabled = b.Enabled && Enabled, Margin = Padding.Empty, Padding = Padding.Empty,
                    Width = b.Width > 0 ? b.Width : 22, Height = 20, TabStop = false,
                };
                if (!string.IsNullOrEmpty(b.ToolTip)) _tips.SetToolTip(btn, b.ToolTip);
                var button = b;
                btn.Click += (_, _) => PerformClick(button);
                _buttons.Controls.Add(btn);
            }
        }

        private static string Glyph(ButtonPredefines kind) => kind switch
        {
            ButtonPredefines.Ellipsis => "...", ButtonPredefines.Close or ButtonPredefines.Delete or ButtonPredefines.Clear => "x",
            ButtonPredefines.Plus => "+", ButtonPredefines.Minus => "-", ButtonPredefines.Search => "?", ButtonPredefines.OK => "OK", _ => "",
        };

        private static Bitmap _arrow;
        /// <summary>A small down arrow for drop-down buttons.</summary>
        private static Bitmap Arrow
        {
            get
            {
                if (_arrow != null) return _arrow;
                var bmp = new Bitmap(9, 5);
                using (var g = Graphics.FromImage(bmp)) g.FillPolygon(Brushes.Black, new[] { new Point(0, 0), new Point(8, 0), new Point(4, 4) });
                return _arrow = bmp;
            }
        }

        /// <summary>Presses the button: ButtonPressed, the button's Click, then ButtonClick.</summary>
        public virtual void PerformClick(EditorButton button)
        {
            if (button == null || !button.Enabled) return;
            var e = new ButtonPressedEventArgs(button);
            ButtonPressed?.Invoke(this, e);
            Properties.RaiseButton(this, button);
            ButtonClick?.Invoke(this, e);
        }

        protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); ApplyProperties(); }
    }

    /// <summary>Button editor whose combo button (or a click, per ShowDropDown) opens a popup control under it.</summary>
    public class PopupBaseEdit : ButtonEdit
    {
        private ToolStripDropDown _drop;
        private static readonly System.Reflection.PropertyInfo KeyboardActive =
            typeof(ToolStrip).GetProperty("KeyboardActive", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        public PopupBaseEdit()
        {
            Box.Click += (_, _) => { if (IsTextLocked && Properties.ShowDropDown == ShowDropDown.SingleClick) ShowPopup(); };
            Box.DoubleClick += (_, _) => { if (IsTextLocked && Properties.ShowDropDown == ShowDropDown.DoubleClick) ShowPopup(); };
            Box.KeyDown += (_, e) => { if (e.Alt && e.KeyCode == Keys.Down || e.KeyCode == Keys.F4) ShowPopup(); };
        }

        protected override RepositoryItem CreateProperties() => new RepositoryItemPopupBase();
        public new RepositoryItemPopupBase Properties => (RepositoryItemPopupBase)base.Properties;

        public event EventHandler Popup;
        public event EventHandler Closed;
        public bool IsPopupOpen => _drop is { Visible: true };

        public override void PerformClick(EditorButton button)
        {
            if (button is { Kind: ButtonPredefines.Combo or ButtonPredefines.DropDown, Enabled: true }) ShowPopup();
            base.PerformClick(button);
        }

        /// <summary>The control shown in the popup (null: no popup).</summary>
        protected virtual Control CreatePopupControl() => null;

        public virtual void ShowPopup()
        {
            if (Properties.ReadOnly || IsPopupOpen || !Properties.RaiseQueryPopUp(this)) return;
            var content = CreatePopupControl();
            if (content == null) return;
            var min = Properties.PopupFormMinSize;
            content.Size = new Size(Math.Max(content.Width, Math.Max(Width, min.Width)), Math.Max(content.Height, min.Height));
            _drop = new PopupDropDown { AutoClose = true, Padding = Padding.Empty };
            _drop.Items.Add(new ToolStripControlHost(content) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = content.Size });
            var drop = _drop;
            // Disposed on the UI thread once closed: Mono's control host would otherwise dispose the content from the finalizer.
            drop.Closed += (_, _) =>
            {
                // Mono keeps a drop-down closed by Close() as the keyboard capture, and once it is disposed every key press throws.
                KeyboardActive?.SetValue(drop, false);
                Closed?.Invoke(this, EventArgs.Empty);
                if (IsHandleCreated) BeginInvoke(new Action(drop.Dispose)); else drop.Dispose();
            };
            _drop.Show(this, new Point(0, Height));
            Popup?.Invoke(this, EventArgs.Empty);
            content.Focus();
        }

        public virtual void ClosePopup() { _drop?.Close(); }

        /// <summary>Mono's drop-down takes the arrow keys and Return for its own items: here they reach the control it shows, when that has the focus.</summary>
        private sealed class PopupDropDown : ToolStripDropDown
        {
            protected override bool ProcessDialogKey(Keys keyData)
            {
                if ((keyData & Keys.KeyCode) is Keys.Up or Keys.Down or Keys.Enter && Items[0] is ToolStripControlHost { Control.ContainsFocus: true }) return false;
                return base.ProcessDialogKey(keyData);
            }
        }
    }

    /// <summary>Multi-line text editor.</summary>
    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            Box.Multiline = true;
            Box.AcceptsReturn = true;
            Size = new Size(100, 96);
        }
        protected override RepositoryItem CreateProperties() => new RepositoryItemMemoEdit();
        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            Box.WordWrap = Properties.WordWrap;
            Box.ScrollBars = Properties.ScrollBars;
            if (Properties.LinesCount > 0) Height = Math.Max(Height, Properties.LinesCount * Font.Height + 8);
        }
    }
}
