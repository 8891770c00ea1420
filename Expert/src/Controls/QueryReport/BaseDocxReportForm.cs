/*
 * Turns a SQL query and a parameters object into a DOCX document shown in a read-only rich-edit
 * pane. The constructor loads the toolbar icons, takes the title from the DisplayAttribute on T
 * and reads the SQL from the ReportSqlQueryAttribute on T. On Load, reflection creates one bound
 * editor per TP property, and then any default values are applied. A build can start from the
 * button, from F5 or from the Shown event. It runs the query with Dapper against Parameters, fills
 * Data and calls the subclass's BuildDocumentAsync, then remembers the returned file and loads it.
 * Print and export both require that file to still exist; export copies it to a chosen path.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Reflection;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraLayout;
using DevExpress.XtraRichEdit;
using Dapper;
using DevExpress.XtraSplashScreen;
using Expert.Controls.QueryReport.Attributes;
using Expert.Utils;
using Microsoft.Data.SqlClient;

namespace Expert.Controls.QueryReport;

/// <summary>
///     Основная форма для отчетов docx
///     Содержит две группы полей: одна - с результатом в табличной части отчет, вторая - с параметрами запроса
///     С помощью отражения и атрибутов компонуется верстка, по запросу осуществляются проверка
/// </summary>
/// <typeparam name="T">Тип записи отчета. Определяет SQL-запрос</typeparam>
/// <typeparam name="TP">Тип записи параметров отчета</typeparam>
public abstract partial class BaseDocxReportForm<T, TP> : XtraForm where TP : new()
{
    /// <summary>
    /// InitializeComponent must run first because SetToolbar sets images on bar buttons it creates;
    /// the SQL is read once here and reused by every build.
    /// </summary>
    public BaseDocxReportForm()
    {
        InitializeComponent();
        SetToolbar();
        SetTitle();
        SetSource();
    }

    /// <summary>
    ///     Строит сам документ
    ///     Возвращает путь к сохраненному документу и отображаемое название выгрузки
    /// </summary>
    protected abstract Task<(string FilePath, string Title)> BuildDocumentAsync();

    /// <summary>
    /// Cleared and refilled on each build, so subclasses read the current rows from here inside
    /// BuildDocumentAsync.
    /// </summary>
    protected readonly BindingList<T> Data = [];
    /// <summary>
    /// One instance for the form's lifetime: editor bindings, default values and the query all
    /// share it, and Dapper maps its public properties to SQL parameters by name.
    /// </summary>
    public readonly TP Parameters = new();
    private readonly Type _recordType = typeof(T);
    private readonly Type _parametersType = typeof(TP);

    private string? _sql;

    /// <summary>
    /// Set only after a successful build and reset to null on an empty result or an error;
    /// RequireDocument relies on this.
    /// </summary>
    private string? _documentFile;
    /// <summary>
    /// Used as the suggested file name on export; it is not cleared on failure, but export is
    /// blocked then because _documentFile is null.
    /// </summary>
    private string? _documentTitle;
    /// <summary>
    /// Non-null exactly while an overlay is shown, which lets ShowOverlay and HideOverlay be called
    /// repeatedly without showing or closing twice.
    /// </summary>
    private IOverlaySplashScreenHandle? _overlay;
    /// <summary>
    /// One painter is reused for the whole form, so SetStage can change the visible text while the
    /// overlay stays open.
    /// </summary>
    private readonly OverlayTextPainter _overlayText = new();

    /// <summary>
    /// После загрузки сразу построить документ
    /// </summary>
    public bool IsBuildReportOnShown = false;
    /// <summary>
    /// После загрузки свернуть приемную панель с параметрами
    /// </summary>
    public bool IsParametersCollapsed = false;

    /// <summary>
    /// Returns the Name from the DisplayAttribute on T, or "Отчет" when the attribute is missing or
    /// its name is blank; it is used for the title and message-box captions.
    /// </summary>
    private string GetReportName()
    {
        var display = _recordType.GetCustomAttribute<DisplayAttribute>();
        if (!string.IsNullOrWhiteSpace(display?.Name))
        {
            return display.Name;
        }

        return "Отчет";
    }

    private void SetTitle()
    {
        Text = GetReportName();
    }

    private void SetToolbar()
    {
        closeBarBtn.ImageOptions.Image = DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/close_32x32.png");
        buildBarBtn.ImageOptions.Image = DevExpress.Images.ImageResourceCache.Default.GetImage("images/arrows/play_32x32.png");
        printBarBtn.ImageOptions.Image = DevExpress.Images.ImageResourceCache.Default.GetImage("images/print/print_32x32.png");
        exportXlsxBarBtn.ImageOptions.Image =
            DevExpress.Images.ImageResourceCache.Default.GetImage("images/xaf/action_export_toexcel_32x32.png");
    }

    /// <summary>
    /// If T has no ReportSqlQueryAttribute, _sql stays null and nothing complains until a build
    /// runs the query.
    /// </summary>
    private void SetSource()
    {
        _sql = _recordType.GetCustomAttribute<ReportSqlQueryAttribute>()?.Value;
    }

    private void closeBarBtn_ItemClick(object sender, ItemClickEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Export writes no new content; it copies the already built temporary document under a name
    /// the user picks.
    /// </summary>
    private void exportXlsxBarBtn_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (!RequireDocument())
        {
            return;
        }

        using var dialog = new SaveFileDialog();
        dialog.Title = "Сохранить документ";
        dialog.Filter = "Документ Word (*.docx)|*.docx";
        dialog.FileName = _documentTitle;
        dialog.OverwritePrompt = true;
        if (dialog.ShowDialog(this) != DialogResult.OK)
        {
            return;
        }

        try
        {
            // Overwriting is allowed because OverwritePrompt has already asked the user to confirm
            // replacing an existing file.
            File.Copy(_documentFile!, dialog.FileName, true);
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Есть ли готовый документ для подготовки к печати
    /// </summary>
    private bool RequireDocument()
    {
        // Both checks are needed: a path may be set while the file on disk is already gone, and
        // that also counts as no document.
        if (!string.IsNullOrWhiteSpace(_documentFile) && File.Exists(_documentFile))
        {
            return true;
        }

        XtraMessageBox.Show("Сначала постройте отчёт.", GetReportName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
        return false;
    }

    /// <summary>
    /// Показывать документ, даже если данных по параметрам нет
    /// </summary>
    protected virtual bool BuildWhenEmpty { get; } = false;

    /// <summary>
    /// The handler is async void, so BuildReportAsync catches its own exceptions rather than
    /// letting them escape here.
    /// </summary>
    private async void buildBarBtn_ItemClick(object sender, ItemClickEventArgs e)
    {
        await BuildReportAsync();
    }

    private async Task BuildReportAsync()
    {
        SetBusy(true, "Читаю данные…");
        try
        {
            // Clearing before the query means a failed query leaves Data empty instead of holding
            // rows from the previous build.
            Data.Clear();
            await using var connection = new SqlConnection(Program.LocalSettings.ConnectionString);
            var data = await connection.QueryAsync<T>(_sql!, Parameters);
            Data.AddRange(data);
            // With zero rows and BuildWhenEmpty false, the old document is dropped and the pane is
            // emptied. The overlay is hidden before the message box so it does not cover it, and
            // the later SetBusy(false) finds _overlay null and does nothing.
            if (Data.Count == 0 && !BuildWhenEmpty)
            {
                _documentFile = null;
                docCtrl.CreateNewDocument(false);
                HideOverlay();
                XtraMessageBox.Show("По заданным параметрам ничего не найдено.", GetReportName(), MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            SetStage("Собираю документ…");
            // The subclass builds the file from Data and Parameters; the stage text is set before
            // this call so the user sees which step is running.
            var (file, title) = await BuildDocumentAsync();
            _documentFile = file;
            _documentTitle = title;

            SetStage("Открываю документ…");
            // Loading as OpenXml requires that BuildDocumentAsync has written a .docx file.
            docCtrl.LoadDocument(file, DocumentFormat.OpenXml);
        }
        catch (Exception ex)
        {
            // The error path matches the empty path: no document is kept, the pane is cleared and
            // the overlay is closed before the error is shown.
            Program.Log.Error(ex);
            _documentFile = null;
            docCtrl.CreateNewDocument(false);
            HideOverlay();
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            // Runs after the early return and after errors alike, so the buttons are always
            // enabled again.
            SetBusy(false);
        }
    }

    /// <summary>
    /// Пока идёт построение заливаем форму и показываем этапы: можно ли нажать кнопки и понятно ли, что процесс не завис
    /// </summary>
    private void SetBusy(bool busy, string? stage = null)
    {
        // Close is never disabled, so the form can still be closed while a build is running.
        buildBarBtn.Enabled = !busy;
        printBarBtn.Enabled = !busy;
        exportXlsxBarBtn.Enabled = !busy;
        Cursor = busy ? Cursors.WaitCursor : Cursors.Default;

        if (busy)
        {
            ShowOverlay(stage);
        }
        else
        {
            HideOverlay();
        }
    }

    private void ShowOverlay(string? stage)
    {
        // The stage is set before the early return, so calling this again while the overlay is
        // open only changes the text.
        SetStage(stage);
        if (_overlay != null)
        {
            return;
        }

        // Uses the form's font family at size 12 for the stage text.
        _overlayText.Font = new Font(Font.FontFamily, 12);
        _overlay = SplashScreenManager.ShowOverlayForm(splitContainerCtrl, null, null, null, null, null, null,
            _overlayText, null, null, 300);
    }

    private void SetStage(string? stage)
    {
        _overlayText.Text = stage ?? string.Empty;
    }

    private void HideOverlay()
    {
        if (_overlay == null)
        {
            return;
        }

        SplashScreenManager.CloseOverlayForm(_overlay);
        _overlay = null;
    }

    /// <summary>
    /// Building layout 
    /// </summary>
    protected virtual void SetControls()
    {
        // BeginUpdate on both the control and its root batches the layout work until all items
        // have been added.
        layoutCtrl.BeginUpdate();
        Root.BeginUpdate();
        layoutCtrl.Root.TextVisible = false;
        layoutCtrl.Root.GroupBordersVisible = true;

        // Sorts properties by DisplayAttribute order, putting unordered ones at 999, then by name.
        // Example: Order 1 comes first, then unordered "A" and "B", then any Order above 999.
        var props = _parametersType.GetProperties()
            .Select(prop => new
            {
                Property = prop,
                Order = prop.GetCustomAttribute<DisplayAttribute>()?.GetOrder() ?? 999
            })
            .OrderBy(x => x.Order)
            .ThenBy(x => x.Property.Name)
            .Select(x => x.Property)
            .ToList();

        var i = 0;
        foreach (var prop in props)
        {
            var item = Root.AddItem();

            Control? ctrl;
            var settingsProp = "Text";

            // '#' is removed from captions, whether they come from DisplayAttribute.Name or from
            // the property name.
            item.Text = prop.GetCustomAttribute<DisplayAttribute>()?.Name?.Replace("#", "")
                        ?? prop.Name.Replace("#", "");

            var attr = prop.GetCustomAttribute<ReportCustomControlTypeAttribute>();
            if (attr?.Value != null)
            {
                // The custom type is built with a single null argument, so it needs a constructor
                // taking one reference-type parameter and must derive from Control, or the cast
                // throws.
                ctrl = (Control)Activator.CreateInstance(attr.Value, new object?[] { null })!;
                settingsProp = "EditValue";
                if (ctrl is BaseEdit edit)
                {
                    edit.EditValueChanged += (_, _) =>
                    {
                        // DBNull values are not written back, so clearing the editor leaves the
                        // previous parameter value in place.
                        if (edit.EditValue is DBNull)
                        {
                            return;
                        }
                        Parameters.SetValue(prop.Name, edit.EditValue);
                    };
                }
            }
            else if (prop.PropertyType.IsEnum)
            {
                ctrl = new ComboBoxEdit();
                var cbe = (ComboBoxEdit)ctrl;
                // All enum values are listed and typing is disabled, so only defined members can
                // be chosen; the value is bound through SelectedItem and also pushed into
                // Parameters by the handler.
                cbe.Properties.Items.AddRange(prop.PropertyType.GetEnumValues());
                cbe.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
                cbe.EditValueChanged += (_, _) =>
                {
                    Parameters.SetValue(prop.Name, cbe.EditValue);
                };
                settingsProp = "SelectedItem";
            }
            else if (prop.PropertyType == typeof(DateTime) || prop.PropertyType == typeof(DateTime?))
            {
                var dateCtrl = new DateEdit() { Name = prop.Name };
                var dataTypeAttribute = prop.GetCustomAttribute<DataTypeAttribute>();
                // Only DataType.DateTime adds time editing with the "G" mask; other dates keep the
                // editor's date-only defaults.
                if (dataTypeAttribute is { DataType: DataType.DateTime })
                {
                    dateCtrl.Properties.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.True;
                    dateCtrl.Properties.VistaEditTime = DevExpress.Utils.DefaultBoolean.True;
                    dateCtrl.Properties.Mask.EditMask = "G";
                    dateCtrl.Properties.Mask.UseMaskAsDisplayFormat = true;
                }

                ctrl = dateCtrl;
                settingsProp = "DateTime";
            }
            else if (prop.PropertyType == typeof(string))
            {
                ctrl = new TextEdit() { Name = prop.Name };
            }
            else if (prop.PropertyType == typeof(int) || prop.PropertyType == typeof(long) ||
                     prop.PropertyType == typeof(int?))
            {
                // int, long and int? use an integer step of 1, and only int? accepts an empty
                // value; long? is not listed here and falls through to the exception below.
                ctrl = new SpinEdit() { Name = prop.Name };
                ((SpinEdit)ctrl).Properties.Increment = 1;
                ((SpinEdit)ctrl).Properties.IsFloatValue = false;
                if (prop.PropertyType == typeof(int?))
                {
                    ((SpinEdit)ctrl).Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
                }

                settingsProp = "Value";
            }
            else if (prop.PropertyType == typeof(decimal) || prop.PropertyType == typeof(decimal?))
            {
                // Decimals step by 0.01 with a currency mask "c", and decimal? shares this branch.
                ctrl = new SpinEdit() { Name = prop.Name };
                ((SpinEdit)ctrl).Properties.Increment = 0.01m;
                ((SpinEdit)ctrl).Properties.IsFloatValue = true;
                ((SpinEdit)ctrl).Properties.EditMask = "c";
                settingsProp = "Value";
            }
            else
            {
                // Any other property type, such as bool or double, throws here and aborts building
                // the parameter panel.
                throw new NotSupportedException(prop.PropertyType.FullName);
            }

            if (ctrl == null)
            {
                throw new Exception("Не инициализирован Control");
            }

            ctrl.DataBindings.Clear();
            // OnPropertyChanged pushes each edit into Parameters immediately instead of only when
            // focus leaves the editor.
            ctrl.DataBindings.Add(settingsProp, Parameters, prop.Name, true, DataSourceUpdateMode.OnPropertyChanged);
            ctrl.Name = prop.Name + "Ctrl";
            // The tab order follows the sorted property order.
            ctrl.TabIndex = i++;

            item.Control = ctrl;
            item.Name = prop.Name + "LayoutCtrl";
        }

        Root.EndUpdate();
        layoutCtrl.EndUpdate();
    }

    private async void BaseDocxReportForm_Load(object sender, EventArgs e)
    {
        // Editors are created before defaults are applied, and a default key that names no TP
        // property throws, which skips all keys after it.
        SetControls();

        var defaultValues = await GetParametersDefaultValuesAsync();
        if (defaultValues != null && Parameters != null)
        {
            foreach (var kvp in defaultValues)
            {
                if (!Parameters.GetType().IsPropertyExists(kvp.Key))
                {
                    throw new Exception($"Параметр '{kvp.Key}' отсутствует в наборе параметров отчета");
                }

                Parameters.SetValue(kvp.Key, kvp.Value);
            }
        }
    }

    /// <summary>
    /// By default no values are supplied; overrides return keys that must match TP property names.
    /// </summary>
    protected virtual Task<Dictionary<string, object?>> GetParametersDefaultValuesAsync()
    {
        return Task.FromResult(new Dictionary<string, object?>());
    }

    private void printBarBtn_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (!RequireDocument())
        {
            return;
        }

        // Preview and printing work on the document already loaded into docCtrl, not on a fresh
        // build.
        docCtrl.ShowPrintPreview();
    }

    /// <summary>
    /// Действия перед первой отрисовкой формы
    /// </summary>
    protected virtual Task BeforeReportShownAsync()
    {
        return Task.CompletedTask;
    }

    private async void BaseDocxReportForm_Shown(object sender, EventArgs e)
    {
        // Both flags take effect here, so they must be set before the form is first shown;
        // collapsing hides Panel1, the parameter panel.
        splitContainerCtrl.Collapsed = IsParametersCollapsed;
        await BeforeReportShownAsync();

        if (IsBuildReportOnShown)
        {
            await BuildReportAsync();
        }
    }

    private async void BaseDocxReportForm_KeyDown(object sender, KeyEventArgs e)
    {
        // KeyPreview is enabled, so these keys reach the form even when an editor has focus.
        switch (e.KeyCode)
        {
            case Keys.Escape:
                Close();
                break;

            case Keys.F5:
                // The build button is disabled during a build, so F5 cannot start a second build
                // that overlaps the first; Escape still closes the form at any time.
                if (buildBarBtn.Enabled)
                {
                    await BuildReportAsync();
                }
                break;
        }
    }
}
