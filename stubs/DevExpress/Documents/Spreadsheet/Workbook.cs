// Stand-in for DevExpress.Spreadsheet (Workbook, Worksheet, CellRange, cells and their formatting) over ClosedXML; PDF through LibreOffice.
using System.Collections;
using System.Globalization;
using ClosedXML.Excel;
using ClosedXML.Excel.Drawings;
using DevExpress.Office;
using DevExpress.XtraPrinting;
using DevExpress.XtraSpreadsheet.DocumentFormats;

namespace DevExpress.Spreadsheet
{
    public enum DocumentFormat { Undefined, Xlsx, Xls, OpenXml = Xlsx }
    public enum WorkbookCalculationMode { Automatic, AutomaticExceptTables, Manual }
    public enum FormulaReplacementMode { ZeroConstant, ErrorValue }
    public enum ShapeType { Unknown, Picture, Chart, Group, Shape }
    public enum SpreadsheetHorizontalAlignment { General, Left, Center, Right, Fill, Justify, CenterContinuous, Distributed }
    public enum SpreadsheetVerticalAlignment { Top, Center, Bottom, Justify, Distributed }

    public interface IWorkbook
    {
        WorksheetCollection Worksheets { get; }
    }

    public class WorkbookOptions
    {
        /// <summary>Formulas are never recalculated here; the stored values are kept.</summary>
        public WorkbookCalculationMode CalculationMode { get; set; }
    }

    public class Workbook : IWorkbook, IDisposable
    {
        internal XLWorkbook Book = null!;

        public Workbook()
        {
            Worksheets = new WorksheetCollection(this);
            Open(new XLWorkbook());
            Book.AddWorksheet("Sheet1");
        }

        public WorksheetCollection Worksheets { get; }
        public WorkbookOptions Options { get; } = new();
        /// <summary>
        /// Only stored, and nothing shown here reads it. DevExpress measures sizes and positions in
        /// this unit.
        /// </summary>
        public DocumentUnit Unit { get; set; }

        /// <summary>Raised after a document is loaded.</summary>
        internal event EventHandler? Loaded;

        void Open(XLWorkbook book)
        {
            Book?.Dispose();
            Book = book;
            Worksheets.Reset();
        }

        /// <summary>
        /// Empty in this stub, so every change goes straight to the ClosedXML workbook. In
        /// DevExpress, BeginUpdate locks the workbook so that changes are applied together at
        /// EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }

        public void CalculateFullRebuild() => Book.RecalculateAllFormulas();

        public void LoadDocument(string path) => LoadDocument(File.ReadAllBytes(path));

        public void LoadDocument(Stream stream) => LoadDocument(Tools.ReadAll(stream));

        /// <summary>
        /// The format argument is ignored, and the content is sniffed as in the other overloads.
        /// DevExpress reads the stream in the given format.
        /// </summary>
        public void LoadDocument(Stream stream, DocumentFormat format) => LoadDocument(Tools.ReadAll(stream));

        /// <summary>xlsx directly; anything else (xls) through LibreOffice first.</summary>
        void LoadDocument(byte[] data)
        {
            if (!SpreadsheetFormats.IsOpenXml(data))
                data = Tools.Convert(data, SpreadsheetFormats.IsBinaryXls(data) ? "xls" : "csv", "xlsx");
            Open(new XLWorkbook(new MemoryStream(data)));
            Loaded?.Invoke(this, EventArgs.Empty);
        }

        internal byte[] ToXlsx()
        {
            using var stream = new MemoryStream();
            Book.SaveAs(stream);
            return stream.ToArray();
        }

        /// <summary>
        /// The format argument is ignored and xlsx is always written, even for Xls. DevExpress
        /// saves in the requested format.
        /// </summary>
        public void SaveDocument(Stream stream, DocumentFormat format)
        {
            var data = ToXlsx();
            stream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Here too the file is always xlsx, whatever format is passed.
        /// </summary>
        public Task SaveDocumentAsync(string path, DocumentFormat format) => Task.Run(() => File.WriteAllBytes(path, ToXlsx()));

        /// <summary>
        /// The options argument is ignored in both overloads, and LibreOffice lays out the pages
        /// instead of DevExpress's exporter.
        /// </summary>
        public void ExportToPdf(string path, PdfExportOptions? options = null) => File.WriteAllBytes(path, Tools.Convert(ToXlsx(), "xlsx", "pdf"));

        public void ExportToPdf(Stream stream, PdfExportOptions? options = null)
        {
            var pdf = Tools.Convert(ToXlsx(), "xlsx", "pdf");
            stream.Write(pdf, 0, pdf.Length);
        }

        public void Dispose() => Book?.Dispose();
    }

    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        readonly Workbook _workbook;
        readonly Dictionary<IXLWorksheet, Worksheet> _sheets = new();

