/*
 * Converts between PDF, spreadsheet, Word and JPEG formats with DevExpress document processors,
 * and shrinks PDFs by turning their pages into optimized JPEGs. To read a PDF, the code loads a
 * PdfDocumentProcessor, renders 1-based pages to bitmaps whose longest edge is capped, and encodes
 * each bitmap as JPEG. To build a PDF from images, JpgToPdf and MinifyPdfAsync add an A4 page per
 * image and draw the image, scaled by CalcNewSize, at the page's top-left corner. They draw
 * through one shared graphics object whose content is placed on each page in turn. Overloads that
 * return a Stream hand back a new MemoryStream, and the caller must dispose it.
 */
using DevExpress.Office.Utils;
using DevExpress.Pdf;
using DevExpress.Spreadsheet;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;
using JpegOptimWrapper;
using System.Drawing;
using System.Drawing.Imaging;

namespace DxPdfLib;

/// <summary>
/// Stateless helpers: every method creates and disposes its own processor, workbook or document
/// server, so calls do not share state.
/// </summary>
public static class DxPdf
{
    /// <summary>
    /// Преобразовывает pdf-файл в текст
    /// </summary>
    public static string? GetPdfText(string pdfFilename)
    {
        using var processor = new PdfDocumentProcessor();
        processor.LoadDocument(pdfFilename, true);

        // Returns null rather than an empty string when there are no pages, so callers can tell a
        // pageless document from one with pages but no extractable text.
        if (processor.Document.Pages == null || processor.Document.Pages.Count == 0)
            return null;

        return processor.GetText();
    }

    /// <summary>
    /// Преобразовывает pdf-файл в список jpeg-изображений
    /// </summary>
    public static List<byte[]> PdfToJpeg(string pdfFilename, int largestEdgeLength = 1920, int? page = null)
    {
        var jpegList = new List<byte[]>();

        using (var processor = new PdfDocumentProcessor())
        {
            processor.LoadDocument(pdfFilename, true);

            // An empty list, not null, signals a document without pages.
            if (processor.Document.Pages == null || processor.Document.Pages.Count == 0)
                return jpegList;

            if (page != null)
            {
                // Page numbers are 1-based here, as in the loop below. The second argument caps
                // the longest edge: an A4 portrait page of 595×842 points at the default 1920
                // renders to about 1357×1920 pixels.
                using var bitmap = processor.CreateBitmap(page.Value, largestEdgeLength);

                using var jpgStream = new MemoryStream();
                bitmap.Save(jpgStream, ImageFormat.Jpeg);
                jpegList.Add(jpgStream.ToArray());
            }
            else
            {
                // Runs from 1 to Count inclusive, one JPEG per page, in page order.
                for (var i = 1; i <= processor.Document.Pages.Count; i++)
                {
                    using var bitmap = processor.CreateBitmap(i, largestEdgeLength);

                    using var jpgStream = new MemoryStream();
                    bitmap.Save(jpgStream, ImageFormat.Jpeg);
                    jpegList.Add(jpgStream.ToArray());
                }
            }

            processor.CloseDocument();
        }

        return jpegList;
    }

    /// <summary>
    /// Преобразовывает pdf-файл в список jpeg-изображений потоком
    /// </summary>
    public static List<Stream> PdfToJpeg(Stream stream, int largestEdgeLength = 1920, int? page = null)
    {
        var jpegList = new List<Stream>();

        using var processor = new PdfDocumentProcessor();
        // This overload has no page-count guard. With zero pages the loop below runs no times and
        // the list stays empty.
        processor.LoadDocument(stream, true);

        if (page != null)
        {
            var bitmap = processor.CreateBitmap(page.Value, largestEdgeLength);
            {
                // The streams are not disposed here because they go to the caller, who owns every
                // stream in the returned list.
                var jpgStream = new MemoryStream();
                bitmap.Save(jpgStream, ImageFormat.Jpeg);
                jpegList.Add(jpgStream);
            }
        }
        else
        {
            for (var i = 1; i <= processor.Document.Pages.Count; i++)
            {
                using var bitmap = processor.CreateBitmap(i, largestEdgeLength);

                var jpgStream = new MemoryStream();
                bitmap.Save(jpgStream, ImageFormat.Jpeg);
                jpegList.Add(jpgStream);
            }
        }

        processor.CloseDocument();

        return jpegList;
    }

    /// <summary>
    /// Очищает файл Microsoft Excel от изображений и графиков
    /// </summary>
    private static void ClearXlsx(Worksheet sheet)
    {
        // Unknown and group shapes are kept and all other shapes are deleted. ToArray takes a
        // snapshot first, so deleting does not change the collection while it is being enumerated.
        var shapes = sheet.Shapes.Where(s => s.ShapeType is not (ShapeType.Unknown or ShapeType.Group)).ToArray();
        for (var i = 0; i < shapes.Length; i++)
            shapes[i].Delete();
    }

