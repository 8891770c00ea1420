using System.IO.Compression;
using System.Text.RegularExpressions;
using System.Xml.Linq;

using DevExpress.Office;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;

namespace ReportLib;

/// <summary>
/// Заполняет тегами бланки в формате docx.
///
/// В бланке всё, что заполняется, записано как {{ТЕГ}}. Для каждого тега бланка
/// должно быть значение, иначе отчёт не сформируется и назовёт, чего не хватает.
///
/// Два значения меняют не текст:
///   <see cref="DeleteMarker"/>  — строка таблицы, во всех ячейках которой стоит
///                                 это значение, удаляется целиком; в остальном
///                                 тексте значение просто стирается;
///   <see cref="MergeUpMarker"/> — ячейка с этим значением очищается и
///                                 объединяется по вертикали с ячейкой той же
///                                 колонки в строке выше.
///
/// Повторяющиеся строки таблиц задаются наборами записей: строка бланка с тегами
/// записей размножается по одной строке на запись.
/// </summary>
public static class DocxTemplateFiller
{
    /// <summary>Значение, удаляющее строку таблицы. Только для строк таблиц.</summary>
    public const string DeleteMarker = "#DELETE#";

    /// <summary>Значение, объединяющее ячейку с вышестоящей. Только в таблицах.</summary>
    public const string MergeUpMarker = "#MERGEUP#";

