// Stand-in for XtraLayout (LayoutControl, groups, items, tabbed groups, table mode): a container that places each item's control with its caption, row by row.
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout.Utils
{
    public enum InsertType { Left, Right, Top, Bottom }
    public enum MoveType { Inside, Outside }
    public enum LayoutMode { Regular, Flow, Table }
    public enum LayoutVisibility { Always, Never, OnlyInCustomization, OnlyInRuntime }

    public class Padding
    {
        public Padding(int all) : this(all, all, all, all) { }
        public Padding(int left, int right, int top, int bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
        public int Left { get; set; }
        public int Right { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }
    }
}

namespace DevExpress.XtraLayout.Helpers { }

namespace DevExpress.XtraLayout
{
    public enum SizeConstraintsType { Default, SupportHorzAlignment, Custom }
    public enum TextAlignModeItem { UseParentOptions, AutoSize, CustomSize }

    public class OptionsTableLayoutItem
    {
        private readonly BaseLayoutItem _owner;
        private int _row, _col, _rowSpan = 1, _colSpan = 1;
        internal OptionsTableLayoutItem(BaseLayoutItem owner) { _owner = owner; }
        public int RowIndex { get => _row; set { _row = value; _owner.Changed(); } }
        public int ColumnIndex { get => _col; set { _col = value; _owner.Changed(); } }
        public int RowSpan { get => _rowSpan; set { _rowSpan = Math.Max(1, value); _owner.Changed(); } }
        public int ColumnSpan { get => _colSpan; set { _colSpan = Math.Max(1, value); _owner.Changed(); } }
    }

    public class ColumnDefinition
    {
        public ColumnDefinition() { }
        public ColumnDefinition(LayoutControlGroup owner, double width, SizeType sizeType) { Width = width; SizeType = sizeType; }
        public double Width { get; set; } = 50;
        public SizeType SizeType { get; set; } = SizeType.Percent;
    }

    public class RowDefinition
    {
        public RowDefinition() { }
        public RowDefinition(LayoutControlGroup owner, double height, SizeType sizeType) { Height = height; SizeType = sizeType; }
        public double Height { get; set; } = 26;
        public SizeType SizeType { get; set; } = SizeType.AutoSize;
    }

    public class OptionsTableLayoutGroup
    {
        public List<ColumnDefinition> ColumnDefinitions { get; } = new();
        public List<RowDefinition> RowDefinitions { get; } = new();
    }

    public class LayoutOptionsView
    {
        private readonly LayoutControl _owner;
        private DefaultBoolean _readOnly;
        internal LayoutOptionsView(LayoutControl owner) { _owner = owner; }
        /// <summary>True makes every editor of the layout read-only; back from True, each editor takes back its own setting.</summary>
        public DefaultBoolean IsReadOnly { get => _readOnly; set { _readOnly = value; _owner.ApplyReadOnly(); } }
        public bool UseDefaultDragAndDropRendering { get; set; }
    }

    /// <summary>Base of layout items: caption, visibility, designer location/size and the group it is in.</summary>
    public abstract class BaseLayoutItem : Component
    {
        private string _text;
        private bool _textVisible = true;
        private LayoutVisibility _visibility;
        private Size _size;
        internal double RowKey, ColKey;
        internal bool Placed;
        internal Rectangle Bounds;

        protected BaseLayoutItem() { OptionsTableLayoutItem = new OptionsTableLayoutItem(this); }

        public string Name { get; set; }
        public virtual string Text { get => _text; set { _text = value; Changed(); } }
        public bool TextVisible { get => _textVisible; set { _textVisible = value; Changed(); } }
        public LayoutVisibility Visibility { get => _visibility; set { _visibility = value; Changed(); } }
        /// <summary>
        /// Only Top changes anything in this stub: every other location puts the caption on the
        /// left, while XtraLayout also places it to the right of or below the control.
        /// </summary>
        public Locations TextLocation { get; set; }
        public Size TextSize { get; set; }
        public TextAlignModeItem TextAlignMode { get; set; }
        public int TextToControlDistance { get; set; } = 5;
        public bool AllowHotTrack { get; set; }
        public Point Location
        {
            get => Bounds.Location;
            set { Bounds.Location = value; RowKey = value.Y; ColKey = value.X; Placed = true; Changed(); }
        }
        /// <summary>The size given by the designer or code (0: as the content needs).</summary>
        public Size Size { get => _size; set { _size = value; Changed(); } }
        public int Width { get => _size.Width > 0 ? _size.Width : Bounds.Width; set { _size.Width = value; Changed(); } }
        public int Height { get => _size.Height > 0 ? _size.Height : Bounds.Height; set { _size.Height = value; Changed(); } }
        public int X => Bounds.X;
        public int Y => Bounds.Y;
        /// <summary>
        /// In this stub, MinSize and MaxSize are read-only, with width 0 and the height of the row
        /// last placed; XtraLayout lets code set an item's minimum and maximum size.
        /// </summary>
        public Size MinSize => new(0, MeasuredHeight);
        public Size MaxSize => new(0, MeasuredHeight);
        internal int MeasuredHeight;
        public LayoutControlGroup Parent { get; internal set; }
        public virtual bool IsGroup => false;
        public bool IsInTabbedGroup => Parent is { ParentTabbedGroup: not null } || this is LayoutControlGroup { ParentTabbedGroup: not null };
        public OptionsTableLayoutItem OptionsTableLayoutItem { get; }
        /// <summary>
        /// ContentHorzAlignment is ignored here, and ContentVertAlignment has an effect only for
        /// Center; XtraLayout aligns the content by both settings.
        /// </summary>
        public VertAlignment ContentVertAlignment { get; set; }
        public HorzAlignment ContentHorzAlignment { get; set; }
        internal LayoutControl Owner => Parent?.Owner ?? (this as LayoutControlGroup)?.OwnerControl ?? (this as LayoutControlGroup)?.ParentTabbedGroup?.Owner;
        /// <summary>
        /// Only Never hides an item in this stub, so OnlyInCustomization items show at runtime;
        /// XtraLayout hides those outside customization mode.
        /// </summary>
        internal bool Shown => _visibility != LayoutVisibility.Never;

        /// <summary>Places this item before/after another in that item's row (Left/Right) or in a row above/below (Top/Bottom).</summary>
        public void Move(BaseLayoutItem target, InsertType type) => Move(target, type, MoveType.Inside);
        /// <summary>
        /// moveType is ignored, and the item always joins the target's own group; in XtraLayout,
        /// Outside puts it beside a target group instead of inside it.
        /// </summary>
        public void Move(BaseLayoutItem target, InsertType type, MoveType moveType)
        {
            if (target == null) return;
            var group = target.Parent ?? Parent;
            if (group != null && Parent != group) { Parent?.Items.Remove(this); group.Items.Add(this); }
            switch (type)
            {
                case InsertType.Left: RowKey = target.RowKey; ColKey = target.ColKey - 0.001; break;
                case InsertType.Right: RowKey = target.RowKey; ColKey = target.ColKey + 0.001; break;
                case InsertType.Top: RowKey = target.RowKey - 0.001; ColKey = target.ColKey; break;
                default: RowKey = target.RowKey + 0.001; ColKey = target.ColKey; break;
            }
            Placed = true;
            Changed();
        }

        internal void Changed() => Owner?.Relayout();
        internal virtual void Hide() { }
        internal abstract int Measure(int width, LayoutPlacer p);
        internal abstract void Place(Control container, Rectangle rect, LayoutPlacer p);
    }

    public class EmptySpaceItem : BaseLayoutItem, ISupportInitialize
    {
        /// <summary>
        /// Height is capped at 24 (10 when none is set) whatever Size asks; XtraLayout gives an
        /// empty space item its set size.
        /// </summary>
        internal override int Measure(int width, LayoutPlacer p) => Size.Height > 0 ? Math.Min(Size.Height, 24) : 10;
        internal override void Place(Control container, Rectangle rect, LayoutPlacer p) => Bounds = rect;
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>An item showing one control with its caption (left, or above with TextLocation Top).</summary>
    public class LayoutControlItem : BaseLayoutItem, ISupportInitialize
    {
        private Control _control;
        private Label _label;
        private int _natural;
        public LayoutControlItem() { }
        public LayoutControlItem(LayoutControl owner, Control control) { Control = control; owner?.Root.Items.Add(this); }
        public SizeConstraintsType SizeConstraintsType { get; set; }
        public Control Control
        {
            get => _control;
            set
            {
                if (_control != null && _label != null) _label.Visible = false;
                _control = value;
                if (value != null) _natural = Math.Max(value.Height, value.MinimumSize.Height);
                Changed();
            }
        }
        public void BeginInit() { }
        public void EndInit() => Changed();

        private bool HasLabel => TextVisible && !string.IsNullOrEmpty(Text) && !(TextAlignMode == TextAlignModeItem.CustomSize && TextSize.Width == 0);
        internal int LabelWidth(LayoutPlacer p) => !HasLabel || TextLocation == Locations.Top ? 0
            : TextAlignMode == TextAlignModeItem.CustomSize ? TextSize.Width : p.Measure(Text).Width + TextToControlDistance;

        private int ControlHeight()
        {
            if (_control == null) return 20;
            var h = Math.Max(_natural, _control.MinimumSize.Height);
            if (_control.MaximumSize.Height > 0) h = Math.Min(h, _control.MaximumSize.Height);
            return Math.Max(h, 20);
        }

        internal override int Measure(int width, LayoutPlacer p)
        {
            var h = ControlHeight() + (HasLabel && TextLocation == Locations.Top ? p.Measure(Text).Height + 2 : 0) + 4;
            return Math.Max(h, Placed && Size.Height > 0 && Size.Height < 200 ? Size.Height : 0);
        }

        internal override void Hide()
        {
            if (_control != null) _control.Visible = false;
            if (_label != null) _label.Visible = false;
        }

        internal override void Place(Control container, Rectangle rect, LayoutPlacer p)
        {
            Bounds = rect;
            if (_control == null) return;
            rect.Inflate(-2, -2);
            var labelWidth = HasLabel && TextLocation != Locations.Top ? Math.Max(LabelWidth(p), p.GroupLabelWidth) : 0;
            if (HasLabel)
            {
                _label ??= new Label { AutoSize = false, TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = true };
                _label.Text = Text;
                if (_label.Parent != container) container.Controls.Add(_label);
                _label.Visible = true;
                var lh = p.Measure(Text).Height + 2;
                _label.Bounds = TextLocation == Locations.Top
                    ? new Rectangle(rect.X, rect.Y, rect.Width, lh)
                    : new Rectangle(rect.X, rect.Y, labelWidth - TextToControlDistance, Math.Min(ControlHeight(), Math.Max(lh, 20)));
                if (TextLocation == Locations.Top) { rect.Y += lh; rect.Height -= lh; }
            }
            else if (_label != null) _label.Visible = false;
            if (_control.Parent != container) container.Controls.Add(_control);
            var h = Math.Min(rect.Height, ControlHeight());
            var w = rect.Width - labelWidth;
            if (_control.MaximumSize.Width > 0) w = Math.Min(w, _control.MaximumSize.Width);
            var y = ContentVertAlignment == VertAlignment.Center ? rect.Y + (rect.Height - h) / 2 : rect.Y;
            _control.Bounds = new Rectangle(rect.X + labelWidth, y, Math.Max(w, 10), h);
            _control.Visible = true;
            _control.TabIndex = p.TabIndex++;
            p.Controls.Add(_control);
        }
    }

    public class LayoutGroupItemCollection : Collection<BaseLayoutItem>
    {
        private readonly LayoutControlGroup _owner;
        internal LayoutGroupItemCollection(LayoutControlGroup owner) { _owner = owner; }
        public void AddRange(BaseLayoutItem[] items) { foreach (var i in items) Add(i); }
        protected override void InsertItem(int index, BaseLayoutItem item)
        {
            item.Parent?.Items.Remove(item);
            item.Parent = _owner;
            if (!item.Placed) { item.RowKey = Count == 0 ? 0 : this.Max(i => i.RowKey) + 1; item.ColKey = 0; }
            base.InsertItem(index, item);
            _owner.Changed();
        }
        protected override void RemoveItem(int index)
        {
            var item = this[index];
            item.Hide();
            item.Parent = null;
            base.RemoveItem(index);
            _owner.Changed();
        }
        protected override void ClearItems()
        {
            foreach (var i in this) { i.Hide(); i.Parent = null; }
            base.ClearItems();
            _owner.Changed();
        }
    }

    /// <summary>A group of items: rows top to bottom (side by side when Horizontal), or a table in LayoutMode.Table; with borders it shows a captioned frame.</summary>
    public class LayoutControlGroup : BaseLayoutItem, ISupportInitialize
    {
        private LayoutMode _mode;
        private bool _borders = true;
        internal LayoutControl OwnerControl;
        internal TabbedControlGroup ParentTabbedGroup;
        internal Control Frame;
        internal bool Horizontal;
        private int _lock;

        public LayoutControlGroup() { Items = new LayoutGroupItemCollection(this); }
        public LayoutGroupItemCollection Items { get; }
        public override bool IsGroup => true;
        public bool GroupBordersVisible { get => _borders; set { _borders = value; Changed(); } }
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        /// <summary>
        /// Padding and EnableIndentsWithoutBorders are stored but never used in placing, so the
        /// frame edges stay at 6 pixels and the caption at 20; XtraLayout applies the group's
        /// padding.
        /// </summary>
        public DevExpress.XtraLayout.Utils.Padding Padding { get; set; }
        public OptionsTableLayoutGroup OptionsTableLayoutGroup { get; } = new();
        public LayoutMode LayoutMode
        {
            get => _mode;
            set
            {
                _mode = value;
                if (value == LayoutMode.Table)
                {
                    var t = OptionsTableLayoutGroup;
                    if (t.ColumnDefinitions.Count == 0) { t.ColumnDefinitions.Add(new ColumnDefinition()); t.ColumnDefinitions.Add(new ColumnDefinition()); }
                    while (t.RowDefinitions.Count < Math.Max(1, Items.Count)) t.RowDefinitions.Add(new RowDefinition());
                }
                Changed();
            }
        }

        public LayoutControlItem AddItem() => AddItem(new LayoutControlItem());
        public LayoutControlItem AddItem(string text, Control control) => AddItem(new LayoutControlItem { Text = text, Control = control });
        public LayoutControlItem AddItem(LayoutControlItem item) { Items.Add(item); return item; }
        public LayoutControlGroup AddGroup(string text) { var g = new LayoutControlGroup { Text = text, Name = text }; Items.Add(g); return g; }
        public TabbedControlGroup AddTabbedGroup() { var t = new TabbedControlGroup(); Items.Add(t); return t; }

        public void BeginUpdate() => _lock++;
        public void EndUpdate() { if (_lock > 0) _lock--; Changed(); }
        public void BeginInit() => BeginUpdate();
        public void EndInit() => EndUpdate();

        internal IEnumerable<BaseLayoutItem> AllItems()
        {
            foreach (var i in Items)
            {
                yield return i;
                if (i is LayoutControlGroup g) foreach (var c in g.AllItems()) yield return c;
                if (i is TabbedControlGroup t) foreach (var page in t.TabPages) { yield return page; foreach (var c in page.AllItems()) yield return c; }
            }
        }

        private bool Framed => _borders && ParentTabbedGroup == null && Owner?.Root != this;
        private const int Caption = 20, Edge = 6;

        internal override void Hide()
        {
            if (Frame != null) Frame.Visible = false;
            foreach (var i in Items) i.Hide();
        }

        internal override int Measure(int width, LayoutPlacer p) =>
            LayoutPlacer.Arrange(this, null, new Rectangle(0, 0, Framed ? width - 2 * Edge : width, 0), p) + (Framed ? Caption + Edge : 0);

        internal override void Place(Control container, Rectangle rect, LayoutPlacer p)
        {
            Bounds = rect;
            var host = container;
            var inner = rect;
            if (Framed)
            {
                if (Frame is not GroupBox) { Frame?.Dispose(); Frame = new GroupBox(); }
                Frame.Text = TextVisible ? Text : "";
                if (Frame.Parent != container) container.Controls.Add(Frame);
                Frame.Bounds = rect;
                Frame.Visible = true;
                Frame.TabIndex = p.TabIndex++;
                host = Frame;
                inner = new Rectangle(Edge, Caption, rect.Width - 2 * Edge, rect.Height - Caption - Edge);
            }
            else if (Frame != null) Frame.Visible = false;
            LayoutPlacer.Arrange(this, host, inner, p);
        }
    }

    /// <summary>Groups shown as the pages of a tab control.</summary>
    public class TabbedControlGroup : BaseLayoutItem, ISupportInitialize
    {
        private TabControl _tabs;
        public TabbedControlGroup() { TabPages = new TabPageCollection(this); }
        public TabPageCollection TabPages { get; }
        public LayoutControlGroup SelectedTabPage
        {
            get => _tabs?.SelectedIndex is int i && i >= 0 && i < TabPages.Count ? TabPages[i] : TabPages.FirstOrDefault();
            // Setting a page before the group has been placed once is ignored, since the tab
            // control does not exist yet; XtraLayout keeps the selection.
            set { var i = TabPages.IndexOf(value); if (_tabs != null && i >= 0) _tabs.SelectedIndex = i; }
        }
        public LayoutControlGroup AddTabPage(string text) { var g = new LayoutControlGroup { Text = text, Name = text }; TabPages.Add(g); return g; }
        public void BeginInit() { }
        public void EndInit() => Changed();

        public class TabPageCollection : Collection<LayoutControlGroup>
        {
            private readonly TabbedControlGroup _owner;
            internal TabPageCollection(TabbedControlGroup owner) { _owner = owner; }
            protected override void InsertItem(int index, LayoutControlGroup item)
            {
                item.ParentTabbedGroup = _owner;
                item.Parent = _owner.Parent;
                base.InsertItem(index, item);
                _owner.Changed();
            }
        }

        internal override void Hide() { if (_tabs != null) _tabs.Visible = false; foreach (var page in TabPages) page.Hide(); }

        internal override int Measure(int width, LayoutPlacer p) =>
            (TabPages.Where(t => t.Shown).Select(t => LayoutPlacer.Arrange(t, null, new Rectangle(0, 0, width - 8, 0), p)).DefaultIfEmpty(0).Max()) + 30;

        internal override void Place(Control container, Rectangle rect, LayoutPlacer p)
        {
            Bounds = rect;
            _tabs ??= new TabControl();
            if (_tabs.Parent != container) container.Controls.Add(_tabs);
            _tabs.Bounds = rect;
            _tabs.Visible = true;
            _tabs.TabIndex = p.TabIndex++;
            var pages = TabPages.Where(t => t.Shown).ToList();
            while (_tabs.TabPages.Count > pages.Count) _tabs.TabPages.RemoveAt(_tabs.TabPages.Count - 1);
            while (_tabs.TabPages.Count < pages.Count) _tabs.TabPages.Add(new TabPage());
            for (var i = 0; i < pages.Count; i++)
            {
                var page = _tabs.TabPages[i];
                page.Text = pages[i].Text;
                foreach (var item in pages[i].Items) item.Parent = pages[i];
                pages[i].Parent = Parent;
                var area = page.ClientRectangle;
                if (area.Width <= 0) area = new Rectangle(0, 0, rect.Width - 8, rect.Height - 26);
                LayoutPlacer.Arrange(pages[i], page, new Rectangle(2, 2, area.Width - 4, area.Height - 4), p);
            }
        }
    }

    /// <summary>Measures and places the items of groups.</summary>
    internal sealed class LayoutPlacer
    {
        private readonly Font _font;
        public readonly HashSet<Control> Controls = new();
        public int GroupLabelWidth;
        /// <summary>The tab order: controls take it in the order they are placed, group by group, row by row, left to right.</summary>
        public int TabIndex;
        public LayoutPlacer(Font font) { _font = font; }
        public Size Measure(string text) => TextRenderer.MeasureText(text ?? "", _font);
        private const int Gap = 2;

        /// <summary>Places the visible items of a group in area (host null: only measures); returns the height used.</summary>
        public static int Arrange(LayoutControlGroup g, Control host, Rectangle area, LayoutPlacer p)
        {
            var items = g.Items.Where(i => i.Shown).ToList();
            foreach (var hidden in g.Items.Where(i => !i.Shown)) if (host != null) hidden.Hide();
            var saved = p.GroupLabelWidth;
            p.GroupLabelWidth = items.OfType<LayoutControlItem>().Where(i => i.TextAlignMode != TextAlignModeItem.CustomSize).Select(i => i.LabelWidth(p)).DefaultIfEmpty(0).Max();
            int used;
            if (g.LayoutMode == LayoutMode.Table) used = Table(g, items, host, area, p);
            else
            {
                var rows = g.Horizontal ? new List<List<BaseLayoutItem>> { items.OrderBy(i => i.RowKey).ThenBy(i => i.ColKey).ToList() }
                    : items.GroupBy(i => i.RowKey).OrderBy(r => r.Key).Select(r => r.OrderBy(i => i.ColKey).ToList()).ToList();
                var y = area.Y;
                foreach (var row in rows.Where(r => r.Count > 0))
                {
                    var widths = Widths(row, area.Width);
                    var h = 0;
                    for (var i = 0; i < row.Count; i++) h = Math.Max(h, row[i].Measure(widths[i], p));
                    if (host != null)
                    {
                        var x = area.X;
                        for (var i = 0; i < row.Count; i++) { row[i].Place(host, new Rectangle(x, y, widths[i], h), p); row[i].MeasuredHeight = h; x += widths[i]; }
                    }
                    y += h + Gap;
                }
                used = Math.Max(0, y - area.Y);
            }
            p.GroupLabelWidth = saved;
            g.MeasuredHeight = used;
            return used;
        }

        /// <summary>Widths of the items of a row: given widths kept (scaled down if too wide), the rest shared.</summary>
        private static int[] Widths(List<BaseLayoutItem> row, int total)
        {
            var fixedW = row.Select(i => i.Size.Width > 0 && (row.Count > 1) ? i.Size.Width : 0).ToArray();
            if (row.Count > 1 && fixedW.All(w => w > 0))
                return Scale(fixedW, total);
            var free = row.Count(i => i.Size.Width <= 0 || row.Count == 1);
            var rest = Math.Max(0, total - fixedW.Sum());
            var res = new int[row.Count];
            for (var i = 0; i < row.Count; i++) res[i] = fixedW[i] > 0 ? Math.Min(fixedW[i], total) : free > 0 ? rest / free : 0;
            return res;
        }

        private static int[] Scale(int[] w, int total)
        {
            var sum = Math.Max(1, w.Sum());
            var res = w.Select(x => (int)((long)x * total / sum)).ToArray();
            res[res.Length - 1] += total - res.Sum();
            return res;
        }

        private static int Table(LayoutControlGroup g, List<BaseLayoutItem> items, Control host, Rectangle area, LayoutPlacer p)
        {
            var cols = g.OptionsTableLayoutGroup.ColumnDefinitions;
            var n = Math.Max(cols.Count, items.Select(i => i.OptionsTableLayoutItem.ColumnIndex + i.OptionsTableLayoutItem.ColumnSpan).DefaultIfEmpty(1).Max());
            var abs = cols.Where(c => c.SizeType == SizeType.Absolute).Sum(c => c.Width);
            // A column that is neither Absolute nor Percent gets no width at all, while XtraLayout
            // sizes an AutoSize column to its content.
            var pct = Enumerable.Range(0, n).Select(i => i < cols.Count && cols[i].SizeType == SizeType.Percent ? cols[i].Width : i < cols.Count ? 0 : 50).ToArray();
            var rest = Math.Max(0, area.Width - abs);
            var colW = Enumerable.Range(0, n).Select(i => i < cols.Count && cols[i].SizeType == SizeType.Absolute ? (int)cols[i].Width
                : (int)(rest * pct[i] / Math.Max(1, pct.Sum()))).ToArray();
            var colX = new int[n + 1];
            for (var i = 0; i < n; i++) colX[i + 1] = colX[i] + colW[i];
            var rowCount = items.Select(i => i.OptionsTableLayoutItem.RowIndex + i.OptionsTableLayoutItem.RowSpan).DefaultIfEmpty(0).Max();
            var rowH = new int[rowCount];
            var rowDefs = g.OptionsTableLayoutGroup.RowDefinitions;
            foreach (var it in items.OrderBy(i => i.OptionsTableLayoutItem.RowSpan))
            {
                var o = it.OptionsTableLayoutItem;
                var w = colX[Math.Min(n, o.ColumnIndex + o.ColumnSpan)] - colX[Math.Min(n, o.ColumnIndex)];
                var h = it.Measure(w, p);
                var have = Enumerable.Range(o.RowIndex, o.RowSpan).Sum(r => rowH[r]) + Gap * (o.RowSpan - 1);
                if (h > have) rowH[o.RowIndex + o.RowSpan - 1] += h - have;
            }
            // Only Absolute rows get their set height, and only as a minimum; Percent rows are
            // sized like AutoSize ones, by their items, whereas XtraLayout shares the free height
            // among Percent rows.
            for (var r = 0; r < rowCount; r++)
                if (r < rowDefs.Count && rowDefs[r].SizeType == SizeType.Absolute) rowH[r] = Math.Max(rowH[r], (int)rowDefs[r].Height);
            var rowY = new int[rowCount + 1];
            for (var r = 0; r < rowCount; r++) rowY[r + 1] = rowY[r] + rowH[r] + Gap;
            if (host != null)
                foreach (var it in items.OrderBy(i => i.OptionsTableLayoutItem.RowIndex).ThenBy(i => i.OptionsTableLayoutItem.ColumnIndex))
                {
                    var o = it.OptionsTableLayoutItem;
                    var x0 = colX[Math.Min(n, o.ColumnIndex)]; var x1 = colX[Math.Min(n, o.ColumnIndex + o.ColumnSpan)];
                    var y0 = rowY[o.RowIndex]; var y1 = rowY[o.RowIndex + o.RowSpan] - Gap;
                    it.Place(host, new Rectangle(area.X + x0, area.Y + y0, x1 - x0, y1 - y0), p);
                }
            return rowY[rowCount];
        }
    }

    /// <summary>A container laying out its Root group's items; scrolls when they do not fit.</summary>
    public class LayoutControl : ContainerControl, ISupportInitialize
    {
        private LayoutControlGroup _root;
        private int _lock;
        private bool _inLayout;

        public LayoutControl()
        {
            AutoScroll = true;
            OptionsView = new LayoutOptionsView(this);
            Root = new LayoutControlGroup { Name = "Root", GroupBordersVisible = false, TextVisible = false };
            Font = AppearanceObject.DefaultFont;
        }

        public LayoutControlGroup Root
        {
            get => _root;
            set
            {
                if (_root != null) { _root.OwnerControl = null; _root.Hide(); }
                _root = value;
                if (value != null) value.OwnerControl = this;
                Relayout();
            }
        }
        public LayoutOptionsView OptionsView { get; }
        public object MenuManager { get; set; }
        /// <summary>Every item of the layout, groups included.</summary>
        public List<BaseLayoutItem> Items => _root == null ? new List<BaseLayoutItem>() : _root.AllItems().ToList();

        public LayoutControlItem AddItem(LayoutControlItem item) => _root.AddItem(item);
        public LayoutControlItem AddItem(string text, Control control) => _root.AddItem(text, control);
        public void BeginUpdate() => _lock++;
        public void EndUpdate() { if (_lock > 0) _lock--; Relayout(); }
        public void BeginInit() => BeginUpdate();
        public void EndInit() => EndUpdate();
        public void BestFit() => Relayout();

        internal void Relayout() { if (_lock == 0 && !_inLayout) PerformLayout(); }

        /// <summary>Each editor's own ReadOnly, kept while the layout locks it and given back when the layout is no longer read-only.</summary>
        private readonly Dictionary<BaseEdit, bool> _ownReadOnly = new();

        internal void ApplyReadOnly()
        {
            if (OptionsView.IsReadOnly != DefaultBoolean.True)
            {
                foreach (var pair in _ownReadOnly) pair.Key.ReadOnly = pair.Value;
                _ownReadOnly.Clear();
                return;
            }
            if (_root == null) return;
            foreach (var c in _root.AllItems().OfType<LayoutControlItem>().Select(i => i.Control).OfType<BaseEdit>())
            {
                if (!_ownReadOnly.ContainsKey(c)) _ownReadOnly[c] = c.ReadOnly;
                c.ReadOnly = true;
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (_lock > 0 || _inLayout || _root == null) return;
            _inLayout = true;
            SuspendLayout();
            try
            {
                var p = new LayoutPlacer(Font);
                var width = ClientSize.Width - 8;
                var height = LayoutPlacer.Arrange(_root, null, new Rectangle(4, 4, width, 0), p);
                if (height + 8 > ClientSize.Height && AutoScroll) width -= SystemInformation.VerticalScrollBarWidth;
                var pos = AutoScrollPosition;
                _root.Place(this, new Rectangle(4 + pos.X, 4 + pos.Y, width, height), p);
                _root.MeasuredHeight = height + 8;
                AutoScrollMinSize = new Size(0, height + 8);
                ApplyReadOnly();
            }
            finally
            {
                ResumeLayout(false);
                _inLayout = false;
            }
        }
    }
}
