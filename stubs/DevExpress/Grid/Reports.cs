// Stand-in for XtraReports as the program prints a grid (XtraReport, bands, XRLabel, XRPageInfo, ReportGenerator): a PrintDocument shown in a print preview that prints it.
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using DevExpress.Drawing;
using DevExpress.Drawing.Printing;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace DevExpress.Drawing.Printing
{
    public enum DXPaperKind { Custom = 0, Letter = 1, A3 = 8, A4 = 9, A5 = 11 }
}

namespace DevExpress.XtraReports.UI
{
    public enum BandKind { None, TopMargin, ReportHeader, PageHeader, GroupHeader, Detail, GroupFooter, ReportFooter, PageFooter, BottomMargin }
    public enum ReportUnit { HundredthsOfAnInch, TenthsOfAMillimeter, Pixels }
    [Flags] public enum VerticalAnchorStyles { None = 0, Top = 1, Bottom = 2, Both = 3 }

    /// <summary>A printed element of a band; BeforePrint is raised before it is drawn.</summary>
    public class XRControl
    {
        public Font Font { get; set; }
        public PointFloat LocationF { get; set; } = new(0, 0);
        public float WidthF { get; set; }
        public float HeightF { get; set; }
        /// <summary>
        /// CanGrow and CanShrink of a control are stored but never read here: BandHeight always
        /// gives a control at least the height its text needs and never less than HeightF. In
        /// XtraReports, CanGrow false keeps the control's height fixed, and CanShrink true lets it
        /// shrink to its text.
        /// </summary>
        public bool CanGrow { get; set; }
        public bool CanShrink { get; set; }
        public TextAlignment TextAlignment { get; set; } = TextAlignment.TopLeft;
        public VerticalAnchorStyles AnchorVertical { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Handlers get EventArgs.Empty here, so they cannot stop a control from printing, as the
        /// library's print event args allow through Cancel. BandHeight raises the event each time a
        /// band is measured: during page counting, and again when the band is drawn.
        /// </summary>
        public event EventHandler BeforePrint;
        internal void RaiseBeforePrint() => BeforePrint?.Invoke(this, EventArgs.Empty);
        internal virtual string PrintText(int page, int pages) => Text ?? "";
    }

    public class XRLabel : XRControl
    {
        public bool Multiline { get; set; }
        public string[] Lines { get => (Text ?? "").Split('\n'); set => Text = string.Join("\n", value ?? Array.Empty<string>()); }
    }

    /// <summary>Page number text: TextFormatString with {0} = page, {1} = page count.</summary>
    public class XRPageInfo : XRControl
    {
        public string TextFormatString { get; set; } = "{0}";
        internal override string PrintText(int page, int pages) => string.Format(TextFormatString ?? "{0}", page, pages);
    }

    public class XRControlCollection : Collection<XRControl>
    {
        public void AddRange(XRControl[] controls) { foreach (var c in controls) Add(c); }
    }

    public abstract class Band
    {
        public XRControlCollection Controls { get; } = new();
        public float HeightF { get; set; }
        public bool CanGrow { get; set; } = true;
        /// <summary>
        /// Band CanShrink is never read in this stub, so a band never gets shorter than its
        /// HeightF. In XtraReports a shrinking band can end up below that height.
        /// </summary>
        public bool CanShrink { get; set; }
        public abstract BandKind BandKind { get; }
    }

    public class ReportHeaderBand : Band { public override BandKind BandKind => BandKind.ReportHeader; }
    public class ReportFooterBand : Band { public override BandKind BandKind => BandKind.ReportFooter; }
    public class PageHeaderBand : Band { public override BandKind BandKind => BandKind.PageHeader; }
    public class PageFooterBand : Band { public override BandKind BandKind => BandKind.PageFooter; }
    public class DetailBand : Band { public override BandKind BandKind => BandKind.Detail; }

    public class BandCollection : Collection<Band>
    {
        public Band this[BandKind kind] => this.FirstOrDefault(b => b.BandKind == kind);
        public void AddRange(Band[] bands) { foreach (var b in bands) Add(b); }
    }

    /// <summary>A report: page setup, bands with labels, and (from ReportGenerator) a table of a grid view's rows.</summary>
    public class XtraReport : IDisposable
    {
        internal List<(string text, bool group, int level, string[] cells)> Rows = new();
        internal List<(string caption, float width, bool right)> Columns = new();

