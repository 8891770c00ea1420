// Stand-in for the XtraEditors plain controls: LabelControl, SimpleButton, PanelControl, GroupControl, SidePanel, SplitContainerControl, SplitterControl, progress bars, CheckedListBoxControl.
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }
    public enum ImageAlignToText { None, LeftCenter, LeftTop, RightCenter, TopCenter, BottomCenter }
    public enum SplitFixedPanel { None, Panel1, Panel2 }
    public enum SplitCollapsePanel { None, Panel1, Panel2 }
    public enum FindMode { Default, Always, FindClick }

    public class LabelControl : Label
    {
        private LabelAutoSizeMode _mode = LabelAutoSizeMode.Default;
        public LabelControl() { AutoSize = true; Font = AppearanceObject.DefaultFont; }
        /// <summary>
        /// Appearance is never applied to the label in this stub, unlike DevExpress, where its font
        /// and colors set how the label is drawn.
        /// </summary>
        public AppearanceObject Appearance { get; } = new();
        /// <summary>Vertical: the label keeps its width and grows in height to wrap its text.</summary>
        public new LabelAutoSizeMode AutoSizeMode
        {
            get => _mode;
            set { _mode = value; AutoSize = value is LabelAutoSizeMode.Default or LabelAutoSizeMode.Horizontal; FitHeight(); }
        }
        private void FitHeight()
        {
            if (_mode != LabelAutoSizeMode.Vertical || Width <= 0) return;
            var h = TextRenderer.MeasureText(Text ?? "", Font, new Size(Width, int.MaxValue), TextFormatFlags.WordBreak).Height + Padding.Vertical;
            if (h != Height) Height = h;
        }
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); FitHeight(); }
        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); FitHeight(); }
    }

    public class SimpleButtonImageOptions
    {
        private readonly Button _owner;
        internal SimpleButtonImageOptions(Button owner) { _owner = owner; }
        public Image Image { get => _owner.Image; set { _owner.Image = value; _owner.TextImageRelation = TextImageRelation.ImageBeforeText; } }
        /// <summary>
        /// ImageToTextAlignment is stored but ignored here, so the image always sits before the
        /// text, unlike DevExpress, where this setting places the image relative to the caption.
        /// </summary>
        public ImageAlignToText ImageToTextAlignment { get; set; }
    }

    public class SimpleButton : Button
    {
        private readonly ToolTip _tip = new();
        private string _toolTip;
        public SimpleButton() { ImageOptions = new SimpleButtonImageOptions(this); }
        public SimpleButtonImageOptions ImageOptions { get; }
        public new Image Image { get => ImageOptions.Image; set => ImageOptions.Image = value; }
        /// <summary>
        /// AutoWidthInLayoutControl and StyleController have no effect in this stub, while in
        /// DevExpress they size the button to its content in a layout control and apply shared
        /// style settings.
        /// </summary>
        public bool AutoWidthInLayoutControl { get; set; }
        public object StyleController { get; set; }
        public string ToolTip { get => _toolTip; set { _toolTip = value; _tip.SetToolTip(this, value); } }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        public PanelControl() { base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle; }
        private BorderStyles _border;
        public new BorderStyles BorderStyle
        {
            get => _border;
            set { _border = value; base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }
        /// <summary>
        /// Appearance is kept but never applied to the panel here, unlike DevExpress, where it sets
        /// the panel's colors and font.
        /// </summary>
        public AppearanceObject Appearance { get; } = new();
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A panel with a caption (GroupBox).</summary>
    public class GroupControl : GroupBox, ISupportInitialize
    {
        public AppearanceObject AppearanceCaption { get; } = new();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class SidePanel : Panel { }

    public class SplitGroupPanel : Panel, ISupportInitialize
    {
        /// <summary>
        /// MinSize is stored but never passed to the SplitContainer, so dragging is not held to it
        /// here, unlike DevExpress, which keeps the panel at least this size.
        /// </summary>
        public int MinSize { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Two panels with a movable splitter; Horizontal (default) puts them side by side.</summary>
    public class SplitContainerControl : Control, ISupportInitialize
    {
        private readonly SplitContainer _split = new() { Dock = DockStyle.Fill };
        private int _position = -1;
        private SplitCollapsePanel _collapsePanel;
        private bool _collapsed, _horizontal = true;

        public SplitContainerControl()
        {
            Panel1 = new SplitGroupPanel { Dock = DockStyle.Fill };
            Panel2 = new SplitGroupPanel { Dock = DockStyle.Fill };
            _split.Panel1.Controls.Add(Panel1);
            _split.Panel2.Controls.Add(Panel2);
            Controls.Add(_split);
            Size = new Size(400, 300);
        }

        public SplitGroupPanel Panel1 { get; }
        public SplitGroupPanel Panel2 { get; }
        public bool Horizontal
        {
            get => _horizontal;
            set { _horizontal = value; _split.Orientation = value ? Orientation.Vertical : Orientation.Horizontal; ApplyPosition(); }
        }
        public int SplitterPosition { get => _position >= 0 ? _position : _split.SplitterDistance; set { _position = value; ApplyPosition(); } }
        public SplitFixedPanel FixedPanel
        {
            get => (SplitFixedPanel)(int)_split.FixedPanel;
            set => _split.FixedPanel = (System.Windows.Forms.FixedPanel)(int)value;
        }
        public SplitCollapsePanel CollapsePanel { get => _collapsePanel; set { _collapsePanel = value; Collapsed = _collapsed; } }
        public bool Collapsed
        {
            get => _collapsed;
            set
            {
                _collapsed = value;
                _split.Panel1Collapsed = value && _collapsePanel == SplitCollapsePanel.Panel1;
                _split.Panel2Collapsed = value && _collapsePanel == SplitCollapsePanel.Panel2;
            }
        }

        private void ApplyPosition()
        {
            var size = _horizontal ? _split.Width : _split.Height;
            if (_position < 0 || size <= 0) return;
            var pos = FixedPanel == SplitFixedPanel.Panel2 ? size - _position : _position;
            try { _split.SplitterDistance = Math.Max(_split.Panel1MinSize, Math.Min(pos, size - _split.SplitterWidth - 1)); } catch (InvalidOperationException) { }
        }

        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); if (!IsHandleCreated) ApplyPosition(); }
        protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); ApplyPosition(); }
        public void BeginInit() { }
        public void EndInit() => ApplyPosition();
    }

    public class SplitterControl : Splitter
    {
        public int MinSize { get => MinExtra; set => MinExtra = value; }
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        public int Minimum { get; set; }
        public int Maximum { get; set; } = 100;
        public int Step { get; set; } = 10;
        /// <summary>
        /// ShowTitle is ignored and the display text is always empty in this stub, unlike
        /// DevExpress, where ShowTitle draws the progress as text on the bar.
        /// </summary>
        public bool ShowTitle { get; set; }
        public override string GetDisplayText(object value) => "";
    }

    public class RepositoryItemMarqueeProgressBar : RepositoryItem
    {
        public int MarqueeAnimationSpeed { get; set; } = 100;
    }

    /// <summary>Progress bar; Position is the value, PerformStep adds Properties.Step.</summary>
    public class ProgressBarControl : BaseEdit
    {
        private readonly ProgressBar _bar = new();
        public ProgressBarControl() { Host(_bar); base.EditValue = 0; }
        protected override RepositoryItem CreateProperties() => new RepositoryItemProgressBar();
        public new RepositoryItemProgressBar Properties => (RepositoryItemProgressBar)base.Properties;
        /// <summary>
        /// ShowProgressInTaskBar is only stored here, while in DevExpress it also shows the
        /// progress on the form's taskbar button.
        /// </summary>
        public bool ShowProgressInTaskBar { get; set; }
        public int Position { get => Convert.ToInt32(EditValue ?? 0); set => EditValue = value; }
        public void PerformStep() => Position = Math.Min(Properties.Maximum, Position + Properties.Step);
        protected override void ApplyProperties() { _bar.Minimum = Properties.Minimum; _bar.Maximum = Math.Max(Properties.Minimum, Properties.Maximum); _bar.Step = Properties.Step; }
        protected override void ShowValue() { ApplyProperties(); _bar.Value = Math.Max(_bar.Minimum, Math.Min(_bar.Maximum, Position)); }
    }

    /// <summary>Endless (marquee) progress bar; EditValue is the text shown under it.</summary>
    public class MarqueeProgressBarControl : BaseEdit
    {
        private readonly ProgressBar _bar = new() { Style = ProgressBarStyle.Marquee };
        public MarqueeProgressBarControl() { Host(_bar); }
        protected override RepositoryItem CreateProperties() => new RepositoryItemMarqueeProgressBar();
        public new RepositoryItemMarqueeProgressBar Properties => (RepositoryItemMarqueeProgressBar)base.Properties;
        protected override void ApplyProperties() => _bar.MarqueeAnimationSpeed = Properties.MarqueeAnimationSpeed;
    }

    public class ItemCheckEventArgs : EventArgs
    {
        public ItemCheckEventArgs(int index, CheckState state) { Index = index; State = state; }
        public int Index { get; }
        public CheckState State { get; }
    }
    public delegate void ItemCheckEventHandler(object sender, ItemCheckEventArgs e);

    /// <summary>A list of check boxes over CheckedListBox; Items hold value, description and check state.</summary>
    public class CheckedListBoxControl : Control
    {
        private readonly CheckedListBox _list = new() { Dock = DockStyle.Fill, IntegralHeight = false };
        private int _update;
        public CheckedListBoxControl()
        {
            Items = new CheckedListBoxItemCollection(this);
            Controls.Add(_list);
            _list.ItemCheck += (_, e) =>
            {
                if (_update > 0) return;
                Items[e.Index].SetState(e.NewValue);
                ItemCheck?.Invoke(this, new ItemCheckEventArgs(e.Index, e.NewValue));
            };
        }

        public CheckedListBoxItemCollection Items { get; }
        public int ItemCount => Items.Count;
        public bool CheckOnClick { get => _list.CheckOnClick; set => _list.CheckOnClick = value; }
        public bool ItemAutoHeight { get; set; }
        /// <summary>
        /// ItemAutoHeight, BorderStyle and Appearance are stored but not applied to the hosted
        /// CheckedListBox in this stub, unlike DevExpress, where they set item height, border and
        /// drawing.
        /// </summary>
        public BorderStyles BorderStyle { get; set; }
        public AppearanceObject Appearance { get; } = new();
        public event ItemCheckEventHandler ItemCheck;

        public void BeginUpdate() { _update++; _list.BeginUpdate(); }
        public void EndUpdate() { if (_update > 0) _update--; Refill(); _list.EndUpdate(); }
        public void CheckAll() => SetAll(CheckState.Checked);
        public void UnCheckAll() => SetAll(CheckState.Unchecked);
        private void SetAll(CheckState state) { for (var i = 0; i < Items.Count; i++) _list.SetItemCheckState(i, state); }

        internal void Refill()
        {
            if (_update > 0) return;
            _update++;
            try
            {
                _list.Items.Clear();
                foreach (var it in Items) _list.Items.Add(it.Description ?? Convert.ToString(it.Value), it.CheckState);
            }
            finally { _update--; }
        }
        internal void ShowState(CheckedListBoxItem item)
        {
            var i = Items.IndexOf(item);
            if (i >= 0 && i < _list.Items.Count && _list.GetItemCheckState(i) != item.CheckState) _list.SetItemCheckState(i, item.CheckState);
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public class CheckedListBoxItem
    {
        private CheckState _state;
        internal CheckedListBoxControl Owner;
        public CheckedListBoxItem() { }
        public CheckedListBoxItem(object value) : this(value, null) { }
        public CheckedListBoxItem(object value, string description) : this(value, description, CheckState.Unchecked) { }
        public CheckedListBoxItem(object value, string description, CheckState checkState) { Value = value; Description = description; _state = checkState; }
        public CheckedListBoxItem(object value, bool isChecked) : this(value, null, isChecked ? CheckState.Checked : CheckState.Unchecked) { }
        public object Value { get; set; }
        public string Description { get; set; }
        public CheckState CheckState { get => _state; set { _state = value; Owner?.ShowState(this); } }
        internal void SetState(CheckState s) => _state = s;
        public override string ToString() => Description ?? Convert.ToString(Value);
    }

    public class CheckedListBoxItemCollection : Collection<CheckedListBoxItem>
    {
        private readonly CheckedListBoxControl _owner;
        internal CheckedListBoxItemCollection(CheckedListBoxControl owner) { _owner = owner; }
        public CheckedListBoxItemCollection() { }
        public void AddRange(CheckedListBoxItem[] items) { foreach (var i in items) Add(i); }
        protected override void InsertItem(int index, CheckedListBoxItem item) { item.Owner = _owner; base.InsertItem(index, item); _owner?.Refill(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); _owner?.Refill(); }
        protected override void ClearItems() { base.ClearItems(); _owner?.Refill(); }
    }
}