        internal WorksheetCollection(Workbook workbook) => _workbook = workbook;

        internal void Reset() => _sheets.Clear();

        internal Worksheet Of(IXLWorksheet sheet)
        {
            if (!_sheets.TryGetValue(sheet, out var wrapper))
                _sheets[sheet] = wrapper = new Worksheet(_workbook, sheet);
            return wrapper;
        }

        public Worksheet this[int index] => Of(_workbook.Book.Worksheet(index + 1));

        public Worksheet ActiveWorksheet
        {
            get => Of(_workbook.Book.Worksheets.FirstOrDefault(f => f.TabActive) ?? _workbook.Book.Worksheet(1));
            set
            {
                foreach (var sheet in _workbook.Book.Worksheets)
                    sheet.TabActive = sheet == value.Sheet;
            }
        }

        public IEnumerator<Worksheet> GetEnumerator() => _workbook.Book.Worksheets.Select(Of).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class WorksheetCopyOptions
    {
        public FormulaReplacementMode InvalidFormulaReplacementMode { get; set; }
    }

    public class WorksheetPrintOptions
    {
        readonly Worksheet _sheet;

        internal WorksheetPrintOptions(Worksheet sheet) => _sheet = sheet;

        IXLPageSetup Setup => _sheet.Sheet.PageSetup;

        /// <summary>Scale to FitToWidth pages across and FitToHeight down (0: as many as needed).</summary>
        public bool FitToPage
        {
            get => Setup.PagesWide > 0 || Setup.PagesTall > 0;
            set
            {
                if (value)
                    Setup.FitToPages(Math.Max(0, Setup.PagesWide), Math.Max(0, Setup.PagesTall));
                else
                    Setup.AdjustTo(100);
            }
        }

        public int FitToWidth
        {
            get => Setup.PagesWide;
            set => Setup.FitToPages(value, Math.Max(0, Setup.PagesTall));
        }

        public int FitToHeight
        {
            get => Setup.PagesTall;
            set => Setup.FitToPages(Math.Max(0, Setup.PagesWide), value);
        }
    }

    public class Shape
    {
        readonly IXLPicture _picture;

        internal Shape(IXLPicture picture) => _picture = picture;

        public ShapeType ShapeType => ShapeType.Picture;
        public void Delete() => _picture.Delete();
    }

    public class Worksheet
    {
        readonly Workbook _workbook;
        internal IXLWorksheet Sheet;

        internal Worksheet(Workbook workbook, IXLWorksheet sheet)
        {
            _workbook = workbook;
            Sheet = sheet;
            Cells = new CellCollection(this);
            Range = new RangeProvider(this);
            Rows = new RowCollection(this);
            Columns = new ColumnCollection(this);
            PrintOptions = new WorksheetPrintOptions(this);
        }

        public string Name
        {
            get => Sheet.Name;
            set => Sheet.Name = value;
        }

        public CellCollection Cells { get; }
        public RangeProvider Range { get; }
        public RowCollection Rows { get; }
        public ColumnCollection Columns { get; }
        public WorksheetPrintOptions PrintOptions { get; }

        /// <summary>The pictures of the sheet (charts are not read).</summary>
        public IEnumerable<Shape> Shapes => Sheet.Pictures.Select(s => new Shape(s)).ToList();

        public CellRange GetUsedRange() => new(this, (IXLRangeBase?)Sheet.RangeUsed() ?? Sheet.Range("A1"));

        /// <summary>Replaces this sheet's content with a copy of another sheet; with ZeroConstant, formulas pointing to other sheets become 0.</summary>
        public void CopyFrom(Worksheet source, WorksheetCopyOptions? options = null)
        {
            var name = Sheet.Name;
            var position = Sheet.Position;
            Sheet.Delete();
            var copy = source.Sheet.CopyTo(_workbook.Book, name, position);
            if ((options?.InvalidFormulaReplacementMode ?? FormulaReplacementMode.ZeroConstant) == FormulaReplacementMode.ZeroConstant)
                foreach (var cell in copy.CellsUsed(c => c.HasFormula && c.FormulaA1.Contains('!')))
                    cell.Value = 0;
            Sheet = copy;
        }

        // Selection and scrolling: state kept here and shown by SpreadsheetControl.
        CellRange? _selected;
        internal event Action<CellRange>? Scrolled;

