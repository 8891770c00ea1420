// Stand-in for DevExpress.XtraRichEdit.API.Native tables (Table, TableRow, TableCell and their collections) over w:tbl/w:tr/w:tc.
using System.Collections;
using System.Xml.Linq;

namespace DevExpress.XtraRichEdit.API.Native
{
    public class TableCollection : IEnumerable<Table>
    {
        readonly SubDocument _document;

        internal TableCollection(SubDocument document) => _document = document;

        List<Table> All => _document.Owned(X.Tbl).Select(s => Table.Of(_document, s)).ToList();

        public int Count => All.Count;
        public Table this[int index] => All[index];

        /// <summary>Removes the table; a cell left without a closing paragraph gets an empty one.</summary>
        public void Remove(Table table)
        {
            var parent = table.Element.Parent;
            table.Element.Remove();
            if (parent?.Name == X.Tc && parent.Elements().LastOrDefault()?.Name != X.P)
                parent.Add(new XElement(X.P));
        }

        public IEnumerator<Table> GetEnumerator() => All.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Table
    {
        internal readonly SubDocument Document;
        internal readonly XElement Element;

        Table(SubDocument document, XElement element)
        {
            Document = document;
            Element = element;
        }

        internal static Table Of(SubDocument document, XElement element) => X.Wrap(element, () => new Table(document, element));

        public TableRowCollection Rows => new(this);

        public DocumentRange Range => new(Document, Element, false);

        /// <summary>The cell this table is nested in, or null.</summary>
        public TableCell? ParentCell => Element.Ancestors().TakeWhile(t => t != Document.Root).FirstOrDefault(f => f.Name == X.Tc) is { } cell
            ? TableCell.Of(Document, cell) : null;

        /// <summary>
        /// Empty in this stub, so nothing is deferred. In DevExpress, BeginUpdate suspends the
        /// table's updates until the matching EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
        }

        /// <summary>
        /// Empty as well. DevExpress applies the deferred table changes at this call.
        /// </summary>
        public void EndUpdate()
        {
        }

        static readonly string[] CellOrder = { "cnfStyle", "tcW", "gridSpan", "hMerge", "vMerge", "tcBorders", "shd", "noWrap", "tcMar", "textDirection", "tcFitText", "vAlign", "hideMark" };

        /// <summary>Merges the cells of one row from <paramref name="from"/> to <paramref name="to"/> into the first; their widths and non-empty paragraphs join it.</summary>
        public void MergeCells(TableCell from, TableCell to)
        {
            var row = from.Element.Parent!;
            // Unlike DevExpress, which can merge a rectangular block of cells spanning several
            // rows, this stub throws unless both cells are in the same row.
            if (to.Element.Parent != row)
                throw new InvalidOperationException("Only cells of one row can be merged.");
            var cells = row.Elements(X.Tc).ToList();
            int a = cells.IndexOf(from.Element), b = cells.IndexOf(to.Element);
            if (a > b)
                (a, b) = (b, a);
            var first = cells[a];
            var span = 0;
            var width = 0;
            foreach (var cell in cells.Skip(a).Take(b - a + 1))
            {
                var props = cell.Element(X.TcPr);
                span += int.TryParse((string?)props?.Element(X.W + "gridSpan")?.Attribute(X.Val), out var s) && s > 0 ? s : 1;
                width += int.TryParse((string?)props?.Element(X.W + "tcW")?.Attribute(X.W + "w"), out var w) ? w : 0;
                if (cell == first)
                    continue;
                var text = cell.Elements().Where(e => e.Name == X.Tbl || e.Name == X.P && SubDocument.ParagraphText(e).Length > 0).ToList();
                if (text.Count > 0)
                {
                    if (SubDocument.ParagraphText(first.Elements(X.P).Last()).Length == 0 && first.Elements().Count(c => c.Name == X.P || c.Name == X.Tbl) == 1)
                        first.Elements(X.P).Last().Remove();
                    first.Add(text);
                }
                cell.Remove();
            }
            var properties = X.Props(first, X.TcPr);
            X.SetChild(properties, X.W + "gridSpan", span > 1 ? new XElement(X.W + "gridSpan", new XAttribute(X.Val, span)) : null, CellOrder);
            if (width > 0 && properties.Element(X.W + "tcW") is { } tcW && (string?)tcW.Attribute(X.W + "type") == "dxa")
                tcW.SetAttributeValue(X.W + "w", width);
        }
    }

    public class TableRowCollection : IEnumerable<TableRow>
    {
        readonly Table _table;

        internal TableRowCollection(Table table) => _table = table;

        List<TableRow> All => _table.Element.Elements(X.Tr).Select(s => TableRow.Of(_table.Document, s)).ToList();

        public int Count => _table.Element.Elements(X.Tr).Count();
        public TableRow this[int index] => All[index];

        /// <summary>A new row after the given one, with the same cells, each holding one empty paragraph formatted as the cell's last.</summary>
        public TableRow InsertAfter(int rowIndex)
        {
            var source = All[rowIndex].Element;
            var copy = new XElement(source);
            foreach (var cell in copy.Elements(X.Tc))
            {
                var last = cell.Elements(X.P).LastOrDefault();
                foreach (var child in cell.Elements().Where(w => w.Name != X.TcPr).ToList())
                    child.Remove();
                cell.Add(new XElement(X.P, last?.Element(X.PPr) is { } ppr ? new XElement(ppr) : null));
            }
            source.AddAfterSelf(copy);
            return TableRow.Of(_table.Document, copy);
        }

        public IEnumerator<TableRow> GetEnumerator() => All.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class TableRow
    {
        internal readonly SubDocument Document;
        internal readonly XElement Element;

        TableRow(SubDocument document, XElement element)
        {
            Document = document;
            Element = element;
        }

        internal static TableRow Of(SubDocument document, XElement element) => X.Wrap(element, () => new TableRow(document, element));

        public TableCellCollection Cells => new(Element.Elements(X.Tc).Select(s => TableCell.Of(Document, s)).ToList());

        public int Index => Element.ElementsBeforeSelf(X.Tr).Count();

        public TableCell LastCell => Cells.Last();

        public void Delete() => Element.Remove();
    }

    public class TableCellCollection : IReadOnlyList<TableCell>
    {
        readonly List<TableCell> _cells;

        internal TableCellCollection(List<TableCell> cells) => _cells = cells;

        public int Count => _cells.Count;
        public TableCell this[int index] => _cells[index];
        public IEnumerator<TableCell> GetEnumerator() => _cells.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class TableCell
    {
        internal readonly SubDocument Document;
        internal readonly XElement Element;

        TableCell(SubDocument document, XElement element)
        {
            Document = document;
            Element = element;
        }

        internal static TableCell Of(SubDocument document, XElement element) => X.Wrap(element, () => new TableCell(document, element));

        /// <summary>The cell's paragraphs and nested tables.</summary>
        public DocumentRange ContentRange => new(Document, Element, true);

        public DocumentRange Range => new(Document, Element, true);

        public Table Table => Table.Of(Document, Element.Parent!.Parent!);

        public TableCell? Previous => Element.ElementsBeforeSelf(X.Tc).LastOrDefault() is { } cell ? Of(Document, cell) : null;

        /// <summary>Removes the cell; the row gets shorter.</summary>
        public void Delete() => Element.Remove();
    }
}