        public Margins Margins { get; set; } = new(100, 100, 100, 100);
        public DXPaperKind PaperKind { get; set; } = DXPaperKind.A4;
        public ReportUnit ReportUnit { get; set; } = ReportUnit.HundredthsOfAnInch;
        public bool Landscape { get; set; }
        public bool WordWrap { get; set; }
        public string DisplayName { get; set; }
        public DXFont Font { get; set; } = new("Arial", 9.75f);
        public BandCollection Bands { get; } = new();

        private SizeF PaperInches => PaperKind switch
        {
            DXPaperKind.A3 => new SizeF(11.69f, 16.54f), DXPaperKind.A5 => new SizeF(5.83f, 8.27f), DXPaperKind.Letter => new SizeF(8.5f, 11f), _ => new SizeF(8.27f, 11.69f),
        };

        private float PerInch => ReportUnit switch { ReportUnit.TenthsOfAMillimeter => 254f, ReportUnit.Pixels => 96f, _ => 100f };

        /// <summary>Width of the page in report units.</summary>
        public int PageWidth => (int)Math.Round((Landscape ? PaperInches.Height : PaperInches.Width) * PerInch);
        public int PageHeight => (int)Math.Round((Landscape ? PaperInches.Width : PaperInches.Height) * PerInch);

        /// <summary>Report units to hundredths of an inch (the printer's units).</summary>
        internal float ToPrint(float v) => v * 100f / PerInch;

        /// <summary>Shows the report in a print preview (printing from there).</summary>
        public void ShowPreviewDialog()
        {
            using var doc = new ReportDocument(this);
            using var dlg = new PrintPreviewForm(doc) { Text = DisplayName ?? "", WindowState = FormWindowState.Maximized, ShowIcon = false };
            dlg.ShowDialog();
        }

        /// <summary>
        /// Releases nothing in this stub. The library's XtraReport is a component, and its Dispose
        /// frees the report's resources.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>Draws a report: page header band (each page), the table (header repeated on each page), report footer after the last row.</summary>
    internal class ReportDocument : PrintDocument
    {
        private readonly XtraReport _report;
        private int _row, _page, _pages;
        private bool _footerDone, _counting;

        public ReportDocument(XtraReport report)
        {
            _report = report;
            DocumentName = report.DisplayName ?? "";
            var paper = report.PaperKind switch { DXPaperKind.A3 => new PaperSize("A3", 1169, 1654), DXPaperKind.A5 => new PaperSize("A5", 583, 827), DXPaperKind.Letter => new PaperSize("Letter", 850, 1100), _ => new PaperSize("A4", 827, 1169) };
            // Mono's preview does not turn the paper for Landscape, so the paper itself is turned.
            DefaultPageSettings.PaperSize = report.Landscape ? new PaperSize(paper.PaperName, paper.Height, paper.Width) : paper;
            var m = report.Margins;
            DefaultPageSettings.Margins = new Margins((int)report.ToPrint(m.Left), (int)report.ToPrint(m.Right), (int)report.ToPrint(m.Top), (int)report.ToPrint(m.Bottom));
        }

        private Font BaseFont => new(_report.Font.Name, _report.Font.Size, (FontStyle)(int)_report.Font.Style);

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            _pages = CountPages();
            _row = 0; _page = 0; _footerDone = false;
        }

        private int CountPages()
        {
            _counting = true;
            _row = 0; _page = 0; _footerDone = false;
            var bounds = PageArea();
            using var bmp = new Bitmap(1, 1);
            using var g = PageGraphics(bmp);
            bool more;
            do { more = PrintPageCore(g, bounds); } while (more && _page < 10000);
            _counting = false;
            return _page;
        }

        private Rectangle PageArea()
        {
            var s = DefaultPageSettings;
            var w = s.Landscape ? s.PaperSize.Height : s.PaperSize.Width;
            var h = s.Landscape ? s.PaperSize.Width : s.PaperSize.Height;
            return new Rectangle(s.Margins.Left, s.Margins.Top, w - s.Margins.Left - s.Margins.Right, h - s.Margins.Top - s.Margins.Bottom);
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            // libgdiplus places text on a printer's page at 100/72 of its place, so the page is drawn as a picture and the picture printed.
            var page = e.PageBounds;
            using var bmp = new Bitmap(page.Width * 2, page.Height * 2);
            using (var g = PageGraphics(bmp, 2))
            {
                g.Clear(Color.White);
                e.HasMorePages = PrintPageCore(g, PageArea());
            }
            e.Graphics.PageUnit = GraphicsUnit.Display;
            e.Graphics.DrawImage(bmp, page);
        }

