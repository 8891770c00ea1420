// Stand-in for XtraBars.Docking2010 (DocumentManager, TabbedView, Document, DocumentGroup): MDI children shown borderless, one tab strip per group, groups side by side.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;

namespace DevExpress.XtraBars.Docking2010
{
    /// <summary>Shows the MDI children of MdiParent through its View.</summary>
    public class DocumentManager : Component
    {
        private BaseView _view;
        private Form _mdiParent;
        public DocumentManager() { }
        public DocumentManager(IContainer container) { container?.Add(this); }
        /// <summary>
        /// Only controls passed to AddDocument become documents here, while DevExpress also makes
        /// each MDI child form of MdiParent a document when it is shown.
        /// </summary>
        public Form MdiParent { get => _mdiParent; set { _mdiParent = value; _view?.Attach(value); } }
        public BaseView View { get => _view; set { _view = value; if (_mdiParent != null) value?.Attach(_mdiParent); } }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views
{
    public interface IBaseViewController
    {
        bool Activate(BaseDocument document);
        bool Close(BaseDocument document);
        BaseDocument AddDocument(Control control);
    }

    public abstract class BaseDocument
    {
        public Control Control { get; internal set; }
        public Form Form => Control as Form;
        public string Caption { get => Control?.Text; set { if (Control != null) Control.Text = value; } }
    }

    public abstract class BaseView : Component
    {
        public ObservableCollection<BaseDocument> Documents { get; } = new();
        public abstract IBaseViewController Controller { get; }
        public BaseDocument AddDocument(Control control) => Controller.AddDocument(control);
        internal abstract void Attach(Form mdiParent);
    }
}

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
    public class Document : BaseDocument
    {
        internal DocumentGroup Group;
    }

    /// <summary>A tab group: its documents (Items) share one area and one tab strip.</summary>
    public class DocumentGroup
    {
        internal readonly TabControl Tabs = new() { Height = 24, Multiline = false };
        internal Document Active;
        public DocumentGroup() { }
        public List<Document> Items { get; } = new();
        public string AccessibleName { get; set; }
    }

    public interface ITabbedViewController : IBaseViewController
    {
        bool CreateNewDocumentGroup(Document document, Orientation orientation);
        bool Dock(Document document, DocumentGroup group);
    }

    /// <summary>The MDI area as tabs: each group gets an equal column (or row) of the client area, its tab strip above it; the chosen tab's form fills the area, borderless.</summary>
    public class TabbedView : BaseView, ITabbedViewController
    {
        private Form _parent;
        private MdiClient _client;
        private readonly Panel _header = new() { Dock = DockStyle.Top, Height = 24 };
        private Orientation _orientation = Orientation.Vertical;
        private bool _arranging;

        public TabbedView() { }
        public TabbedView(IContainer container) { container?.Add(this); }
        public List<DocumentGroup> DocumentGroups { get; } = new();
        public override IBaseViewController Controller => this;

        internal override void Attach(Form mdiParent)
        {
            _parent = mdiParent;
            _client = mdiParent.Controls.OfType<MdiClient>().FirstOrDefault();
            // The last in z-order docks first: the header goes just in front of the bars, the MDI area in front of all (it fills what is left).
            if (!mdiParent.Controls.Contains(_header)) { mdiParent.Controls.Add(_header); _header.BringToFront(); _client?.BringToFront(); }
            _header.Visible = false;
            if (_client != null) _client.Resize += (_, _) => Arrange();
        }

        public BaseDocument AddDocument(Control control)
        {
            var doc = new Document { Control = control };
            if (control is Form f)
            {
                if (_parent != null && f.MdiParent == null && f.TopLevel) f.MdiParent = _parent;
                f.FormBorderStyle = FormBorderStyle.None;
                f.WindowState = FormWindowState.Normal;
                f.FormClosed += (_, _) => Remove(doc);
                f.TextChanged += (_, _) => { var p = Page(doc); if (p != null) p.Text = f.Text; };
                f.Shown += (_, _) => Arrange();
            }
            Documents.Add(doc);
            Put(doc, DocumentGroups.FirstOrDefault() ?? NewGroup());
            Select(doc);
            return doc;
        }

        private DocumentGroup NewGroup()
        {
            var g = new DocumentGroup();
            g.Tabs.SelectedIndexChanged += (_, _) =>
            {
                if (_arranging || g.Tabs.SelectedTab?.Tag is not Document d) return;
                Select(d);
            };
            var menu = new ContextMenuStrip();
            menu.Items.Add("Закрыть", null, (_, _) => { if (g.Active != null) Close(g.Active); });
            g.Tabs.ContextMenuStrip = menu;
            g.Tabs.MouseUp += (_, e) =>
            {
                if (e.Button != MouseButtons.Middle) return;
                for (var i = 0; i < g.Tabs.TabCount; i++)
                    if (g.Tabs.GetTabRect(i).Contains(e.Location) && g.Tabs.TabPages[i].Tag is Document d) { Close(d); break; }
            };
            DocumentGroups.Add(g);
            _header.Controls.Add(g.Tabs);
            return g;
        }

