// Placeholder for DevExpress.XtraPrinting.TextAlignment (dx3's namespace; to be deleted when theirs lands).
namespace DevExpress.XtraPrinting
{
    public enum TextAlignment { TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight, TopJustify, MiddleJustify, BottomJustify }
}