    private static readonly Regex TagRe = new("\\{\\{(.*?)\\}\\}",
        RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

    /// <summary>Заполняет бланк по шаблону и возвращает docx.</summary>
    /// <param name="template">Эталонный бланк в формате docx.</param>
    /// <param name="values">Значения по имени тега. Лишние ключи просто не используются.</param>
    /// <param name="templateName">Имя бланка для сообщений.</param>
    /// <param name="rowSets">
    ///   Наборы записей повторяющихся строк: на каждый набор в бланке ищется
    ///   строка таблицы с его тегами и размножается по числу записей.
    ///   Теги разных наборов не должны стоять в одной строке.
    /// </param>
    /// <exception cref="DocxTemplateException">
    ///   Значений не хватает, шаблон не открывается как docx или строки для
    ///   размножения найти нельзя.
    /// </exception>
    public static byte[] Fill(byte[] template, IReadOnlyDictionary<string, string> values, string? templateName = null,
        IReadOnlyList<IReadOnlyList<IReadOnlyDictionary<string, string>>>? rowSets = null)
    {
        ArgumentNullException.ThrowIfNull(values);

        using var server = Load(template, templateName);
        var document = server.Document;
        var name = NameOf(templateName);
        // Null sets and sets with no records are dropped, so an empty list expands nothing and the
        // tags of its row must then come from values.
        var sets = (rowSets ?? Array.Empty<IReadOnlyList<IReadOnlyDictionary<string, string>>>())
            .Where(set => set is not null && set.Count > 0).ToList();
        // The separation check runs before any expansion, while each record row still exists once;
        // after expansion the copies would be counted as extra template rows.
        RequireSeparateRows(document, sets, name);
        foreach (var rows in sets)
            ExpandRows(document, rows, name);

        // Tags are collected after expansion, so record tags already replaced by row values no
        // longer count as missing from the header values.
        var found = CollectTags(document);
        // Missing tags are sorted ordinally so the error message lists them in a stable order
        // whatever the dictionary order is.
        var missing = found.Keys.Where(key => !values.ContainsKey(key)).OrderBy(o => o, StringComparer.Ordinal).ToList();
        if (missing.Count > 0)
            throw new DocxTemplateException($"В файле {name} есть теги, для которых нет значений: {string.Join(", ", missing)}.");

        document.BeginUpdate();

        try
        {
            foreach (var (tag, occurrences) in found)
            {
                // A null value is treated as an empty string, so the tag is erased rather than
                // left in place.
                var value = values[tag] ?? string.Empty;
                // Каждое написание тега заменяется отдельно.
                foreach (var occurrence in occurrences)
                    ReplaceEverywhere(document, occurrence, value);
            }

            // Rows are deleted while the marker text is still present, because detection looks for
            // the marker in every cell; wiping the marker first would leave nothing to detect.
            DeleteMarkedRows(document);
            // Markers outside fully marked rows, in body text or in partly marked rows, are erased
            // only after row deletion, so they never decide a deletion.
            ReplaceEverywhere(document, DeleteMarker, string.Empty);
        }
        finally
        {
            // EndUpdate sits in finally so the document is never left in update mode when a
            // replacement or row deletion throws; the save below runs only after it.
            document.EndUpdate();
        }

        using var stream = new MemoryStream();
        server.SaveDocument(stream, DocumentFormat.OpenXml);
        // The post-processing works on the saved package XML, because merging and keep-with-next
        // are applied at the markup level after the library has written the file.
        return PostProcess(stream.ToArray());
    }

    /// <summary>
    /// Правки разметки, которых у DevExpress нет: слияние ячеек и удержание
    /// последней строки таблицы со следующим абзацем. Если правок не было,
    /// документ возвращается как есть.
    /// </summary>
    private static byte[] PostProcess(byte[] docx)
    {
        using var buffer = new MemoryStream();
        // The bytes are copied into a growable stream because update mode on a zip needs a
        // writable, seekable stream, and wrapping the input array directly would not allow that.
        buffer.Write(docx);

        using (var zip = new ZipArchive(buffer, ZipArchiveMode.Update, leaveOpen: true))
        {
            var entry = zip.GetEntry("word/document.xml");
            if (entry is null)
                return docx;

            XDocument xml;
            using (var source = entry.Open())
                xml = XDocument.Load(source, LoadOptions.PreserveWhitespace);

            var merged = MergeMarkedCells(xml);
            var kept = KeepLastRowsWithNext(xml);
            if (!merged && !kept)
                return docx;

            // The entry is deleted and recreated, not rewritten in place, so no stale tail of the
            // old, longer content can remain.
            entry.Delete();
            using var target = zip.CreateEntry("word/document.xml", CompressionLevel.Optimal).Open();
            xml.Save(target, SaveOptions.DisableFormatting);
        }

        // This is read after the archive is disposed, because the archive writes its central
        // directory only on dispose; leaveOpen keeps the buffer usable.
        return buffer.ToArray();
    }

    /// <summary>
    /// Ячейка, текст которой — <see cref="MergeUpMarker"/>, очищается и
    /// становится продолжением вертикального объединения с ячейкой той же
    /// колонки в строке выше; у верхней ячейки, если объединения у неё ещё
    /// нет, объединение начинается. Оставшиеся в тексте метки стираются.
    /// </summary>
    private static bool MergeMarkedCells(XDocument xml)
    {
        var changed = false;

        foreach (var table in xml.Descendants(W + "tbl"))
        {
            // Only the row directly above is compared, so a marker in the first row of a table is
            // cleared but merges with nothing.
            List<(int Column, XElement Cell)>? previous = null;

            foreach (var row in table.Elements(W + "tr"))
            {
                var cells = GridCells(row);

                foreach (var (column, cell) in cells)
                {
                    if (OwnCellText(cell).Trim() != MergeUpMarker)
                        continue;

                    changed = true;
                    ClearCell(cell);

                    // Columns are matched by grid position, not by cell index. With gridBefore=1
                    // and a first cell spanning 2, the next cell is at column 3 in both rows even
                    // if the rows have different cell counts.
                    var continued = previous?.FirstOrDefault(f => f.Column == column).Cell;
                    if (continued is not null)
                    {
                        // An existing vMerge on the upper cell is kept, so a chain of marked cells
                        // extends one merge instead of restarting at each row.
                        if (CellProperties(continued).Element(W + "vMerge") is null)
                            SetVerticalMerge(continued, restart: true);
                        SetVerticalMerge(cell, restart: false);
                    }
                }

                // The row above is recorded after processing, so a cell just marked as a
                // continuation can itself continue the chain into the row below.
                previous = cells;
            }
        }

        // Markers left in other places, such as cells holding more text or cells outside tables,
        // are erased as plain text.
        foreach (var text in xml.Descendants(W + "t")
            .Where(w => w.Value.Contains(MergeUpMarker, StringComparison.Ordinal)).ToList())
        {
            text.Value = text.Value.Replace(MergeUpMarker, string.Empty);
            changed = true;
        }

        return changed;
    }

    /// <summary>
    /// Если сразу за таблицей в теле документа идёт абзац с keepNext, абзацам
    /// последней строки таблицы тоже ставится keepNext, чтобы эта строка не
    /// отрывалась от абзаца на другую страницу.
    /// </summary>
    private static bool KeepLastRowsWithNext(XDocument xml)
    {
        var body = xml.Root?.Element(W + "body");
        if (body is null)
            return false;

        var guarded = false;

        // Only tables placed directly in the body are visited; nested tables and tables in headers
        // or footers are left alone.
        foreach (var table in body.Elements(W + "tbl"))
        {
            // Only the element directly after the table counts; any other element in between, such
            // as another table or section markup, cancels the keep.
            var paragraph = table.ElementsAfterSelf().FirstOrDefault();
            if (paragraph is null || paragraph.Name != W + "p" || !KeepsWithNext(paragraph))
                continue;

            var last = table.Elements(W + "tr").LastOrDefault();
            if (last is null)
                continue;

            foreach (var paragraph2 in last.Elements(W + "tc").SelectMany(c => c.Elements(W + "p")))
                guarded |= SetKeepWithNext(paragraph2);
        }

        return guarded;
    }

    private static bool KeepsWithNext(XElement paragraph)
    {
        var keepNext = paragraph.Element(W + "pPr")?.Element(W + "keepNext");
        if (keepNext is null)
            return false;

        var val = keepNext.Attribute(W + "val")?.Value;
        // A keepNext element without val means on; any other value, such as "0" or "false", counts
        // as off.
        return val is null or "1" or "true" or "on";
    }

    /// <summary>
    /// Ставит абзацу keepNext. Элементы pPr идут в заданном порядке, поэтому
    /// keepNext встаёт сразу после pStyle, а без него — первым.
    /// </summary>
    private static bool SetKeepWithNext(XElement paragraph)
    {
        if (KeepsWithNext(paragraph))
            return false;

        var properties = paragraph.Element(W + "pPr");
        if (properties is null)
        {
            properties = new XElement(W + "pPr");
            // A new pPr has to come first in the paragraph, ahead of the runs.
            paragraph.AddFirst(properties);
        }

        // Reached only when an existing keepNext has an off value; it is replaced so that two
        // keepNext elements never occur together.
        properties.Element(W + "keepNext")?.Remove();
        var keepNext = new XElement(W + "keepNext");
        if (properties.Element(W + "pStyle") is { } style)
            style.AddAfterSelf(keepNext);
        else
            properties.AddFirst(keepNext);
        return true;
    }

    // Ячейки строки с номерами колонок сетки: gridBefore и gridSpan сдвигают
    // номера так же, как в Word.
    private static List<(int Column, XElement Cell)> GridCells(XElement row)
    {
        var result = new List<(int, XElement)>();
        var column = 0;

        // A missing or unparsable gridBefore leaves the row starting at column 0.
        if (int.TryParse(row.Element(W + "trPr")?.Element(W + "gridBefore")?.Attribute(W + "val")?.Value, out var before))
            column = before;

        foreach (var cell in row.Elements(W + "tc"))
        {
            result.Add((column, cell));
            var span = cell.Element(W + "tcPr")?.Element(W + "gridSpan")?.Attribute(W + "val")?.Value;
            // A missing, non-numeric, zero or negative gridSpan counts as one column.
            column += int.TryParse(span, out var width) && width > 0 ? width : 1;
        }

        return result;
    }

    /// <summary>Текст абзацев самой ячейки, без вложенных таблиц.</summary>
    private static string OwnCellText(XElement cell)
    {
        // Only direct paragraphs are read, so text in a nested table never turns its parent cell
        // into a merge cell.
        return string.Concat(cell.Elements(W + "p").SelectMany(p => p.Descendants(W + "t")).Select(s => s.Value));
    }

    /// <summary>
    /// Оставляет в ячейке один пустой абзац; свойства первого абзаца
    /// сохраняются.
    /// </summary>
    private static void ClearCell(XElement cell)
    {
        var paragraphs = cell.Elements(W + "p").ToList();
        foreach (var extra in paragraphs.Skip(1))
            extra.Remove();

        var paragraph = paragraphs.FirstOrDefault();
        if (paragraph is null)
        {
            // A table cell must hold at least one paragraph, so an empty one is added.
            cell.Add(new XElement(W + "p"));
            return;
        }

        // pPr is kept so the cleared cell keeps its paragraph formatting; runs and other content
        // are removed.
        foreach (var element in paragraph.Elements().Where(w => w.Name != W + "pPr").ToList())
            element.Remove();
    }

    private static XElement CellProperties(XElement cell)
    {
        if (cell.Element(W + "tcPr") is { } existing)
            return existing;

        var properties = new XElement(W + "tcPr");
        cell.AddFirst(properties);
        return properties;
    }

    /// <summary>
    /// Ставит ячейке vMerge (с restart — начало объединения, без него —
    /// продолжение). По порядку элементов tcPr vMerge встаёт после
    /// cnfStyle/tcW/gridSpan/hMerge, а без них — первым.
    /// </summary>
    private static void SetVerticalMerge(XElement cell, bool restart)
    {
        var properties = CellProperties(cell);
        properties.Element(W + "vMerge")?.Remove();

        var merge = restart
            ? new XElement(W + "vMerge", new XAttribute(W + "val", "restart"))
            : new XElement(W + "vMerge");

        var after = properties.Elements().LastOrDefault(e => e.Name == W + "cnfStyle" || e.Name == W + "tcW"
            || e.Name == W + "gridSpan" || e.Name == W + "hMerge");
        if (after is not null)
            after.AddAfterSelf(merge);
        else
            properties.AddFirst(merge);
    }

    /// <summary>Имена тегов бланка по порядку.</summary>
    public static IReadOnlyCollection<string> ReadTags(byte[] template, string? templateName = null)
    {
        using var server = Load(template, templateName);
        return CollectTags(server.Document).Keys.OrderBy(o => o, StringComparer.Ordinal).ToList();
    }

    private static string NameOf(string? templateName) =>
        string.IsNullOrWhiteSpace(templateName) ? "шаблона" : $"шаблона «{templateName}»";

    private static RichEditDocumentServer Load(byte[] template, string? templateName)
    {
        var name = NameOf(templateName);
        if (template is null || template.Length == 0)
            throw new DocxTemplateException($"Файл {name} пуст.");

        // The zip check comes first so that a file that is not a package gets a clear message
        // instead of a load error from the library.
        EnsureWordArchive(template, name);

        var server = new RichEditDocumentServer();
        try
        {
            server.LoadDocument(template, DocumentFormat.OpenXml);
            return server;
        }
        catch (Exception ex)
        {
            // On a failed load the server is disposed here, because the caller never gets it to
            // dispose.
            server.Dispose();
            throw new DocxTemplateException($"Не удалось открыть файл {name}. Шаблон должен быть документом Word в формате docx.", ex);
        }
    }

    /// <summary>
    /// docx — это zip с word/document.xml внутри: проверяется до загрузки,
    /// чтобы сообщить понятную ошибку.
    /// </summary>
    private static void EnsureWordArchive(byte[] template, string name)
    {
        try
        {
            using var stream = new MemoryStream(template, false);
            using var zip = new ZipArchive(stream, ZipArchiveMode.Read);
            if (zip.GetEntry("word/document.xml") is null)
                throw new DocxTemplateException($"Файл {name} не является документом Word: внутри нет word/document.xml. Шаблон должен быть в формате docx.");
        }
        catch (DocxTemplateException)
        {
            // Our own exception is rethrown unchanged so that the catch below does not wrap it.
            throw;
        }
        catch (Exception ex)
        {
            throw new DocxTemplateException($"Файл {name} не читается как документ Word. Шаблон должен быть в формате docx.", ex);
        }
    }

    /// <summary>Имя тега → все его написания в документе.</summary>
    private static Dictionary<string, HashSet<string>> CollectTags(Document document)
    {
        var found = new Dictionary<string, HashSet<string>>(StringComparer.Ordinal);
        ForEachPart(document, part =>
        {
            var text = part.GetText(part.Range);
            if (string.IsNullOrEmpty(text))
                return;

            foreach (Match match in TagRe.Matches(text))
            {
                // Whitespace inside the braces is trimmed, so {{ A }} and {{A}} are the same tag;
                // both spellings are kept so that each can be replaced literally.
                var tag = match.Groups[1].Value.Trim();
                if (!found.TryGetValue(tag, out var occurrences))
                {
                    occurrences = new HashSet<string>(StringComparer.Ordinal);
                    found[tag] = occurrences;
                }

                // The set keeps each spelling once, however many times it occurs.
                occurrences.Add(match.Value);
            }
        });

        return found;
    }

    private static void ReplaceEverywhere(Document document, string what, string replacement)
    {
        ForEachPart(document, part => part.ReplaceAll(what, replacement, SearchOptions.None));
    }

    /// <summary>
    /// Обходит тело документа, надписи в нём и колонтитулы всех разделов
    /// вместе с их надписями.
    /// </summary>
    private static void ForEachPart(Document document, Action<SubDocument> visit)
    {
        void Visit(SubDocument part)
        {
            visit(part);

            if (part.Shapes is null)
                return;

            foreach (var shape in part.Shapes)
            {
                var textBox = shape?.ShapeFormat?.TextBox;
                if (textBox?.Document is { } document2)
                    visit(document2);
            }
        }

        Visit(document);

        foreach (var section in document.Sections)
        foreach (var type in HeaderFooterTypes)
        {
            if (section.HasHeader(type))
            {
                // The header is opened for editing even only to read tags, and EndUpdate in
                // finally always closes it.
                var header = section.BeginUpdateHeader(type);
                try
                {
                    Visit(header);
                }
                finally
                {
                    section.EndUpdateHeader(header);
                }
            }

            if (section.HasFooter(type))
            {
                var footer = section.BeginUpdateFooter(type);
                try
                {
                    Visit(footer);
                }
                finally
                {
                    section.EndUpdateFooter(footer);
                }
            }
        }
    }

    private static readonly HeaderFooterType[] HeaderFooterTypes =
        { HeaderFooterType.First, HeaderFooterType.Primary, HeaderFooterType.Even };

    /// <summary>Размножает строку таблицы с тегами записей по одной строке на запись и заполняет их.</summary>
    private static void ExpandRows(Document document, IReadOnlyList<IReadOnlyDictionary<string, string>> rows, string name)
    {
        if (rows is null || rows.Count == 0)
            return;

        // A set whose records all have no keys has nothing to locate and is skipped.
        var keys = rows.SelectMany(s => s.Keys).ToHashSet(StringComparer.Ordinal);
        if (keys.Count == 0)
            return;

        var located = FindRowTemplate(document, keys, name);
        if (located is null)
            throw new DocxTemplateException($"В файле {name} нет строки таблицы с тегами повторяющейся строки " +
                $"({string.Join(", ", keys.OrderBy(o => o, StringComparer.Ordinal))}). " +
                "Размножать нечего: проверьте, что приложен размеченный бланк.");

        var (part, table, index) = located.Value;
        // The check reads the row before copying, while it is the only one with these tags.
        RequireRowKeys(part, table.Rows[index], rows, name);
        table.BeginUpdate();
        try
        {
            var template = table.Rows[index];
            for (var i = 1; i < rows.Count; i++)
            {
                // Each copy is inserted after the previous one, so for 3 records the copies land
                // at index+1 and index+2, in record order.
                var inserted = table.Rows.InsertAfter(index + i - 1);
                // Only columns present in both rows are copied, so a mismatch in cell counts
                // cannot index out of range.
                var common = Math.Min(template.Cells.Count, inserted.Cells.Count);
                for (var column = 0; column < common; column++)
                {
                    // The template row still holds its tags at this point, so each copy receives
                    // tags to fill; filling happens only after every copy exists.
                    part.InsertDocumentContent(inserted.Cells[column].ContentRange.Start, template.Cells[column].ContentRange, InsertOptions.None);
                    CopyLastParagraph(template.Cells[column], inserted.Cells[column], part);
                }
            }

            for (var record = 0; record < rows.Count; record++)
                FillRow(part, table.Rows[index + record], rows[record]);
        }
        finally
        {
            table.EndUpdate();
        }
    }

    /// <summary>Теги каждой ячейки строки-образца с заданными ключами; пусто, если такой строки нет.</summary>
    public static IReadOnlyList<IReadOnlyList<string>> ReadRowCells(byte[] template, IReadOnlyCollection<string> keys, string? templateName = null)
    {
        using var server = Load(template, templateName);
        // A null key list is treated as empty, so no row matches and an empty list is returned.
        var located = FindRowTemplate(server.Document, (keys ?? Array.Empty<string>()).ToHashSet(StringComparer.Ordinal), NameOf(templateName));
        if (located is null)
            return Array.Empty<IReadOnlyList<string>>();

        var (part, table, index) = located.Value;
        return table.Rows[index].Cells
            .Select(s => (IReadOnlyList<string>)TagRe.Matches(OwnText(part, s)).Cast<Match>()
            .Select(m => m.Groups[1].Value.Trim())
            .Distinct(StringComparer.Ordinal).ToList())
            .ToList();
    }

    /// <summary>
    /// Теги разных наборов записей должны стоять в разных строках таблиц:
    /// иначе значения одного набора размножались бы вместе со строкой другого.
    /// </summary>
    private static void RequireSeparateRows(Document document, IReadOnlyList<IReadOnlyList<IReadOnlyDictionary<string, string>>> sets, string name)
    {
        if (sets.Count < 2)
            return;

        var keys = sets.Select(s => (ISet<string>)s.SelectMany(m => m.Keys).ToHashSet(StringComparer.Ordinal)).ToList();

        ForEachPart(document, part =>
        {
            foreach (var table in part.Tables)
            foreach (var row in table.Rows)
            {
                var tags = RowTags(part, row).ToHashSet(StringComparer.Ordinal);
                // A set counts when it shares at least one tag with the row, so even one tag from
                // each of two sets is rejected.
                var sharing = keys.Count(c => c.Overlaps(tags));
                if (sharing >= 2)
                    throw new DocxTemplateException($"В файле {name} в одной строке таблицы стоят теги {sharing} разных " +
                        "повторяющихся таблиц. У каждой таблицы должна быть своя строка: иначе значения одной размножились бы вместе со строкой другой.");
            }
        });
    }

    /// <summary>Единственная строка таблицы в теле документа, где стоит хоть один из ключей.</summary>
    private static (SubDocument Part, Table Table, int Row)? FindRowTemplate(Document document, ISet<string> keys, string name)
    {
        (SubDocument, Table, int)? found = null;
        var count = 0;

        ForEachPart(document, part =>
        {
            foreach (var table in part.Tables)
            for (var index = 0; index < table.Rows.Count; index++)
            {
                if (!RowHasAnyTag(part, table.Rows[index], keys))
                    continue;

                count++;
                // The first match is kept but the counting goes on, so duplicates are reported by
                // count instead of silently using the first.
                found ??= (part, table, index);
            }
        });

        if (count > 1)
            throw new DocxTemplateException($"В файле {name} теги повторяющейся строки стоят в {count} строках таблицы. " +
                "Такая строка должна быть одна: именно она размножается по числу записей.");

        // Header, footer and text-box rows are found only to be rejected here, with a message
        // saying where they are.
        if (found is not null && !ReferenceEquals(found.Value.Item1, document))
            throw new DocxTemplateException($"В файле {name} строка повторяющейся таблицы стоит вне тела документа: в колонтитуле или в надписи. " +
                "Размножаются только строки в теле документа.");

        return found;
    }

    private static bool RowHasAnyTag(SubDocument part, TableRow row, ISet<string> keys) =>
        RowTags(part, row).Any(keys.Contains);

    /// <summary>Теги ячеек строки без вложенных таблиц.</summary>
    private static IEnumerable<string> RowTags(SubDocument part, TableRow row)
    {
        var text = string.Concat(row.Cells.Select(s => OwnText(part, s)));
        return TagRe.Matches(text).Cast<Match>().Select(s => s.Groups[1].Value.Trim());
    }

    /// <summary>Текст ячейки, из которого вырезан текст вложенных в неё таблиц.</summary>
    private static string OwnText(SubDocument part, TableCell cell)
    {
        var range = cell.ContentRange;
        var text = part.GetText(range);
        if (string.IsNullOrEmpty(text))
            return text;

        var start = range.Start.ToInt();
        var end = range.End.ToInt();
        foreach (var nested in part.Tables)
        {
            if (nested.ParentCell is null)
                continue;

            var nestedRange = nested.Range;
            // Only nested tables lying wholly within this cell's range are cut out.
            if (nestedRange.Start.ToInt() < start || nestedRange.End.ToInt() > end)
                continue;

            var own = part.GetText(nestedRange);
            // The nested text is removed by string replacement, so identical text elsewhere in the
            // cell is also removed.
            if (!string.IsNullOrEmpty(own))
                text = text.Replace(own, string.Empty);
        }

        return text;
    }

    /// <summary>Тег записи строки-образца должен быть у всех записей: иначе он взял бы значение из шапки.</summary>
    private static void RequireRowKeys(SubDocument part, TableRow row, IReadOnlyList<IReadOnlyDictionary<string, string>> rows, string name)
    {
        foreach (var tag in RowTags(part, row).Distinct(StringComparer.Ordinal))
        {
            // Tags belonging to no record are left for the header values and are not checked.
            if (!rows.Any(s => s.ContainsKey(tag)))
                continue;

            // Record numbers in the message start at 1.
            var missing = rows.Select((s, i) => (Row: s, Index: i + 1)).FirstOrDefault(f => !f.Row.ContainsKey(tag));
            if (missing.Row is not null)
                throw new DocxTemplateException($"В файле {name} тег повторяющейся строки «{tag}» есть не у всех записей: " +
                    $"его нет у записи № {missing.Index}. Без значения он взял бы значение из шапки.");
        }
    }

    private static void FillRow(SubDocument part, TableRow row, IReadOnlyDictionary<string, string> values)
    {
        // Если в строке есть и помеченные к удалению ячейки, и обычные,
        // помеченные ячейки очищаются; иначе теги заменяются значениями.
        var occurrences = row.Cells.Select(s => TagRe.Matches(part.GetText(s.ContentRange)).Cast<Match>().Select(m => m.Value)
            .Distinct(StringComparer.Ordinal).ToList()).ToList();
        var marked = occurrences.Select(s => IsMarked(s, values)).ToList();
        // Marked cells are emptied only when the row is mixed; in a fully marked row the markers
        // stay as values so that the deletion pass later removes the whole row.
        var vanishing = marked.Contains(true) && marked.Contains(false);
        for (var index = 0; index < row.Cells.Count; index++)
        {
            var cell = row.Cells[index];
            var tags = occurrences[index];

            if (vanishing && marked[index])
            {
                part.Delete(cell.ContentRange);
                continue;
            }

            foreach (var occurrence in tags)
            {
                var tag = TagRe.Match(occurrence).Groups[1].Value.Trim();
                // Tags not in the record are left in place for the header values.
                if (!values.TryGetValue(tag, out var value))
                    continue;

                part.ReplaceAll(occurrence, value ?? string.Empty, SearchOptions.None, cell.ContentRange);
            }
        }
    }

    private static bool IsMarked(IReadOnlyCollection<string> occurrences, IReadOnlyDictionary<string, string> values)
    {
        // A cell with no record tags is never marked.
        var tags = occurrences.Select(s => TagRe.Match(s).Groups[1].Value.Trim()).Where(values.ContainsKey).ToList();
        // Every record tag in the cell has to equal the marker exactly; one other value keeps the
        // cell.
        return tags.Count > 0 && tags.All(a => values[a] == DeleteMarker);
    }

    /// <summary>
    /// Переносит формат последнего абзаца ячейки-образца на последний абзац
    /// ячейки вставленной строки, чтобы строки выглядели одинаково.
    /// </summary>
    private static void CopyLastParagraph(TableCell from, TableCell to, SubDocument part)
    {
        var sourceParagraphs = part.Paragraphs.Get(from.ContentRange);
        var targetParagraphs = part.Paragraphs.Get(to.ContentRange);
        if (sourceParagraphs.Count == 0 || targetParagraphs.Count == 0)
            return;

        var source = sourceParagraphs[sourceParagraphs.Count - 1];
        var target = targetParagraphs[targetParagraphs.Count - 1];

        target.Style = source.Style;
        target.Alignment = source.Alignment;
        target.LeftIndent = source.LeftIndent;
        target.RightIndent = source.RightIndent;
        target.FirstLineIndentType = source.FirstLineIndentType;
        target.FirstLineIndent = source.FirstLineIndent;
        target.SpacingBefore = source.SpacingBefore;
        target.SpacingAfter = source.SpacingAfter;
        target.LineSpacingType = source.LineSpacingType;
        if (source.LineSpacingType == ParagraphLineSpacing.Multiple)
            target.LineSpacingMultiplier = source.LineSpacingMultiplier;
        else if (source.LineSpacingType is ParagraphLineSpacing.AtLeast or ParagraphLineSpacing.Exactly)
            target.LineSpacing = source.LineSpacing;
        target.KeepLinesTogether = source.KeepLinesTogether;
        target.KeepWithNext = source.KeepWithNext;
        target.BackColor = source.BackColor;
        target.ContextualSpacing = source.ContextualSpacing;
        target.PageBreakBefore = source.PageBreakBefore;
        target.SuppressHyphenation = source.SuppressHyphenation;
        target.OutlineLevel = source.OutlineLevel;

        // The source tabs are read and the update is closed at once, without changes, before the
        // target is rewritten.
        var sourceTabs = source.BeginUpdateTabs(true);
        source.EndUpdateTabs(sourceTabs);
        var tabs = target.BeginUpdateTabs(true);
        tabs.Clear();
        foreach (var tab in sourceTabs)
            tabs.Add(tab);
        target.EndUpdateTabs(tabs);
    }

    private static void DeleteMarkedRows(Document document)
    {
        ForEachPart(document, DeleteIn);

        void DeleteIn(SubDocument part)
        {
            // Вложенные таблицы обрабатываются раньше своих родительских.
            foreach (var table in part.Tables.OrderByDescending(NestingOf).ToList())
            {
                var marked = new List<int>();
                foreach (var row in table.Rows)
                {
                    // A row without cells is never marked.
                    if (row.Cells.Count == 0)
                        continue;

                    // Cell.Range is used here, unlike ContentRange elsewhere, so the text of
                    // nested tables counts; a row is marked only when every cell contains the
                    // marker somewhere.
                    var texts = row.Cells.Select(cell => part.GetText(cell.Range)).ToList();
                    if (texts.All(text => text.Contains(DeleteMarker, StringComparison.Ordinal)))
                        marked.Add(row.Index);
                }

                if (marked.Count == 0)
                    continue;

                // Таблица, у которой удаляются все строки, удаляется целиком.
                if (marked.Count == table.Rows.Count)
                {
                    // Deleting every row one by one would leave an empty table, so the table is
                    // removed as a whole.
                    part.Tables.Remove(table);
                    continue;
                }

                table.BeginUpdate();
                try
                {
                    var removed = 0;
                    foreach (var index in marked.OrderBy(o => o))
                        table.Rows[index - removed++].Delete();
                }
                finally
                {
                    table.EndUpdate();
                }
            }
        }

        static int NestingOf(Table table)
        {
            var depth = 0;
            // Depth counts the parent cells up to the top; a top-level table has depth 0.
            for (var cell = table.ParentCell; cell is not null; cell = cell.Table.ParentCell)
                depth++;
            return depth;
        }
    }
}
