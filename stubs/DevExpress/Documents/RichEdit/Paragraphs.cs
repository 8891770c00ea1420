// Stand-in for DevExpress.XtraRichEdit.API.Native paragraphs (Paragraph, its formatting and tabs) over w:p/w:pPr.
using System.Collections;
using System.Globalization;
using System.Xml.Linq;

namespace DevExpress.XtraRichEdit.API.Native
{
    public enum ParagraphAlignment { Left, Right, Center, Justify }
    public enum ParagraphFirstLineIndent { None, Indented, Hanging }
    public enum ParagraphLineSpacing { Single, Sesquialteral, Double, Multiple, Exactly, AtLeast }
    public enum TabAlignmentType { Left, Center, Right, Decimal }
    public enum TabLeaderType { None, Dots, MiddleDots, Hyphens, Underline, ThickLine, EqualSign }

    public class ParagraphStyle
    {
        /// <summary>
        /// Name holds the style id from w:pStyle, which can differ from the style's display name,
        /// and each read of Style builds a new object, whereas DevExpress hands out the style
        /// object from the document's style collection.
        /// </summary>
        internal ParagraphStyle(string id) => Name = id;
        public string Name { get; }
    }

    public class TabInfo
    {
        /// <summary>Position in points.</summary>
        public float Position { get; set; }
        public TabAlignmentType Alignment { get; set; }
        public TabLeaderType Leader { get; set; }
    }

    public class TabInfoCollection : List<TabInfo>
    {
    }

    public class ParagraphCollection
    {
        readonly SubDocument _document;

        internal ParagraphCollection(SubDocument document) => _document = document;

        public ReadOnlyParagraphCollection Get(DocumentRange range) =>
            new(_document.ParagraphsIn(range).Select(s => X.Wrap(s, () => new Paragraph(s))).ToList());
    }

    public class ReadOnlyParagraphCollection : IReadOnlyList<Paragraph>
    {
        readonly List<Paragraph> _items;

        internal ReadOnlyParagraphCollection(List<Paragraph> items) => _items = items;

        public int Count => _items.Count;
        public Paragraph this[int index] => _items[index];
        public IEnumerator<Paragraph> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Paragraph formatting read from and written to w:pPr; lengths in points.</summary>
    public class Paragraph
    {
        readonly XElement _element;

        internal Paragraph(XElement element) => _element = element;

        static readonly string[] Order =
        {
            "pStyle", "keepNext", "keepLines", "pageBreakBefore", "framePr", "widowControl", "numPr", "suppressLineNumbers", "pBdr", "shd",
            "tabs", "suppressAutoHyphens", "kinsoku", "wordWrap", "overflowPunct", "topLinePunct", "autoSpaceDE", "autoSpaceDN", "bidi",
            "adjustRightInd", "snapToGrid", "spacing", "ind", "contextualSpacing", "mirrorIndents", "suppressOverlap", "jc", "textDirection",
            "textAlignment", "textboxTightWrap", "outlineLvl", "divId", "cnfStyle", "rPr", "sectPr", "pPrChange"
        };

        /// <summary>
        /// Only the paragraph's own w:pPr is read, so a property that comes from a style or from
        /// document defaults reads as null here, while DevExpress reports the effective formatting.
        /// </summary>
        XElement? Get(string name) => _element.Element(X.PPr)?.Element(X.W + name);

        XElement Make(string name)
        {
            var element = Get(name);
            if (element is null)
                X.SetChild(X.Props(_element, X.PPr), X.W + name, element = new XElement(X.W + name), Order);
            return element;
        }

        void Set(string name, XElement? value) => X.SetChild(X.Props(_element, X.PPr), X.W + name, value, Order);

        string? Attr(string name, string attribute) => (string?)Get(name)?.Attribute(X.W + attribute);

        void SetAttr(string name, string attribute, object? value)
        {
            if (value is null && Get(name) is null)
                return;
            Make(name).SetAttributeValue(X.W + attribute, value);
        }