        public CellRange SelectedCell
        {
            get => _selected ??= Cells[0, 0];
            set => _selected = value;
        }

        /// <summary>
        /// This always gives a single range, the current SelectedCell. DevExpress returns every
        /// range of a multiple selection.
        /// </summary>
        public IList<CellRange> GetSelectedRanges() => new List<CellRange> { SelectedCell };

        public void ScrollTo(CellRange range) => Scrolled?.Invoke(range);
    }

    public class CellCollection
    {
        readonly Worksheet _sheet;

        internal CellCollection(Worksheet sheet) => _sheet = sheet;

        public Cell this[string reference] => new(_sheet, _sheet.Sheet.Cell(reference));
        public Cell this[int row, int column] => new(_sheet, _sheet.Sheet.Cell(row + 1, column + 1));

        public IList<CellRange> GetMergedRanges() => _sheet.Sheet.MergedRanges.Select(s => new CellRange(_sheet, s)).ToList();
    }

    public class RangeProvider
    {
        readonly Worksheet _sheet;

        internal RangeProvider(Worksheet sheet) => _sheet = sheet;

        public CellRange this[string reference] => new(_sheet, _sheet.Sheet.Range(reference));

        /// <summary>By zero-based column and row indexes.</summary>
        public CellRange FromLTRB(int left, int top, int right, int bottom) => new(_sheet, _sheet.Sheet.Range(top + 1, left + 1, bottom + 1, right + 1));
    }

    public class RowCollection
    {
        readonly Worksheet _sheet;

        internal RowCollection(Worksheet sheet) => _sheet = sheet;

        public CellRange this[int index] => new(_sheet, _sheet.Sheet.Row(index + 1));
        public int LastUsedIndex => (_sheet.Sheet.LastRowUsed()?.RowNumber() ?? 0) - 1;
    }

    public class ColumnCollection
    {
        readonly Worksheet _sheet;

        internal ColumnCollection(Worksheet sheet) => _sheet = sheet;

        public int LastUsedIndex => (_sheet.Sheet.LastColumnUsed()?.ColumnNumber() ?? 0) - 1;

        /// <summary>Fits the widths of columns first..last (zero-based, inclusive) to their content.</summary>
        public void AutoFit(int first, int last) => _sheet.Sheet.Columns(first + 1, last + 1).AdjustToContents();
    }

    /// <summary>A cell's value.</summary>
    public class CellValue
    {
        internal readonly XLCellValue XL;

        internal CellValue(XLCellValue value) => XL = value;

        XLCellValue _value => XL;

        public bool IsEmpty => _value.IsBlank;
        public bool IsText => _value.IsText;
        public string TextValue => _value.IsText ? _value.GetText() : null!;

        public override string ToString() => _value.Type switch
        {
            XLDataType.Blank => string.Empty,
            XLDataType.Number => _value.GetNumber().ToString(CultureInfo.CurrentCulture),
            XLDataType.Boolean => _value.GetBoolean() ? "TRUE" : "FALSE",
            XLDataType.DateTime => _value.GetDateTime().ToString(CultureInfo.CurrentCulture),
            _ => _value.ToString(CultureInfo.CurrentCulture),
        };

        public static implicit operator CellValue(string value) => new(value);
    }

    public class SpreadsheetFont
    {
        readonly IXLStyle _style;

        internal SpreadsheetFont(IXLStyle style) => _style = style;

        public bool Bold
        {
            get => _style.Font.Bold;
            set => _style.Font.Bold = value;
        }

        public Color Color
        {
            get => _style.Font.FontColor.Color;
            set => _style.Font.FontColor = XLColor.FromColor(value);
        }
    }

    public class Alignment
    {
        readonly IXLStyle _style;

        internal Alignment(IXLStyle style) => _style = style;