    /// <summary>
    /// Преобразовывает файл Microsoft Excel в pdf
    /// </summary>
    public static void XlsToPdf(string spreadsheetFilename, string pdfFilename, bool activeWorkSheet = false,
        bool clear = false)
    {
        using var workbook = new Workbook();

        // Calculation is set to manual both before and after loading. Setting it again after
        // LoadDocument keeps it manual even if loading changed the mode.
        workbook.Options.CalculationMode = WorkbookCalculationMode.Manual;
        workbook.LoadDocument(spreadsheetFilename);
        workbook.Options.CalculationMode = WorkbookCalculationMode.Manual;

        if (activeWorkSheet)
        {
            var sheet = workbook.Worksheets.ActiveWorksheet;

            if (clear)
                ClearXlsx(sheet);

            // Copying the active sheet into a fresh workbook makes the export contain only that
            // sheet. Formulas that become invalid in the copy, such as those pointing to sheets
            // that were not copied, are replaced by zero constants. The fit-to-page settings used
            // in the other branch are not applied here.
            using var workbook2 = new Workbook();

            workbook2.Worksheets[0].CopyFrom(sheet, new WorksheetCopyOptions
            {
                InvalidFormulaReplacementMode = FormulaReplacementMode.ZeroConstant
            });

            workbook2.ExportToPdf(pdfFilename, new PdfExportOptions
            {
                ConvertImagesToJpeg = true,
                ExportEditingFieldsToAcroForms = false
            });
        }
        else
        {
            foreach (var sheet in workbook.Worksheets)
            {
                // One page wide, with FitToHeight 0 letting the height run to as many pages as
                // needed, so wide sheets shrink to the page width instead of splitting into
                // columns of pages.
                sheet.PrintOptions.FitToPage = true;
                sheet.PrintOptions.FitToWidth = 1;
                sheet.PrintOptions.FitToHeight = 0;

                if (clear)
                    ClearXlsx(sheet);
            }

            workbook.ExportToPdf(pdfFilename, new PdfExportOptions
            {
                ConvertImagesToJpeg = true,
                ExportEditingFieldsToAcroForms = false
            });
        }
    }

    /// <summary>
    /// Преобразовывает файл Microsoft Excel в поток pdf
    /// </summary>
    public static Stream XlsToPdf(string spreadsheetFilename)
    {
        using var workbook = new Workbook();
        workbook.LoadDocument(spreadsheetFilename);

        foreach (var sheet in workbook.Worksheets)
        {
            sheet.PrintOptions.FitToPage = true;
            sheet.PrintOptions.FitToWidth = 1;
            sheet.PrintOptions.FitToHeight = 0;
        }

        // The PDF is written into this stream, and the caller takes ownership of it.
        var stream = new MemoryStream();
        workbook.ExportToPdf(stream, new PdfExportOptions { ConvertImagesToJpeg = true });
        return stream;
    }

    /// <summary>
    /// Преобразовывает файл Microsoft Excel из потока в pdf и поток 
    /// </summary>
    public static Stream XlsToPdf(Stream stream)
    {
        using var workbook = new Workbook();
        workbook.LoadDocument(stream);

        foreach (var sheet in workbook.Worksheets)
        {
            sheet.PrintOptions.FitToPage = true;
            sheet.PrintOptions.FitToWidth = 1;
            sheet.PrintOptions.FitToHeight = 0;
        }

        var stream2 = new MemoryStream();
        // The input stream is only read. A separate MemoryStream receives the PDF and belongs to
        // the caller.
        workbook.ExportToPdf(stream2, new PdfExportOptions { ConvertImagesToJpeg = true });
        return stream2;
    }

    /// <summary>
    /// Преобразовывает файл Microsoft Word в pdf
    /// </summary>
    public static void DocToPdf(string docFilename, string pdfFilename)
    {
        using var workbook = new RichEditDocumentServer();
        workbook.LoadDocument(docFilename);
        workbook.ExportToPdf(pdfFilename, new PdfExportOptions { ConvertImagesToJpeg = true });
    }

    /// <summary>
    /// Преобразовывает файл Microsoft Word в поток pdf
    /// </summary>
    public static Stream DocToPdf(string docFilename)
    {
        using var workbook = new RichEditDocumentServer();
        workbook.LoadDocument(docFilename);

        // Same export as the file overload, but into a caller-owned MemoryStream.
        var stream = new MemoryStream();
        workbook.ExportToPdf(stream, new PdfExportOptions { ConvertImagesToJpeg = true });

        return stream;
    }

