// Stand-in for DevExpress.XtraRichEdit.API.Native Document/SubDocument, ranges and positions: a body, header, footer or text box of a docx, walked as XML.
using System.Text;
using System.Xml.Linq;
using Pkg = DocumentFormat.OpenXml.Packaging;

namespace DevExpress.XtraRichEdit.API.Native
{
    public enum SearchOptions { None = 0, CaseSensitive = 1, WholeWord = 2 }

    public enum InsertOptions { None, KeepSourceFormatting, UseDestinationStyles }

    internal static class X
    {
        public static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        public static readonly XNamespace R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        public static readonly XNamespace WP = "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing";
        public static readonly XNamespace A = "http://schemas.openxmlformats.org/drawingml/2006/main";
        public static readonly XNamespace Pic = "http://schemas.openxmlformats.org/drawingml/2006/picture";
        public static readonly XNamespace MC = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        public static readonly XName P = W + "p", Tbl = W + "tbl", Tr = W + "tr", Tc = W + "tc", Run = W + "r", T = W + "t",
            PPr = W + "pPr", TcPr = W + "tcPr", TxbxContent = W + "txbxContent", Drawing = W + "drawing", Val = W + "val";

        /// <summary>One wrapper object per element, so that the callers' reference comparisons hold.</summary>
        public static T Wrap<T>(XElement element, Func<T> make) where T : class
        {
            var wrapper = element.Annotation<T>();
            if (wrapper is null)
                element.AddAnnotation(wrapper = make());
            return wrapper;
        }

        /// <summary>Puts <paramref name="child"/> into <paramref name="parent"/> in the schema order given, replacing one of its name.</summary>
        public static void SetChild(XElement parent, XName name, XElement? child, string[] order)
        {
            parent.Element(name)?.Remove();
            if (child is null)
                return;
            var rank = Array.IndexOf(order, name.LocalName);
            var after = parent.Elements().LastOrDefault(e => e.Name.Namespace == W && Array.IndexOf(order, e.Name.LocalName) is var i && i >= 0 && i < rank);
            if (after is null)
                parent.AddFirst(child);
            else
                after.AddAfterSelf(child);
        }

        public static XElement Props(XElement owner, XName name)
        {
            var props = owner.Element(name);
            if (props is null)
                owner.AddFirst(props = new XElement(name));
            return props;
        }
    }

    public class DocumentPosition
    {
        internal enum Edge { Before, After, Start, End }
        internal readonly SubDocument Doc;
        internal readonly XElement Node;
        internal readonly Edge At;

        internal DocumentPosition(SubDocument doc, XElement node, Edge at)
        {
            Doc = doc;
            Node = node;
            At = at;
        }

        /// <summary>The place in document order (elements counted from the start of the part); -1 once the place is gone.</summary>
        public int ToInt()
        {
            var index = 0;
            var end = At is Edge.After or Edge.End ? (Node.DescendantsAndSelf().LastOrDefault() ?? Node) : Node;
            foreach (var element in Doc.Root.DescendantsAndSelf())
            {
                if (element == end)
                    return At is Edge.Before ? index : index + 1;
                index++;
            }
            return -1;
        }

        public override string ToString() => ToInt().ToString();
    }

    public class DocumentRange
    {
        internal readonly SubDocument Doc;
        internal readonly XElement Node;
        /// <summary>True: the content of a container (part, cell); false: the element itself.</summary>
        internal readonly bool Content;

        internal DocumentRange(SubDocument doc, XElement node, bool content, DocumentPosition? start = null)
        {
            Doc = doc;
            Node = node;
            Content = content;
            Start = start ?? new DocumentPosition(doc, node, content ? DocumentPosition.Edge.Start : DocumentPosition.Edge.Before);
            End = new DocumentPosition(doc, node, content ? DocumentPosition.Edge.End : DocumentPosition.Edge.After);
        }

        public DocumentPosition Start { get; }
        public DocumentPosition End { get; }
    }

