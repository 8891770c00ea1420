/*
 * Shows the results of a SQL query as a read-only DevExpress grid with a parameter panel beside
 * it, all driven by attributes on the record type T and the parameter type TP. The constructor
 * reads T's attributes to set the title, the SQL text and the column layout. On Load, SetControls
 * builds one bound editor per TP property, and any default values are written into Parameters.
 * BuildReportAsync runs the SQL through Dapper with Parameters, refills Data and redraws the grid.
 * Printing turns the current grid view into an XtraReport with a header that lists the parameter
 * values and a footer with the creation time and page count. Subclasses extend it through the
 * protected virtual hooks.
 */
using Dapper;
using DevExpress.Data;
using DevExpress.Drawing;
using DevExpress.Drawing.Printing;
using DevExpress.Images;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraLayout;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.ReportGeneration;
using DevExpress.XtraReports.UI;
using Expert.Controls.QueryReport.Attributes;
using Expert.Utils;
using ExpertModels.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using DBNull = System.DBNull;

namespace Expert.Controls.QueryReport
{
    public partial class BaseQueryReportForm<T,TP> : XtraForm
    {
        /// <summary>
        /// Sits between Data and the grid; it is set up once in SetSource and never replaced.
        /// </summary>
        private readonly BindingSource _source = new();
        /// <summary>
        /// Row list shown in the grid; BuildReportAsync clears and refills it in place, so the
        /// binding stays valid between builds.
        /// </summary>
        protected readonly BindingList<T> Data = new();

        /// <summary>
        /// Read only when printing, to set the report's page orientation.
        /// </summary>
        protected bool Landscape = false;

        private readonly Type _recordType = typeof(T);
        private readonly Type _parametersType = typeof(TP);

        /// <summary>
        /// Needs a public parameterless constructor on TP, or the form cannot be constructed. Its
        /// properties are both bound to the editors and passed to Dapper as the query's parameters.
        /// </summary>
        public readonly TP Parameters = Activator.CreateInstance<TP>();

        /// <summary>
        /// Taken from ReportSqlQueryAttribute on T; stays null when T has no such attribute.
        /// </summary>
        private string? _sql;

        /// <summary>
        /// Re-entry guard shared by the build button, F5 and the build on Shown.
        /// </summary>
        private bool _isBuilding;

        public delegate void CellDoubleClick(T data, string fieldName);
        public event CellDoubleClick? OnCellDoubleClick;

        /// <summary>
        /// Set before the form is shown; when true, BaseQueryReportForm_Shown builds the report
        /// without user action.
        /// </summary>
        public bool IsBuildReportOnShown = false;
        public bool IsParametersCollapsed = false;

        /// <summary>
        /// Zero or less keeps the report's default font size when printing.
        /// </summary>
        public float FontSize = 0;

        public BaseQueryReportForm()
        {
            // Must run first, since every Set* method below uses controls it creates.
            InitializeComponent();

            SetGridView();
            SetToolbar();
            SetTitle();
            SetSource();
            // Runs after SetSource because it looks columns up by field name and skips properties
            // that have no matching grid column.
            SetColumns();
        }

        private void SetGridView()
        {
            // Alternating white and light blue rows make long result sets easier to follow.
            gridVw.Appearance.OddRow.BackColor = Color.White;
            gridVw.OptionsView.EnableAppearanceOddRow = true;
            
            gridVw.Appearance.EvenRow.BackColor = Color.AliceBlue;
            gridVw.OptionsView.EnableAppearanceEvenRow = true;
        }
        