    /// <summary>
    /// Преобразовывает файл Microsoft Word из потока в поток pdf
    /// </summary>
    public static Stream DocToPdf(Stream stream)
    {
        using var workbook = new RichEditDocumentServer();
        workbook.LoadDocument(stream);

        var stream2 = new MemoryStream();
        workbook.ExportToPdf(stream2, new PdfExportOptions { ConvertImagesToJpeg = true });

        return stream2;
    }

    /// <summary>
    /// Преобразовывает jpeg-файлы в pdf
    /// </summary>
    public static void JpgToPdf(string[] jpgFilenames, string pdfFilename, float horizotalDpi = 96,
        float verticalDpi = 96)
    {
        using var processor = new PdfDocumentProcessor();
        // The target path is given up front, and CloseDocument at the end finishes writing it.
        processor.CreateEmptyDocument(pdfFilename);

        // A4 size in points is converted to a pixel box at the given DPI. At 96 DPI, 595×842
        // points becomes about 793×1122, which bounds each image.
        var paperWidth = Units.PointsToPixels((int)PdfPaperSize.A4.Width, horizotalDpi);
        var paperHeight = Units.PointsToPixels((int)PdfPaperSize.A4.Height, verticalDpi);

        // One graphics object serves all pages. Drawing collects in it until AddToPageForeground
        // places it on the page passed in.
        using var graph = processor.CreateGraphics();

        foreach (var jpgList in jpgFilenames)
        {
            // Each image is disposed at the end of its iteration, after its page has been filled.
            // One A4 page is added per file, in array order.
            using var image = Image.FromFile(jpgList);

            var page = processor.AddNewPage(PdfPaperSize.A4);

            var size = CalcNewSize(image, paperWidth, paperHeight);
            // Drawn at the top-left corner with no centering, at the size CalcNewSize returns, so
            // small images keep their own size.
            graph.DrawImage(image, new RectangleF(0, 0, Convert.ToSingle(size.Width), Convert.ToSingle(size.Height)));

            graph.AddToPageForeground(page);
        }

        processor.CloseDocument();
    }

    /// <summary>
    /// Преобразовывает jpeg-файлы в поток pdf
    /// </summary>
    public static Stream JpgToPdf(string[] jpgFilenames, float horizotalDpi = 96,
        float verticalDpi = 96)
    {
        using var processor = new PdfDocumentProcessor();
        var stream = new MemoryStream();
        // The document is built straight into this MemoryStream, which is returned after
        // CloseDocument.
        processor.CreateEmptyDocument(stream);

        var paperWidth = Units.PointsToPixels((int)PdfPaperSize.A4.Width, horizotalDpi);
        var paperHeight = Units.PointsToPixels((int)PdfPaperSize.A4.Height, verticalDpi);

        using var graph = processor.CreateGraphics();

        foreach (var jpgList in jpgFilenames)
        {
            using var image = Image.FromFile(jpgList);

            var page = processor.AddNewPage(PdfPaperSize.A4);

            var size = CalcNewSize(image, paperWidth, paperHeight);
            graph.DrawImage(image, new RectangleF(0, 0, Convert.ToSingle(size.Width), Convert.ToSingle(size.Height)));

            graph.AddToPageForeground(page);
        }

        processor.CloseDocument();

        return stream;
    }

    /// <summary>
    /// Преобразовывает jpeg-поток в поток pdf
    /// </summary>
    public static Stream JpgToPdf(Stream[] jpgStreams, float horizotalDpi = 96, float verticalDpi = 96)
    {
        using var processor = new PdfDocumentProcessor();
        var stream = new MemoryStream();
        processor.CreateEmptyDocument(stream);

        var paperWidth = Units.PointsToPixels((int)PdfPaperSize.A4.Width, horizotalDpi);
        var paperHeight = Units.PointsToPixels((int)PdfPaperSize.A4.Height, verticalDpi);

        using var graph = processor.CreateGraphics();

        foreach (var jpgStream in jpgStreams)
        {
            // Reads each caller stream from its current position. The input streams are not
            // disposed here.
            using var image = Image.FromStream(jpgStream);

            var page = processor.AddNewPage(PdfPaperSize.A4);

            var size = CalcNewSize(image, paperWidth, paperHeight);
            graph.DrawImage(image, new RectangleF(0, 0, Convert.ToSingle(size.Width), Convert.ToSingle(size.Height)));

            graph.AddToPageForeground(page);
        }

        processor.CloseDocument();

        return stream;
    }