    /// <summary>A body, header, footer or text box: the XML container of its paragraphs and tables.</summary>
    public class SubDocument
    {
        internal readonly RichEditDocumentServer Server;
        readonly Pkg.OpenXmlPart? _part;
        readonly XElement? _root;

        internal SubDocument(RichEditDocumentServer server, Pkg.OpenXmlPart? part, XElement? root)
        {
            Server = server;
            _part = part;
            _root = root;
        }

        internal virtual XElement Root => _root!;
        internal virtual Pkg.OpenXmlPart OwnPart => _part!;

        public DocumentRange Range => new(this, Root, true);

        /// <summary>Whether the element belongs to this part and not to a text box inside it.</summary>
        internal bool Owns(XElement element) => Owns(element, false);

        bool Owns(XElement element, bool fallback)
        {
            foreach (var ancestor in element.Ancestors())
            {
                if (ancestor == Root)
                    return true;
                if (ancestor.Name == X.TxbxContent || !fallback && ancestor.Name == X.MC + "Fallback")
                    return false;
            }
            return false;
        }

        internal IEnumerable<XElement> Owned(XName name, XElement? within = null) =>
            (within ?? Root).Descendants(name).Where(Owns);

        internal IEnumerable<XElement> ParagraphsIn(DocumentRange? range)
        {
            if (range is null)
                return Owned(X.P);
            if (range.Node.Name == X.P)
                return new[] { range.Node };
            return range.Node.AncestorsAndSelf(X.P).Take(1).Concat(Owned(X.P, range.Node)).Where(Owns).ToList();
        }

        public string Text => GetText(Range);

        public string GetText(DocumentRange range) => string.Join("\r\n", ParagraphsIn(range).Select(ParagraphText));

        static IEnumerable<XElement> Atoms(XElement paragraph) => paragraph.Descendants()
            .Where(e => e.Parent!.Name == X.Run && (e.Name == X.T || e.Name == X.W + "tab" || e.Name == X.W + "br" || e.Name == X.W + "cr")
                && e.Ancestors(X.P).First() == paragraph && !e.Ancestors(X.MC + "Fallback").Any());

        static string AtomText(XElement atom) => atom.Name == X.T ? atom.Value : atom.Name.LocalName == "tab" ? "\t" : "\n";

        internal static string ParagraphText(XElement paragraph) => string.Concat(Atoms(paragraph).Select(AtomText));

        public int ReplaceAll(string find, string replace, SearchOptions options) => ReplaceAll(find, replace, options, null);