        /// <summary>Draws on a picture in hundredths of an inch, the printer's units (pixels of 100 dpi, scaled up for a sharper picture).</summary>
        private static Graphics PageGraphics(Bitmap bmp, float scale = 1)
        {
            bmp.SetResolution(100, 100);
            var g = Graphics.FromImage(bmp);
            g.PageUnit = GraphicsUnit.Display;
            g.ScaleTransform(scale, scale);
            return g;
        }

        /// <summary>Lays out (and draws unless counting) one page; true when more pages follow.</summary>
        private bool PrintPageCore(Graphics g, Rectangle area)
        {
            _page++;
            float y = area.Top;
            using var font = BaseFont;
            using var bold = new Font(font, FontStyle.Bold);
            if (_page == 1) y = DrawBand(g, _report.Bands[BandKind.ReportHeader], area, y);
            y = DrawBand(g, _report.Bands[BandKind.PageHeader], area, y);
            var cols = _report.Columns;
            var total = cols.Sum(c => c.width);
            var scale = area.Width / Math.Max(total, 1);
            var widths = cols.Select(c => c.width * scale).ToArray();
            if (cols.Count > 0)
            {
                var h = cols.Select((c, i) => Measure(g, c.caption, bold, widths[i])).DefaultIfEmpty(0).Max() + 4;
                if (!_counting)
                {
                    float x = area.Left;
                    for (var i = 0; i < cols.Count; i++)
                    {
                        var r = new RectangleF(x, y, widths[i], h);
                        g.FillRectangle(Brushes.Gainsboro, r);
                        g.DrawRectangle(Pens.Gray, r.X, r.Y, r.Width, r.Height);
                        g.DrawString(cols[i].caption, bold, Brushes.Black, Inset(r), new StringFormat { Alignment = StringAlignment.Center });
                        x += widths[i];
                    }
                }
                y += h;
            }
            var firstOnPage = true;
            while (_row < _report.Rows.Count)
            {
                var row = _report.Rows[_row];
                float h = row.group
                    ? Measure(g, row.text, bold, area.Width) + 4
                    : row.cells.Select((c, i) => Measure(g, c, font, widths[i])).DefaultIfEmpty(0).Max() + 4;
                if (y + h > area.Bottom && !firstOnPage) return true;
                if (!_counting)
                {
                    if (row.group)
                    {
                        var r = new RectangleF(area.Left, y, area.Width, h);
                        g.FillRectangle(Brushes.WhiteSmoke, r);
                        g.DrawString(row.text, bold, Brushes.Black, Inset(new RectangleF(r.X + row.level * 12, r.Y, r.Width - row.level * 12, r.Height)));
                    }
                    else
                    {
                        float x = area.Left;
                        for (var i = 0; i < cols.Count; i++)
                        {
                            var r = new RectangleF(x, y, widths[i], h);
                            g.DrawRectangle(Pens.Silver, r.X, r.Y, r.Width, r.Height);
                            g.DrawString(row.cells[i], font, Brushes.Black, Inset(r), new StringFormat { Alignment = cols[i].right ? StringAlignment.Far : StringAlignment.Near });
                            x += widths[i];
                        }
                    }
                }
                y += h;
                _row++;
                firstOnPage = false;
            }
            if (!_footerDone)
            {
                var footer = _report.Bands[BandKind.ReportFooter];
                var fh = BandHeight(g, footer, area);
                if (y + fh > area.Bottom && !firstOnPage) return true;
                DrawBand(g, footer, area, y);
                _footerDone = true;
            }
            return false;
        }

        private static RectangleF Inset(RectangleF r) => new(r.X + 2, r.Y + 2, Math.Max(1, r.Width - 4), Math.Max(1, r.Height - 4));

