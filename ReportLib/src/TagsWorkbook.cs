using DevExpress.Spreadsheet;

namespace ReportLib;

/// <summary>
/// Книга XLSX с перечнем тегов для выгрузки из вкладки «Печатные формы»:
/// строки «обозначение в макете → значение». Обозначение дано с фигурными
/// скобками.
/// </summary>
public static class TagsWorkbook
{
    /// <summary>
    /// <paramref name="rows"/> — строки таблицы: обозначение тега, значение,
    /// наименование, раздел и отметка присутствия тега в выбранном шаблоне.
    /// </summary>
    public static byte[] Build(IReadOnlyCollection<Row> rows, string formName, string? templateName = null)
    {
        ArgumentNullException.ThrowIfNull(rows);

        using var workbook = new Workbook();
        var sheet = workbook.Worksheets[0];
        sheet.Name = "Теги и значения";

        // The batch update is closed in finally, so an exception while filling cells does not
        // leave the workbook in update mode.
        workbook.BeginUpdate();
        try
        {
            // Layout: row 1 is the form name, row 2 is the template line, row 3 is blank, row 4 is
            // the header, and data starts at row 5.
            var r = 1;
            sheet.Cells[$"A{r}"].Value = formName;
            sheet.Cells[$"A{r}"].Font.Bold = true;
            r++;
            sheet.Cells[$"A{r}"].Value = string.IsNullOrWhiteSpace(templateName)
                ? "Шаблон не заведён, показаны все доступные теги"
                : $"Шаблон: {templateName}";
            r += 2;

            var header = r;
            sheet.Cells[$"A{header}"].Value = "Обозначение в макете";
            sheet.Cells[$"B{header}"].Value = "Значение";
            sheet.Cells[$"C{header}"].Value = "Наименование";
            sheet.Cells[$"D{header}"].Value = "Раздел";
            sheet.Cells[$"E{header}"].Value = "В шаблоне";
            var headerRange = sheet.Range[$"A{header}:E{header}"];
            headerRange.FillColor = System.Drawing.Color.LightGray;
            headerRange.Font.Bold = true;
            headerRange.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;

            foreach (var row in rows)
            {
                r++;
                sheet.Cells[$"A{r}"].Value = "{{" + row.Tag + "}}";
                // SetValue is used for the value column, unlike the plain Value assignment used
                // for the other columns.
                sheet.Cells[$"B{r}"].SetValue(row.Value ?? string.Empty);
                sheet.Cells[$"C{r}"].Value = row.Description ?? string.Empty;
                sheet.Cells[$"D{r}"].Value = row.Section ?? string.Empty;
                if (row.InTemplate == null)
                {
                    // Полный справочник выгрузки (без выбранного макета):
                    // отметка присутствия в шаблоне тут просто не имеет
                    // смысла, колонку оставляем пустой и не засоряем ей глаза.
                    sheet.Cells[$"E{r}"].Value = string.Empty;
                }
                else
                {
                    // True or false is written as "да" or "нет". Null is handled above and gives
                    // an empty cell.
                    sheet.Cells[$"E{r}"].Value = row.InTemplate.Value ? "да" : "нет";
                }
                // Многострочные значения («Информация о заявителе», фрагменты
                // РШ) иначе «растекаются» в соседние пустые ячейки, и таблицу
                // перестаёт быть возможно читать.
                sheet.Cells[$"B{r}"].Alignment.WrapText = true;
                sheet.Cells[$"B{r}"].Alignment.Vertical = SpreadsheetVerticalAlignment.Top;
                sheet.Cells[$"E{r}"].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
            }

            // Indexes are zero-based, so columns A to E are fitted after all rows are written,
            // letting the widths reflect the data.
            sheet.Columns.AutoFit(0, 4);
        }
        finally
        {
            workbook.EndUpdate();
        }

        using var stream = new MemoryStream();
        // OpenXml writes XLSX. The stream is copied out with ToArray before it is disposed.
        workbook.SaveDocument(stream, DocumentFormat.OpenXml);
        return stream.ToArray();
    }

    /// <summary>Одна строка таблицы: тег, значение, его название и раздел формы.</summary>
    public class Row
    {
        /// <summary>Название тега из кода формы.</summary>
        public string Tag { get; set; } = null!;
        /// <summary>Значение; пустое — тег не выгрузился (отличать от пустой строки не нужно).</summary>
        public string? Value { get; set; }
        /// <summary>Раздел формы (заголовок «О сертификате», «Об объекте» и т.п.).</summary>
        public string? Section { get; set; }
        /// <summary>Человеко-читаемое название поля вместо имени кода, если оно известно.</summary>
        public string? Description { get; set; }
        /// <summary>Есть ли тег в выбранном шаблоне; <c>null</c> — без отметки.</summary>
        public bool? InTemplate { get; set; }
    }
}