        /// <summary>Replaces the text wherever it stands in one paragraph, over run boundaries; the replacement takes the formatting of the first run.</summary>
        public int ReplaceAll(string find, string replace, SearchOptions options, DocumentRange? range)
        {
            if (string.IsNullOrEmpty(find))
                return 0;
            replace ??= string.Empty;
            var comparison = options.HasFlag(SearchOptions.CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            var count = 0;
            foreach (var paragraph in ParagraphsIn(range).ToList())
            {
                var map = new List<(XElement Atom, int Offset)>();
                var text = new StringBuilder();
                foreach (var atom in Atoms(paragraph))
                {
                    var value = AtomText(atom);
                    for (var i = 0; i < value.Length; i++)
                        map.Add((atom, atom.Name == X.T ? i : -1));
                    text.Append(value);
                }

                var s = text.ToString();
                var matches = new List<int>();
                var at = s.IndexOf(find, comparison);
                while (at >= 0)
                {
                    var word = !options.HasFlag(SearchOptions.WholeWord)
                        || !(at > 0 && char.IsLetterOrDigit(s[at - 1]) || at + find.Length < s.Length && char.IsLetterOrDigit(s[at + find.Length]));
                    if (word)
                        matches.Add(at);
                    at = s.IndexOf(find, word ? at + find.Length : at + 1, comparison);
                }

                var touched = new HashSet<XElement>();
                foreach (var match in Enumerable.Reverse(matches))
                {
                    var chars = map.Skip(match).Take(find.Length).ToList();
                    var first = chars.FirstOrDefault(f => f.Offset >= 0);
                    if (first.Atom is null)
                        continue;
                    foreach (var group in chars.GroupBy(g => g.Atom).Reverse())
                    {
                        if (group.Key.Name != X.T)
                        {
                            group.Key.Remove();
                            continue;
                        }
                        var offset = group.First().Offset;
                        var value = group.Key.Value;
                        group.Key.Value = value.Substring(0, offset) + (group.Key == first.Atom ? replace : "") + value.Substring(offset + group.Count());
                        group.Key.SetAttributeValue(XNamespace.Xml + "space", "preserve");
                        touched.Add(group.Key);
                    }
                    count++;
                }

                foreach (var t in touched.Where(w => w.Parent is not null && w.Value.IndexOfAny(new[] { '\r', '\n' }) >= 0))
                {
                    var lines = t.Value.Replace("\r\n", "\n").Split('\n', '\r');
                    t.ReplaceWith(lines.SelectMany((line, i) => i == 0
                        ? new[] { new XElement(X.T, new XAttribute(XNamespace.Xml + "space", "preserve"), line) }
                        : new[] { new XElement(X.W + "br"), new XElement(X.T, new XAttribute(XNamespace.Xml + "space", "preserve"), line) }));
                }
            }
            return count;
        }

        /// <summary>Empties a container (a cell keeps one paragraph with the formatting of its last one) or removes an element.</summary>
        public void Delete(DocumentRange range)
        {
            if (!range.Content)
            {
                range.Node.Remove();
                return;
            }
            var container = range.Node;
            var last = container.Elements(X.P).LastOrDefault();
            foreach (var child in container.Elements().Where(w => !w.Name.LocalName.EndsWith("Pr", StringComparison.Ordinal)).ToList())
                child.Remove();
            var paragraph = new XElement(X.P, last?.Element(X.PPr) is { } ppr ? new XElement(ppr) : null);
            if (container.Element(X.W + "sectPr") is { } sectPr)
                sectPr.AddBeforeSelf(paragraph);
            else
                container.Add(paragraph);
        }

        /// <summary>The paragraph and the node before which inline content goes at this position.</summary>
        (XElement Paragraph, XElement? Before) Place(DocumentPosition position)
        {
            var node = position.Node;
            switch (position.At)
            {
                case DocumentPosition.Edge.Start:
                    var first = node.Name == X.P ? node : Owned(X.P, node).First();
                    return (first, first.Elements().FirstOrDefault(e => e.Name != X.PPr));
                case DocumentPosition.Edge.End:
                    var last = node.Name == X.P ? node : Owned(X.P, node).Last();
                    return (last, null);
                case DocumentPosition.Edge.After:
                    return (node.AncestorsAndSelf(X.P).First(), node.ElementsAfterSelf().FirstOrDefault());
                default:
                    return (node.AncestorsAndSelf(X.P).First(), node);
            }
        }

        internal void InsertRun(DocumentPosition position, XElement run)
        {
            var (paragraph, before) = Place(position);
            if (before is null)
                paragraph.Add(run);
            else
                before.AddBeforeSelf(run);
        }

        public DocumentRange InsertText(DocumentPosition position, string text)
        {
            var properties = position.Node.AncestorsAndSelf(X.Run).FirstOrDefault()?.Element(X.W + "rPr");
            var run = new XElement(X.Run, properties is null ? null : new XElement(properties),
                new XElement(X.T, new XAttribute(XNamespace.Xml + "space", "preserve"), text));
            InsertRun(position, run);
            return new DocumentRange(this, run, false);
        }

        /// <summary>
        /// Copies the content of a range to a position: whole paragraphs and tables go before the target paragraph,
        /// the runs of the last source paragraph go into it (it keeps its own paragraph formatting).
        /// </summary>
        public DocumentRange InsertDocumentContent(DocumentPosition position, DocumentRange source, InsertOptions options = InsertOptions.None)
        {
            var blocks = source.Content
                ? source.Node.Elements().Where(w => !w.Name.LocalName.EndsWith("Pr", StringComparison.Ordinal)).ToList()
                : new List<XElement> { source.Node };
            var (paragraph, before) = Place(position);
            var copies = blocks.Select(s => new XElement(s)).ToList();
            foreach (var docPr in copies.SelectMany(s => s.DescendantsAndSelf(X.WP + "docPr")))
                docPr.SetAttributeValue("id", Server.Document.NextShapeId());
            if (copies.LastOrDefault() is { } last && (last.Name == X.P || last.Name == X.Run))
            {
                copies.RemoveAt(copies.Count - 1);
                var inline = (last.Name == X.P ? last.Elements().Where(w => w.Name != X.PPr) : new[] { last }).ToList();
                foreach (var node in inline)
                    if (before is null) paragraph.Add(node); else before.AddBeforeSelf(node);
            }
            foreach (var block in copies)
                paragraph.AddBeforeSelf(block);
            return new DocumentRange(this, paragraph, true);
        }

        public TableCollection Tables => new(this);

        public ParagraphCollection Paragraphs => new(this);

        /// <summary>The text boxes of the part.</summary>
        public ShapeCollection Shapes => new(Root.Descendants(X.TxbxContent).Where(w => Owns(w, true)).Select(s => (Shape)X.Wrap(s, () => new TextBoxShape(new SubDocument(Server, OwnPart, s)))).ToList());
    }

