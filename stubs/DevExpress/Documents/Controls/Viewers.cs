// Stand-in for DevExpress's document viewers RichEditControl and PdfViewer: the document's pages shown as images (LibreOffice to PDF, pdftoppm to bitmaps), printed from a print preview.
using System.Drawing.Printing;
using DevExpress.Office;
using DevExpress.XtraPrinting;
using Pig = UglyToad.PdfPig;

namespace DevExpress.Office
{
    /// <summary>A scrolling column of page images of a PDF.</summary>
    internal class PagesPanel : Panel
    {
        byte[]? _pdf;

        public PagesPanel()
        {
            AutoScroll = true;
            BackColor = Color.DarkGray;
            Dock = DockStyle.Fill;
        }

        public void Show(byte[]? pdf)
        {
            _pdf = pdf;
            SuspendLayout();
            foreach (Control page in Controls.Cast<Control>().ToList())
            {
                page.Dispose();
            }
            // A new document starts at its top; the boxes are placed in client coordinates, which a kept scroll would shift.
            AutoScrollPosition = Point.Empty;
            var top = 8;
            for (var i = 1; i <= PageCount; i++)
            {
                var box = new PictureBox { Image = Tools.RenderPage(pdf!, i, 1100), SizeMode = PictureBoxSizeMode.AutoSize, Location = new Point(8, top) };
                Controls.Add(box);
                top += box.Image.Height + 8;
            }
            ResumeLayout();
        }

        public int PageCount
        {
            get
            {
                if (_pdf is null)
                    return 0;
                using var document = Pig.PdfDocument.Open(_pdf);
                return document.NumberOfPages;
            }
        }

        /// <summary>Print preview of the pages, each fitted to the paper (turned as the first page is); a page brings its own margins.</summary>
        public void ShowPrintPreview(string title)
        {
            var page = 0;
            using var print = new PrintDocument { DocumentName = title };
            // Mono's preview does not turn the paper for Landscape, so the paper itself is turned.
            var paper = print.DefaultPageSettings.PaperSize;
            using (var document = Pig.PdfDocument.Open(_pdf!))
                if (document.GetPage(1).Width > document.GetPage(1).Height)
                    print.DefaultPageSettings.PaperSize = new PaperSize(paper.PaperName, paper.Height, paper.Width);
            print.BeginPrint += (_, _) => page = 0;
            print.PrintPage += (_, e) =>
            {
                using var image = Tools.RenderPage(_pdf!, ++page, 2000);
                var bounds = e.PageBounds;
                var scale = Math.Min(bounds.Width / (float)image.Width, bounds.Height / (float)image.Height);
                e.Graphics!.DrawImage(image, bounds.X, bounds.Y, image.Width * scale, image.Height * scale);
                e.HasMorePages = page < PageCount;
            };
            using var dialog = new PrintPreviewForm(print) { Width = 900, Height = 1000 };
            dialog.ShowDialog(FindForm());
        }
    }
}

namespace DevExpress.XtraRichEdit
{
    public enum RichEditViewType { Simple, Draft, PrintLayout }
    public enum RichEditRulerVisibility { Auto, Visible, Hidden }

    public class RulerOptions
    {
        public RichEditRulerVisibility Visibility { get; set; }
    }

    public class DocumentSaveOptions
    {
        public DocumentFormat CurrentFormat { get; set; } = DocumentFormat.OpenXml;
    }

    public class RichEditControlOptions
    {
        public RulerOptions HorizontalRuler { get; } = new();
        public RulerOptions VerticalRuler { get; } = new();
        public DocumentSaveOptions DocumentSaveOptions { get; } = new();
    }

    /// <summary>Shows a word processing document page by page; read-only.</summary>
    public class RichEditControl : UserControl
    {
        readonly RichEditDocumentServer _server = new();
        readonly PagesPanel _pages = new();

        public RichEditControl() => Controls.Add(_pages);

        public RichEditControlOptions Options { get; } = new();
        public RichEditViewType ActiveViewType { get; set; } = RichEditViewType.PrintLayout;
        public bool ReadOnly { get; set; }
        public object? MenuManager { get; set; }

        public void LoadDocument(string path)
        {
            _server.LoadDocument(path);
            Render();
        }

        public void LoadDocument(string path, DocumentFormat format)
        {
            _server.LoadDocument(File.ReadAllBytes(path), format);
            Render();
        }

        public void LoadDocument(byte[] data)
        {
            _server.LoadDocument(new MemoryStream(data));
            Render();
        }

        public void LoadDocument(Stream stream, DocumentFormat format)
        {
            _server.LoadDocument(stream, format);
            Render();
        }

        public void CreateNewDocument(bool raiseInvalidOperation = false)
        {
            _server.CreateNewDocument();
            _pages.Show(null);
        }

        void Render()
        {
            using var pdf = new MemoryStream();
            _server.ExportToPdf(pdf);
            _pages.Show(pdf.ToArray());
        }

        public void ShowPrintPreview() => _pages.ShowPrintPreview(FindForm()?.Text ?? Name);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _server.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace DevExpress.XtraPdfViewer
{
    /// <summary>Shows a PDF page by page.</summary>
    public class PdfViewer : UserControl
    {
        readonly PagesPanel _pages = new();

        public PdfViewer() => Controls.Add(_pages);

        public void LoadDocument(string path) => _pages.Show(File.ReadAllBytes(path));
    }
}