        private void SetColumns()
        {
            foreach (var prop in _recordType.GetProperties())
            {
                var column = gridVw.Columns.ColumnByFieldName(prop.Name);
                if (column == null)
                    continue;

                var hiddenAttr = prop.GetCustomAttribute<ReportColumnHiddenAttribute>();
                // A column stays visible unless the hidden attribute is present with Value true.
                column.Visible = hiddenAttr == null || !hiddenAttr.Value;

                var groupIndexAttr = prop.GetCustomAttribute<ReportColumnGroupIndexAttribute>();
                if (groupIndexAttr != null)
                    column.GroupIndex = groupIndexAttr.Value;

                var widthAttr = prop.GetCustomAttribute<ReportColumnWidthAttribute>();
                // The width attribute sets the column's minimum width, not a fixed width.
                if (widthAttr != null)
                    column.MinWidth = widthAttr.Value;

                var maxWidthAttr = prop.GetCustomAttribute<ReportColumnMaxWidthAttribute>();
                if (maxWidthAttr != null)
                    column.MaxWidth = maxWidthAttr.Value;

                var groupSummaryAttr = prop.GetCustomAttribute<ReportColumnGroupSummaryAttribute>();

                if (groupSummaryAttr != null && groupSummaryAttr.Value != SummaryItemType.None)
                {
                    // Wraps the attribute's format in a composite placeholder, e.g. "N2" becomes
                    // "{0:N2}"; a blank format gives an empty string.
                    var format = string.IsNullOrWhiteSpace(groupSummaryAttr.DisplayFormat)
                        ? string.Empty
                        : "{0:" + groupSummaryAttr.DisplayFormat + "}";
                    var gridGroupSummaryItem = new GridGroupSummaryItem(groupSummaryAttr.Value, prop.Name, column, format);
                    gridVw.GroupSummary.Add(gridGroupSummaryItem);
                }
            }
        }

        /// <summary>
        /// Passes the clicked record and field name to OnCellDoubleClick subscribers; clicks
        /// outside data rows are ignored.
        /// </summary>
        private void GridVehicleVwOnDoubleClick(object? sender, EventArgs e)
        {
            if (e is not DXMouseEventArgs eventArgs)
                return;

            if (sender is not GridView view)
                return;

            var hitInfo = view.CalcHitInfo(eventArgs.Location);

            if (!hitInfo.InRow && !hitInfo.InRowCell)
                return;

            // Group rows have no single record behind them, so they are skipped.
            if (view.IsGroupRow(hitInfo.RowHandle))
                return;

            T data;
            var rowData = view.GetRow(hitInfo.RowHandle);

            if (rowData is T t)
                data = t;
            else return;

            // The field name can be null when the click landed on the row but not on a cell.
            OnCellDoubleClick?.Invoke(data, hitInfo.Column?.FieldName!);
        }

        /// <summary>
        /// Uses the Display attribute's Name on T, or a fixed caption when it is missing or blank;
        /// the result is also used as the print title and the first header line.
        /// </summary>
        private string? GetReportName()
            => _recordType.GetCustomAttribute<DisplayAttribute>()?.Name is { } reportName && !string.IsNullOrWhiteSpace(reportName)
                   ? reportName
                   : "Отчет";

        private void SetTitle() => Text = GetReportName();

        private void SetToolbar()
        {
            closeBarBtn.ImageOptions.Image = ImageResourceCache.Default.GetImage("images/actions/close_32x32.png");
            buildBarBtn.ImageOptions.Image = ImageResourceCache.Default.GetImage("images/arrows/play_32x32.png");
            printBarBtn.ImageOptions.Image = ImageResourceCache.Default.GetImage("images/print/print_32x32.png");
            exportXlsxBarBtn.ImageOptions.Image = ImageResourceCache.Default.GetImage("images/xaf/action_export_toexcel_32x32.png");
        }

        private void SetSource()
        {
            // Read once; a later build runs whatever this holds.
            _sql = _recordType.GetCustomAttribute<ReportSqlQueryAttribute>()?.Value!;

            _source.DataSource = Data;
            gridCtrl.DataSource = _source;
            // Column auto-width is off and the horizontal scrollbar is always shown, so columns
            // keep their widths instead of being squeezed to fit.
            gridVw.HorzScrollVisibility = ScrollVisibility.Always;
            gridVw.OptionsView.ColumnAutoWidth = false;
            gridVw.OptionsBehavior.Editable = false;
            gridVw.OptionsView.RowAutoHeight = true;
        }

        private void closeBarBtn_ItemClick(object? sender, ItemClickEventArgs e)
        {
            Close();
        }

        private async void exportXlsxBarBtn_ItemClick(object? sender, ItemClickEventArgs e)
        {
            using var saveDialog = new SaveFileDialog { Filter = "Excel Files|*.xlsx" };

            if (saveDialog.ShowDialog() == DialogResult.OK)
                await ExportReportAsync(saveDialog.FileName);
        }

