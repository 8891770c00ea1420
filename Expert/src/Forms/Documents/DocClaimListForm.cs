using System.ComponentModel.DataAnnotations;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Expert.Controls;
using Expert.Forms.Utils;
using Expert.Models;
using Expert.Reports;
using Expert.Services;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Documents;
using ExpertModels.Parameters;
using Microsoft.Data.SqlClient;

namespace Expert.Forms.Documents;

/// <summary>
/// The list is sorted by Dated and then No, both descending, and the period filter works on Dated.
/// The handlers below cast Options.CrudService back to DocClaimsService and throw if that cast
/// fails.
/// </summary>
public class DocClaimListForm()
    : BaseListForm<DocClaimModel>(new BaseListFormOptions<DocClaimModel>
    {
        CrudService = new DocClaimsService(),
        Sort = new Dictionary<string, ColumnSortOrder>
        {
            { $"{nameof(DocClaimModel.Dated)}", ColumnSortOrder.Descending },
            { $"{nameof(DocClaimModel.No)}", ColumnSortOrder.Descending }
        },
        PeriodProperty = $"{nameof(DocClaimModel.Dated)}"
    })
{
    // These toolbar items and popup menus are assigned only in SetToolbar, so they hold null until
    // it has run.
    protected BarLargeButtonItem OpenDocCheckListsBtn = null!;
    protected BarLargeButtonItem BulkOperationsBtn = null!;
    protected PopupMenu BulkOperationsBtnPopUpMenu = null!;
    protected BarLargeButtonItem ViewTemplateBtn = null!;
    protected PopupMenu ViewTemplateBtnPopUpMenu = null!;
    protected BarLargeButtonItem DownloadTemplateBtn = null!;
    protected PopupMenu DownloadTemplateBtnPopUpMenu = null!;

    // Runs base.SetToolbar first because the buttons below are inserted at fixed positions among
    // the links the base toolbar already holds.
    protected override void SetToolbar()
    {
        base.SetToolbar();

        // BeginInit and BeginUpdate are paired with EndUpdate and EndInit at the end of the
        // method, so all the toolbar changes are applied as one batch.
        BarMng.BeginInit();
        Toolbar.BeginUpdate();

        OpenDocCheckListsBtn = new BarLargeButtonItem(BarMng, "Чек-лист")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph,
            Name = "OpenDocCheckListsBtn"
        };
        OpenDocCheckListsBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons
            ? Properties.Resources.checklist_16
            : Properties.Resources.checklist_32;
        OpenDocCheckListsBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons
            ? BarItemCaptionAlignment.Right
            : BarItemCaptionAlignment.Bottom;
        OpenDocCheckListsBtn.ItemClick += OpenDocCheckListsBtnOnItemClick;
        // The positions only make sense together with the later inserts at 8 and 9, which shift
        // this link right; see the Download button for the final order.
        Toolbar.LinksPersistInfo.Insert(9, new LinkPersistInfo(OpenDocCheckListsBtn, true));

        BulkOperationsBtn = new BarLargeButtonItem(BarMng, "Операции")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph,
            Name = "BulkOperationsBtn"
        };
        BulkOperationsBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons
            ? Properties.Resources.batch_processing_16
            : Properties.Resources.batch_processing_32;
        BulkOperationsBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons
            ? BarItemCaptionAlignment.Right
            : BarItemCaptionAlignment.Bottom;
        BulkOperationsBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;
        // With ActAsDropDown set, clicking anywhere on the button opens the popup menu. That is
        // why this button has no ItemClick handler of its own and works only through its menu
        // items.
        BulkOperationsBtn.ButtonStyle = BarButtonStyle.DropDown;
        BulkOperationsBtn.ActAsDropDown = true;
        BulkOperationsBtnPopUpMenu = new PopupMenu(BarMng) { Name = "BulkOperationsBtnPopUpMenu" };
        BulkOperationsBtn.DropDownControl = BulkOperationsBtnPopUpMenu;
        Toolbar.LinksPersistInfo.Insert(10, new LinkPersistInfo(BulkOperationsBtn, true));

        var setStatusBtn = new BarLargeButtonItem(BarMng, "Изменить статус")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph,
            Name = "setStatusBtn"
        };
        setStatusBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons
            ? Properties.Resources.status_16
            : Properties.Resources.status_32;
        setStatusBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons
            ? BarItemCaptionAlignment.Right
            : BarItemCaptionAlignment.Bottom;
        setStatusBtn.ItemClick += SetStatusBtnOnItemClick;
        // The status, date and refill commands live only inside the Operations popup menu, not on
        // the toolbar itself.
        BulkOperationsBtnPopUpMenu.AddItem(setStatusBtn);

        var setDateBtn = new BarLargeButtonItem(BarMng, "Изменить дату")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph,
            Name = "setDateBtn"
        };
        setDateBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons
            ? DevExpress.Images.ImageResourceCache.Default.GetImage("images/scheduling/calendar_16x16.png")
            : DevExpress.Images.ImageResourceCache.Default.GetImage("images/scheduling/calendar_32x32.png");
        setDateBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons
            ? BarItemCaptionAlignment.Right
            : BarItemCaptionAlignment.Bottom;
        setDateBtn.ItemClick += SetDateBtnOnItemClick;
        BulkOperationsBtnPopUpMenu.AddItem(setDateBtn);

        var fillResultsBtn = new BarLargeButtonItem(BarMng, "Перезаполнить результаты")
        {
            PaintStyle = BarItemPaintStyle.CaptionGlyph,
            Name = "fillResultsBtn"
        };
        fillResultsBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons
            ? DevExpress.Images.ImageResourceCache.Default.GetImage("images/format/fillbackground_16x16.png")
            : DevExpress.Images.ImageResourceCache.Default.GetImage("images/format/fillbackground_32x32.png");
        fillResultsBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons
            ? BarItemCaptionAlignment.Right
            : BarItemCaptionAlignment.Bottom;
        fillResultsBtn.ItemClick += FillResultsBtnOnItemClick;
        BulkOperationsBtnPopUpMenu.AddItem(fillResultsBtn);


        ViewTemplateBtn = new BarLargeButtonItem(BarMng, "Просмотр")
            {
                PaintStyle = BarItemPaintStyle.CaptionGlyph,
                Name = "ViewTemplateBtn"
            };
        ViewTemplateBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons
            ? Properties.Resources.viewfile_16
            : Properties.Resources.viewfile_32;
        ViewTemplateBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons
            ? BarItemCaptionAlignment.Right
            : BarItemCaptionAlignment.Bottom;
        ViewTemplateBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;
        ViewTemplateBtn.ButtonStyle = BarButtonStyle.DropDown;
        // With ActAsDropDown off, clicking the button body raises ItemClick with no Tag set, which
        // selects the default DocClaimReport; the arrow opens the template menu.
        ViewTemplateBtn.ActAsDropDown = false;
        ViewTemplateBtnPopUpMenu = new PopupMenu(BarMng) { Name = "ViewTemplateBtnPopUpMenu" };
        ViewTemplateBtn.DropDownControl = ViewTemplateBtnPopUpMenu;
        ViewTemplateBtn.ItemClick += ViewTemplateBtnOnItemClick;
        Toolbar.LinksPersistInfo.Insert(8, new LinkPersistInfo(ViewTemplateBtn, true));

        // Adds one menu entry per TemplateType. The caption comes from the Display attribute Name,
        // or the enum name when that is blank. The enum value is passed so the click handler can
        // match it as a TemplateType Tag.
        foreach (var f in Enum.GetValues<TemplateType>())
        {
            var name = f.GetAttribute<DisplayAttribute>()?.Name;
            name = string.IsNullOrWhiteSpace(name) ? f.ToString("G") : name;
            var btn = ViewTemplateBtnPopUpMenu.AddButton($"ViewTemplateType{f:D}Btn", name, false, f);
            btn.ItemClick += ViewTemplateBtnOnItemClick;
        }

        var beginGroup = true;
        // Lists only FileType members whose enum name starts with "Шаблон", ignoring case. The
        // beginGroup flag is true just for the first of them, so a single separator opens this
        // block.
        foreach (var f in Enum.GetValues<FileType>())
            if (f.ToString("G").StartsWith("Шаблон", StringComparison.InvariantCultureIgnoreCase))
            {
                var name = f.GetAttribute<DisplayAttribute>()?.Name;
                name = string.IsNullOrWhiteSpace(name) ? f.ToString("G") : name;
                ViewTemplateBtnPopUpMenu.AddButton($"ViewFileType{f:D}Btn", name, beginGroup, f).ItemClick +=
                    ViewTemplateBtnOnItemClick;
                beginGroup = false;
            }

        // The click handler only checks that this Tag is a string, so the text "parameters" itself
        // is never read; any string would select the parameters-and-values report.
        ViewTemplateBtnPopUpMenu.AddButton("ViewAllParametersBtn", "Реквизиты и значения", true, "parameters")
            .ItemClick += ViewTemplateBtnOnItemClick;

        DownloadTemplateBtn = new BarLargeButtonItem(BarMng, "Скачать")
            {
                PaintStyle = BarItemPaintStyle.CaptionGlyph,
                Name = "DownloadTemplateBtn"
            };
        DownloadTemplateBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons
            ? DevExpress.Images.ImageResourceCache.Default.GetImage("office2013/actions/download_16x16.png")
            : DevExpress.Images.ImageResourceCache.Default.GetImage("office2013/actions/download_32x32.png");
        DownloadTemplateBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons
            ? BarItemCaptionAlignment.Right
            : BarItemCaptionAlignment.Bottom;
        DownloadTemplateBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;
        DownloadTemplateBtn.ButtonStyle = BarButtonStyle.DropDown;
        DownloadTemplateBtn.ActAsDropDown = false;
        DownloadTemplateBtnPopUpMenu = new PopupMenu(BarMng) { Name = "DownloadTemplateBtnPopUpMenu" };
        DownloadTemplateBtn.DropDownControl = DownloadTemplateBtnPopUpMenu;
        DownloadTemplateBtn.ItemClick += DownloadTemplateBtnOnItemClick;
        // Added without the begin-group flag, so Download shares View's group. The inserts at 9,
        // 10, 8 and then 9 leave View at 8, Download at 9, the check list at 10 and Operations at
        // 11.
        Toolbar.LinksPersistInfo.Insert(9, new LinkPersistInfo(DownloadTemplateBtn));

        // Builds the same menu as View, item for item and with the same tags, so one Tag scheme
        // drives both handlers.
        foreach (var f in Enum.GetValues<TemplateType>())
        {
            var name = f.GetAttribute<DisplayAttribute>()?.Name;
            name = string.IsNullOrWhiteSpace(name) ? f.ToString("G") : name;
            var btn = DownloadTemplateBtnPopUpMenu.AddButton($"DownloadTemplateType{f:D}Btn", name, false, f);
            btn.ItemClick += DownloadTemplateBtnOnItemClick;
        }

        beginGroup = true;
        foreach (var f in Enum.GetValues<FileType>())
            if (f.ToString("G").StartsWith("Шаблон", StringComparison.InvariantCultureIgnoreCase))
            {
                var name = f.GetAttribute<DisplayAttribute>()?.Name;
                name = string.IsNullOrWhiteSpace(name) ? f.ToString("G") : name;
                DownloadTemplateBtnPopUpMenu.AddButton($"DownloadFileType{f:D}Btn", name, beginGroup, f).ItemClick +=
                    DownloadTemplateBtnOnItemClick;
                beginGroup = false;
            }

        DownloadTemplateBtnPopUpMenu.AddButton("DownloadAllParametersBtn", "Реквизиты и значения", true, "parameters")
            .ItemClick += DownloadTemplateBtnOnItemClick;

        Toolbar.EndUpdate();
        BarMng.EndInit();
    }

    // Asks for a single date and applies it to every distinct selected claim through
    // DocClaimsService.SetDatedAsync.
    private async void SetDateBtnOnItemClick(object? sender, ItemClickEventArgs e)
    {
        var rows = GridVw.GetSelectedFocusedRowsData<DocClaimModel>();
        // A null or empty selection ends the command before any dialog is shown.
        if (rows is not { Count: not 0 }) return;
        rows = rows.Distinct().ToList();
        if (rows.Count == 0) return;
        var args = new XtraInputBoxArgs
        {
            Caption = "Задать дату",
            Prompt = "Дата",
            DefaultButtonIndex = 0,
            Editor = new DateEdit(),
            DefaultResponse = DateTime.Now.Trunc()
        };
        // XtraInputBox.Show returns null when the user cancels, which ends the command; otherwise
        // the DateEdit value is cast to DateTime below.
        var result = XtraInputBox.Show(args);
        if (result is null) return;

        // This check runs before the try block, so if the cast fails the loading panel was never
        // shown and needs no hiding.
        if (Options.CrudService is not DocClaimsService crud)
            throw new Exception("Не удалось преобразовать crud");
        try
        {
            GridVw.ShowLoadingPanel();
            var dated = (DateTime)result;

            // Each row is tried on its own: a failing row logs and shows its own message, and the
            // remaining rows are still processed.
            foreach (var row in rows)
                try
                {
                    // When the service returns false, the row is skipped and its displayed date
                    // stays as it was.
                    if (!await crud.SetDatedAsync(row.Id, dated)) continue;
                    // The bound row object is changed only after the service reported success, so
                    // the grid shows the new date.
                    row.Dated = dated;
                }
                catch (Exception ex)
                {
                    Program.Log.Error(ex);
                    XtraMessageBox.Show(row.Name + ": " + ex.Message, "Ошибка изменения даты документа заявителя",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
    }

    // Opens the report chosen by the clicked item for every distinct selected claim. It handles
    // both the button body and each menu entry.
    private async void ViewTemplateBtnOnItemClick(object? sender, ItemClickEventArgs e)
    {
        if (e.Item is null) return;
        var selectedRowsData = GridVw.GetSelectedFocusedRowsData<DocClaimModel>();
        if (selectedRowsData is not { Count: not 0 }) return;
        var distinctData = selectedRowsData.Distinct().ToList();

        try
        {
            GridVw.ShowLoadingPanel();

            var reports = new List<IDocClaimReport>();
            // No Tag (the button body) gives the default report. A TemplateType or FileType Tag
            // gives that template, and a string Tag gives the parameters-and-values report. Any
            // other Tag type throws and ends in the catch below.
            if (e.Item.Tag is null)
                reports.Add(new DocClaimReport());
            else if (e.Item.Tag is TemplateType templateType)
                reports.Add(new DocClaimReport(templateType));
            else if (e.Item.Tag is FileType fileType)
                reports.Add(new DocClaimReport(fileType));
            else if (e.Item.Tag is string tag)
                reports.Add(new ParametersValuesDocClaimReport());
            else
                throw new Exception("Необработанный тип " + e.Item.Tag.GetType().Name);

            // All distinct claims receive the same one-report list.
            await distinctData.OpenDocClaimsReportsAsync(reports);
        }
        catch (Exception ex)
        {
            // A failure is logged and reported once for the whole batch, not per claim.
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
    }

    // Opens the check-list form for the selected claims, passing their ids with repeats removed.
    private async void OpenDocCheckListsBtnOnItemClick(object? sender, ItemClickEventArgs e)
    {
        var selectedRowsData = GridVw.GetSelectedFocusedRowsData<DocClaimModel>();
        if (selectedRowsData is not { Count: not 0 }) return;
        await selectedRowsData
            .Select(s => s.Id)
            .Distinct()
            .ToList()
            .OpenDocCheckListsFormFromDocClaimAsync();
    }

    // Asks for a status from a lookup and applies it to every distinct selected claim through
    // DocClaimsService.SetStatusAsync.
    private async void SetStatusBtnOnItemClick(object? sender, ItemClickEventArgs e)
    {
        var selectedRowsData = GridVw.GetSelectedFocusedRowsData<DocClaimModel>();
        if (selectedRowsData is not { Count: not 0 }) return;

        selectedRowsData = selectedRowsData.Distinct().ToList();
        if (selectedRowsData.Count == 0) return;

        // The same status service feeds the lookup editor and later loads the full chosen status
        // by its id.
        var statusesCrud = UiExts.GetCrudService<StatusModel>();
        var args = new XtraInputBoxArgs
        {
            Caption = "Задать статус",
            Prompt = "Статус",
            DefaultButtonIndex = 0,
            Editor = new BaseSearchLookUpEdit<StatusModel>(new() { CrudService = statusesCrud }),
            DefaultResponse = null
        };
        var result = XtraInputBox.Show(args);
        if (result is null) return;

        if (Options.CrudService is not DocClaimsService crud)
            throw new Exception("Не удалось преобразовать crud");

        try
        {
            GridVw.ShowLoadingPanel();
            // The lookup result is cast to int as the status id. The status is loaded once and
            // reused for every row.
            var id = (int)result;
            var status = await statusesCrud.GetAsync(id);

            foreach (var row in selectedRowsData)
                try
                {
                    // On a false result the row is skipped. On success both StatusId and
                    // StatusName are copied onto the bound row, so the grid shows the new status.
                    if (!await crud.SetStatusAsync(row.Id, status)) continue;
                    row.StatusId = status.Id;
                    row.StatusName = status.Name;
                }
                catch (Exception ex)
                {
                    Program.Log.Error(ex);
                    XtraMessageBox.Show(row.Name + ": " + ex.Message, "Ошибка изменения статуса заявки",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
    }

    private void DownloadTemplateBtnOnItemClick(object? sender, ItemClickEventArgs e)
    {
        if (e.Item is null) return;
        var selectedRowsData = GridVw.GetSelectedFocusedRowsData<DocClaimModel>();
        if (selectedRowsData is not { Count: not 0 }) return;
        var distinctData = selectedRowsData.Distinct().ToList();

        var folderBrowserDialog = new FolderBrowserDialog()
        {
            Description = "Выберите папку для выгрузки",
            ShowNewFolderButton = true
        };
        // Cancelling the folder dialog ends the command before the loading panel appears.
        if (folderBrowserDialog.ShowDialog() != DialogResult.OK) return;


        try
        {
            GridVw.ShowLoadingPanel();

            var reports = new List<IDocClaimReport>();
            // Only the button body, which has no Tag, also downloads attachment files; each menu
            // entry writes just its chosen report.
            var downloadAttachmentFiles = true;
            if (e.Item.Tag is null)
                reports.Add(new DocClaimReport());
            else if (e.Item.Tag is TemplateType templateType)
            {
                reports.Add(new DocClaimReport(templateType));
                downloadAttachmentFiles = false;
            }
            else if (e.Item.Tag is FileType fileType)
            {
                reports.Add(new DocClaimReport(fileType));
                downloadAttachmentFiles = false;
            }
            else if (e.Item.Tag is string tag)
            {
                reports.Add(new ParametersValuesDocClaimReport());
                downloadAttachmentFiles = false;
            }
            else
                throw new Exception("Необработанный тип " + e.Item.Tag.GetType().Name);


            var result = new ProcessForm<DocClaimModel>(
                distinctData.ToDictionary(k => k, _ => ToDoActionEnum.Сформировать),
                new()
                {
                    Directory = folderBrowserDialog.SelectedPath,
                    Reports = reports,
                    DownloadAttachmentFiles = downloadAttachmentFiles
                })
            {
                Text = "Скачивание документов"
            };
            // ShowDialog blocks until the process window closes, so the loading panel stays
            // visible for the whole download.
            result.ToDoAction += ToDoAction;
            result.ShowDialog();
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
    }

    // Processes one claim for the download ProcessForm and records the outcome in formResult. It
    // computes parameter values, writes each report file into a folder named after the claim, and,
    // when asked, adds the claim's attachment files. Any exception is caught here and turned into
    // an error result, so one claim's failure does not stop the others.
    public static async Task ToDoAction(
        KeyValuePair<DocClaimModel, ToDoActionEnum> payload,
        ProcessFormParametersModel parameters,
        ProcessItemModel formResult
    )
    {
        // The state is reset first, so a reused formResult never carries text from an earlier run.
        formResult.Name = payload.Key.Name;
        formResult.Result = ProcessItemResult.Обработка;
        formResult.ErrorMessage = "";

        try
        {
            if (payload.Value == ToDoActionEnum.Сформировать)
            {
                var parametersValuesService = new ParametersValuesService(payload.Key.Id);
                var parametersValues = await parametersValuesService.ExecuteAsync(true);
                var errors = parametersValues.Messages.Where(w => w.MessageType == ParameterResultMessageType.Ошибка)
                    .ToList();
                // Any error message stops this claim before any file is written. All error texts
                // are joined with CR LF into ErrorMessage.
                if (errors.Any())
                {
                    formResult.Result = ProcessItemResult.Ошибка;
                    formResult.ErrorMessage = string.Join("\r\n", errors.Select(s => s.Message));
                    return;
                }

                var warnings = parametersValues.Messages.Where(w => w.MessageType == ParameterResultMessageType.Предупреждение)
                    .ToList();
                // The warning text is kept in ErrorMessage. The status is set back to processing
                // on the next step and reaches Успешно if everything below completes, so the
                // warning text stays alongside a successful result.
                if (warnings.Any())
                {
                    formResult.Result = ProcessItemResult.Предупреждение;
                    formResult.ErrorMessage = string.Join("\r\n", warnings.Select(s => s.Message));
                }


                formResult.Result = ProcessItemResult.Обработка;

                // For example, No 42 gives "00042 от " followed by the date in dd.MM.yyyy form.
                // PadLeft only pads, so a number longer than five digits is kept whole.
                var claimDirName = $"{Convert.ToString(payload.Key.No).PadLeft(5, '0')} от {payload.Key.Dated:dd.MM.yyyy}";
                var claimDirFilepath = Path.Combine(parameters.Directory, claimDirName);

                var results = new List<ReportResultModel>();
                // A single report can return several results; each result's trimmed Title becomes
                // its file name inside the claim folder.
                foreach (var report in parameters.Reports)
                foreach (var result in await report.ExecuteAsync(payload.Key, parametersValues))
                {
                    var newFilename = CombineWithin(claimDirFilepath, result.Title.Trim());
                    // If a target file already exists and the user does not answer Yes, only that
                    // file is skipped; the other results are still collected.
                    if (File.Exists(newFilename) && XtraMessageBox.Show(
                            "Файл " + result.Title + " уже существует. Перезаписать?", "Скачивание файлов",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) continue;
                    result.NewFilename = newFilename;
                    results.Add(result);
                }

                // The folder prompt appears only when at least one file is to be written.
                // Declining it marks the claim Отмена and returns, so attachments are skipped as
                // well.
                if (results.Any())
                {
                    if (Directory.Exists(claimDirFilepath))
                    {
                        if (XtraMessageBox.Show("Папка " + claimDirName + " уже существует. Перезаписать?",
                                "Скачивание файлов", MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question) != DialogResult.Yes)
                        {
                            formResult.Result = ProcessItemResult.Отмена;
                            return;
                        }
                    }
                    else
                        Directory.CreateDirectory(claimDirFilepath);

                    // Each generated file is copied over any existing target and then its source
                    // at result.Filename is deleted.
                    foreach (var result in results)
                    {
                        File.Copy(result.Filename, result.NewFilename, true);
                        File.Delete(result.Filename);
                    }
                }

                if (parameters.DownloadAttachmentFiles)
                {
                    var filesCrud = new FilesCrudService();

                    // Файлы заявителя
                    var files = await filesCrud.GetListAsync(@" EXISTS
                         (SELECT NULL
                          FROM files_sources fs
                          WHERE     fs.FileId = x.Id
                                AND fs.Source = 'doc_claims'
                                AND fs.SourceId = @Id) ", payload.Key);
                    // The query is an EXISTS condition on the listed files, linked by x.Id through
                    // files_sources with Source 'doc_claims'. The parameter values come from the
                    // claim passed as payload.Key. When any files match, they go into a subfolder
                    // named after the claim.
                    if (files.Any())
                    {
                        // The folder is "Client Vin" trimmed. With an empty Client this is just
                        // the Vin, which is the same folder the check-list files use.
                        var clientDirFilepath = CombineWithin(claimDirFilepath,
                            (payload.Key.Client + " " + payload.Key.Vin).Trim());
                        if (!Directory.Exists(clientDirFilepath)) Directory.CreateDirectory(clientDirFilepath);

                        foreach (var file in files)
                        {
                            // Each file body is fetched separately by id. File.WriteAllBytesAsync
                            // replaces an existing file without asking, unlike the report files
                            // above.
                            var clientFilename = CombineWithin(clientDirFilepath, file.Filename);
                            var body = await filesCrud.GetWithBodyAsync(file.Id);
                            await File.WriteAllBytesAsync(clientFilename, body.Data);
                        }
                    }

                    // Файлы чек-листа
                    var checkListFiles = await filesCrud.GetListAsync(@" EXISTS
                         (SELECT NULL
                          FROM files_sources fs
                          WHERE     fs.FileId = x.Id
                                AND fs.Source = 'doc_checklists'
                                AND fs.SourceId = @CheckListId) ", payload.Key);
                    // These are check-list attachments, matched by Source 'doc_checklists' and the
                    // claim's CheckListId; when any exist they go into a folder named by the
                    // trimmed Vin.
                    if (checkListFiles.Any())
                    {
                        var clientDirFilepath = CombineWithin(claimDirFilepath, payload.Key.Vin.Trim());
                        if (!Directory.Exists(clientDirFilepath)) Directory.CreateDirectory(clientDirFilepath);

                        // Photos are numbered from 1 in file Id order, and the ordering keeps that
                        // numbering stable between runs.
                        var photoIndex = 1;
                        foreach (var file in checkListFiles.OrderBy(o => o.Id))
                        {
                            var clientFilename = CombineWithin(clientDirFilepath, file.Filename);
                            if (file.Type == FileType.Фотография)
                            {
                                var extension = Path.GetExtension(file.Filename);
                                // For example, the third photo named "a.jpg" is saved as
                                // "Фотография 3.jpg". A photo with no extension gets ".file".
                                clientFilename = Path.Combine(clientDirFilepath,
                                    $"Фотография {photoIndex++}{(string.IsNullOrWhiteSpace(extension) ? ".file" : extension)}");
                            }

                            var body = await filesCrud.GetWithBodyAsync(file.Id);
                            await File.WriteAllBytesAsync(clientFilename, body.Data);
                        }
                    }

                    // Файлы брокера                    
                    var brokerFiles = await filesCrud.GetListAsync(@" EXISTS
                                         (SELECT NULL
                                          FROM files_sources fs
                                               INNER JOIN laboratories_brokers lb
                                                  ON     fs.Source = 'laboratories_brokers'
                                                     AND fs.SourceId = lb.Id
                                          WHERE lb.BrokerId = @BrokerId 
                                            AND lb.LaboratoryId = @LaboratoryId 
                                            AND fs.FileId = x.Id) ", payload.Key);
                    // The broker files are those linked to the laboratories_brokers row matching
                    // the claim's BrokerId and LaboratoryId. When any exist they go into a
                    // "Брокер" subfolder under the Vin folder, and both folder levels are created
                    // when missing.
                    if (brokerFiles.Any())
                    {
                        var clientDirFilepath = CombineWithin(claimDirFilepath, payload.Key.Vin.Trim());
                        if (!Directory.Exists(clientDirFilepath)) Directory.CreateDirectory(clientDirFilepath);

                        clientDirFilepath = Path.Combine(clientDirFilepath, "Брокер");
                        if (!Directory.Exists(clientDirFilepath)) Directory.CreateDirectory(clientDirFilepath);

                        foreach (var file in brokerFiles)
                        {
                            var clientFilename = CombineWithin(clientDirFilepath, file.Filename);
                            var body = await filesCrud.GetWithBodyAsync(file.Id);
                            await File.WriteAllBytesAsync(clientFilename, body.Data);
                        }
                    }
                }

                // Reached only after the reports and any attachments have been written without an
                // exception.
                formResult.Result = ProcessItemResult.Успешно;
            }
            else
                throw new Exception($"Необработанная команда {payload.Value:G}");
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            // The exception text is placed before any earlier warning text. Trimming CR and LF
            // removes the separator left behind when there was no warning.
            formResult.ErrorMessage = (ex.Message + "\r\n" + formResult.ErrorMessage).Trim('\r', '\n');
            formResult.Result = ProcessItemResult.Ошибка;
        }
    }

    // Combines a folder and a name and returns the full path, throwing IOException when the result
    // would leave that folder.
    private static string CombineWithin(string directory, string name)
    {
        var basePath = Path.GetFullPath(directory);
        var fullPath = Path.GetFullPath(Path.Combine(basePath, name));
        var relative = Path.GetRelativePath(basePath, fullPath);
        // For example, with folder C:\out, the name "..\x" gives the relative path "..\x" and is
        // rejected. A rooted name on another drive replaces the base in Path.Combine and gives a
        // rooted relative path, which is also rejected.
        if (relative == ".." || relative.StartsWith(".." + Path.DirectorySeparatorChar) ||
            relative.StartsWith(".." + Path.AltDirectorySeparatorChar) || Path.IsPathRooted(relative))
            throw new IOException("Путь " + name + " выходит за пределы папки " + directory);
        return fullPath;
    }

    // Runs before a document is committed. With no warnings from the service it allows the commit
    // at once; otherwise the user sees every warning and must answer Yes to continue.
    protected override async Task<bool> CheckBeforeCommitAsync(DocClaimModel row)
    {
        if (Options.CrudService is not DocClaimsService crud)
            throw new Exception("Не удалось преобразовать crud");
        var warnings = await crud.GetWarningsAsync(row.Id);
        if (warnings is not { Count: not 0 }) return true;

        var result = XtraMessageBox.Show(
            "Продолжить?\r\n" + string.Join("\r\n", warnings),
            $"Проведение документа, номер {row.No} от {row.Dated:dd.MM.yyyy}", MessageBoxButtons.YesNo,
            MessageBoxIcon.Warning);
        return result == DialogResult.Yes;
    }

    // Recomputes and stores the parameter results for each distinct selected claim. The
    // confirmation comes before the selection is read, so it appears even when nothing is
    // selected.
    private void FillResultsBtnOnItemClick(object? sender, ItemClickEventArgs e)
    {
        if (XtraMessageBox.Show("Перезаполнить результаты?", "Результаты", MessageBoxButtons.OKCancel,
                MessageBoxIcon.Question) != DialogResult.OK) return;
        var selectedRowsData = GridVw.GetSelectedFocusedRowsData<DocClaimModel>();
        if (selectedRowsData is not { Count: not 0 }) return;
        selectedRowsData = selectedRowsData.Distinct().ToList();

        try
        {
            GridVw.ShowLoadingPanel();
            // The empty parameters model is passed through unused, since FillResultsToDoAction
            // ignores it.
            var result = new ProcessForm<DocClaimModel>(
                selectedRowsData.ToDictionary(k => k, _ => ToDoActionEnum.Перезаполнить),
                new())
            {
                Text = "Перезаполнение результатов"
            };
            result.ToDoAction += FillResultsToDoAction;
            result.ShowDialog();
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            GridVw.HideLoadingPanel();
        }
    }

    // Refills the stored parameters of one claim. It opens its own connection and transaction per
    // claim, so a failure rolls back only that claim's writes.
    private async Task FillResultsToDoAction(KeyValuePair<DocClaimModel, ToDoActionEnum> payload,
        ProcessFormParametersModel notUsed, ProcessItemModel formResult)
    {
        formResult.Name = payload.Key.Name;
        formResult.Result = ProcessItemResult.Обработка;
        formResult.ErrorMessage = "";

        await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);
        await db.OpenAsync();
        await using var trn = await db.BeginTransactionAsync();
        try
        {
            var parametersValuesService = new ParametersValuesService(payload.Key.Id);
            var parametersValues = await parametersValuesService.ExecuteAsync(false);
            var errors = parametersValues.Messages.Where(a => a.MessageType == ParameterResultMessageType.Ошибка)
                .ToList();
            // Any error message rolls back the transaction and marks the claim Ошибка before
            // anything is written.
            if (errors.Any())
            {
                var message = errors.Select(s => s.Message);
                formResult.ErrorMessage = string.Join("\r\n", message);
                formResult.Result = ProcessItemResult.Ошибка;
                await trn.RollbackAsync();
                return;
            }

            // Errors were handled above, so any message left marks the claim as a warning, and all
            // messages are joined into ErrorMessage.
            if (parametersValues.Messages.Count > 0)
            {
                var message = parametersValues.Messages.Select(s => s.Message);
                formResult.ErrorMessage = string.Join("\r\n", message);
                formResult.Result = ProcessItemResult.Предупреждение;
            }

            if (parametersValues.Parameters is not null)
            {
                // Only parameters whose source is the claim document are stored, taken in
                // ascending Sort order.
                var rows = parametersValues.Parameters
                    .Where(w => w.SourceType == SourceType.ДокументЗаявителя)
                    .OrderBy(o => o.Sort);
                    
                var parametersCrud = UiExts.GetEntityService<DocClaimParameterModel>();
                // The existing parameter rows are read inside the same transaction, using the
                // claim's Id as MasterId.
                var existsParameters = await parametersCrud.GetListAsync(" MasterId=@Id ", payload.Key, trn);
                // смотрим на ранее добавленный в базу параметр
                foreach (var row in rows)
                {
                    // An existing row with the same ParameterId is reused; otherwise a new model
                    // is created. In both cases every field is overwritten from the computed
                    // value.
                    var p = existsParameters.FirstOrDefault(f => f.ParameterId == row.ParameterId) ?? new();
                    p.ParameterId = row.ParameterId;
                    p.ParameterName = row.ParameterName;
                    p.ParameterType = row.ParameterType;
                    p.ParameterFraction = row.ParameterFraction;
                    p.ParameterComboValues = row.ParameterComboValues;
                    p.Sort = row.Sort;
                    p.Value = row.Value;
                    p.OutputFormat = row.OutputFormat;
                    p.RangeFrom = row.RangeFrom;
                    p.RangeTo = row.RangeTo;
                    p.ParameterTag = row.Tag;
                    p.MasterId = payload.Key.Id;
                    // An Id of zero or less means the row is not stored yet, so it is inserted;
                    // any other row is updated.
                    if (p.Id <= 0)
                        await parametersCrud.InsertAsync(p, trn);
                    else
                        await parametersCrud.UpdateAsync(p, trn);
                }
            }

            // The status is set before the commit; if CommitAsync throws, the catch below rolls
            // back and marks the claim Ошибка.
            formResult.Result = ProcessItemResult.Успешно;
            await trn.CommitAsync();
        }
        catch (Exception ex)
        {
            // The rollback comes first, so no partial parameter writes survive; then the error is
            // logged and placed before any earlier warning text.
            await trn.RollbackAsync();
            Program.Log.Error(ex);
            formResult.ErrorMessage = (ex.Message + "\r\n" + formResult.ErrorMessage).Trim('\r', '\n');
            formResult.Result = ProcessItemResult.Ошибка;
        }
    }
}
