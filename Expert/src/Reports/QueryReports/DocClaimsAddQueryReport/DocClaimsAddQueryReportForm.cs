/*
 * Runs a claims query report that can add extra columns for user-selected parameters, both in the
 * grid and in the Excel export. SetControls places the shared parameter picker on the form, and
 * BeforeReportShownAsync loads its saved selection. FillUnboundColumnsAsync rebuilds the unbound
 * "p_{ParameterId}" columns and the message column, then fills _cache with one
 * ParametersValuesService result per row Id. The grid's CustomUnboundColumnData handler and
 * ExportReportAsync both read parameter values from that cache and fetch only on a miss. The
 * selection is saved when the form closes.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using DevExpress.Spreadsheet;
using DevExpress.XtraGrid.Views.Base;
using Expert.Controls;
using Expert.Controls.QueryReport;
using Expert.Controls.QueryReport.Attributes;
using Expert.Forms.Documents;
using Expert.LookUps;
using Expert.Services;
using ExpertModels.Documents;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Laboratory;
using ExpertModels.Parameters;

#nullable enable
namespace Expert.Reports.QueryReports.DocClaimsAddQueryReport
{
    public class DocClaimsAddQueryReportForm : BaseQueryReportForm<
        DocClaimsAddQueryReportModel, DocClaimsAddQueryReportParametersModel>
    {
        #region Поля

        /// <summary>
        /// Single picker instance shared by the layout, the grid column rebuild and the export;
        /// parameter columns exist only while its Data holds at least one selected parameter.
        /// </summary>
        private readonly SelectParametersControl _parametersControl = new()
        {
            ReportName = nameof(DocClaimsAddQueryReportForm),
            Name = "SelectParametersControl1",
            TabIndex = 999
        };

        /// <summary>
        /// Кэш параметров
        /// </summary>
        private Dictionary<int, ParametersResultModel>
            _cache =
                new Dictionary<int, ParametersResultModel>();

        /// <summary>
        /// Колонка с сообщениями (последняя)
        /// </summary>
        private const string ParametersMessageCol = "parameters_message_col";

        #endregion Поля

        #region Конструкторы

        public DocClaimsAddQueryReportForm()
        {
            // Double-clicking a result row opens that claim's record form.
            OnCellDoubleClick += OnOnCellDoubleClick;
            FormClosing += OnFormClosing;

            // This handler supplies every value of the unbound parameter and message columns;
            // without it those columns stay empty.
            gridVw.CustomUnboundColumnData += GridVwOnCustomUnboundColumnData;
        }

        #endregion Конструкторы

        #region Методы

        private void OnOnCellDoubleClick(DocClaimsAddQueryReportModel data, string fieldname)
        {
            // Id is an int, so this is null only when no row model was passed.
            if (data?.Id == null)
                return;

            var frm = new DocClaimRecordForm(data.Id);
            // The key includes the Id, e.g. "DocClaimRecordForm_DocClaimModel_42", so each claim
            // gets its own key.
            Program.MainForm.OpenForm(frm, $"{frm.GetType().Name}_{nameof(DocClaimModel)}_{data.Id}");
        }

        /// <summary>
        /// Only the laboratory address gets a default, taken from the first default-values row of
        /// the current user; with no row or no address the dictionary comes back empty.
        /// </summary>
        protected override async Task<Dictionary<string, object>> GetParametersDefaultValuesAsync()
        {
            var dict = new Dictionary<string, object>();

            var userDefaults = await new UsersDefaultValuesService()
                .GetListAsync($"{nameof(UsersDefaultValueModel.UserId)} = @Id", Program.CurrentUser);

            var uD = userDefaults.FirstOrDefault();
            if (uD?.LaboratoryAddressId is not null)
            {
                // The address model is loaded, and its own Id is stored under the parameter
                // property's name.
                var laboratoryAddress = await UiExts.GetCrudService<LaboratoryAddressModel>()
                    .GetAsync(uD.LaboratoryAddressId.Value);

                dict.Add(nameof(DocClaimsAddQueryReportParametersModel.LaboratoryAddressId),
                    laboratoryAddress.Id);
            }

            return dict;
        }

        protected override async Task ExportReportAsync(string filename)
        {
            using Workbook workbook = new Workbook();
            Worksheet worksheet = workbook.Worksheets[0];
            worksheet.Name = "Отчет для ФГИС";
            workbook.Unit = DevExpress.Office.DocumentUnit.Centimeter;

            // The grid shows a loading panel while the sheet is built; the finally block hides it
            // again.
            gridVw.ShowLoadingPanel();
            workbook.BeginUpdate();
            try
            {
                int rowIndex = 0;
                int colIndex = 0;

                // colDict maps a sheet column index to a model property name; colDictParameters
                // maps a column index to a selected parameter.
                Dictionary<int, string> colDict = new();
                Dictionary<int, SelectParameterNoModel> colDictParameters = new();

                // -1 marks that no message column was written.
                var parametersMessageCol = -1;

                #region Заголовок столбцов

                // Properties are written in the order GetProperties returns; those marked hidden
                // (Id, LaboratoryName, LaboratoryAddressName) are skipped.
                foreach (PropertyInfo propertyInfo in typeof(DocClaimsAddQueryReportModel).GetProperties())
                {
                    bool? hidden = propertyInfo.GetCustomAttribute<ReportColumnHiddenAttribute>()?.Value;
                    if (hidden.HasValue && hidden.Value)
                        continue;

                    string? fieldName = propertyInfo.GetCustomAttribute<DisplayAttribute>()?.Name;
                    // Falls back to the property name when no Display name is set.
                    fieldName = string.IsNullOrWhiteSpace(fieldName) ? propertyInfo.Name : fieldName;

                    worksheet.Cells[rowIndex, colIndex].SetValue(fieldName);
                    colDict.Add(colIndex, propertyInfo.Name);
                    colIndex++;
                }

                #endregion Заголовок столбцов

                #region Колонки с параметрами

                // Parameter columns follow the model columns, then one message column. Example: 14
                // visible model columns and two parameters give parameters at 14 and 15, messages
                // at 16, and colIndex ends at 17.
                if (_parametersControl.Data.Count > 0)
                {
                    foreach (var record in _parametersControl.Data)
                    {
                        worksheet.Cells[rowIndex, colIndex].SetValue(record.Name + " (" + record.Tag + ")");
                        colDictParameters.Add(colIndex, record);
                        colIndex++;
                    }

                    worksheet.Cells[rowIndex, colIndex].SetValue("Сообщение");
                    parametersMessageCol = colIndex;
                    colIndex++;
                }

                #endregion Колонки с параметрами

                // Styles header row 0 from column 0 through the last written column, colIndex - 1.
                CellRange headerRowRange = worksheet.Range.FromLTRB(0, rowIndex, colIndex - 1, rowIndex);
                headerRowRange.FillColor = System.Drawing.Color.LightGray; // Заливка
                headerRowRange.Font.Bold = true; // Жирный шрифт
                headerRowRange.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;

                rowIndex++;
                foreach (var row in Data)
                {
                    #region Колонки с данными

                    foreach (var pair in colDict)
                    {
                        // Reads the model property named in colDict for this row.
                        var value = row.GetValue(pair.Value);
                        switch (value)
                        {
                            case null:
                                // Null values become an empty cell.
                                worksheet.Cells[rowIndex, pair.Key].Value = "";
                                break;
                            case Enum en:
                            {
                                // Enums are written as their Display name, or their constant name
                                // when none is set.
                                string? name = en.GetAttribute<DisplayAttribute>()?.Name;
                                worksheet.Cells[rowIndex, pair.Key].SetValue(string.IsNullOrWhiteSpace(name)
                                    ? en.ToString("G")
                                    : name);
                                break;
                            }
                            default:
                                worksheet.Cells[rowIndex, pair.Key].SetValue(value);
                                break;
                        }
                    }

                    #endregion Колонки с данными

                    #region Колонки с параметрами

                    if (_parametersControl.Data.Count > 0)
                    {
                        ParametersResultModel? vals;
                        // The cache is normally warm from FillUnboundColumnsAsync. On a miss the
                        // values are fetched and stored, even when the result is null.
                        if (_cache.TryGetValue(row.Id, out var val))
                            vals = val;
                        else
                        {
                            var builder = new ParametersValuesService(row.Id);
                            vals = await builder.ExecuteAsync(true);
                            _cache.TryAdd(row.Id, vals);
                        }

                        if (vals is not null)
                        {
                            foreach (var cdp in colDictParameters)
                            {
                                // Matches by ParameterId. A parameter absent from the result
                                // leaves its cell blank.
                                var pv = vals.Parameters.FirstOrDefault(f => f.ParameterId == cdp.Value.ParameterId);
                                if (pv is not null)
                                    worksheet.Cells[rowIndex, cdp.Key].SetValue(pv.Value);
                            }

                            if (parametersMessageCol >= 0)
                            {
                                // Messages are joined with CRLF, one "Type: text" line per
                                // message.
                                var message = string.Join("\r\n",
                                    vals.Messages.Select(s => $"{s.MessageType:G}: {s.Message}"));
                                worksheet.Cells[rowIndex, parametersMessageCol].SetValue(message);
                            }
                        }
                    }

                    #endregion Колонки с параметрами

                    rowIndex++;
                }

                // Fits column widths to the content just written.
                workbook.Worksheets[0].Columns.AutoFit(0, colIndex);

                workbook.CalculateFullRebuild();
            }
            finally
            {
                // The finally block ends the batch update and hides the panel even when building
                // fails; the save below runs only after a successful build.
                workbook.EndUpdate();
                gridVw.HideLoadingPanel();
            }

            // Saved as an OpenXml (xlsx) workbook.
            await workbook.SaveDocumentAsync(filename, DevExpress.Spreadsheet.DocumentFormat.OpenXml);
        }

        protected override void SetControls()
        {
            base.SetControls();

            // Batches layout changes so the new item is laid out once, at EndUpdate.
            layoutCtrl.BeginUpdate();
            Root.BeginUpdate();

            #region Контрол с реквизитами

            // The picker's columns are set before it is added to the layout.
            _parametersControl.SetColumns();
            layoutCtrl.Controls.Add(_parametersControl);

            var item = Root.AddItem();
            item.Control = _parametersControl;
            item.Name = $"{_parametersControl.Name}LayoutCtrl";
            item.Text = "Реквизиты";
            item.TextLocation = DevExpress.Utils.Locations.Left;

            #endregion Контрол с реквизитами

            Root.EndUpdate();
            layoutCtrl.EndUpdate();
        }

        protected override async Task BeforeReportShownAsync()
        {
            // Loads the saved selection before the report appears, so FillUnboundColumnsAsync sees
            // it.
            await _parametersControl.LoadAsync();
        }

        private async void OnFormClosing(object? sender, FormClosingEventArgs e)
        {
            // async void: form closing does not wait for the save to finish.
            await _parametersControl.SaveAsync();
        }

        protected override async Task FillUnboundColumnsAsync()
        {
            // The cache is cleared so a rerun fetches fresh values for the new result set.
            _cache.Clear();

            #region Удалить все параметры

            // Removes every earlier parameter column, found by the "p_" prefix, plus the message
            // column, so deselected parameters disappear.
            var arrCols = gridVw
                .Columns
                .Where(w => w.FieldName.StartsWith("p_"))
                .ToArray();

            foreach (var col in arrCols)
            {
                gridVw.Columns.Remove(col);
            }

            var msgColumn = gridVw.Columns.ColumnByFieldName(ParametersMessageCol);
            if (msgColumn is not null)
                gridVw.Columns.Remove(msgColumn);

            #endregion Удалить все параметры

            // With nothing selected the grid keeps only the model columns.
            if (_parametersControl.Data.Count == 0)
                return;

            #region Добавить заново параметры

            foreach (var parameter in _parametersControl.Data)
            {
                // Skips a ParameterId whose column already exists, so a duplicate in the selection
                // adds no second column.
                if (gridVw.Columns.ColumnByFieldName($"p_{parameter.ParameterId}") == null)
                {
                    var column = gridVw.Columns.AddField($"p_{parameter.ParameterId}");
                    column.Visible = true;
                    column.Caption = parameter.Name + " (" + parameter.Tag + ")";
                    // Число maps to Decimal and Дата to DateTime; Строка, Число2, Выбор and Число4
                    // map to String. Any other type throws.
                    switch (parameter.Type)
                    {
                        case ParameterType.Строка:
                        case ParameterType.Число2:
                        case ParameterType.Выбор:
                        case ParameterType.Число4:
                            column.UnboundType = DevExpress.Data.UnboundColumnType.String;
                            break;

                        case ParameterType.Число:
                            column.UnboundType = DevExpress.Data.UnboundColumnType.Decimal;
                            break;

                        case ParameterType.Дата:
                            column.UnboundType = DevExpress.Data.UnboundColumnType.DateTime;
                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }

            if (gridVw.Columns.ColumnByFieldName(ParametersMessageCol) == null)
            {
                var column = gridVw.Columns.AddField(ParametersMessageCol);
                column.Visible = true;
                column.Caption = "Сообщения";
                column.UnboundType = DevExpress.Data.UnboundColumnType.String;
            }

            #endregion Добавить заново параметры

            // Prefetches each row's values so the cell handler normally hits the cache.
            foreach (var row in Data)
            {
                if (_cache.ContainsKey(row.Id) == false)
                {
                    var builder = new ParametersValuesService(row.Id);
                    var result = await builder.ExecuteAsync(true);
                    _cache.TryAdd(row.Id, result);
                }
            }
        }

        /// <summary>
        /// async void: on a cache miss the values are fetched and the cell is refreshed, so the
        /// grid reads it again from the cache.
        /// </summary>
        private async void GridVwOnCustomUnboundColumnData(object? sender, CustomColumnDataEventArgs e)
        {
            // Only value reads are served; value writes are ignored.
            if (e.IsGetData == false)
                return;

            if (_parametersControl.Data.Count == 0 || e.Row == null)
                return;

            if (e.Row is not DocClaimsAddQueryReportModel row)
                return;

            ParametersResultModel? result;
            // Cache hit: the value is taken from the stored result.
            if (_cache.ContainsKey(row.Id))
                result = _cache[row.Id];
            else
            {
                // The row index and column are copied before the await, so the refresh afterwards
                // targets the cell that asked.
                var listSourceRowIndex = e.ListSourceRowIndex;
                var column = e.Column;
                var builder = new ParametersValuesService(row.Id);
                result = await builder.ExecuteAsync(true);
                _cache.TryAdd(row.Id, result);
                // Refreshing the cell raises this event again, now as a cache hit that sets the
                // value.
                gridVw.RefreshRowCell(gridVw.GetRowHandle(listSourceRowIndex), column);
                return;
            }

            if (result == null)
                return;

            if (e.Column.FieldName == ParametersMessageCol)
            {
                e.Value = string.Join("\r\n",
                    result.Messages.Select(s => $"{s.MessageType:G}: {s.Message}"));
                return;
            }

            // The field name, e.g. "p_17", gives parameter 17; names that do not parse yield no
            // value.
            if (int.TryParse(e.Column.FieldName.Replace("p_", ""), out int parameterId) == false)
                return;

            var par = result
                .Parameters
                .FirstOrDefault(f => f.ParameterId == parameterId);

            if (par is null)
                return;

            e.Value = par.Value;
        }

        #endregion Методы
    }
}
