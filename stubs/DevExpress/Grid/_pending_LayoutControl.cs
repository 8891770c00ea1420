// Placeholder for dx1's XtraLayout stand-in (to be deleted when it lands): only what the search lookup popup needs.
namespace DevExpress.XtraLayout.Utils
{
    public enum InsertType { Left, Right, Top, Bottom }
}
namespace DevExpress.XtraLayout
{
    using DevExpress.XtraLayout.Utils;
    public enum TextAlignModeItem { UseParentOptions, AutoSize, CustomSize }
    public class BaseLayoutItem { public string Name { get; set; } }
    public class LayoutControlItem : BaseLayoutItem
    {
        internal LayoutControl Owner;
        public Control Control { get; set; }
        public bool TextVisible { get; set; }
        public Size TextSize { get; set; }
        public TextAlignModeItem TextAlignMode { get; set; }
        public void Move(BaseLayoutItem item, InsertType type) { }
    }
    public class LayoutControlGroup
    {
        internal LayoutControl Owner;
        public LayoutControlItem AddItem() { var i = new LayoutControlItem { Owner = Owner }; Owner.Items.Add(i); return i; }
    }
    public class LayoutControl : FlowLayoutPanel
    {
        public LayoutControl() { Root = new LayoutControlGroup { Owner = this }; }
        public LayoutControlGroup Root { get; }
        public List<BaseLayoutItem> Items { get; } = new();
    }
}
