// Placeholder for dx1's DevExpress.Drawing.DXFont (to be deleted when it lands).
namespace DevExpress.Drawing
{
    public class DXFont
    {
        public DXFont(string name, float size, FontStyle style = FontStyle.Regular, GraphicsUnit unit = GraphicsUnit.Point) { Name = name; Size = size; Style = style; Unit = unit; }
        public string Name { get; }
        public float Size { get; }
        public FontStyle Style { get; }
        public GraphicsUnit Unit { get; }
    }
}
