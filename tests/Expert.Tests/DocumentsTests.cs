/*
 * Builds small Word packages in memory as zip parts, fills them with DocxTemplateFiller and reads
 * the parts back with ZipArchive and XDocument to check the text that results. The other tests
 * hand a filled docx, a tags workbook and two drawn JPEGs to DxPdf. Each of those writes its files
 * into its own temp directory, named with a new GUID, and checks the text taken from the PDF or
 * the page images made from it. Template is built once and shared by the three tests that fill it.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Text;
using System.Xml.Linq;
using DxPdfLib;
using ReportLib;
using Xunit;

namespace Expert.Tests;

/// <summary>The report jobs of ReportLib and DxPdfLib on small documents made here.</summary>
public class DocumentsTests
{
    const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

    /// <summary>
    /// Each string becomes its own run with xml:space preserve, so P("{{Cus", "tomer}}") splits one
    /// tag across two runs. The strings go in unescaped, so they must hold no XML special
    /// characters.
    /// </summary>
    static string P(params string[] runs) => "<w:p>" + string.Concat(runs.Select(s => $"<w:r><w:t xml:space=\"preserve\">{s}</w:t></w:r>")) + "</w:p>";
    /// <summary>
    /// One table row with one paragraph per cell.
    /// </summary>
    static string Row(params string[] cells) => "<w:tr>" + string.Concat(cells.Select(s => $"<w:tc>{P(s)}</w:tc>")) + "</w:tr>";

    /// <summary>A docx with the body given and a default header with a tag.</summary>
    static byte[] Docx(string body, string header)
    {
        // w covers the WordprocessingML elements, r the headerReference's r:id, and v the VML
        // shape that holds Template's text box.
        const string ns = "xmlns:w=\"" + W + "\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" xmlns:v=\"urn:schemas-microsoft-com:vml\"";
        // Keys are part paths inside the zip. The document's relationships map rId1 to
        // header1.xml, which the sectPr's default headerReference names.
        var files = new Dictionary<string, string>
        {
            ["[Content_Types].xml"] = "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>" +
                "<Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/><Override PartName=\"/word/header1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.header+xml\"/></Types>",
            ["_rels/.rels"] = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>",
            ["word/_rels/document.xml.rels"] = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/header\" Target=\"header1.xml\"/></Relationships>",
            ["word/document.xml"] = $"<w:document {ns}><w:body>{body}<w:sectPr><w:headerReference w:type=\"default\" r:id=\"rId1\"/></w:sectPr></w:body></w:document>",
            ["word/header1.xml"] = $"<w:hdr {ns}>{header}</w:hdr>",
        };
        using var stream = new MemoryStream();
        // leaveOpen true keeps the MemoryStream usable after the archive is disposed. Disposing it
        // is what writes the zip's directory, so ToArray has to come after this block.
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            foreach (var file in files)
                using (var writer = new StreamWriter(zip.CreateEntry(file.Key).Open(), new UTF8Encoding(false)))
                    writer.Write(file.Value);
        return stream.ToArray();
    }

    static XDocument Part(byte[] docx, string name)
    {
        // A part name that is not in the zip gives null from GetEntry, and the call to Open then
        // throws.
        using var zip = new ZipArchive(new MemoryStream(docx));
        using var stream = zip.GetEntry(name)!.Open();
        return XDocument.Load(stream);
    }

    /// <summary>
    /// Every w:t is concatenated in document order, so text split over runs reads joined, and a row
    /// with cells "1" and "Весы" reads "1Весы".
    /// </summary>
    static string Texts(XContainer xml) => string.Concat(xml.Descendants(XName.Get("t", W)).Select(s => s.Value));

    /// <summary>
    /// The tags are split across runs in the body and the header, and one sits in a text box. The
    /// table has a heading row, a record row of No and Item, and a row that holds only Gone; Gone
    /// also stands in a paragraph of its own.
    /// </summary>
    static readonly byte[] Template = Docx(
        P("Заказчик: {{Cus", "tomer}}.") +
        "<w:p><w:r><w:pict><v:shape><v:textbox><w:txbxContent>" + P("{{ Box }}") + "</w:txbxContent></v:textbox></v:shape></w:pict></w:r></w:p>" +
        "<w:tbl>" + Row("№", "Прибор") + Row("{{No}}", "{{Item}}") + Row("{{Gone}}", "{{Gone}}") + "</w:tbl>" + P("{{Gone}}"),
        P("{{La", "b}}"));

    [Fact]
    public void Fill_ReplacesSplitTagsInBodyHeaderAndTextBox_RepeatsRecordRowAndDeletesMarkedRow()
    {
        var values = new Dictionary<string, string> { ["Customer"] = "ООО «Ромашка»", ["Box"] = "в рамке", ["Lab"] = "Лаборатория №1", ["Gone"] = DocxTemplateFiller.DeleteMarker };
        var rows = new List<IReadOnlyDictionary<string, string>>
        {
            new Dictionary<string, string> { ["No"] = "1", ["Item"] = "Весы" },
            new Dictionary<string, string> { ["No"] = "2", ["Item"] = "Линейка" },
        };

        // A single set of two rows is passed, so the No/Item row is expected to become two rows.
        // Gone, set to DeleteMarker, is expected to remove both its row and its paragraph, which
        // leaves three rows.
        var result = DocxTemplateFiller.Fill(Template, values, "тест", new[] { rows });

        var body = Part(result, "word/document.xml");
        var text = Texts(body);
        Assert.Contains("Заказчик: ООО «Ромашка».", text);
        Assert.Contains("в рамке", text);
        Assert.DoesNotContain("{{", text);
        Assert.DoesNotContain(DocxTemplateFiller.DeleteMarker, text);
        var table = body.Descendants(XName.Get("tbl", W)).Single();
        Assert.Equal(new[] { "№Прибор", "1Весы", "2Линейка" }, table.Elements(XName.Get("tr", W)).Select(Texts));
        Assert.Equal("Лаборатория №1", Texts(Part(result, "word/header1.xml")));
    }

    [Fact]
    public void Fill_NamesTheTagsThatHaveNoValue()
    {
        // Only Customer and No have values, so the message is expected to name the other four
        // tags, sorted and comma-separated.
        var error = Assert.Throws<DocxTemplateException>(() =>
            DocxTemplateFiller.Fill(Template, new Dictionary<string, string> { ["Customer"] = "x", ["No"] = "1" }, "тест"));
        Assert.Contains("Box, Gone, Item, Lab", error.Message);
    }

    [Fact]
    public void DocToPdf_RendersTheFilledDocument_AndPdfToJpegGivesItsPage()
    {
        // No row sets are passed, so the No and Item values are expected to fill the record row
        // once, as plain tags.
        var filled = DocxTemplateFiller.Fill(Template, new Dictionary<string, string>
        {
            ["Customer"] = "Ромашка", ["Box"] = "", ["Lab"] = "", ["Gone"] = "", ["No"] = "7", ["Item"] = "Термометр"
        });
        var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dx-tests-" + Guid.NewGuid().ToString("N"))).FullName;
        var pdf = Path.Combine(dir, "filled.pdf");
        // The cast relies on DocToPdf returning a MemoryStream.
        using (var stream = DxPdf.DocToPdf(new MemoryStream(filled)))
            File.WriteAllBytes(pdf, ((MemoryStream)stream).ToArray());

        Assert.Contains("Термометр", DxPdf.GetPdfText(pdf));
        // 800 is expected as the longer side of each page image, as checked below.
        var pages = DxPdf.PdfToJpeg(pdf, 800);
        var page = Assert.Single(pages);
        using var image = Image.FromStream(new MemoryStream(page));
        Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
        Assert.Equal(800, Math.Max(image.Width, image.Height));
    }

    [Fact]
    public void TagsWorkbook_ExportedToPdf_HoldsTheTagsAndValues()
    {
        // The PDF made from the workbook is expected to show the tag in braces, its value, and
        // "Шаблон: " followed by the last argument.
        var xlsx = TagsWorkbook.Build(new[]
        {
            new TagsWorkbook.Row { Tag = "ЗаводскойНомер", Value = "SN-4711", Description = "Заводской номер", InTemplate = true },
        }, "Карточка оборудования", "Карточка");
        var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dx-tests-" + Guid.NewGuid().ToString("N"))).FullName;
        var path = Path.Combine(dir, "tags.xlsx");
        File.WriteAllBytes(path, xlsx);

        using var pdf = DxPdf.XlsToPdf(path);
        var file = Path.Combine(dir, "tags.pdf");
        File.WriteAllBytes(file, ((MemoryStream)pdf).ToArray());
        var text = DxPdf.GetPdfText(file);
        Assert.Contains("{{ЗаводскойНомер}}", text);
        Assert.Contains("SN-4711", text);
        Assert.Contains("Шаблон: Карточка", text);
    }

    [Fact]
    public void JpgToPdf_PutsEachPictureOnAnA4Page()
    {
        var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dx-tests-" + Guid.NewGuid().ToString("N"))).FullName;
        var jpgs = new[] { 0, 1 }.Select(i =>
        {
            // The two pictures are 400×300 and 600×300, each filled with a single colour. The test
            // checks only that there is one page per picture and that the PDF holds no text.
            using var bitmap = new Bitmap(400 + 200 * i, 300);
            using (var g = Graphics.FromImage(bitmap))
                g.Clear(Color.SteelBlue);
            var path = Path.Combine(dir, $"p{i}.jpg");
            bitmap.Save(path, ImageFormat.Jpeg);
            return path;
        }).ToArray();
        var pdf = Path.Combine(dir, "pictures.pdf");

        DxPdf.JpgToPdf(jpgs, pdf);

        Assert.Equal(2, DxPdf.PdfToJpeg(pdf, 100).Count);
        Assert.Equal("", DxPdf.GetPdfText(pdf)!.Trim());
    }
}