        /// <summary>
        /// Lengths are always points in this stub, whatever the document's unit; DevExpress
        /// measures in Document.Unit, which is 1/300 inch by default. One twip is a twentieth of a
        /// point, so "240" reads as 12 and 12.3 is written as "246".
        /// </summary>
        static float? Twips(string? value) => value is null ? null : float.Parse(value, CultureInfo.InvariantCulture) / 20f;
        static string? ToTwips(float? points) => points is null ? null : ((int)Math.Round(points.Value * 20)).ToString(CultureInfo.InvariantCulture);

        bool? Flag(string name) => Get(name) is { } e ? (string?)e.Attribute(X.Val) is not ("0" or "false" or "off") : null;

        void SetFlag(string name, bool? value) => Set(name, value is null ? null : new XElement(X.W + name, value.Value ? null : new XAttribute(X.Val, "0")));

        public ParagraphStyle? Style
        {
            get => Attr("pStyle", "val") is { } id ? new ParagraphStyle(id) : null;
            set => Set("pStyle", value is null ? null : new XElement(X.W + "pStyle", new XAttribute(X.Val, value.Name)));
        }

        public ParagraphAlignment? Alignment
        {
            get => Attr("jc", "val") switch
            {
                null => null, "right" or "end" => ParagraphAlignment.Right, "center" => ParagraphAlignment.Center,
                "both" or "distribute" => ParagraphAlignment.Justify, _ => ParagraphAlignment.Left
            };
            set => Set("jc", value is null ? null : new XElement(X.W + "jc", new XAttribute(X.Val, value switch
            {
                ParagraphAlignment.Right => "right", ParagraphAlignment.Center => "center", ParagraphAlignment.Justify => "both", _ => "left"
            })));
        }

        public float? LeftIndent
        {
            get => Twips(Attr("ind", "left") ?? Attr("ind", "start"));
            set => SetAttr("ind", "left", ToTwips(value));
        }

        public float? RightIndent
        {
            get => Twips(Attr("ind", "right") ?? Attr("ind", "end"));
            set => SetAttr("ind", "right", ToTwips(value));
        }

        public ParagraphFirstLineIndent? FirstLineIndentType
        {
            get => Get("ind") is null ? null : Attr("ind", "hanging") is not null ? ParagraphFirstLineIndent.Hanging
                : Attr("ind", "firstLine") is not null ? ParagraphFirstLineIndent.Indented : ParagraphFirstLineIndent.None;
            set
            {
                var indent = FirstLineIndent ?? 0;
                SetAttr("ind", "hanging", value == ParagraphFirstLineIndent.Hanging ? ToTwips(indent) : null);
                SetAttr("ind", "firstLine", value == ParagraphFirstLineIndent.Indented ? ToTwips(indent) : null);
            }
        }

        public float? FirstLineIndent
        {
            get => Twips(Attr("ind", "hanging") ?? Attr("ind", "firstLine"));
            set => SetAttr("ind", Attr("ind", "hanging") is not null ? "hanging" : "firstLine", ToTwips(value));
        }

        public float? SpacingBefore
        {
            get => Twips(Attr("spacing", "before"));
            set => SetAttr("spacing", "before", ToTwips(value));
        }

        public float? SpacingAfter
        {
            get => Twips(Attr("spacing", "after"));
            set => SetAttr("spacing", "after", ToTwips(value));
        }

        public ParagraphLineSpacing? LineSpacingType
        {
            get => Attr("spacing", "line") is not { } line ? null : Attr("spacing", "lineRule") switch
            {
                "exact" => ParagraphLineSpacing.Exactly, "atLeast" => ParagraphLineSpacing.AtLeast,
                _ => line switch { "240" => ParagraphLineSpacing.Single, "360" => ParagraphLineSpacing.Sesquialteral, "480" => ParagraphLineSpacing.Double, _ => ParagraphLineSpacing.Multiple }
            };
            set
            {
                SetAttr("spacing", "lineRule", value switch { null => null, ParagraphLineSpacing.Exactly => "exact", ParagraphLineSpacing.AtLeast => "atLeast", _ => "auto" });
                var line = value switch { ParagraphLineSpacing.Single => "240", ParagraphLineSpacing.Sesquialteral => "360", ParagraphLineSpacing.Double => "480", _ => null };
                if (line is not null)
                    SetAttr("spacing", "line", line);
            }
        }

