// Stand-in for Microsoft Excel's COM interop: opens a workbook with ClosedXML and exports one
// sheet to PDF through the DevExpress stand-in's LibreOffice export.
using System.Collections;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel;

public enum XlFixedFormatType { xlTypePDF, xlTypeXPS }

public class Application
{
    public bool Visible { get; set; }
    public bool DisplayAlerts { get; set; }
    public Workbooks Workbooks { get; } = new();

    /// <summary>Formulas are recalculated when a sheet is exported.</summary>
    public void CalculateFullRebuild() { }

    public void Quit() { }
}

public class Workbooks
{
    /// <summary>
    /// Options are ignored here; Excel's Open uses them for read-only mode, passwords and the like.
    /// </summary>
    public Workbook Open(string filename, params object[] options) => new(new XLWorkbook(filename));
}

public class Workbook
{
    internal Workbook(XLWorkbook book) => Worksheets = book.Worksheets.Select(s => new Worksheet(s)).ToList();

    public IEnumerable Worksheets { get; }

    public void Close() { }
}

public class Worksheet
{
    readonly IXLWorksheet _sheet;

    internal Worksheet(IXLWorksheet sheet) => _sheet = sheet;

    public string Name => _sheet.Name;

    /// <summary>
    /// The type is ignored: XPS still yields a PDF, unlike Excel.
    /// </summary>
    public void ExportAsFixedFormat(XlFixedFormatType type, object filename)
    {
        var temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
        try
        {
            using (var single = new XLWorkbook())
            {
                _sheet.CopyTo(single, _sheet.Name);
                single.SaveAs(temp);
            }
            var book = new DevExpress.Spreadsheet.Workbook();
            book.LoadDocument(temp);
            book.ExportToPdf((string)filename);
        }
        finally
        {
            File.Delete(temp);
        }
    }
}
