// Stand-in for XtraBars BarManager, Bar and BarDockControl: places each bar as a MenuStrip (main menu), StatusStrip (status bar) or ToolStrip in the dock control of its side.
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DevExpress.XtraBars
{
    /// <summary>
    /// Nothing in this stub reads these options; in DevExpress they change how a bar is drawn and
    /// customised (borders, drag border, wrapping onto several lines, whole-row width, the close
    /// and customisation commands).
    /// </summary>
    public class BarOptions
    {
        public bool AllowQuickCustomization { get; set; } = true;
        public bool DisableClose { get; set; }
        public bool DisableCustomization { get; set; }
        public bool DrawBorder { get; set; } = true;
        public bool DrawDragBorder { get; set; } = true;
        public bool MultiLine { get; set; }
        public bool UseWholeRow { get; set; }
    }

    /// <summary>A bar of links, shown by its manager as a tool strip.</summary>
    public class Bar : BarLinksHolder
    {
        private BarDockStyle _dock = BarDockStyle.Top;
        internal ToolStrip Strip;
        public Bar() { }
        public Bar(BarManager manager, string name) { BarName = name; Text = name; manager?.Bars.Add(this); }
        public BarManager Manager { get; internal set; }
        public string BarName { get; set; }
        public string Text { get; set; }
        public BarDockStyle DockStyle { get => _dock; set { _dock = value; Manager?.Arrange(); } }
        /// <summary>
        /// CanDockStyle is only stored here, since a bar's strip cannot be dragged to another side;
        /// in DevExpress it limits the sides a user can dock the bar to.
        /// </summary>
        public BarCanDockStyle CanDockStyle { get; set; } = BarCanDockStyle.All;
        public int DockRow { get; set; }
        public int DockCol { get; set; }
        /// <summary>
        /// Unlike DockStyle, setting Visible does not call Arrange here, so the change shows only
        /// at the next arrangement; in DevExpress the bar shows or hides at once.
        /// </summary>
        public bool Visible { get; set; } = true;
        public BarOptions OptionsBar { get; } = new();

        internal ViewMode Mode => Manager?.MainMenu == this ? ViewMode.MainMenu : Manager?.StatusBar == this ? ViewMode.Status : ViewMode.Toolbar;

        /// <summary>The strip of the right kind for the bar's role, filled with its links.</summary>
        internal ToolStrip EnsureStrip()
        {
            var mode = Mode;
            var type = mode switch { ViewMode.MainMenu => typeof(MenuStrip), ViewMode.Status => typeof(StatusStrip), _ => typeof(ToolStrip) };
            if (Strip != null && Strip.GetType() == type && !Strip.IsDisposed) return Strip;
            Strip?.Dispose();
            Strip = mode switch
            {
                ViewMode.MainMenu => new MenuStrip(),
                ViewMode.Status => new StatusStrip { SizingGrip = false },
                _ => new ToolStrip { GripStyle = ToolStripGripStyle.Hidden },
            };
            Strip.Text = Text;
            Strip.Dock = System.Windows.Forms.DockStyle.Top;
            Strip.Stretch = true;
            AddTarget(Strip, mode);
            return Strip;
        }

        protected override void Dispose(bool disposing) { if (disposing) Strip?.Dispose(); base.Dispose(disposing); }
    }

    public class BarsCollection : Collection<Bar>
    {
        private readonly BarManager _owner;
        internal BarsCollection(BarManager owner) { _owner = owner; }
        public void AddRange(Bar[] bars) { foreach (var b in bars) Add(b); }
        public Bar this[string name] => this.FirstOrDefault(b => b.BarName == name);
        protected override void InsertItem(int index, Bar item) { item.Manager = _owner; base.InsertItem(index, item); _owner.Arrange(); }
        protected override void RemoveItem(int index) { this[index].Strip?.Dispose(); base.RemoveItem(index); _owner.Arrange(); }
    }

    public class BarManagerItems : Collection<BarItem>
    {
        private readonly BarManager _owner;
        internal BarManagerItems(BarManager owner) { _owner = owner; }
        public void AddRange(BarItem[] items) { foreach (var i in items) Add(i); }
        protected override void InsertItem(int index, BarItem item)
        {
            if (Contains(item)) return;
            item.Manager = _owner;
            base.InsertItem(index, item);
        }
    }

    public class BarDockControlCollection : Collection<BarDockControl>
    {
        private readonly BarManager _owner;
        internal BarDockControlCollection(BarManager owner) { _owner = owner; }
        protected override void InsertItem(int index, BarDockControl item)
        {
            if (Contains(item)) return;
            base.InsertItem(index, item);
            item.Manager = _owner;
        }
    }

    /// <summary>The strip of one side of a form (designer-made or made by the manager); it holds the bar strips of that side.</summary>
    public class BarDockControl : Panel
    {
        private BarManager _manager;
        public BarManager Manager
        {
            get => _manager;
            set { _manager = value; value?.DockControls.Add(this); value?.Arrange(); }
        }

        internal void FitSize()
        {
            // Every strip here is a shown bar (Arrange removes the others); a strip's Visible is false while its form is hidden, so it is not asked.
            var strips = Controls.OfType<ToolStrip>().ToList();
            if (Dock is DockStyle.Top or DockStyle.Bottom) Height = strips.Sum(s => s.Height);
            else if (Dock is DockStyle.Left or DockStyle.Right) Width = strips.Sum(s => s.Width);
        }
    }

    /// <summary>Owns the bars and items of a form; places the bars on the form (Form) once initialised.</summary>
    public class BarManager : Component, ISupportInitialize
    {
        private int _init;
        private Control _form;
        private Bar _mainMenu, _statusBar;

        public BarManager() { Bars = new BarsCollection(this); Items = new BarManagerItems(this); DockControls = new BarDockControlCollection(this); }
        public BarManager(IContainer container) : this() { container?.Add(this); }

        public BarsCollection Bars { get; }
        public BarManagerItems Items { get; }
        public BarDockControlCollection DockControls { get; }
        public int MaxItemId { get; set; }
        public Control Form { get => _form; set { _form = value; Arrange(); } }
        public Bar MainMenu { get => _mainMenu; set { _mainMenu = value; Arrange(); } }
        public Bar StatusBar { get => _statusBar; set { _statusBar = value; Arrange(); } }

        public event ItemClickEventHandler ItemClick;
        internal void RaiseItemClick(ItemClickEventArgs e) => ItemClick?.Invoke(this, e);

        public void BeginInit() => _init++;
        public void EndInit() { if (_init > 0) _init--; Arrange(); }

        /// <summary>Puts each bar's strip into the dock control of its side, main menu first, then by row and column.</summary>
        internal void Arrange()
        {
            if (_init > 0 || _form == null) return;
            foreach (var side in new[] { BarDockStyle.Top, BarDockStyle.Bottom, BarDockStyle.Left, BarDockStyle.Right })
            {
                var bars = Bars.Where(b => b.DockStyle == side && b.Visible)
                    .OrderBy(b => b == _mainMenu ? 0 : b == _statusBar ? 2 : 1).ThenBy(b => b.DockRow).ThenBy(b => b.DockCol).ToList();
                var dock = (DockStyle)Enum.Parse(typeof(DockStyle), side.ToString());
                var host = DockControls.FirstOrDefault(d => d.Dock == dock && !d.IsDisposed);
                if (host == null)
                {
                    if (bars.Count == 0) continue;
                    host = new BarDockControl { Dock = dock, CausesValidation = false };
                    DockControls.Add(host);
                    _form.Controls.Add(host);
                    host.SendToBack();
                }
                host.SuspendLayout();
                foreach (var strip in host.Controls.OfType<ToolStrip>().ToList())
                    if (!bars.Any(b => b.Strip == strip)) host.Controls.Remove(strip);
                // The child last in z-order docks first (outermost), so each next bar goes in front of the previous ones.
                for (var i = 0; i < bars.Count; i++)
                {
                    var strip = bars[i].EnsureStrip();
                    strip.Dock = dock is DockStyle.Left or DockStyle.Right ? DockStyle.Left : DockStyle.Top;
                    if (dock is DockStyle.Left or DockStyle.Right) strip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
                    if (strip.Parent != host) host.Controls.Add(strip);
                    strip.BringToFront();
                    strip.SizeChanged -= StripSizeChanged;
                    strip.SizeChanged += StripSizeChanged;
                    if (bars[i] == _mainMenu && _form is Form f && strip is MenuStrip ms) f.MainMenuStrip = ms;
                }
                host.ResumeLayout();
                host.FitSize();
            }
        }

        private void StripSizeChanged(object sender, EventArgs e) => ((sender as Control)?.Parent as BarDockControl)?.FitSize();
    }
}
