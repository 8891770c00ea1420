// Stand-in for XtraBars (BarManager, Bar, bar items, links, PopupMenu): bars shown as real MenuStrip/ToolStrip/StatusStrip, ItemClick raised on click.
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }
    [Flags] public enum BarCanDockStyle { None = 0, Floating = 1, Left = 2, Top = 4, Right = 8, Bottom = 16, Standalone = 32, All = 63 }
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
    public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }
    public enum BarItemCaptionAlignment { Default, Left, Top, Right, Bottom }
    public enum BarButtonStyle { Default, DropDown, Check, CheckDropDown }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    internal enum ViewMode { Toolbar, MainMenu, Status, Menu }

    internal sealed class ViewTag
    {
        public BarItem Item; public BarItemLink Link; public ToolStripSeparator Separator; public ViewMode Mode;
    }

    /// <summary>A holder of links (bar, sub-menu, popup menu) that fills the tool strips showing it.</summary>
    public abstract class BarLinksHolder : Component
    {
        private int _lock;
        private readonly List<(ToolStrip strip, ViewMode mode)> _targets = new();
        protected BarLinksHolder()
        {
            LinksPersistInfo = new LinksInfo(this);
            ItemLinks = new BarItemLinkCollection(LinksPersistInfo);
        }
        public LinksInfo LinksPersistInfo { get; }
        public BarItemLinkCollection ItemLinks { get; }

        public BarItemLink AddItem(BarItem item)
        {
            var link = new LinkPersistInfo(item);
            LinksPersistInfo.Add(link);
            return link;
        }

        public void BeginUpdate() => _lock++;
        public void EndUpdate() { if (_lock > 0) _lock--; LinksChanged(); }
        public void BeginInit() => BeginUpdate();
        public void EndInit() => EndUpdate();

        internal void AddTarget(ToolStrip strip, ViewMode mode)
        {
            _targets.RemoveAll(t => t.strip.IsDisposed || t.strip == strip);
            _targets.Add((strip, mode));
            BarView.Fill(strip.Items, LinksPersistInfo, mode);
        }

        internal virtual void LinksChanged()
        {
            if (_lock > 0) return;
            _targets.RemoveAll(t => t.strip.IsDisposed);
            foreach (var (strip, mode) in _targets.ToList()) BarView.Fill(strip.Items, LinksPersistInfo, mode);
        }
    }

    /// <summary>The links of a holder, in order (the designer's persisted list; changes show at once outside Begin/EndUpdate).</summary>
    public class LinksInfo : Collection<LinkPersistInfo>
    {
        private readonly BarLinksHolder _owner;
        internal LinksInfo(BarLinksHolder owner) { _owner = owner; }
        public void AddRange(LinkPersistInfo[] links) { foreach (var l in links) Add(l); }
        protected override void InsertItem(int index, LinkPersistInfo item) { item.Owner = _owner; base.InsertItem(Math.Min(index, Count), item); _owner.LinksChanged(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); _owner.LinksChanged(); }
        protected override void SetItem(int index, LinkPersistInfo item) { item.Owner = _owner; base.SetItem(index, item); _owner.LinksChanged(); }
        protected override void ClearItems() { base.ClearItems(); _owner.LinksChanged(); }
    }

    public class BarItemLinkCollection : IEnumerable<BarItemLink>
    {
        private readonly LinksInfo _links;
        internal BarItemLinkCollection(LinksInfo links) { _links = links; }
        public int Count => _links.Count;
        public BarItemLink this[int index] => _links[index];
        public BarItemLink Add(BarItem item) => Add(item, false);
        public BarItemLink Add(BarItem item, bool beginGroup) { var l = new LinkPersistInfo(item, beginGroup); _links.Add(l); return l; }
        public void Remove(BarItemLink link) { if (link is LinkPersistInfo l) _links.Remove(l); }
        public void Clear() => _links.Clear();
        public IEnumerator<BarItemLink> GetEnumerator() => _links.Cast<BarItemLink>().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>One appearance of an item on a bar or menu.</summary>
    public class BarItemLink
    {
        private bool _beginGroup;
        internal BarLinksHolder Owner;
        public BarItemLink(BarItem item, bool beginGroup) { Item = item; _beginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get => _beginGroup; set { _beginGroup = value; Owner?.LinksChanged(); } }
        public string Caption => Item?.Caption;
    }

    public class LinkPersistInfo : BarItemLink
    {
        public LinkPersistInfo(BarItem item) : base(item, false) { }
        public LinkPersistInfo(BarItem item, bool beginGroup) : base(item, beginGroup) { }
    }

    public class BarItemImageOptions
    {
        private readonly BarItem _owner;
        private Image _image, _large;
        internal BarItemImageOptions(BarItem owner) { _owner = owner; }
        public Image Image { get => _image; set { _image = value; _owner.Sync(); } }
        public Image LargeImage { get => _large; set { _large = value; _owner.Sync(); } }
    }

    /// <summary>Base of bar items: caption, image, enabled/visibility and the ItemClick event, mirrored on every shown view.</summary>
    public abstract class BarItem : Component
    {
        private string _caption;
        private bool _enabled = true;
        private BarItemVisibility _visibility;
        private BarItemPaintStyle _paintStyle;
        private BarItemCaptionAlignment _alignment;
        internal readonly List<ToolStripItem> Views = new();

        protected BarItem() { ImageOptions = new BarItemImageOptions(this); }
        protected BarItem(BarManager manager, string caption) : this()
        {
            _caption = caption;
            manager?.Items.Add(this);
        }

        public BarManager Manager { get; internal set; }
        public string Name { get; set; }
        public int Id { get; set; }
        public object Tag { get; set; }
        public string Hint { get; set; }
        public string Caption { get => _caption; set { _caption = value; Sync(); } }
        public bool Enabled { get => _enabled; set { _enabled = value; Sync(); } }
        public BarItemVisibility Visibility { get => _visibility; set { _visibility = value; Sync(); } }
        public BarItemPaintStyle PaintStyle { get => _paintStyle; set { _paintStyle = value; Sync(); } }
        public BarItemCaptionAlignment CaptionAlignment { get => _alignment; set { _alignment = value; Sync(); } }
        public BarItemImageOptions ImageOptions { get; }
        public AppearanceObject Appearance { get; } = new();

        public event ItemClickEventHandler ItemClick;

        public void PerformClick() => OnClick(null);
        internal void OnClick(BarItemLink link)
        {
            if (!_enabled) return;
            var e = new ItemClickEventArgs(this, link);
            ItemClick?.Invoke(this, e);
            Manager?.RaiseItemClick(e);
        }

        internal virtual ToolStripItem CreateView(ViewMode mode) =>
            mode == ViewMode.Toolbar || mode == ViewMode.Status ? new ToolStripButton() : new ToolStripMenuItem();

        internal void Sync()
        {
            Views.RemoveAll(v => v.IsDisposed);
            foreach (var v in Views) SyncView(v);
        }

        internal virtual void SyncView(ToolStripItem v)
        {
            var tag = (ViewTag)v.Tag;
            var large = this is BarLargeButtonItem && tag.Mode == ViewMode.Toolbar;
            v.Text = _caption;
            v.Enabled = _enabled;
            // Only Never hides a view here, so OnlyInCustomizing items also show at run time,
            // unlike DevExpress, which shows them only while the bars are being customized.
            v.Available = _visibility != BarItemVisibility.Never;
            if (tag.Separator != null) tag.Separator.Available = v.Available;
            v.Image = large ? ImageOptions.LargeImage ?? ImageOptions.Image : ImageOptions.Image;
            v.ImageScaling = large ? ToolStripItemImageScaling.None : ToolStripItemImageScaling.SizeToFit;
            // PaintStyle is ignored: a view shows both text and image whenever both are set, while
            // in DevExpress the Standard style shows only the image of a toolbar button that has
            // one.
            v.DisplayStyle = string.IsNullOrEmpty(_caption) ? ToolStripItemDisplayStyle.Image : v.Image == null ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.ImageAndText;
            v.TextImageRelation = large && _alignment != BarItemCaptionAlignment.Right && _alignment != BarItemCaptionAlignment.Left
                ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
            v.ToolTipText = Hint;
            if (Appearance.FontStyleDelta != FontStyle.Regular && v.Owner != null) v.Font = new Font(v.Owner.Font, Appearance.FontStyleDelta);
        }
    }

    /// <summary>A command button; with ButtonStyle DropDown and a PopupMenu as DropDownControl it shows the menu (the button part clicks unless ActAsDropDown).</summary>
    public class BarButtonItem : BarItem
    {
        public BarButtonItem() { }
        public BarButtonItem(BarManager manager, string caption) : base(manager, caption) { }
        /// <summary>
        /// Check and CheckDropDown toggle nothing here and there is no Down state; only their
        /// drop-down part is used, while in DevExpress a Check button stays pressed after a click
        /// until clicked again.
        /// </summary>
        public BarButtonStyle ButtonStyle { get; set; }
        public bool ActAsDropDown { get; set; }
        public PopupMenu DropDownControl { get; set; }

        internal override ToolStripItem CreateView(ViewMode mode)
        {
            if (ButtonStyle != BarButtonStyle.DropDown && ButtonStyle != BarButtonStyle.CheckDropDown || DropDownControl == null) return base.CreateView(mode);
            ToolStripDropDownItem view = mode switch
            {
                ViewMode.Toolbar or ViewMode.Status => ActAsDropDown ? new ToolStripDropDownButton() : new ToolStripSplitButton(),
                _ => new ToolStripMenuItem(),
            };
            DropDownControl.AddTarget(view.DropDown, ViewMode.Menu);
            return view;
        }
    }

    public class BarLargeButtonItem : BarButtonItem
    {
        public BarLargeButtonItem() { }
        public BarLargeButtonItem(BarManager manager, string caption) : base(manager, caption) { }
    }

    /// <summary>A text (status) item.</summary>
    public class BarStaticItem : BarItem
    {
        public BarStaticItem() { }
        public BarStaticItem(BarManager manager, string caption) : base(manager, caption) { }
        internal override ToolStripItem CreateView(ViewMode mode) => mode == ViewMode.Status ? new ToolStripStatusLabel() : new ToolStripLabel();
    }

    /// <summary>An editor on a bar (its Edit settings make the editor).</summary>
    public class BarEditItem : BarItem
    {
        public BarEditItem() { }
        public RepositoryItem Edit { get; set; }
        /// <summary>
        /// A plain property: the editor copies it only when its view is created, and later writes
        /// reach no editor that is already shown, unlike DevExpress, where setting EditValue
        /// updates the shown editor.
        /// </summary>
        public object EditValue { get; set; }
        internal override ToolStripItem CreateView(ViewMode mode)
        {
            if (Edit == null) return new ToolStripLabel();
            var editor = Edit.CreateEditor();
            editor.EditValue = EditValue;
            editor.EditValueChanged += (_, _) => EditValue = editor.EditValue;
            return new ToolStripControlHost(editor);
        }
    }

    /// <summary>A sub-menu: its links show as a drop-down.</summary>
    public class BarSubItem : BarItem
    {
        private readonly SubLinks _links;
        public BarSubItem() { _links = new SubLinks(this); }
        public BarSubItem(BarManager manager, string caption) : base(manager, caption) { _links = new SubLinks(this); }
        public LinksInfo LinksPersistInfo => _links.LinksPersistInfo;
        public BarItemLinkCollection ItemLinks => _links.ItemLinks;
        public BarItemLink AddItem(BarItem item) => _links.AddItem(item);
        public void BeginUpdate() => _links.BeginUpdate();
        public void EndUpdate() => _links.EndUpdate();

        internal override ToolStripItem CreateView(ViewMode mode)
        {
            ToolStripDropDownItem view = mode is ViewMode.Toolbar or ViewMode.Status ? new ToolStripDropDownButton() : new ToolStripMenuItem();
            _links.AddTarget(view.DropDown, ViewMode.Menu);
            return view;
        }

        private sealed class SubLinks : BarLinksHolder
        {
            private readonly BarSubItem _item;
            public SubLinks(BarSubItem item) { _item = item; }
        }
    }

    /// <summary>A context/drop-down menu of links.</summary>
    public class PopupMenu : BarLinksHolder
    {
        public PopupMenu() { }
        public PopupMenu(BarManager manager) { Manager = manager; }
        public PopupMenu(IContainer container) { container?.Add(this); }
        public BarManager Manager { get; set; }
        public string Name { get; set; }

        /// <summary>Shows the menu at a screen point.</summary>
        public void ShowPopup(Point screenPoint)
        {
            var menu = new ContextMenuStrip();
            AddTarget(menu, ViewMode.Menu);
            menu.Closed += (_, _) => menu.BeginInvoke(new Action(menu.Dispose));
            menu.Show(screenPoint);
        }
    }

    internal static class BarView
    {
        /// <summary>Replaces the items of a strip with views of the links.</summary>
        public static void Fill(ToolStripItemCollection target, IList<LinkPersistInfo> links, ViewMode mode)
        {
            var old = target.Cast<ToolStripItem>().ToList();
            target.Clear();
            foreach (var o in old) o.Dispose();
            foreach (var link in links)
            {
                if (link.Item == null) continue;
                ToolStripSeparator sep = null;
                if (link.BeginGroup && target.Count > 0) { sep = new ToolStripSeparator(); target.Add(sep); }
                var view = link.Item.CreateView(mode);
                view.Tag = new ViewTag { Item = link.Item, Link = link, Separator = sep, Mode = mode };
                var item = link.Item;
                if (view is ToolStripSplitButton split) split.ButtonClick += (_, _) => item.OnClick(link);
                else if (item is BarSubItem || view is ToolStripDropDownButton || item is BarButtonItem { DropDownControl: not null, ActAsDropDown: true }) { }
                else view.Click += (_, _) => item.OnClick(link);
                target.Add(view);
                item.Views.Add(view);
                item.SyncView(view);
            }
        }
    }
}
