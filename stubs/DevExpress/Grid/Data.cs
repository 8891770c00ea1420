// Stand-in for DevExpress.Data enums/args and DevExpress.Utils.Menu (grid popup menus), over System.Windows.Forms.
using System.Collections.ObjectModel;

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
    public enum SummaryItemType { None, Sum, Min, Max, Count, Average, Custom }
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs() { }
        public SelectionChangedEventArgs(int controllerRow) { ControllerRow = controllerRow; }
        public int ControllerRow { get; } = int.MinValue;
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}

namespace DevExpress.Utils.Menu
{
    /// <summary>A menu command; shown as a ToolStripMenuItem when its menu opens.</summary>
    public class DXMenuItem
    {
        public DXMenuItem() : this("") { }
        public DXMenuItem(string caption) { Caption = caption; }
        public DXMenuItem(string caption, EventHandler click) : this(caption) { if (click != null) Click += click; }
        public string Caption { get; set; }
        public Image Image { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool BeginGroup { get; set; }
        public object Tag { get; set; }
        public event EventHandler Click;

        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);

        /// <summary>The WinForms item that shows this command.</summary>
        public virtual ToolStripItem ToToolStripItem()
        {
            var item = new ToolStripMenuItem(Caption, Image) { Enabled = Enabled, Visible = Visible, Tag = this };
            item.Click += (_, _) => PerformClick();
            return item;
        }
    }

    public class DXMenuItemCollection : Collection<DXMenuItem>
    {
        public void AddRange(IEnumerable<DXMenuItem> items) { foreach (var i in items) Add(i); }
    }

    public class DXSubMenuItem : DXMenuItem
    {
        public DXSubMenuItem() { }
        public DXSubMenuItem(string caption) : base(caption) { }
        public DXMenuItemCollection Items { get; } = new();

        public override ToolStripItem ToToolStripItem()
        {
            var item = (ToolStripMenuItem)base.ToToolStripItem();
            // Only the items are copied into the drop-down. BeginGroup gives no separator inside a
            // submenu here, unlike DevExpress menus, which draw a separator before such an item at
            // any level.
            foreach (var i in Items) item.DropDownItems.Add(i.ToToolStripItem());
            return item;
        }
    }

    /// <summary>A context menu built from DXMenuItems.</summary>
    public class DXPopupMenu : DXSubMenuItem
    {
        public DXPopupMenu() { }

        /// <summary>Shows the items as a context menu at the given point of the control.</summary>
        public void ShowPopup(Control control, Point point)
        {
            if (Items.Count == 0) return;
            var strip = new ContextMenuStrip();
            foreach (var i in Items)
            {
                if (i.BeginGroup && strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());
                strip.Items.Add(i.ToToolStripItem());
            }
            strip.Closed += (_, _) => control.BeginInvoke(new Action(strip.Dispose));
            strip.Show(control, point);
        }
    }
}