        private float Measure(Graphics g, string text, Font font, float width) =>
            g.MeasureString(string.IsNullOrEmpty(text) ? " " : text, font, new SizeF(Math.Max(1, width - 4), 100000), _report.WordWrap ? StringFormat.GenericDefault : new StringFormat(StringFormatFlags.NoWrap)).Height;

        private float BandHeight(Graphics g, Band band, Rectangle area)
        {
            if (band == null) return 0;
            float h = _report.ToPrint(band.HeightF);
            foreach (var c in band.Controls)
            {
                c.RaiseBeforePrint();
                var w = c.WidthF > 0 ? _report.ToPrint(c.WidthF) : area.Width;
                var f = c.Font ?? BaseFont;
                var ch = _report.ToPrint(c.LocationF.Y) + Math.Max(_report.ToPrint(c.HeightF), Measure(g, c.PrintText(_page, _pages), f, w));
                if (band.CanGrow) h = Math.Max(h, ch);
            }
            return h;
        }

        /// <summary>Draws a band's controls at y; returns the y under the band.</summary>
        private float DrawBand(Graphics g, Band band, Rectangle area, float y)
        {
            if (band == null) return y;
            var h = BandHeight(g, band, area);
            if (!_counting)
                foreach (var c in band.Controls)
                {
                    var f = c.Font ?? BaseFont;
                    var w = c.WidthF > 0 ? _report.ToPrint(c.WidthF) : area.Width;
                    var r = new RectangleF(area.Left + _report.ToPrint(c.LocationF.X), y + _report.ToPrint(c.LocationF.Y), w, h - _report.ToPrint(c.LocationF.Y));
                    var name = c.TextAlignment.ToString();
                    var sf = new StringFormat
                    {
                        Alignment = name.EndsWith("Center") ? StringAlignment.Center : name.EndsWith("Right") ? StringAlignment.Far : StringAlignment.Near,
                        LineAlignment = name.StartsWith("Middle") ? StringAlignment.Center : name.StartsWith("Bottom") ? StringAlignment.Far : StringAlignment.Near,
                    };
                    g.DrawString(c.PrintText(_page, _pages), f, Brushes.Black, r, sf);
                }
            return y + h;
        }
    }
}

namespace DevExpress.XtraReports.ReportGeneration
{
    public class ReportGenerationOptions
    {
        /// <summary>
        /// None of these options is read by GenerateReport here. The printed table always fills the
        /// page width, whatever AutoFitToPageWidth says, and no group or total summary footers are
        /// added.
        /// </summary>
        public DefaultBoolean AutoFitToPageWidth { get; set; }
        public DefaultBoolean PrintGroupFooter { get; set; }
        public DefaultBoolean PrintTotalSummaryFooter { get; set; }
    }

    public static class ReportGenerator
    {
        /// <summary>Fills the report with the view as shown: its visible columns (widths), groups (with summaries) and rows as texts; adds page header and detail bands.</summary>
        public static XtraReport GenerateReport(XtraReport report, GridView view, ReportGenerationOptions options, bool useExistingBands)
        {
            report ??= new XtraReport();
            var cols = view.DisplayColumns().Where(c => c.ColumnEdit is not DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit).ToList();
            // The table is kept as texts in the report's internal Columns and Rows lists, taken
            // once at this call, rather than as table controls placed in the bands. The page
            // header and detail bands added below therefore stay empty, and useExistingBands is
            // not read.
            report.Columns = cols.Select(c => (c.CustomizationSearchCaption ?? "", (float)Math.Max(c.Width, 20), IsNumeric(c))).ToList();
            report.Rows = view.AllLines().Select(l => l.handle < 0
                ? (view.GroupText(l.handle), true, l.level, Array.Empty<string>())
                : ("", false, l.level, cols.Select(c => view.GetRowCellDisplayText(l.handle, c) ?? "").ToArray())).ToList();
            if (report.Bands[BandKind.PageHeader] == null) report.Bands.Add(new PageHeaderBand());
            if (report.Bands[BandKind.Detail] == null) report.Bands.Add(new DetailBand());
            return report;
        }

        private static bool IsNumeric(GridColumn c) =>
            c.ColumnEdit == null && c.DataType != null && (c.DataType == typeof(int) || c.DataType == typeof(long) || c.DataType == typeof(decimal) || c.DataType == typeof(double) || c.DataType == typeof(float) || c.DataType == typeof(short));
    }
}