        /// <summary>
        /// The default exports what the grid currently shows; subclasses may override it to write a
        /// different workbook.
        /// </summary>
        protected virtual Task ExportReportAsync(string filename)
        {
            gridCtrl.ExportToXlsx(filename);
            return Task.CompletedTask;
        }

        private async void buildBarBtn_ItemClick(object? sender, ItemClickEventArgs e) => await BuildReportAsync();

        /// <summary>
        /// Clears and reloads Data from the database; the loading panel and the _isBuilding flag
        /// are reset in the outer finally on both success and error.
        /// </summary>
        private async Task BuildReportAsync()
        {
            // The check and the set happen before the first await on the UI thread, so a second
            // click or F5 during a build returns here.
            if (_isBuilding)
                return;

            _isBuilding = true;

            gridVw.ShowLoadingPanel();

            try
            {
                // Batching the clear and the refill means the grid refreshes once; the inner
                // finally ends the batch even when the query throws.
                gridVw.BeginDataUpdate();

                try
                {
                    Data.Clear();
                    
                    await using var connection = new Microsoft.Data.SqlClient.SqlConnection(Program.LocalSettings.ConnectionString);

                    // Dapper maps the public properties of Parameters to the query's named
                    // parameters and each result row to a T.
                    var result = await connection.QueryAsync<T>(_sql, Parameters);

                    Data.AddRange(result);

                    // Runs inside the batch, after the rows are added, so subclasses can compute
                    // extra column values before the grid redraws.
                    await FillUnboundColumnsAsync();
                }
                finally
                {
                    gridVw.EndDataUpdate();
                }
                // These view steps run only after a successful load; on error the catch is reached
                // first.
                gridVw.MoveFirst();
                gridVw.HideLoadingPanel();
                ExpandGroups();
                gridVw.BestFitColumns();
            }
            catch (Exception ex)
            {
                // Errors are logged and shown in a message box instead of propagating out of the
                // async void handlers that call this method.
                Program.Log.Error(ex);
                XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                gridVw.HideLoadingPanel();
                _isBuilding = false;
            }
        }

        protected virtual Task FillUnboundColumnsAsync() => Task.CompletedTask;

        /// <summary>
        /// Expands each group level listed in ReportGridExpandedGroupsAttribute on T; without the
        /// attribute groups stay as the grid leaves them.
        /// </summary>
        private void ExpandGroups()
        {
            if (_recordType.GetCustomAttribute<ReportGridExpandedGroupsAttribute>()?.Value is not { } expandedGroups)
                return;

            foreach (var level in expandedGroups)
                gridVw.ExpandGroupLevel(level);
        }
        