        public SpreadsheetHorizontalAlignment Horizontal
        {
            // The setter can write Fill, CenterContinuous and Distributed, but they read back as
            // General here. DevExpress returns the stored alignment.
            get => _style.Alignment.Horizontal switch
            {
                XLAlignmentHorizontalValues.Left => SpreadsheetHorizontalAlignment.Left, XLAlignmentHorizontalValues.Center => SpreadsheetHorizontalAlignment.Center,
                XLAlignmentHorizontalValues.Right => SpreadsheetHorizontalAlignment.Right, XLAlignmentHorizontalValues.Justify => SpreadsheetHorizontalAlignment.Justify,
                _ => SpreadsheetHorizontalAlignment.General
            };
            set => _style.Alignment.Horizontal = value switch
            {
                SpreadsheetHorizontalAlignment.Left => XLAlignmentHorizontalValues.Left, SpreadsheetHorizontalAlignment.Center => XLAlignmentHorizontalValues.Center,
                SpreadsheetHorizontalAlignment.Right => XLAlignmentHorizontalValues.Right, SpreadsheetHorizontalAlignment.Fill => XLAlignmentHorizontalValues.Fill,
                SpreadsheetHorizontalAlignment.Justify => XLAlignmentHorizontalValues.Justify, SpreadsheetHorizontalAlignment.CenterContinuous => XLAlignmentHorizontalValues.CenterContinuous,
                SpreadsheetHorizontalAlignment.Distributed => XLAlignmentHorizontalValues.Distributed, _ => XLAlignmentHorizontalValues.General
            };
        }

        public SpreadsheetVerticalAlignment Vertical
        {
            // Likewise, Justify and Distributed are written by the setter but read back as Bottom
            // here.
            get => _style.Alignment.Vertical switch
            {
                XLAlignmentVerticalValues.Top => SpreadsheetVerticalAlignment.Top, XLAlignmentVerticalValues.Center => SpreadsheetVerticalAlignment.Center,
                _ => SpreadsheetVerticalAlignment.Bottom
            };
            set => _style.Alignment.Vertical = value switch
            {
                SpreadsheetVerticalAlignment.Top => XLAlignmentVerticalValues.Top, SpreadsheetVerticalAlignment.Center => XLAlignmentVerticalValues.Center,
                SpreadsheetVerticalAlignment.Justify => XLAlignmentVerticalValues.Justify, SpreadsheetVerticalAlignment.Distributed => XLAlignmentVerticalValues.Distributed,
                _ => XLAlignmentVerticalValues.Bottom
            };
        }

        public bool WrapText
        {
            get => _style.Alignment.WrapText;
            set => _style.Alignment.WrapText = value;
        }
    }

    public class Fill
    {
        readonly IXLStyle _style;

        internal Fill(IXLStyle style) => _style = style;

        public Color BackgroundColor
        {
            get => _style.Fill.PatternType == XLFillPatternValues.None ? Color.Empty : _style.Fill.BackgroundColor.Color;
            set
            {
                if (value.A == 0)
                    _style.Fill.PatternType = XLFillPatternValues.None;
                else
                    _style.Fill.BackgroundColor = XLColor.FromColor(value);
            }
        }
    }

    public class CellRange
    {
        internal readonly Worksheet Worksheet;
        internal readonly IXLRangeBase Range;

        internal CellRange(Worksheet worksheet, IXLRangeBase range)
        {
            Worksheet = worksheet;
            Range = range;
        }

        IXLCell First => Range.FirstCell();

        public int TopRowIndex => Range.RangeAddress.FirstAddress.RowNumber - 1;
        public int BottomRowIndex => Range.RangeAddress.LastAddress.RowNumber - 1;
        public int LeftColumnIndex => Range.RangeAddress.FirstAddress.ColumnNumber - 1;
        public int RightColumnIndex => Range.RangeAddress.LastAddress.ColumnNumber - 1;

        public CellValue Value
        {
            get => new(First.Value);
            set => Range.Value = value?.XL ?? Blank.Value;
        }

        /// <summary>Typed value: text, numbers, dates, booleans; null empties the cells.</summary>
        public void SetValue(object? value) => Range.Value = value switch
        {
            null => Blank.Value,
            string s => s,
            bool b => b,
            DateTime d => d,
            TimeSpan t => t,
            sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal => Convert.ToDouble(value, CultureInfo.InvariantCulture),
            _ => value.ToString(),
        };

        public string DisplayText => First.GetFormattedString();

        public Color FillColor
        {
            get => Fill.BackgroundColor;
            set => Fill.BackgroundColor = value;
        }

        public Fill Fill => new(Range.Style);
        public SpreadsheetFont Font => new(Range.Style);
        public Alignment Alignment => new(Range.Style);

        public void AutoFitRows() => Worksheet.Sheet.Rows(TopRowIndex + 1, BottomRowIndex + 1).AdjustToContents();
    }

    public class Cell : CellRange
    {
        internal Cell(Worksheet worksheet, IXLCell cell) : base(worksheet, cell.AsRange()) => XL = cell;

        internal readonly IXLCell XL;

        public int RowIndex => TopRowIndex;
        public int ColumnIndex => LeftColumnIndex;
        public bool IsMerged => XL.IsMerged();
        public bool HasData => !XL.IsEmpty();
    }
}