    public class Document : SubDocument
    {
        internal Document(RichEditDocumentServer server) : base(server, null, null)
        {
        }

        internal override XElement Root => Server.Xml(OwnPart).Element(X.W + "body")!;
        internal override Pkg.OpenXmlPart OwnPart => Server.Main;

        /// <summary>
        /// BeginUpdate and EndUpdate do nothing in this stub, and every edit changes the XML at
        /// once; DevExpress uses them to batch edits.
        /// </summary>
        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }

        public IEnumerable<Section> Sections => Root.Descendants(X.W + "sectPr").Where(Owns).Select(s => X.Wrap(s, () => new Section(this, s))).ToList();

        public DocumentImageCollection Images => new(this);

        internal int NextShapeId()
        {
            var ids = Root.Document!.Descendants(X.WP + "docPr").Select(s => int.TryParse((string?)s.Attribute("id"), out var i) ? i : 0);
            return ids.DefaultIfEmpty(0).Max() + 1 + _issued++;
        }

        int _issued;
    }

    public enum HeaderFooterType { First, Primary, Even, Odd = Primary }

    public class Section
    {
        readonly Document _document;
        readonly XElement _properties;

        internal Section(Document document, XElement properties)
        {
            _document = document;
            _properties = properties;
        }

        static string Kind(HeaderFooterType type) => type switch { HeaderFooterType.First => "first", HeaderFooterType.Even => "even", _ => "default" };

        XElement? Reference(string name, HeaderFooterType type) =>
            _properties.Elements(X.W + name).FirstOrDefault(f => ((string?)f.Attribute(X.W + "type") ?? "default") == Kind(type));

        /// <summary>
        /// A missing header or footer of the requested type throws here, while DevExpress
        /// BeginUpdateHeader and BeginUpdateFooter create it.
        /// </summary>
        SubDocument Open(string name, HeaderFooterType type)
        {
            var reference = Reference(name, type) ?? throw new InvalidOperationException($"The section has no {name} of type {type}.");
            return _document.Server.Part(_document.Server.Main.GetPartById((string)reference.Attribute(X.R + "id")!));
        }

        public bool HasHeader(HeaderFooterType type) => Reference("headerReference", type) is not null;
        public bool HasFooter(HeaderFooterType type) => Reference("footerReference", type) is not null;
        public SubDocument BeginUpdateHeader(HeaderFooterType type) => Open("headerReference", type);
        public SubDocument BeginUpdateFooter(HeaderFooterType type) => Open("footerReference", type);

        /// <summary>
        /// The edits are already in the cached XML, which Save writes out, so nothing has to be
        /// committed here as it does in DevExpress.
        /// </summary>
        public void EndUpdateHeader(SubDocument document)
        {
        }

        public void EndUpdateFooter(SubDocument document)
        {
        }
    }
}