        /// <summary>
        /// Builds one labelled editor per TP property, chosen by property type, and binds it to
        /// Parameters; a property type not handled below throws NotSupportedException.
        /// </summary>
        protected virtual void SetControls()
        {
            layoutCtrl.BeginUpdate();
            Root.BeginUpdate();

            layoutCtrl.Root.TextVisible = false;
            layoutCtrl.Root.GroupBordersVisible = true;

            // Orders by the Display attribute's Order and then by name; properties without a
            // Display attribute get 999, so they come after ordered ones. E.g. From(1), To(1),
            // Alpha(none) yields From, To, Alpha.
            var sortedProperties = _parametersType
                .GetProperties()
                .Select(prop => new
                {
                    Property = prop,
                    Order = prop.GetCustomAttribute<DisplayAttribute>()?.Order ?? 999
                })
                .OrderBy(x => x.Order)
                .ThenBy(x => x.Property.Name)
                .Select(x => x.Property)
                .ToList();

            var tabIndex = 0;
            
            foreach (var prop in sortedProperties)
            {
                var layoutItem = Root.AddItem();
                // The caption comes from the Display Name, or the property name, with every "#"
                // removed.
                layoutItem.Text = prop.GetCustomAttribute<DisplayAttribute>()?.Name?.Replace("#", "") ?? prop.Name.Replace("#", "");

                Control? control;
                string member = "Text";
                
                // An explicit control type on the property takes precedence over choosing by
                // property type.
                var controlType = prop.GetCustomAttribute<ReportCustomControlTypeAttribute>()?.Value;

                if (controlType != null)
                {
                    // The custom control type must have a constructor that accepts one argument,
                    // which is passed null here.
                    control = (Control)Activator.CreateInstance(controlType, new object?[] { null })!;
                    member = "EditValue";

                    if (control is BaseEdit baseEdit)
                    {
                        baseEdit.EditValueChanged += (_, _) =>
                        {
                            // A DBNull value is not written back, so clearing the editor keeps the
                            // previous parameter value.
                            if (baseEdit.EditValue is DBNull)
                                return;

                            Parameters.SetValue(prop.Name, baseEdit.EditValue);
                        };
                    }
                }
                else if (prop.PropertyType.IsEnum)
                {
                    control = new ComboBoxEdit();
                    var comboBoxEditControl = (ComboBoxEdit)control;
                    // Lists every value of the enum; text editing is disabled so only those values
                    // can be selected.
                    comboBoxEditControl.Properties.Items.AddRange(prop.PropertyType.GetEnumValues());
                    comboBoxEditControl.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                    comboBoxEditControl.EditValueChanged += (_, _) => Parameters.SetValue(prop.Name, comboBoxEditControl.EditValue);
                    member = "SelectedItem";
                }
                else if (prop.PropertyType == typeof(DateTime) || prop.PropertyType == typeof(DateTime?))
                {
                    var dateEditControl = new DateEdit
                    {
                        Name = prop.Name,
                    };

                    var dataType = prop.GetCustomAttribute<DataTypeAttribute>();
                    
                    // Only DataType.DateTime turns on time editing with the general date-time "G"
                    // mask; otherwise the editor keeps its default date-only display.
                    if(dataType != null && dataType.DataType == DataType.DateTime)
                    {
                        dateEditControl.Properties.VistaDisplayMode = DefaultBoolean.True;
                        dateEditControl.Properties.VistaEditTime = DefaultBoolean.True;
                        dateEditControl.Properties.Mask.EditMask = "G";
                        dateEditControl.Properties.Mask.UseMaskAsDisplayFormat = true;
                    }
                    
                    control = dateEditControl; 
                    
                    member = "DateTime";
                }
                else if (prop.PropertyType == typeof(string))
                {
                    control = new TextEdit
                    {
                        Name = prop.Name
                    };
                }
                else if (prop.PropertyType == typeof(int) || prop.PropertyType == typeof(long) || prop.PropertyType == typeof(int?))
                {
                    // int, long and int? share an integer spinner with step 1; only int? also
                    // accepts an empty value.
                    control = new SpinEdit
                    {
                        Name = prop.Name,
                    };

                    ((SpinEdit)control).Properties.Increment = 1;
                    ((SpinEdit)control).Properties.IsFloatValue = false;
                    
                    if (prop.PropertyType == typeof(int?))
                        ((SpinEdit)control).Properties.AllowNullInput = DefaultBoolean.True;

                    member = "Value";
                }
                else if (prop.PropertyType == typeof(decimal) || prop.PropertyType == typeof(decimal?))
                {
                    // Decimal editors step by 0.01 and display with the currency mask "c".
                    control = new SpinEdit
                    {
                        Name = prop.Name
                    };
                    
                    ((SpinEdit)control).Properties.Increment = 0.01M;
                    ((SpinEdit)control).Properties.IsFloatValue = true;
                    ((SpinEdit)control).Properties.EditMask = "c";
                    
                    member = "Value";
                }
                else
                {
                    throw new NotSupportedException(prop.PropertyType.FullName);
                }

                if (control is null)
                    throw new Exception("Не инициализирован Control");

                control.DataBindings.Clear();
                // Formatting is enabled and the update mode is OnPropertyChanged, so Parameters
                // changes with each edit rather than when focus leaves the editor.
                control.DataBindings.Add(member, Parameters, prop.Name, true, DataSourceUpdateMode.OnPropertyChanged);
                control.Name = prop.Name + "Ctrl";
                // Tab order follows the sorted property order.
                control.TabIndex = tabIndex++;

                layoutItem.Control = control;
                layoutItem.Name = prop.Name + "LayoutCtrl";
            }

            Root.EndUpdate();
            layoutCtrl.EndUpdate();
        }