    /// <summary>
    /// Минимизирует pdf-файл
    /// </summary>
    public static async Task MinifyPdfAsync(string sourcePdfFilename, string destinationPdfFilename,
        MinifyPdfOptions? options = null)
    {
        // Null options fall back to the defaults: 96 DPI both ways and a 1920-pixel longest edge.
        options ??= new MinifyPdfOptions();

        using var sourceProcessor = new PdfDocumentProcessor();
        sourceProcessor.LoadDocument(sourcePdfFilename, true);

        using var destinationProcessor = new PdfDocumentProcessor();
        destinationProcessor.CreateEmptyDocument(destinationPdfFilename);

        var paperWidth = Units.PointsToPixels((int)PdfPaperSize.A4.Width, options.HorizotalDpi);
        var paperHeight = Units.PointsToPixels((int)PdfPaperSize.A4.Height, options.VerticalDpi);
        // Landscape bounds are taken from A4Rotated, so a landscape page gets about 1122×793
        // pixels at 96 DPI.
        var paperLandscapeWidth =
            Units.PointsToPixels((int)PdfPaperSize.A4Rotated.Width, options.HorizotalDpi);
        var paperLandscapeHeight =
            Units.PointsToPixels((int)PdfPaperSize.A4Rotated.Height, options.VerticalDpi);

        using var graph = destinationProcessor.CreateGraphics();

        // One optimizer instance, built from the options, processes every page.
        var opt = new JpegOptim(options.JpegOptimOptions);
        for (var i = 1; i <= sourceProcessor.Document.Pages.Count; i++)
        {
            // Each page is rendered, encoded to JPEG in memory, run through the optimizer and
            // decoded back to an image. The output is therefore a PDF of raster pages with no text
            // layer.
            using var bitmap = sourceProcessor.CreateBitmap(i, options.LargestEdgeLength);

            using var sourceStream = new MemoryStream();
            bitmap.Save(sourceStream, ImageFormat.Jpeg);

            var dest = await opt.ProcessAsync(sourceStream);
            // GDI+ images need their source stream open while in use, so dest is disposed only
            // after the page has been drawn.
            using var image = Image.FromStream(dest);

            // Orientation follows the rendered image, not the source page, and a square image
            // counts as portrait. For example, 1920×1357 gets an A4Rotated page and is fitted into
            // 1122×793.
            var isLandscape = image.Width > image.Height;
            var page = destinationProcessor.AddNewPage(!isLandscape ? PdfPaperSize.A4 : PdfPaperSize.A4Rotated);
            var size = CalcNewSize(image, !isLandscape ? paperWidth : paperLandscapeWidth,
                !isLandscape ? paperHeight : paperLandscapeHeight);
            graph.DrawImage(image, new RectangleF(0, 0, Convert.ToSingle(size.Width), Convert.ToSingle(size.Height)));

            graph.AddToPageForeground(page);

            await dest.DisposeAsync();
        }

        sourceProcessor.CloseDocument();
        // Closing the destination processor finishes writing the minified file.
        destinationProcessor.CloseDocument();
    }
    
    /// <summary>
    /// Shrinks an image to fit within maxWidth×maxHeight while keeping its aspect ratio, and never
    /// enlarges it. Width is clamped first, then height, with the ratio recomputed from the already
    /// rounded values. For example, 1000×2000 into 793×1122 becomes 793×1586 after the first step
    /// and 561×1122 after the second. Results are rounded with Convert.ToInt32.
    /// </summary>
    public static Size CalcNewSize(Image img, int maxWidth, int maxHeight)
    {
        var width = img.Width;
        var height = img.Height;
        var aspectRatio = (Convert.ToDouble(width) / Convert.ToDouble(height));

        if (width > maxWidth)
        {
            width = maxWidth;
            height = Convert.ToInt32(Convert.ToDouble(width) / aspectRatio);
        }

        if (height > maxHeight)
        {
            aspectRatio = (Convert.ToDouble(width) / Convert.ToDouble(height));
            height = maxHeight;
            width = Convert.ToInt32(Convert.ToDouble(height) * aspectRatio);
        }

        return new Size(width, height);
    }
}

/// <summary>
/// Settings for MinifyPdfAsync. The DPI values turn A4 sizes into pixel bounds, and
/// LargestEdgeLength controls the render resolution.
/// </summary>
public class MinifyPdfOptions
{
    /// <summary>
    /// DPI по горизонтали
    /// </summary>
    public float HorizotalDpi { get; set; } = 96;

    /// <summary>
    /// DPI по вертикали
    /// </summary>
    public float VerticalDpi { get; set; } = 96;

    /// <summary>
    /// Самая длинная сторона изображения
    /// <para>Default: 1920</para>
    /// </summary>
    public int LargestEdgeLength { get; set; } = 1920;

    /// <summary>
    /// Passed unchanged to the JpegOptim constructor, once per MinifyPdfAsync call.
    /// </summary>
    public JpegOptimOptions JpegOptimOptions { get; set; } = new();
}
