// Stand-in for DevExpress.XtraRichEdit.RichEditDocumentServer: a docx package (DocumentFormat.OpenXml) edited as XML; .doc in and PDF out through LibreOffice.
using System.Xml.Linq;
using DevExpress.Office;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit.API.Native;
using Oxml = DocumentFormat.OpenXml;
using Pkg = DocumentFormat.OpenXml.Packaging;

namespace DevExpress.XtraRichEdit
{
    public enum DocumentFormat { Undefined, PlainText, Doc, OpenXml }

    public class RichEditDocumentServer : IDisposable
    {
        MemoryStream? _buffer;
        internal Pkg.WordprocessingDocument? Package;
        readonly Dictionary<Pkg.OpenXmlPart, XDocument> _xml = new();
        readonly Dictionary<Pkg.OpenXmlPart, SubDocument> _parts = new();

        public RichEditDocumentServer()
        {
            Document = new Document(this);
            CreateNewDocument();
        }

        public Document Document { get; }

        public void CreateNewDocument()
        {
            using var blank = new MemoryStream();
            using (var doc = Pkg.WordprocessingDocument.Create(blank, Oxml.WordprocessingDocumentType.Document))
            {
                var main = doc.AddMainDocumentPart();
                main.Document = new Oxml.Wordprocessing.Document(new Oxml.Wordprocessing.Body(new Oxml.Wordprocessing.Paragraph()));
            }
            Open(blank.ToArray());
        }

        public void LoadDocument(string path) => Open(ToDocx(File.ReadAllBytes(path), Path.GetExtension(path).TrimStart('.').ToLowerInvariant()));

        public void LoadDocument(Stream stream) => Open(ToDocx(Tools.ReadAll(stream), null));

        public void LoadDocument(Stream stream, DocumentFormat format) => LoadDocument(Tools.ReadAll(stream), format);

        /// <summary>OpenXml data must be a docx package; Doc and PlainText go through LibreOffice.</summary>
        public void LoadDocument(byte[] data, DocumentFormat format) => Open(format switch
        {
            DocumentFormat.Doc => ToDocx(data, "doc"), DocumentFormat.PlainText => ToDocx(data, "txt"), DocumentFormat.OpenXml => data, _ => ToDocx(data, null)
        });

        /// <summary>False when the data cannot be opened in the given format.</summary>
        public Task<bool> LoadDocumentAsync(byte[] data, DocumentFormat format) => Task.Run(() =>
        {
            try
            {
                LoadDocument(data, format);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        });

        public void SaveDocument(Stream stream, DocumentFormat format)
        {
            // Any format other than PlainText, Doc included, is written as a docx package here,
            // while DevExpress writes the format it is asked for.
            var bytes = ToBytes(format);
            stream.Write(bytes, 0, bytes.Length);
        }

        public void SaveDocument(string path, DocumentFormat format) => File.WriteAllBytes(path, ToBytes(format));

        /// <summary>
        /// The PDF options are ignored and LibreOffice does the conversion with its own settings,
        /// whereas DevExpress applies the given options.
        /// </summary>
        public void ExportToPdf(string path, PdfExportOptions? options = null) => File.WriteAllBytes(path, Tools.Convert(Save(), "docx", "pdf"));

        public void ExportToPdf(Stream stream, PdfExportOptions? options = null)
        {
            var pdf = Tools.Convert(Save(), "docx", "pdf");
            stream.Write(pdf, 0, pdf.Length);
        }

        /// <summary>The document as docx (the one format the program saves) or as plain text.</summary>
        byte[] ToBytes(DocumentFormat format) => format == DocumentFormat.PlainText ? System.Text.Encoding.UTF8.GetBytes(Document.Text) : Save();

        /// <summary>Anything that is not a zip package goes through LibreOffice to docx first.</summary>
        static byte[] ToDocx(byte[] data, string? ext)
        {
            if (data.Length > 1 && data[0] == 'P' && data[1] == 'K')
                return data;
            if (ext is null or "docx")
                ext = data.Length > 1 && data[0] == 0xD0 && data[1] == 0xCF ? "doc"
                    : data.Length > 4 && data[0] == '{' && data[1] == '\\' ? "rtf" : "txt";
            return Tools.Convert(data, ext, "docx");
        }

        void Open(byte[] docx)
        {
            var buffer = new MemoryStream();
            buffer.Write(docx, 0, docx.Length);
            var package = Pkg.WordprocessingDocument.Open(buffer, true);
            if (package.MainDocumentPart is null)
            {
                package.Dispose();
                throw new InvalidDataException("The package holds no word processing document.");
            }
            Close();
            _buffer = buffer;
            Package = package;
        }

        void Close()
        {
            Package?.Dispose();
            Package = null;
            _buffer?.Dispose();
            _buffer = null;
            _xml.Clear();
            _parts.Clear();
        }

        internal byte[] Save()
        {
            foreach (var pair in _xml)
            {
                using var stream = pair.Key.GetStream(FileMode.Create, FileAccess.Write);
                using var writer = System.Xml.XmlWriter.Create(stream, new System.Xml.XmlWriterSettings { Encoding = new System.Text.UTF8Encoding(false) });
                pair.Value.Save(writer);
            }
            Package!.Save();
            return _buffer!.ToArray();
        }

        internal Pkg.MainDocumentPart Main => Package!.MainDocumentPart!;

        internal XElement Xml(Pkg.OpenXmlPart part)
        {
            if (!_xml.TryGetValue(part, out var xml))
            {
                using (var stream = part.GetStream(FileMode.Open, FileAccess.Read))
                    xml = XDocument.Load(stream, LoadOptions.PreserveWhitespace);
                _xml[part] = xml;
            }
            return xml.Root!;
        }

        /// <summary>The header or footer part as a sub-document (one object per part).</summary>
        internal SubDocument Part(Pkg.OpenXmlPart part)
        {
            if (!_parts.TryGetValue(part, out var sub))
                _parts[part] = sub = new SubDocument(this, part, Xml(part));
            return sub;
        }

        public void Dispose() => Close();
    }
}