        /// <summary>
        /// Editors are built before defaults are applied; a default whose key is not a TP property
        /// throws.
        /// </summary>
        private async void BaseQueryReportForm_Load(object? sender, EventArgs e)
        {
            SetControls();

            var parametersDefaultValues = await GetParametersDefaultValuesAsync();

            if (parametersDefaultValues is not null && Parameters is not null)
            {
                foreach (var keyValuePair in parametersDefaultValues)
                {
                    if (!Parameters.GetType().IsPropertyExists(keyValuePair.Key))
                        throw new Exception($"Параметр '{keyValuePair.Key}' отсутствует в наборе параметров отчета");

                    Parameters.SetValue(keyValuePair.Key, keyValuePair.Value);
                }
            }
        }

        /// <summary>
        /// The default supplies no values; a null result from an override is skipped in
        /// BaseQueryReportForm_Load.
        /// </summary>
        protected virtual Task<Dictionary<string, object>?> GetParametersDefaultValuesAsync() =>
            Task.FromResult(new Dictionary<string, object>()!);

        /// <summary>
        /// Adds a report footer band with a creation timestamp and a total page count caption.
        /// </summary>
        private void AddPageFooterToReport(XtraReport report)
        {
            var pageFooterDateTimeLabel = new XRLabel
            {
                CanGrow = true,
                CanShrink = true,
                Multiline = true,
                Font = new Font(report.Font.Name, 8f, FontStyle.Italic),
                Lines = [$"Дата формирования: {DateTime.Now:dd.MM.yyyy HH:mm:ss}"],
                TextAlignment = TextAlignment.MiddleLeft,
                AnchorVertical = VerticalAnchorStyles.Bottom,
                HeightF = 20,
            };

            pageFooterDateTimeLabel
                .BeforePrint += (o, _) =>
                                {
                                    var label = (XRLabel)o!;
                                    label.LocationF = new PointFloat(5, 5);
                                    // Spans the printable width less 5 on each side; for A4
                                    // portrait in tenths of a millimetre with left margin 60 and
                                    // right margin 40, 2100 - 60 - 40 - 10 = 1990.
                                    label.WidthF = report.PageWidth
                                                   - report.Margins.Left
                                                   - report.Margins.Right
                                                   - 10;
                                };

            report.Bands.Add(new ReportFooterBand()
                             {
                                 CanGrow = true,
                                 CanShrink = true,
                                 HeightF = 20
                             });

            report.Bands[BandKind.ReportFooter].Controls.Add(pageFooterDateTimeLabel);

            var pageInfo = new XRPageInfo
            {
                Font = new Font(report.Font.Name, 8.0F),
                TextFormatString = "Всего страниц {1}",
                AnchorVertical = VerticalAnchorStyles.Bottom,
                TextAlignment = TextAlignment.MiddleCenter
            };

            pageInfo.BeforePrint += (sender, eventArgs) =>
                                    {
                                        var label = (XRPageInfo)sender!;
                                        label.LocationF = new PointFloat(5, 5);
                                        label.WidthF = report.PageWidth
                                                       - report.Margins.Left
                                                       - report.Margins.Right
                                                       - 10;
                                    };

            report.Bands[BandKind.ReportFooter].Controls.Add(pageInfo);
        }