        private static TabPage Page(Document d) => d.Group?.Tabs.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Tag == d);

        private void Put(Document doc, DocumentGroup group)
        {
            if (doc.Group == group) return;
            var old = doc.Group;
            if (old != null)
            {
                old.Items.Remove(doc);
                var p = Page(doc);
                if (p != null) { old.Tabs.TabPages.Remove(p); p.Dispose(); }
                if (old.Active == doc) old.Active = old.Items.LastOrDefault();
            }
            doc.Group = group;
            group.Items.Add(doc);
            _arranging = true;
            try { group.Tabs.TabPages.Add(new TabPage(doc.Control.Text) { Tag = doc }); }
            finally { _arranging = false; }
            DropEmptyGroups();
        }

        private void DropEmptyGroups()
        {
            foreach (var g in DocumentGroups.Where(g => g.Items.Count == 0 && DocumentGroups.Count > 1).ToList())
            {
                DocumentGroups.Remove(g);
                _header.Controls.Remove(g.Tabs);
                g.Tabs.Dispose();
            }
        }

        private void Select(Document doc)
        {
            if (doc.Group == null) return;
            doc.Group.Active = doc;
            Arrange();
            if (doc.Control is Form f && !f.IsDisposed)
            {
                f.Activate();
                f.BringToFront();
                // A form shown in a tab does not get Activated from the window system when its tab is chosen.
                typeof(Form).GetMethod("OnActivated", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(f, new object[] { EventArgs.Empty });
            }
        }

        private void Remove(BaseDocument d)
        {
            if (d is not Document doc || !Documents.Contains(doc)) return;
            Documents.Remove(doc);
            var g = doc.Group;
            if (g != null)
            {
                var p = Page(doc);
                g.Items.Remove(doc);
                _arranging = true;
                try { if (p != null) { g.Tabs.TabPages.Remove(p); p.Dispose(); } }
                finally { _arranging = false; }
                if (g.Active == doc) g.Active = g.Items.LastOrDefault();
                doc.Group = null;
                DropEmptyGroups();
                var next = g.Items.Count > 0 ? g.Active : DocumentGroups.FirstOrDefault()?.Active;
                if (next != null) Select(next); else Arrange();
            }
        }

        /// <summary>Lays the groups out side by side (Vertical) or stacked, shows each group's active form in its area and hides the others.</summary>
        private void Arrange()
        {
            if (_parent == null || _client == null || _arranging) return;
            _arranging = true;
            try
            {
                var groups = DocumentGroups.Where(g => g.Items.Count > 0).ToList();
                _header.Visible = groups.Count > 0;
                var area = _client.ClientRectangle;
                var n = Math.Max(1, groups.Count);
                for (var i = 0; i < groups.Count; i++)
                {
                    var g = groups[i];
                    var side = _orientation == Orientation.Vertical;
                    var rect = side
                        ? new Rectangle(area.X + area.Width * i / n, area.Y, area.Width / n, area.Height)
                        : new Rectangle(area.X, area.Y + area.Height * i / n, area.Width, area.Height / n);
                    g.Tabs.SetBounds(side ? rect.X : 0, 0, side ? rect.Width : _header.Width, 24);
                    // When groups are stacked, only the first group's tab strip is shown, in the
                    // single header above the MDI area, while in DevExpress every document group
                    // has its own tab header over its own area.
                    g.Tabs.Visible = side || i == 0;
                    var page = g.Active != null ? Page(g.Active) : null;
                    if (page != null && g.Tabs.SelectedTab != page) g.Tabs.SelectedTab = page;
                    foreach (var d in g.Items)
                    {
                        if (d.Control is not Control c || c.IsDisposed) continue;
                        if (d == g.Active) { c.Bounds = rect; if (!c.Visible && c is Form { IsHandleCreated: true }) c.Visible = true; }
                        else if (c.Visible) c.Visible = false;
                    }
                }
            }
            finally { _arranging = false; }
        }

        public bool Activate(BaseDocument document)
        {
            if (document is not Document d || !Documents.Contains(d)) return false;
            Select(d);
            return true;
        }

        public bool Close(BaseDocument document)
        {
            if (document?.Control is Form f && !f.IsDisposed) { f.Close(); return f.IsDisposed || !Documents.Contains(document); }
            Remove(document);
            return true;
        }

        public bool CreateNewDocumentGroup(Document document, Orientation orientation)
        {
            if (document == null || !Documents.Contains(document)) return false;
            _orientation = orientation;
            Put(document, NewGroup());
            Select(document);
            return true;
        }

        public bool Dock(Document document, DocumentGroup group)
        {
            if (document == null || group == null || !DocumentGroups.Contains(group)) return false;
            Put(document, group);
            Select(document);
            return true;
        }
    }
}
