// Stand-in for DevExpress.Pdf (PdfDocumentProcessor, pages, paper sizes, graphics): reading through PdfPig, writing through PDFsharp, page images through poppler's pdftoppm.
using System.Drawing.Imaging;
using DevExpress.Office;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;
using Pig = UglyToad.PdfPig;

namespace DevExpress.Pdf
{
    public class PdfRectangle
    {
        public PdfRectangle(double left, double bottom, double right, double top)
        {
            Left = left;
            Bottom = bottom;
            Right = right;
            Top = top;
        }

        public double Left { get; }
        public double Bottom { get; }
        public double Right { get; }
        public double Top { get; }
        public double Width => Right - Left;
        public double Height => Top - Bottom;
    }

    /// <summary>Paper sizes in points.</summary>
    public static class PdfPaperSize
    {
        public static PdfRectangle A4 => new(0, 0, 595, 842);
        public static PdfRectangle A4Rotated => new(0, 0, 842, 595);
    }

    public class PdfPage
    {
        internal readonly PdfSharp.Pdf.PdfPage? Page;

        internal PdfPage(PdfSharp.Pdf.PdfPage? page = null) => Page = page;
    }

    public class PdfDocument
    {
        internal PdfDocument(IList<PdfPage> pages) => Pages = pages;
        public IList<PdfPage> Pages { get; }
    }

    /// <summary>Collects images drawn in pixels (96 DPI) and puts them on a page.</summary>
    public class PdfGraphics : IDisposable
    {
        readonly List<(byte[] Data, RectangleF Bounds)> _images = new();

        internal PdfGraphics()
        {
        }

        public void DrawImage(Image image, RectangleF bounds)
        {
            using var stream = new MemoryStream();
            image.Save(stream, image.RawFormat.Equals(ImageFormat.Jpeg) ? ImageFormat.Jpeg : ImageFormat.Png);
            _images.Add((stream.ToArray(), bounds));
        }

        public void AddToPageForeground(PdfPage page)
        {
            using (var graphics = XGraphics.FromPdfPage(page.Page!, XGraphicsPdfPageOptions.Append))
                foreach (var (data, bounds) in _images)
                {
                    using var image = XImage.FromStream(new MemoryStream(data));
                    graphics.DrawImage(image, bounds.X * 0.75, bounds.Y * 0.75, bounds.Width * 0.75, bounds.Height * 0.75);
                }
            _images.Clear();
        }

        public void Dispose() => _images.Clear();
    }

    public class PdfDocumentProcessor : IDisposable
    {
        byte[]? _data;
        PdfSharp.Pdf.PdfDocument? _output;
        string? _path;
        Stream? _stream;

        public PdfDocument Document { get; private set; } = new(new List<PdfPage>());

        /// <summary>
        /// In both overloads the flag is ignored and the whole file or stream is read into memory
        /// at once; DevExpress does this only when the flag is true.
        /// </summary>
        public void LoadDocument(string path, bool detachStreamAfterLoad = false) => Load(File.ReadAllBytes(path));

        public void LoadDocument(Stream stream, bool detachStreamAfterLoad = false) => Load(Tools.ReadAll(stream));

        void Load(byte[] data)
        {
            using var document = Pig.PdfDocument.Open(data);
            // Pages of a loaded document carry no page to draw on, so AddToPageForeground fails on
            // them; DevExpress lets its graphics draw on loaded pages too.
            Document = new PdfDocument(document.GetPages().Select(s => new PdfPage()).ToList());
            _data = data;
        }

        /// <summary>The text of all pages in reading order, pages separated by line breaks.</summary>
        public string GetText()
        {
            using var document = Pig.PdfDocument.Open(_data!);
            return string.Join("\r\n", document.GetPages().Select(p => Pig.DocumentLayoutAnalysis.TextExtractor.ContentOrderTextExtractor.GetText(p)));
        }

        /// <summary>Page <paramref name="pageNumber"/> (from 1) as a bitmap whose longer edge is <paramref name="largestEdgeLength"/> pixels.</summary>
        public Bitmap CreateBitmap(int pageNumber, int largestEdgeLength) => Tools.RenderPage(_data!, pageNumber, largestEdgeLength);

        public void CreateEmptyDocument(string path)
        {
            StartOutput();
            _path = path;
        }

        public void CreateEmptyDocument(Stream stream)
        {
            StartOutput();
            _stream = stream;
        }

        void StartOutput()
        {
            _output = new PdfSharp.Pdf.PdfDocument();
            _path = null;
            _stream = null;
            Document = new PdfDocument(new List<PdfPage>());
        }

        public PdfPage AddNewPage(PdfRectangle paperSize)
        {
            // AddNewPage and AppendDocument need CreateEmptyDocument to have been called first;
            // DevExpress also adds and appends pages to a loaded document.
            var page = _output!.AddPage();
            page.Width = XUnit.FromPoint(paperSize.Width);
            page.Height = XUnit.FromPoint(paperSize.Height);
            var result = new PdfPage(page);
            Document.Pages.Add(result);
            return result;
        }

        public PdfGraphics CreateGraphics() => new();

        /// <summary>Adds all pages of another PDF to the document being made.</summary>
        public void AppendDocument(string path)
        {
            using var source = PdfReader.Open(path, PdfDocumentOpenMode.Import);
            foreach (var page in source.Pages)
            {
                var added = _output!.AddPage(page);
                Document.Pages.Add(new PdfPage(added));
            }
        }

        /// <summary>Writes the document being made to its file or stream.</summary>
        public void CloseDocument()
        {
            if (_output is null)
                return;
            if (_path is not null)
                _output.Save(_path);
            else if (_stream is not null)
                _output.Save(_stream, false);
            _output.Dispose();
            _output = null;
        }

        public void Dispose() => _output?.Dispose();
    }
}
