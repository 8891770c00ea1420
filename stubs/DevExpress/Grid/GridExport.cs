// Stand-in for XtraGrid export to Excel (GridView/GridControl.ExportToXlsx), written through ClosedXML.
using ClosedXML.Excel;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Grid
{
    public partial class GridView
    {
        /// <summary>The shown columns and every data row (groups as caption lines) in shown order, as texts or typed values.</summary>
        internal IEnumerable<(int handle, int level)> AllLines()
        {
            EnsureRows();
            if (_groups.Count == 0) { for (var h = 0; h < _rows.Count; h++) yield return (h, 0); yield break; }
            foreach (var line in Walk(_groups.Where(g => g.Level == 0))) yield return line;
        }

        private IEnumerable<(int, int)> Walk(IEnumerable<GroupRow> groups)
        {
            foreach (var g in groups)
            {
                yield return (-(_groups.IndexOf(g) + 1), g.Level);
                if (g.Children.Count > 0) foreach (var x in Walk(g.Children)) yield return x;
                else for (var h = g.Start; h < g.End; h++) yield return (h, g.Level + 1);
            }
        }

        /// <summary>Writes the view as it is shown (columns, sorting, grouping, search) to an xlsx file.</summary>
        public void ExportToXlsx(string filePath)
        {
            var cols = DisplayColumns().Where(c => c.ColumnEdit is not DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit).ToList();
            using var book = new XLWorkbook();
            var sheet = book.Worksheets.Add(string.IsNullOrWhiteSpace(Name) ? "Лист1" : Name.Length > 31 ? Name.Substring(0, 31) : Name);
            for (var i = 0; i < cols.Count; i++)
            {
                sheet.Cell(1, i + 1).Value = cols[i].CustomizationSearchCaption;
                sheet.Cell(1, i + 1).Style.Font.Bold = true;
            }
            var r = 2;
            foreach (var (handle, level) in AllLines())
            {
                if (handle < 0)
                {
                    sheet.Cell(r, 1).Value = new string(' ', level * 2) + GroupText(handle);
                    sheet.Cell(r, 1).Style.Font.Bold = true;
                }
                else
                    for (var i = 0; i < cols.Count; i++) SetCell(sheet.Cell(r, i + 1), handle, cols[i]);
                r++;
            }
            sheet.Columns().AdjustToContents(1, Math.Min(r, 500));
            foreach (var c in sheet.ColumnsUsed()) if (c.Width > 80) c.Width = 80;
            book.SaveAs(filePath);
        }

        private void SetCell(IXLCell cell, int handle, GridColumn col)
        {
            var value = GetRowCellValue(handle, col);
            var text = GetRowCellDisplayText(handle, col);
            var plain = col.ColumnEdit == null && CustomColumnDisplayText == null;
            switch (value)
            {
                case DateTime d when plain:
                    cell.Value = d;
                    cell.Style.DateFormat.Format = d.TimeOfDay == TimeSpan.Zero ? "dd.MM.yyyy" : "dd.MM.yyyy HH:mm:ss";
                    break;
                case bool b when plain: cell.Value = b; break;
                case byte or short or int or long or float or double or decimal when plain && value is not Enum:
                    cell.Value = Convert.ToDouble(value);
                    break;
                default: cell.Value = text ?? ""; break;
            }
        }
    }
}
