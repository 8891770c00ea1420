// Stand-in for DevExpress.XtraRichEdit.API.Native images and shapes (DocumentImage, Shape, text boxes, DocumentImageSource) and DevExpress.Office.Utils.OfficeImage, over DrawingML in a docx.
using System.Collections;
using System.Xml.Linq;
using Pkg = DocumentFormat.OpenXml.Packaging;

namespace DevExpress.Office.Utils
{
    /// <summary>
    /// Holds only the displayed size, not the picture itself, which DevExpress's OfficeImage also
    /// gives access to.
    /// </summary>
    public class OfficeImage
    {
        internal OfficeImage(SizeF size) => SizeInDocuments = size;

        /// <summary>The displayed size in documents (1/300 inch).</summary>
        public SizeF SizeInDocuments { get; }
    }
}

namespace DevExpress.XtraRichEdit.API.Native
{
    using DevExpress.Office.Utils;

    public class DocumentImageSource
    {
        internal readonly byte[] Data;
        internal readonly string ContentType;

        DocumentImageSource(byte[] data, string contentType)
        {
            Data = data;
            ContentType = contentType;
        }

        /// <summary>The image in the stream, or null when the bytes are not a PNG, JPEG, GIF or BMP picture.</summary>
        public static DocumentImageSource? FromStream(Stream stream)
        {
            var data = DevExpress.Office.Tools.ReadAll(stream);
            // Other formats, such as TIFF, EMF or WMF, give null here, though DevExpress's rich
            // edit takes them.
            string? type = data.Length < 4 ? null
                : data[0] == 0x89 && data[1] == 'P' ? "image/png"
                : data[0] == 0xFF && data[1] == 0xD8 ? "image/jpeg"
                : data[0] == 'G' && data[1] == 'I' ? "image/gif"
                : data[0] == 'B' && data[1] == 'M' ? "image/bmp" : null;
            return type is null ? null : new DocumentImageSource(data, type);
        }

        /// <summary>Pixel size over resolution, in documents (1/300 inch).</summary>
        internal SizeF NaturalSize()
        {
            using var image = Image.FromStream(new MemoryStream(Data));
            float dx = image.HorizontalResolution > 0 ? image.HorizontalResolution : 96, dy = image.VerticalResolution > 0 ? image.VerticalResolution : 96;
            return new SizeF(image.Width * 300f / dx, image.Height * 300f / dy);
        }
    }

    public class ShapeCollection : IEnumerable<Shape>
    {
        readonly List<Shape> _shapes;

        internal ShapeCollection(List<Shape> shapes) => _shapes = shapes;

        public int Count => _shapes.Count;
        public IEnumerator<Shape> GetEnumerator() => _shapes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class TextBox
    {
        internal TextBox(SubDocument document) => Document = document;
        public SubDocument Document { get; }
    }

    public class ShapeFormat
    {
        internal ShapeFormat(TextBox? textBox) => TextBox = textBox;
        public bool HasText => TextBox is not null;
        public TextBox? TextBox { get; }
    }

    public class PictureFormat
    {
        readonly DocumentImage _image;

        internal PictureFormat(DocumentImage image) => _image = image;

        /// <summary>Puts another picture into the shape; its box keeps size and place.</summary>
        public void SetPicture(DocumentImageSource source) => _image.Blip.SetAttributeValue(X.R + "embed", _image.AddPart(source));
    }

    /// <summary>A text box or a picture.</summary>
    public abstract class Shape
    {
        /// <summary>
        /// Text boxes keep alt text in this property only, not in the document, whereas a
        /// DevExpress shape's alt text is part of the document.
        /// </summary>
        public virtual string AltText { get; set; } = string.Empty;
        public abstract ShapeFormat ShapeFormat { get; }
        public virtual PictureFormat? PictureFormat => null;
    }

    internal class TextBoxShape : Shape
    {
        internal TextBoxShape(SubDocument document) => ShapeFormat = new ShapeFormat(new TextBox(document));
        public override ShapeFormat ShapeFormat { get; }
    }

    public class DocumentImage : Shape
    {
        readonly SubDocument _document;
        readonly XElement _drawing;

        DocumentImage(SubDocument document, XElement drawing)
        {
            _document = document;
            _drawing = drawing;
        }

        internal static DocumentImage Of(SubDocument document, XElement drawing) => X.Wrap(drawing, () => new DocumentImage(document, drawing));

        const float EmuPerDocument = 914400f / 300f;

        XElement? DocPr => _drawing.Descendants(X.WP + "docPr").FirstOrDefault();
        XElement? Extent => _drawing.Descendants(X.WP + "extent").FirstOrDefault();
        internal XElement Blip => _drawing.Descendants(X.A + "blip").First();

