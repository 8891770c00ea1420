// Stand-in for DevExpress's shared office types (DocumentUnit, Units, PdfExportOptions) and the LibreOffice/poppler bridge they render through.
using System.Diagnostics;

namespace DevExpress.Office
{
    public enum DocumentUnit { Document, Inch, Millimeter, Centimeter, Point }

    /// <summary>Runs Debian's LibreOffice (soffice) and poppler (pdftoppm) on temporary files.</summary>
    internal static class Tools
    {
        static readonly object Gate = new();
        static readonly string Profile = Path.Combine(Path.GetTempPath(), "dx-soffice-" + Process.GetCurrentProcess().Id);

        /// <summary>Converts <paramref name="data"/> (a file of type <paramref name="fromExt"/>) to <paramref name="toExt"/> (pdf, docx, xlsx).</summary>
        public static byte[] Convert(byte[] data, string fromExt, string toExt)
        {
            var dir = Path.Combine(Path.GetTempPath(), "dx-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var input = Path.Combine(dir, "in." + fromExt);
                File.WriteAllBytes(input, data);
                var outDir = Path.Combine(dir, "out");
                lock (Gate)
                    Run("soffice", $"-env:UserInstallation=file://{Profile} --headless --norestore --convert-to {toExt} --outdir \"{outDir}\" \"{input}\"");
                var output = Path.Combine(outDir, "in." + toExt);
                if (!File.Exists(output))
                    throw new InvalidOperationException($"LibreOffice could not convert the {fromExt} document to {toExt}.");
                return File.ReadAllBytes(output);
            }
            finally
            {
                try { Directory.Delete(dir, true); } catch (IOException) { }
            }
        }

        /// <summary>Renders page <paramref name="page"/> (1-based) of a PDF so that its longer edge is <paramref name="edge"/> pixels.</summary>
        public static Bitmap RenderPage(byte[] pdf, int page, int edge)
        {
            var dir = Path.Combine(Path.GetTempPath(), "dx-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var input = Path.Combine(dir, "in.pdf");
                File.WriteAllBytes(input, pdf);
                Run("pdftoppm", $"-f {page} -l {page} -singlefile -scale-to {edge} -png \"{input}\" \"{Path.Combine(dir, "page")}\"");
                var output = Path.Combine(dir, "page.png");
                if (!File.Exists(output))
                    throw new ArgumentOutOfRangeException(nameof(page), $"The document has no page {page}.");
                using var png = new Bitmap(output);
                return new Bitmap(png);
            }
            finally
            {
                try { Directory.Delete(dir, true); } catch (IOException) { }
            }
        }

        static void Run(string file, string args)
        {
            var info = new ProcessStartInfo(file, args)
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true
            };
            using var process = Process.Start(info)!;
            var error = process.StandardError.ReadToEndAsync();
            process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode != 0)
                throw new InvalidOperationException($"{file} failed ({process.ExitCode}): {error.Result}");
        }

        public static byte[] ReadAll(Stream stream)
        {
            if (stream is MemoryStream ms && ms.Position == 0)
                return ms.ToArray();
            using var copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }
    }
}

namespace DevExpress.Office.Utils
{
    public static class Units
    {
        public static int PointsToPixels(int points, float dpi) => (int)Math.Round(points * dpi / 72f);
    }
}

namespace DevExpress.XtraPrinting
{
    /// <summary>PDF export settings; LibreOffice's defaults serve for both.</summary>
    public class PdfExportOptions
    {
        /// <summary>
        /// The stub only stores these two settings and no export here reads them; in DevExpress
        /// they decide whether images are converted to JPEG and whether editing fields are exported
        /// as AcroForm fields.
        /// </summary>
        public bool ConvertImagesToJpeg { get; set; }
        public bool ExportEditingFieldsToAcroForms { get; set; }
    }
}

namespace DevExpress.XtraPrinting
{
    public enum TextAlignment { TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight, TopJustify, MiddleJustify, BottomJustify }
}