        /// <summary>
        /// Adds a report header band listing the report name and one line per TP property with its
        /// current value.
        /// </summary>
        private async Task AddPageHeaderToReportAsync(XtraReport report)
        {
            var lines = new List<string> { GetReportName()! };

            foreach (var prop in _parametersType.GetProperties())
            {
                var parameterLabel = prop.GetCustomAttribute<DisplayAttribute>()?.Name;
                parameterLabel = string.IsNullOrWhiteSpace(parameterLabel) ? prop.Name : parameterLabel;
                var propVal = Parameters.GetValue(prop.Name);

                // For a property with a Source attribute, the stored value is looked up through
                // the type's CRUD service GetAsync and shown by its DisplayMember.
                if (prop.GetCustomAttribute<SourceAttribute>() is { } sourceType)
                {
                    var crudServiceType = sourceType.Type.GetCrudServiceType();
                    var crudService = Activator.CreateInstance(crudServiceType);

                    // Returning here ends the method before the header band is added, so the
                    // printout then has no header at all.
                    if (crudService == null)
                        return;

                    var method = crudServiceType.GetMethod("GetAsync");

                    if (method == null)
                        return;
                    
                    var getResult = (Task)method.Invoke(crudService, [propVal, null])!;

                    if (getResult == null)
                        return;

                    await getResult;

                    // Reads the finished task's Result by name, since its generic type is known
                    // only at run time.
                    var result = getResult.GetValue("Result");
                    lines.Add($"{parameterLabel}: {result.GetValue(sourceType.DisplayMember)}");
                }
                else if (prop.PropertyType == typeof(DateTime) || prop.PropertyType == typeof(DateTime?))
                {
                    // Dates are printed as day.month.year without a time.
                    lines.Add($"{parameterLabel}: {propVal:dd.MM.yyyy}");
                }
                else
                {
                    lines.Add($"{parameterLabel}: {propVal}");
                }
            }
            
            // Adds a blank line between the header text and the table.
            lines.Add("\r\n");

            var pageHeaderLabel = new XRLabel
            {
                CanGrow = true,
                CanShrink = true,
                Multiline = true,
                Font = new Font(report.Font.Name, 12f, FontStyle.Bold),
                Lines = [.. lines],
                TextAlignment = TextAlignment.TopCenter,
                AnchorVertical = VerticalAnchorStyles.Top,
                HeightF = 10
            };

            pageHeaderLabel
                .BeforePrint += (o, _) =>
                                {
                                    var label = (XRLabel)o!;
                                    label.LocationF = new PointFloat(0, 0);
                                    // Spans the full width between margins, e.g. 2100 - 60 - 40 =
                                    // 2000 on A4 portrait.
                                    label.WidthF = report.PageWidth
                                                   - report.Margins.Left
                                                   - report.Margins.Right;
                                };

            report.Bands.Add(new ReportHeaderBand()
                             {
                                 CanGrow = true,
                                 CanShrink = true,
                                 HeightF = 10
                             });
            
            report.Bands[BandKind.ReportHeader].Controls.Add(pageHeaderLabel);
        }

        /// <summary>
        /// Builds an A4 report in tenths of a millimetre from the grid's current view, adds header
        /// and footer, then shows the preview.
        /// </summary>
        private async void printBarBtn_ItemClick(object? sender, ItemClickEventArgs e)
        {
            var report = new XtraReport
            {
                Margins = new Margins(60, 40, 40, 40),
                PaperKind = DXPaperKind.A4,
                ReportUnit = ReportUnit.TenthsOfAMillimeter,
                Landscape = Landscape,
                WordWrap = true,
                DisplayName = GetReportName()
            };

            if (FontSize > 0)
                report.Font = new DevExpress.Drawing.DXFont(report.Font.Name, FontSize, report.Font.Style, report.Font.Unit);

            var generationOptions = new ReportGenerationOptions
            {
                AutoFitToPageWidth = DefaultBoolean.True
            };

            // The generated report reflects the grid as it is now, with its visible columns,
            // grouping and summaries, fitted to the page width.
            report = ReportGenerator.GenerateReport(report, gridVw, generationOptions, false);
            
            // The header may query CRUD services, so it is awaited before the preview opens.
            await AddPageHeaderToReportAsync(report);
            AddPageFooterToReport(report);

            report.ShowPreviewDialog();
        }

        /// <summary>
        /// Hook that runs on Shown before any automatic build, e.g. to adjust Parameters.
        /// </summary>
        protected virtual Task BeforeReportShownAsync() => Task.CompletedTask;

        private async void BaseQueryReportForm_Shown(object? sender, EventArgs e)
        {
            // Collapsing hides Panel1, which holds the parameter editors.
            splitContainerCtrl.Collapsed = IsParametersCollapsed;
            
            await BeforeReportShownAsync();

            if (IsBuildReportOnShown)
                await BuildReportAsync();
        }

        /// <summary>
        /// Works even when an editor has focus because KeyPreview is set on the form: Escape closes
        /// it and F5 rebuilds the report, subject to the _isBuilding guard.
        /// </summary>
        private async void BaseQueryReportForm_KeyDown(object? sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                {
                    Close();
                    break;
                }

                case Keys.F5:
                {
                    await BuildReportAsync();
                    break;
                }
            }
        }
    }
}