        /// <summary>The alternative text (descr) of the picture.</summary>
        public override string AltText
        {
            get => (string?)DocPr?.Attribute("descr") ?? string.Empty;
            set => DocPr?.SetAttributeValue("descr", string.IsNullOrEmpty(value) ? null : value);
        }

        public override ShapeFormat ShapeFormat => new(null);
        public override PictureFormat PictureFormat => new(this);

        public OfficeImage Picture => new(Size);

        /// <summary>The picture's place; its start stays valid when the picture is deleted.</summary>
        public DocumentRange Range => new(_document, _drawing, false,
            new DocumentPosition(_document, _drawing.Ancestors(X.Run).FirstOrDefault() ?? _drawing, DocumentPosition.Edge.Before));

        /// <summary>The displayed size in documents (1/300 inch).</summary>
        public SizeF Size
        {
            get => Extent is { } e ? new SizeF((long)e.Attribute("cx")! / EmuPerDocument, (long)e.Attribute("cy")! / EmuPerDocument) : SizeF.Empty;
            set
            {
                long cx = (long)Math.Round(value.Width * EmuPerDocument), cy = (long)Math.Round(value.Height * EmuPerDocument);
                foreach (var extent in _drawing.Descendants().Where(w => w.Name == X.WP + "extent" || w.Name == X.A + "ext" && w.Parent?.Name == X.A + "xfrm"))
                {
                    extent.SetAttributeValue("cx", cx);
                    extent.SetAttributeValue("cy", cy);
                }
            }
        }

        /// <summary>The picture's own size (pixels over resolution), in documents.</summary>
        public SizeF OriginalSize
        {
            get
            {
                var part = (Pkg.ImagePart)_document.OwnPart.GetPartById((string)Blip.Attribute(X.R + "embed")!);
                using var stream = part.GetStream();
                return DocumentImageSource.FromStream(stream)!.NaturalSize();
            }
        }

        internal string AddPart(DocumentImageSource source) => AddPart(_document, source);

        internal static string AddPart(SubDocument document, DocumentImageSource source)
        {
            var part = document.OwnPart.AddNewPart<Pkg.ImagePart>(source.ContentType, null);
            using (var stream = new MemoryStream(source.Data))
                part.FeedData(stream);
            return document.OwnPart.GetIdOfPart(part);
        }
    }

    public class DocumentImageCollection : IEnumerable<DocumentImage>
    {
        readonly Document _document;

        internal DocumentImageCollection(Document document) => _document = document;

        /// <summary>The pictures of the body at the time of the call.</summary>
        public IEnumerator<DocumentImage> GetEnumerator() => _document.Owned(X.Drawing)
            .Where(w => w.Descendants(X.A + "blip").Any()).Select(s => DocumentImage.Of(_document, s)).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Inserts an inline picture of its own size at the position.</summary>
        public DocumentImage Insert(DocumentPosition position, DocumentImageSource source)
        {
            var id = DocumentImage.AddPart(_document, source);
            var size = source.NaturalSize();
            long cx = (long)(size.Width * 3048), cy = (long)(size.Height * 3048);
            var shapeId = _document.NextShapeId();
            var drawing = new XElement(X.Drawing,
                new XElement(X.WP + "inline", new XAttribute("distT", 0), new XAttribute("distB", 0), new XAttribute("distL", 0), new XAttribute("distR", 0),
                    new XElement(X.WP + "extent", new XAttribute("cx", cx), new XAttribute("cy", cy)),
                    new XElement(X.WP + "docPr", new XAttribute("id", shapeId), new XAttribute("name", "Picture " + shapeId)),
                    new XElement(X.WP + "cNvGraphicFramePr", new XElement(X.A + "graphicFrameLocks", new XAttribute("noChangeAspect", 1))),
                    new XElement(X.A + "graphic", new XElement(X.A + "graphicData", new XAttribute("uri", X.Pic.NamespaceName),
                        new XElement(X.Pic + "pic",
                            new XElement(X.Pic + "nvPicPr", new XElement(X.Pic + "cNvPr", new XAttribute("id", 0), new XAttribute("name", "Picture " + shapeId)), new XElement(X.Pic + "cNvPicPr")),
                            new XElement(X.Pic + "blipFill", new XElement(X.A + "blip", new XAttribute(X.R + "embed", id)), new XElement(X.A + "stretch", new XElement(X.A + "fillRect"))),
                            new XElement(X.Pic + "spPr",
                                new XElement(X.A + "xfrm", new XElement(X.A + "off", new XAttribute("x", 0), new XAttribute("y", 0)), new XElement(X.A + "ext", new XAttribute("cx", cx), new XAttribute("cy", cy))),
                                new XElement(X.A + "prstGeom", new XAttribute("prst", "rect"), new XElement(X.A + "avLst"))))))));
            _document.InsertRun(position, new XElement(X.Run, drawing));
            return DocumentImage.Of(_document, drawing);
        }
    }
}