        public float? LineSpacingMultiplier
        {
            get => Attr("spacing", "line") is { } line && Attr("spacing", "lineRule") is null or "auto" ? float.Parse(line, CultureInfo.InvariantCulture) / 240f : null;
            set => SetAttr("spacing", "line", value is null ? null : ((int)Math.Round(value.Value * 240)).ToString(CultureInfo.InvariantCulture));
        }

        public float? LineSpacing
        {
            get => Attr("spacing", "lineRule") is "exact" or "atLeast" ? Twips(Attr("spacing", "line")) : null;
            set => SetAttr("spacing", "line", ToTwips(value));
        }

        public bool? KeepLinesTogether { get => Flag("keepLines"); set => SetFlag("keepLines", value); }
        public bool? KeepWithNext { get => Flag("keepNext"); set => SetFlag("keepNext", value); }
        public bool? ContextualSpacing { get => Flag("contextualSpacing"); set => SetFlag("contextualSpacing", value); }
        public bool? PageBreakBefore { get => Flag("pageBreakBefore"); set => SetFlag("pageBreakBefore", value); }
        public bool? SuppressHyphenation { get => Flag("suppressAutoHyphens"); set => SetFlag("suppressAutoHyphens", value); }

        public int? OutlineLevel
        {
            get => int.TryParse(Attr("outlineLvl", "val"), out var level) ? level : null;
            set => Set("outlineLvl", value is null ? null : new XElement(X.W + "outlineLvl", new XAttribute(X.Val, value)));
        }

        public Color? BackColor
        {
            get => Attr("shd", "fill") is { } fill && fill != "auto" && int.TryParse(fill, NumberStyles.HexNumber, null, out var rgb)
                ? Color.FromArgb(255, Color.FromArgb(rgb)) : null;
            set => Set("shd", value is null || value.Value.A == 0 ? null : new XElement(X.W + "shd", new XAttribute(X.Val, "clear"),
                new XAttribute(X.W + "color", "auto"), new XAttribute(X.W + "fill", $"{value.Value.R:X2}{value.Value.G:X2}{value.Value.B:X2}")));
        }

        static readonly string[] TabAlignments = { "left", "center", "right", "decimal" };
        static readonly string[] TabLeaders = { "none", "dot", "middleDot", "hyphen", "underscore", "heavy", "none" };

        /// <summary>The paragraph's own tab stops.</summary>
        public TabInfoCollection BeginUpdateTabs(bool onlyOwnTabs)
        {
            // The onlyOwnTabs argument is ignored and only tabs set on the paragraph itself come
            // back; DevExpress also returns tabs inherited from styles when it is false.
            var tabs = new TabInfoCollection();
            foreach (var tab in Get("tabs")?.Elements(X.W + "tab") ?? Enumerable.Empty<XElement>())
                tabs.Add(new TabInfo
                {
                    Position = Twips((string?)tab.Attribute(X.W + "pos")) ?? 0,
                    Alignment = (TabAlignmentType)Math.Max(0, Array.IndexOf(TabAlignments, (string?)tab.Attribute(X.Val) switch { "start" => "left", "end" => "right", var v => v })),
                    Leader = (TabLeaderType)Math.Max(0, Array.IndexOf(TabLeaders, (string?)tab.Attribute(X.W + "leader"))),
                });
            return tabs;
        }

        public void EndUpdateTabs(TabInfoCollection tabs) => Set("tabs", tabs.Count == 0 ? null : new XElement(X.W + "tabs",
            tabs.Select(s => new XElement(X.W + "tab", new XAttribute(X.Val, TabAlignments[(int)s.Alignment]),
                new XAttribute(X.W + "leader", TabLeaders[(int)s.Leader]), new XAttribute(X.W + "pos", ToTwips(s.Position)!)))));
    }
}
