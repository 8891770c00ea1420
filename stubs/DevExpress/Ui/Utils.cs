// Stand-in for DevExpress.Utils basics (appearance, alignment enums, shortcuts, tool tips), DevExpress.Images, DevExpress.Drawing.DXFont and Xpo LockingException.
using System.ComponentModel;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True, False }
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum WordWrap { Default, NoWrap, Wrap }
    public enum Locations { Default, Left, Top, Right, Bottom }
    public enum SvgImageColorizationMode { Default, None, CommonPalette, Full }
    public enum ToolTipAnchor { Default, Object, Cursor }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
        public WordWrap WordWrap { get; set; }
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
        public bool UseTextOptions { get; set; }
    }

    /// <summary>Colours, font and text options of a painted element; DefaultFont is the font every form and control starts with.</summary>
    public class AppearanceObject
    {
        private static Font _defaultFont;
        /// <summary>The program's zoom sets it before any form is made; XtraForm/XtraUserControl take it as their Font.</summary>
        public static Font DefaultFont
        {
            get => _defaultFont ??= Control.DefaultFont;
            set => _defaultFont = value;
        }

        private Color _backColor, _foreColor;
        private Font _font;
        public Color BackColor { get => _backColor; set { _backColor = value; Options.UseBackColor = true; } }
        public Color BackColor2 { get; set; }
        public Color ForeColor { get => _foreColor; set { _foreColor = value; Options.UseForeColor = true; } }
        public Font Font { get => _font; set { _font = value; Options.UseFont = true; } }
        public FontStyle FontStyleDelta { get; set; }
        public TextOptions TextOptions { get; } = new();
        public AppearanceOptions Options { get; } = new();

        /// <summary>Font of this appearance, the style delta applied, over the given base font.</summary>
        public Font GetFont(Font baseFont) =>
            Font ?? (FontStyleDelta != FontStyle.Regular && baseFont != null ? new Font(baseFont, baseFont.Style | FontStyleDelta) : baseFont);

        /// <summary>Puts the set colours/font/alignment on a WinForms control.</summary>
        public void ApplyTo(Control c)
        {
            if (Options.UseBackColor && !BackColor.IsEmpty) c.BackColor = BackColor;
            if (Options.UseForeColor && !ForeColor.IsEmpty) c.ForeColor = ForeColor;
            if (Font != null || FontStyleDelta != FontStyle.Regular) c.Font = GetFont(c.Font);
            if (c is TextBox t && TextOptions.HAlignment != HorzAlignment.Default)
                t.TextAlign = TextOptions.HAlignment switch { HorzAlignment.Center => HorizontalAlignment.Center, HorzAlignment.Far => HorizontalAlignment.Right, _ => HorizontalAlignment.Left };
        }
    }

    public class SerializableAppearanceObject : AppearanceObject { }

    public class KeyShortcut
    {
        public KeyShortcut(Keys key) { Key = key; }
        public Keys Key { get; }
    }

    public class PointFloat
    {
        public PointFloat(float x, float y) { X = x; Y = y; }
        public float X { get; set; }
        public float Y { get; set; }
    }

    public class DXMouseEventArgs : MouseEventArgs
    {
        public DXMouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta) : base(button, clicks, x, y, delta) { }
        public bool Handled { get; set; }
    }

    public class LayoutUpgradeEventArgs : EventArgs
    {
        public LayoutUpgradeEventArgs(string previousVersion) { PreviousVersion = previousVersion; }
        public string PreviousVersion { get; }
    }

    public class ToolTipControlInfo
    {
        public ToolTipControlInfo(object @object, string text) { Object = @object; Text = text; }
        public object Object { get; }
        public string Text { get; }
    }

    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControllerGetActiveObjectInfoEventArgs(Control selectedControl, Point position) { SelectedControl = selectedControl; ControlMousePosition = position; }
        public object SelectedControl { get; }
        public Point ControlMousePosition { get; }
        public ToolTipControlInfo Info { get; set; }
    }

    /// <summary>Asks its handlers for the tip of the object under the mouse of a control it is attached to (see Attach) and shows it.</summary>
    public class ToolTipController : Component
    {
        private readonly ToolTip _tip = new();
        private object _shown;
        public ToolTipController() { }
        public ToolTipController(IContainer container) { container?.Add(this); }
        public event EventHandler<ToolTipControllerGetActiveObjectInfoEventArgs> GetActiveObjectInfo;

        /// <summary>Hooks mouse moves of the control (a control taking this controller calls it).</summary>
        public void Attach(Control control)
        {
            control.MouseMove += (_, e) => Update(control, e.Location);
            control.MouseLeave += (_, _) => { _tip.Hide(control); _shown = null; };
        }

        private void Update(Control control, Point p)
        {
            var args = new ToolTipControllerGetActiveObjectInfoEventArgs(control, p);
            GetActiveObjectInfo?.Invoke(this, args);
            var key = args.Info?.Object;
            if (Equals(key, _shown)) return;
            _shown = key;
            if (args.Info == null) _tip.Hide(control);
            else _tip.Show(args.Info.Text, control, p.X + 12, p.Y + 18);
        }
    }
}

namespace DevExpress.Utils.Animation { }
namespace DevExpress.Utils.Extensions { }
namespace DevExpress.Utils.Layout { }
namespace DevExpress.LookAndFeel { }

namespace DevExpress.Images
{
    /// <summary>Named images of the suite; they cannot be had here, so each name gives a blank 16×16 (32×32 for "large"/"32x32" names) placeholder.</summary>
    public class ImageResourceCache
    {
        public static ImageResourceCache Default { get; } = new();
        private readonly Dictionary<string, Image> _cache = new(StringComparer.OrdinalIgnoreCase);

        public Image GetImage(string name)
        {
            lock (_cache)
            {
                if (_cache.TryGetValue(name ?? "", out var img)) return img;
                var size = (name ?? "").Contains("32x32") || (name ?? "").Contains("large") ? 32 : 16;
                return _cache[name ?? ""] = new Bitmap(size, size);
            }
        }
    }
}

namespace DevExpress.Xpo.DB.Exceptions
{
    /// <summary>Thrown by the program's own CRUD code when a record was changed by someone else.</summary>
    public class LockingException : Exception
    {
        public LockingException() : base("The record was modified by another user.") { }
        public LockingException(string message) : base(message) { }
        public LockingException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace DevExpress.Drawing
{
    /// <summary>A font description (name, size, style, unit), as reports use it.</summary>
    public class DXFont
    {
        public DXFont(string name, float size, FontStyle style = FontStyle.Regular, GraphicsUnit unit = GraphicsUnit.Point) { Name = name; Size = size; Style = style; Unit = unit; }
        public string Name { get; }
        public float Size { get; }
        public FontStyle Style { get; }
        public GraphicsUnit Unit { get; }
        public Font ToFont() => new(Name, Size, Style, Unit);
    }
}
