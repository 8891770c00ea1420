// Stand-in for XtraTab (XtraTabControl, XtraTabPage): a TabControl whose pages can be hidden (PageVisible) and moved, raising SelectedPageChanged.
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DevExpress.XtraTab
{
    public enum TabHeaderLocation { Top, Left, Right, Bottom }

    public class XtraTabPage : TabPage
    {
        private bool _pageVisible = true;
        internal XtraTabControl Owner;
        public XtraTabPage() { }
        public XtraTabPage(string text) : base(text) { }
        public bool PageVisible { get => _pageVisible; set { _pageVisible = value; Owner?.SyncPages(); } }
        public bool PageEnabled { get => Enabled; set => Enabled = value; }
    }

    public class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
        public XtraTabPage PrevPage { get; }
        public XtraTabPage Page { get; }
    }
    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

    /// <summary>All pages of the control in order, shown ones and hidden ones.</summary>
    public class XtraTabPageCollection : Collection<XtraTabPage>
    {
        private readonly XtraTabControl _owner;
        internal XtraTabPageCollection(XtraTabControl owner) { _owner = owner; }
        public void AddRange(XtraTabPage[] pages) { foreach (var p in pages) Add(p); }
        public XtraTabPage Add(string text) { var p = new XtraTabPage(text); Add(p); return p; }
        /// <summary>Moves a page to a new position.</summary>
        public void Move(int newIndex, XtraTabPage page)
        {
            if (!Contains(page)) return;
            base.RemoveItem(IndexOf(page));
            base.InsertItem(Math.Max(0, Math.Min(newIndex, Count)), page);
            _owner.SyncPages();
        }
        protected override void InsertItem(int index, XtraTabPage item) { item.Owner = _owner; base.InsertItem(index, item); _owner.SyncPages(); }
        protected override void RemoveItem(int index) { this[index].Owner = null; base.RemoveItem(index); _owner.SyncPages(); }
        protected override void ClearItems() { foreach (var p in this) p.Owner = null; base.ClearItems(); _owner.SyncPages(); }
    }

    /// <summary>
    /// XtraTabControl is a WinForms TabControl in this stub, and XtraTabPage a TabPage, so
    /// TabControl members and events are reachable on it; the DevExpress XtraTabControl and
    /// XtraTabPage do not derive from these classes.
    /// </summary>
    public class XtraTabControl : TabControl, ISupportInitialize
    {
        private XtraTabPage _last;
        private bool _syncing;
        public XtraTabControl() { TabPages = new XtraTabPageCollection(this); }
        public new XtraTabPageCollection TabPages { get; }
        public TabHeaderLocation HeaderLocation
        {
            get => (TabHeaderLocation)(int)Alignment;
            set => Alignment = (TabAlignment)(int)value;
        }
        public XtraTabPage SelectedTabPage
        {
            get => SelectedTab as XtraTabPage;
            set { if (value != null && base.TabPages.Contains(value)) SelectedTab = value; }
        }
        public event TabPageChangedEventHandler SelectedPageChanged;

        /// <summary>Shows the visible pages, in collection order.</summary>
        internal void SyncPages()
        {
            if (_syncing) return;
            _syncing = true;
            try
            {
                var selected = SelectedTab;
                var shown = TabPages.Where(p => p.PageVisible).ToList();
                var current = base.TabPages.Cast<TabPage>().ToList();
                if (current.SequenceEqual(shown)) return;
                SuspendLayout();
                foreach (var p in current.Where(p => !shown.Contains(p))) base.TabPages.Remove(p);
                for (var i = 0; i < shown.Count; i++)
                {
                    var at = base.TabPages.IndexOf(shown[i]);
                    if (at == i) continue;
                    if (at >= 0) base.TabPages.Remove(shown[i]);
                    base.TabPages.Insert(i, shown[i]);
                }
                ResumeLayout();
                if (selected != null && base.TabPages.Contains(selected)) SelectedTab = selected;
            }
            finally { _syncing = false; }
            OnSelectedIndexChanged(EventArgs.Empty);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (_syncing) return;
            var page = SelectedTab as XtraTabPage;
            if (page == _last) return;
            var prev = _last;
            _last = page;
            SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(prev, page));
        }

        public void BeginInit() { }
        public void EndInit() => SyncPages();

        protected override void Dispose(bool disposing)
        {
            if (disposing) foreach (var hidden in TabPages.Where(p => !base.TabPages.Contains(p)).ToList()) hidden.Dispose();
            base.Dispose(disposing);
        }
    }
}
