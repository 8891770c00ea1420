/*
 * Hosts the application's main window as an MDI shell: every child form is opened through
 * OpenForm, which wraps it in a tab of a DocumentManager and uses a control name as its key, so
 * opening the same key again brings the existing tab forward. On load the main menu is built from
 * model types that carry MenuPathAttribute, then hand-written items and an About button are added,
 * and toolbar buttons are hidden according to the user's roles. DocumentManager is created in
 * OnLoad, so OpenForm, GetDocumentGroup and CloseAllByGroup only work after Load. Once the window
 * is shown, a Quartz job is scheduled, and ShowAlert displays pop-ups that can open the record an
 * alert points to.
 */
using System.Diagnostics;
using System.Reflection;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Alerter;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using Quartz;
using Quartz.Impl;
using Expert.Controls;
using Expert.Forms.Documents;
using Expert.Forms.Fgis;
using Expert.Forms.Refs;
using Expert.Forms.Utils;
using Expert.Jobs;
using Expert.Services;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Attributes;
using ExpertModels.Documents;
using ExpertModels.Laboratory;
using ExpertModels.Vehicle;
using FgisLibV2;

namespace Expert.Forms;

public partial class MainForm : XtraForm
{
    /// <summary>
    /// Null until OnLoad runs.
    /// </summary>
    public DocumentManager DocumentManager;
    /// <summary>
    /// Assigned in SetJobManagerAsync, which runs only after the form is first shown.
    /// </summary>
    public IScheduler Scheduler;

    #region Конструкторы

    /// <summary>
    /// InitializeComponent builds the bars and submenus and subscribes MainForm_Load, so the OnLoad
    /// handler attached below runs after it on the same Load event.
    /// </summary>
    public MainForm()
    {
        InitializeComponent();

        // Разрешаем режим MDI и обработку клавиш
        IsMdiContainer = true;
        // Lets the form see key events before the focused child control does.
        KeyPreview = true;

        // Открываем на весь экран
        StartPosition = FormStartPosition.CenterScreen;
        WindowState = FormWindowState.Maximized;

        Load += OnLoad;
        Shown += OnShown;
        // Four toolbar buttons get their images here; ClaimsToolbarBtn and
        // LaboratoryConditionsToolbarBtn get theirs in InitializeComponent.
        ClaimsImportToolbarBtn.ImageOptions.Image = Properties.Resources.claims_import_32;
        CheckListsToolbarBtn.ImageOptions.Image = Properties.Resources.checklist_32;
        FgisToolbarBtn.ImageOptions.Image = Properties.Resources.logo_32;
        CatalogToolbarBtn.ImageOptions.Image = Properties.Resources.vehicles_32;
    }

    #endregion

    /// <summary>
    /// Starts the default scheduler and registers AlertsJob with a trigger that first fires 30
    /// seconds after this call and then every 5 minutes with no end. For example, a call at t=0
    /// gives runs at 30 s, 5 min 30 s, 10 min 30 s, and so on.
    /// </summary>
    private async Task SetJobManagerAsync()
    {
        Scheduler = await StdSchedulerFactory.GetDefaultScheduler();
        await Scheduler.Start();

        var job = JobBuilder.Create<AlertsJob>()
            .WithIdentity("alertsJob", "group1")
            .Build();
        var trigger = TriggerBuilder.Create()
            .WithIdentity("alertsTrigger", "group1")
            .StartAt(DateTimeOffset.Now.AddSeconds(30))
            .WithSimpleSchedule(scheduleBuilder => { scheduleBuilder.WithIntervalInMinutes(5).RepeatForever(); })
            .Build();

        // The job and trigger keys are fixed, and Quartz refuses a second job with the same key in
        // one scheduler, so this registration is meant to happen once.
        await Scheduler.ScheduleJob(job, trigger);
    }

    /// <summary>
    /// A group is identified by the GUID string that OpenForm stored in its AccessibleName when it
    /// created the group. Returns null when no group has that GUID or when the view is not a
    /// TabbedView.
    /// </summary>
    internal DocumentGroup? GetDocumentGroup(string guid)
    {
        if (DocumentManager.View is TabbedView tabbedView)
            return tabbedView.DocumentGroups.FirstOrDefault(f => f.AccessibleName == guid);

        return null;
    }

    /// <summary>
    /// Does nothing unless the view's controller is tabbed. The items are copied with ToArray
    /// first, because each Close removes a document from group.Items and the loop must not walk a
    /// collection that is changing.
    /// </summary>
    internal void CloseAllByGroup(DocumentGroup group)
    {
        if (DocumentManager.View.Controller is not ITabbedViewController tabbedView) return;
        foreach (var document in group.Items.ToArray())
            tabbedView.Close(document);
    }

    /// <summary>
    ///     Открываем форму
    /// </summary>
    /// <param name="form"></param>
    /// <param name="controlName"></param>
    /// <param name="isNewGroup"></param>
    /// <param name="group"></param>
    internal string? OpenForm(Form? form, string? controlName = null, bool isNewGroup = false,
        DocumentGroup? group = null)
    {
        // A null form opens nothing and returns null.
        if (form == null) return null;

        if (string.IsNullOrWhiteSpace(controlName)) controlName = form.Name;

        // The lookup key is controlName plus "FormCtrl": "gauges_upcoming" becomes
        // "gauges_upcomingFormCtrl". Callers that want a new tab on every click add a GUID to
        // controlName.
        var ctrlName = controlName + "FormCtrl";
        string? result = null;

        // An existing document with the same key is reused instead of opening a second copy.
        var document = DocumentManager.View.Documents.FirstOrDefault(f => f.Control.Name == ctrlName);
        if (document == null)
        {
            // MdiParent is set before AddDocument so the manager hosts the form as an MDI child.
            form.MdiParent = this;
            var doc = DocumentManager.View.AddDocument(form);
            // The key is stamped on the document's control so the lookup above finds this tab next
            // time.
            doc.Control.Name = ctrlName;
            form.Show();
            // Grouping only happens in a tabbed view. Otherwise the form still opens, but the
            // result stays null.
            if (DocumentManager.View.Controller is ITabbedViewController controller)
            {
                if (doc is Document tabDoc)
                {
                    if (DocumentManager.View is TabbedView tabbed)
                    {
                        if (isNewGroup)
                        {
                            // Splits tabDoc off into a new vertical group, finds that group, and
                            // tags it with a fresh GUID. The GUID is returned so the caller can
                            // pass the group back later or look it up with GetDocumentGroup.
                            controller.CreateNewDocumentGroup(tabDoc, Orientation.Vertical);
                            var activeGroup =
                                tabbed.DocumentGroups.FirstOrDefault(f => f.Items.Contains(tabDoc));
                            if (activeGroup != null)
                            {
                                result = Guid.NewGuid().ToString();
                                activeGroup.AccessibleName = result;
                            }
                        }
                        else
                        {
                            // Docks the new document into the caller's group and returns that
                            // group's GUID. With neither isNewGroup nor a group, the form opens in
                            // place and the result is null.
                            if (group != null)
                            {
                                controller.Dock(tabDoc, group);
                                result = group.AccessibleName;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // The existing tab is activated and the form passed in is not added. The result is
            // null in this branch.
            DocumentManager.View.Controller.Activate(document);
        }

        return result;
    }

    #region Методы

    /// <summary>
    ///     Загрузка компонентов
    /// </summary>
    private void OnLoad(object? sender, EventArgs e)
    {
        // Every tab is hosted by this manager, so nothing can be opened before this line runs.
        DocumentManager = new DocumentManager { MdiParent = this, View = new TabbedView() };
        // The attribute-driven menu is built first, because AddMenuItem below looks up its root
        // submenus by caption and reorders the whole menu after each addition.
        FillMainMenu();

        // An empty Menus list means the user is unrestricted. Otherwise the user needs an entry
        // whose MenuType contains the model type's name as a substring.
        if (!Program.CurrentUser.Menus.Any() || Program.CurrentUser.Menus.Any(a => a.MenuType.Contains(nameof(VehicleBrandModel))))
        {
            // An order of -1 sorts this item ahead of items that keep the default of 999.
            this.AddMenuItem("Транспортные средства", "Каталог", "vehicle_catalog",
                () => { OpenForm(new VehicleCatalogForm(), nameof(VehicleCatalogForm)); }, -1);
        }

        // These two Metrology entries are added for every user, whatever the Menus list holds.
        // Their fixed keys keep a single tab each.
        this.AddMenuItem("Метрология", "Предстоящие поверки", "gauges_upcoming",
            () =>
                this.OpenForm(new GaugesUpcomingListForm(), "gauges_upcoming"), 5);
        this.AddMenuItem("Метрология", "Календарь поверок", "gauges_calendar",
            () =>
                this.OpenForm(new GaugesCheckCalendarForm(), "gauges_calendar"), 6);

        if (!Program.CurrentUser.Menus.Any() || Program.CurrentUser.Menus.Any(a => a.MenuType.Contains(nameof(GaugeModel))))
        {
            // The key gets a new GUID on each click, so every click opens a separate print-forms
            // tab instead of activating the old one.
            this.AddMenuItem("Метрология", "Печатные формы", "metrology_print_forms",
                () => this.OpenForm(new Reports.QueryReports.MetrologyPrintForms.MetrologyPrintReportForm(), $"metrology_print_forms_{Guid.NewGuid():N}"), 7);
        }

        // Both report entries are added for every user, with order -1.
        this.AddMenuItem("Отчеты", "Для ФГИС", "DocClaimsQueryReportForm",
            () =>
            {
                OpenForm(new Reports.QueryReports.DocClaimsQueryReport.DocClaimsQueryReportForm(),
                    nameof(Reports.QueryReports.DocClaimsQueryReport.DocClaimsQueryReportForm));
            }, -1);

        this.AddMenuItem("Отчеты", "Для ФГИС (расширенный)", "DocClaimsAddQueryReportForm",
            () =>
            {
                OpenForm(new Reports.QueryReports.DocClaimsAddQueryReport.DocClaimsAddQueryReportForm(),
                    nameof(Reports.QueryReports.DocClaimsAddQueryReport.DocClaimsAddQueryReportForm));
            }, -1);

        // Added last, straight onto MenuBar as a top-level button rather than under a submenu.
        AddAboutMenuItem();

        // Users with UserType.Администратор or UserType.Руководитель keep every toolbar button.
        // Everyone else starts with all of them hidden and gets back only those their roles allow.
        if (!Program.CurrentUser.HasRight(UserType.Администратор) && !Program.CurrentUser.HasRight(UserType.Руководитель))
        {
            //Скрытие неразрешених кнопок тулбара
            var all = new HashSet<BarLargeButtonItem>
            {
                ClaimsImportToolbarBtn,
                CatalogToolbarBtn,
                ClaimsToolbarBtn,
                CheckListsToolbarBtn,
                LaboratoryConditionsToolbarBtn,
                FgisToolbarBtn
            };
            // Maps each role to the buttons it unlocks. Roles missing from this map unlock
            // nothing.
            var visible = new Dictionary<UserType, HashSet<BarLargeButtonItem>>
            {
                // менеджер
                {
                    UserType.Менеджер,
                    [ClaimsImportToolbarBtn, CatalogToolbarBtn, ClaimsToolbarBtn, LaboratoryConditionsToolbarBtn]
                },
                // эксперт
                { UserType.Эксперт, [CheckListsToolbarBtn] },
                // лаборант
                { UserType.Метролог, [LaboratoryConditionsToolbarBtn] },
                // фгис
                { UserType.ФГИС, [FgisToolbarBtn] }
            };

            // Every button is hidden and disabled first, so only the role mapping below can bring
            // one back.
            foreach (var b in all)
            {
                b.Visibility = BarItemVisibility.Never;
                b.Enabled = false;
            }

            // The result is a union over all of the user's roles. For example, a user with both
            // Эксперт and Метролог sees CheckListsToolbarBtn and LaboratoryConditionsToolbarBtn.
            foreach (var role in Program.CurrentUser.Roles)
            {
                if (!visible.ContainsKey(role)) continue;

                foreach (var b in visible[role])
                {
                    b.Enabled = true;
                    b.Visibility = BarItemVisibility.Always;
                }
            }
        }

        // GetFgisTokenFunc is handed to FgisBiApi as the callback that supplies tokens, together
        // with the program log.
        Program.FgisBiApi = new FgisBiApi("fgis.fsa.gov.ru", GetFgisTokenFunc, Program.Log);
    }

    /// <summary>
    /// Fills in arg.Token and arg.Skip. The laboratory is looked up by its licence number; if none
    /// is found, an error is shown and Skip is set. Otherwise a modal TokenForm asks for the token.
    /// </summary>
    private async Task GetFgisTokenFunc(FgisGetTokenArgs? arg)
    {
        // The query text uses @LaboratoryRegNumber and arg is passed along with it. Only the first
        // matching row is used.
        var lab = (await UiExts.GetCrudService<LaboratoryModel>().GetListAsync(" LicenseNo = @LaboratoryRegNumber ",
            arg))?.FirstOrDefault();
        if (lab == null)
        {
            XtraMessageBox.Show("Не найдена лаборатория '" + arg!.LaboratoryRegNumber + "' в справочнике лабораторий",
                "Ошибка получения токена",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            arg.Token = null;
            arg.Skip = true;
            return;
        }

        var tokenForm = new TokenForm();
        tokenForm.Text = $"{tokenForm.Text}: {lab.Name} {lab.LicenseNo}";
        // ShowDialog blocks until the dialog closes, and the caller waits on this task for the
        // outcome.
        var res = tokenForm.ShowDialog();
        switch (res)
        {
            // OK returns the entered token and lets the operation go on. Cancel clears the token
            // and sets Skip.
            case DialogResult.OK:
                arg!.Token = tokenForm.Token;
                arg.Skip = false;
                break;
            case DialogResult.Cancel:
                arg!.Token = null;
                arg.Skip = true;
                break;
            default:
                // Any dialog result other than OK or Cancel throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    ///     Добавление О программе
    /// </summary>
    private void AddAboutMenuItem()
    {
        // The button is registered with BarMng and placed directly on MenuBar.
        var item = new BarButtonItem(BarMng!, "О программе")
        {
            Name = "AboutBtn"
        };
        item.ItemClick += (_, _) =>
        {
            XtraMessageBox.Show(this, GetAboutText(), "О программе",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        };
        MenuBar!.AddItem(item);
    }

    /// <summary>
    /// Builds the About text as lines joined with Environment.NewLine. If LocalSettings is null,
    /// the ?. operators give null, and a null concatenates as empty, so the labels appear with
    /// blank values instead of throwing.
    /// </summary>
    private static string GetAboutText()
    {
        var ls = Program.LocalSettings;
        var header = new List<string>
        {
            "Эксперт",
            string.Empty,
            "Версия: " + AppVersion.Version,
            string.Empty,
            $"Сервер: {ls?.Host}, порт {ls?.Port}",
            "База данных: " + ls?.Name,
            "Пользователь БД: " + ls?.Login,
            "Путь к файлам: " + ls?.PathToFiles
        };
        return string.Join(Environment.NewLine, header);
    }

    /// <summary>
    ///     Добавление пунктов в меню
    /// </summary>
    /// <param name="rootCaption"></param>
    /// <param name="caption"></param>
    /// <param name="name"></param>
    /// <param name="itemClick"></param>
    private void AddMenuItem(string rootCaption, string caption, string name, Action? itemClick, int order = 999,
        bool beginGroup = false)
    {
        // The root is found by caption, ignoring case, among all BarMng items. For example,
        // "Метрология" matches MetrologyMenu. If no item matches, or the match is not a
        // BarSubItem, this throws.
        var root = BarMng!.Items.FirstOrDefault(f =>
                f.Caption.Equals(rootCaption, StringComparison.InvariantCultureIgnoreCase))
            as BarSubItem ?? throw new Exception("Меню " + rootCaption + " не найдено");

        // BeginUpdate and EndUpdate bracket the insertion so the submenu is updated once.
        root.BeginUpdate();

        // The Tag holds (order, beginGroup) in the same Tuple<int, bool> shape that FillMainMenu
        // gives its items and submenus.
        var item = new BarButtonItem(BarMng, caption)
        {
            Name = $"sub_{name}_menu",
            Tag = new Tuple<int, bool>(order, beginGroup)
        };
        // A null itemClick makes the item do nothing when clicked.
        item.ItemClick += (_, _) => { itemClick?.Invoke(); };
        root.AddItem(item);

        root.EndUpdate();

        // The whole main menu is re-sorted after each added item, so an item's position depends on
        // its order value, not on when it was added.
        OrderMainMenu();
    }

    /// <summary>
    /// Creates heavy editor, viewer and scheduler components once and disposes them, so their first
    /// real use later is faster, and reports progress on the default splash screen. It blocks the
    /// calling thread until the dynamic-assembly preloads finish, then logs the elapsed
    /// milliseconds.
    /// </summary>
    public static void PreLoad()
    {
        var sw = new Stopwatch();
        sw.Start();
        SplashScreenManager.Default.SendCommand(SplashScreenCommand.Message, "Загрузка компонент...");
        // Each using var here is disposed when PreLoad returns.
        using var claimsImportForm = new ClaimsImportForm();

        using var logRecordForm = new BaseRecordForm<LogModel>(new BaseCrudService<LogModel>());

        SplashScreenManager.Default.SendCommand(SplashScreenCommand.Message, "Загрузка редакторов...");
        using var documentServer = new DevExpress.XtraRichEdit.RichEditDocumentServer();

        using var spreadsheetControl = new DevExpress.XtraSpreadsheet.SpreadsheetControl();
        using var spreadsheetStream = new MemoryStream(Properties.Resources.preload_xlsx);
        // Loading a document from embedded resource bytes makes the spreadsheet and rich-text
        // loaders run once.
        spreadsheetControl.LoadDocument(spreadsheetStream, DevExpress.Spreadsheet.DocumentFormat.OpenXml);

        using var richControl = new DevExpress.XtraRichEdit.RichEditControl();
        using var richStream = new MemoryStream(Properties.Resources.preload_docx);
        richControl.LoadDocument(richStream, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);

        SplashScreenManager.Default.SendCommand(SplashScreenCommand.Message, "Загрузка средств просмотра...");
        using var pictureEdit = new DevExpress.XtraEditors.PictureEdit();
        using var pdfViewer = new DevExpress.XtraPdfViewer.PdfViewer();

        SplashScreenManager.Default.SendCommand(SplashScreenCommand.Message, "Загрузка календаря...");
        try
        {
            // A borderless form placed far off-screen lets the scheduler control get a window
            // handle and lay itself out without ever being seen.
            using var warm = new Form
            {
                ShowInTaskbar = false,
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.Manual,
                Location = new Point(-4000, -4000),
                Size = new Size(1024, 768)
            };

            using var storage = new DevExpress.XtraScheduler.SchedulerDataStorage();
            var sc = new DevExpress.XtraScheduler.SchedulerControl { Dock = DockStyle.Fill };
            warm.Controls.Add(sc);
            sc.DataStorage = storage;

            // A single all-day appointment for today gives the views something to lay out.
            var apt = storage.CreateAppointment(DevExpress.XtraScheduler.AppointmentType.Normal);
            apt.AllDay = true;
            apt.Start = DateTime.Today;
            apt.End = DateTime.Today.AddDays(1);
            apt.Subject = "preload";
            storage.Appointments.Add(apt);

            // Reading Handle forces the window handles to be created, which layout needs.
            _ = warm.Handle;
            _ = sc.Handle;
            // The Month and Year views are each activated and laid out in turn.
            foreach (var viewType in new[]
                     {
                         DevExpress.XtraScheduler.SchedulerViewType.Month,
                         DevExpress.XtraScheduler.SchedulerViewType.Year
                     })
            {
                sc.ActiveViewType = viewType;
                sc.PerformLayout();
            }
        }
        catch (Exception ex)
        {
            // A failure here is only logged, and startup goes on.
            Program.Log.Warn(ex, "Прогрев календаря не удался, первое открытие будет медленным");
        }

        SplashScreenManager.Default.SendCommand(SplashScreenCommand.Message, "Загрузка динамических сборок...");
        // The preloads run on a thread pool thread, so their awaits do not need the calling UI
        // thread. GetResult blocks until both are done and rethrows the original exception if
        // either fails.
        Task.Run(async () =>
            {
                await RoslynCodeService.PreloadAsync();
                await RoslynCheckDocService.PreloadAsync();
            })
            .GetAwaiter()
            .GetResult();

        sw.Stop();
        Program.Log.Info($"Прогрев компонент занял {sw.ElapsedMilliseconds} мс");
    }

    /// <summary>
    /// Sorts each top-level submenu that has at least one link. Plain buttons such as About are not
    /// BarSubItem and are skipped.
    /// </summary>
    private void OrderMainMenu()
    {
        foreach (LinkPersistInfo link in MenuBar!.LinksPersistInfo)
        {
            if (link.Item is not BarSubItem root || !root.ItemLinks.Any()) continue;
            root.OrderBarSubMenu();
        }
    }

    /// <summary>
    /// Parses the optional suffix of a path segment into (order, beginGroup, hasSuffix). For
    /// example, "Sub#10" gives (10, false, true), "Sub#10,true" gives (10, true, true), and "Sub"
    /// gives (999, false, false). "Sub#x" throws, and so does "Sub#10,maybe".
    /// </summary>
    private Tuple<int, bool, bool> GetOrderSortByPath(string typeName, string part)
    {
        const int defOrder = 999;
        var orderSort = defOrder;
        var beginGroup = false;
        var containsOrderSort = false;
        if (part.Contains('#'))
        {
            // After splitting on '#' and dropping empty pieces there must be exactly two parts, so
            // "Sub#" and "Sub#1#2" both throw.
            var parts = part.Split('#', 
                StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();
            if (parts.Length != 2) throw new ArgumentException("Неправильно указан путь к меню " + typeName + " в части доп. параметров");
            var orderSortStr = "999";
            var beginGroupStr = "false";
            if (parts[1].Contains(','))
            {
                var parts2 = parts[1].Split(',', 
                    StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();
                if (parts2.Length != 2) throw new ArgumentException("Неправильно указан путь к меню " + typeName + " в части доп. параметров");
                orderSortStr = parts2[0];
                beginGroupStr = parts2[1];
            }
            else
            {
                orderSortStr = parts[1];
            }
            // bool.TryParse ignores case, so "True" and "false" are both accepted.
            if (!int.TryParse(orderSortStr, out orderSort)) throw new ArgumentException("Неправильно указан путь к меню " + typeName + " в части доп. параметров");
            if (!bool.TryParse(beginGroupStr, out beginGroup)) throw new ArgumentException("Неправильно указан путь к меню " + typeName + " в части доп. параметров");
            containsOrderSort = true;
        }

        return new Tuple<int, bool, bool>(orderSort, beginGroup, containsOrderSort);
    }

    /// <summary>
    ///     Заполнить меню справочников
    /// </summary>
    private void FillMainMenu()
    {
        // Takes the first loaded assembly whose full name starts with "ExpertModels" and collects
        // every type in it that carries MenuPathAttribute.
        var allTypes = AppDomain.CurrentDomain.GetAssemblies()
            .FirstOrDefault(f => f.FullName!.StartsWith("ExpertModels"))
            .GetTypesWithCustomAttribute<MenuPathAttribute>().ToList();
        var types = allTypes;
        // Here the user's Menus entries must match the type's full name exactly, unlike the
        // substring test used in OnLoad.
        if (Program.CurrentUser.Menus.Any()) // фильтруем по разрешенным у пользователя
            types = allTypes.Where(w => Program.CurrentUser.Menus.Any(a => a.MenuType == w.FullName)).ToList();
        foreach (var menuPathType in types)
        {
            var menuPathAttr = menuPathType.GetCustomAttribute<MenuPathAttribute>();
            // Types with an empty path get no menu entry.
            if (string.IsNullOrWhiteSpace(menuPathAttr?.Path)) continue;

            // A Custom form type throws and stops the whole menu build.
            if (menuPathAttr.FormType == MenuFormType.Custom)
                throw new NotImplementedException("Не реализовано CustomFormType");

            // When UserTypes is set, users without that right get no entry.
            if (menuPathAttr.UserTypes != null && !Program.CurrentUser.HasRight(menuPathAttr.UserTypes))
                continue;

            // The path is split on "|". The first segment is the Name of a top-level submenu, such
            // as "RefMenu". Each later segment is the caption of a nested submenu, with an
            // optional "#order,beginGroup" suffix.
            var pathParts = menuPathAttr.Path.Split("|",
                StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();

            // A path made only of separators or spaces adds nothing.
            if (pathParts.Length == 0) continue;
            if (BarMng!.Items.FirstOrDefault(f => f.Name == pathParts[0]) is not BarSubItem root)
            {
                XtraMessageBox.Show("Для " + menuPathType.Name + " не найдено головное меню " + pathParts[0]);
                continue;
            }

            for (var index = 1; index < pathParts.Length; index++)
            {
                var pathPart = pathParts[index];
                var orderSortByPath = GetOrderSortByPath(menuPathType.Name, pathPart);
                var partName = pathPart.Split('#').Select(entry => entry.Trim()).ToArray()[0];
                // An existing submenu is searched for by caption across all BarMng items, not only
                // among the current root's children. Its Tag is overwritten only when the segment
                // carries a '#' suffix.
                if (BarMng.Items.FirstOrDefault(f => f.Caption == partName) is BarSubItem sub)
                {
                    root = sub;
                    if (orderSortByPath.Item3)
                    {
                        root.Tag = new Tuple<int, bool>(orderSortByPath.Item1, orderSortByPath.Item2);
                    }
                }
                else
                {
                    root.BeginUpdate();
                    // A missing submenu is created under the current root. At index 1 under
                    // RefMenu it is named "sub_RefMenu_1", and its Tag is the parsed order, or
                    // (999, false) when there is no suffix.
                    var newRoot = new BarSubItem(BarMng, partName)
                    {
                        Name = $"sub_{root.Name}_{index}",
                        Tag = new Tuple<int, bool>(orderSortByPath.Item1, orderSortByPath.Item2)
                    };
                    root.AddItem(newRoot);
                    root.EndUpdate();
                    root = newRoot;
                }
            }

            root.BeginUpdate();
            // Without an explicit Caption, the entry uses the type's business name.
            var caption = string.IsNullOrWhiteSpace(menuPathAttr!.Caption)

                ? UiExts.GetBusinessName(menuPathType)
                : menuPathAttr.Caption;

            var item = new BarButtonItem(BarMng, caption)
            {
                Name = menuPathType.GetTableViewName() + "_menu",
                Tag = new Tuple<int, bool>(menuPathAttr.Order, menuPathAttr.BeginGroup)
            };
            item.ItemClick += (_, _) =>
            {
                // List entries use the key "<view>_listform". The toolbar handlers build keys the
                // same way, so the menu and the toolbar share one tab for the same model.
                if (menuPathAttr.FormType == MenuFormType.List)
                {
                    var form = menuPathType.GetListForm();
                    OpenForm(form, menuPathType.GetTableViewName() + "_listform");
                }
                else if (menuPathAttr.FormType == MenuFormType.Record)
                {
                    // Record entries create the model's CRUD service by reflection and call
                    // UiExts.GetRecordForm closed over the model type. That call gets null as its
                    // first argument and an array holding the service as its second.
                    var serviceType = menuPathType.GetCrudServiceType();
                    var service = Activator.CreateInstance(serviceType!);
                    if (service == null) return;
                    var getRecFormMethod = typeof(UiExts).GetMethod(nameof(UiExts.GetRecordForm));
                    if (getRecFormMethod == null) return;
                    var genericMethod = getRecFormMethod.MakeGenericMethod(menuPathType);
                    object?[] methodParams = [service];
                    var form = genericMethod.Invoke(null, [null, methodParams]);
                    if (form == null) return;
                    var f = (XtraForm)form;
                    // A GUID in the key makes each click open a new record tab.
                    OpenForm(f, $"{menuPathType.GetTableViewName()}_recordform_{Guid.NewGuid():N}");
                }
            };
            root.AddItem(item);
            root.EndUpdate();
        }

        // One final sort after every attribute-driven item has been added.
        OrderMainMenu();
    }
    #endregion

    #region CustomEvents

    //Главное меню

    private void MainForm_Load(object sender, EventArgs e)
    {
    }

    //Тулбар

    //Лабораторные условия
    private void LaboratoryConditionsToolbarBtn_ItemClick(object? sender, ItemClickEventArgs e)
    {
        var form = new DocConditionListForm();
        // Uses the same key as a List menu entry for DocConditionModel would, so either entry
        // point reuses the open tab.
        OpenForm(form, typeof(DocConditionModel).GetTableViewName() + "_listform");
    }

    //Заявки
    private void ClaimsToolbarBtn_ItemClick(object? sender, ItemClickEventArgs e)
    {
        var form = new DocClaimListForm();
        OpenForm(form, typeof(DocClaimModel).GetTableViewName() + "_listform");
    }

    //Импорт заявок
    private void ClaimsImportToolbarBtn_ItemClick(object? sender, ItemClickEventArgs e)
    {
        // The GUID makes each click open a separate import tab.
        var form = new ClaimsImportForm();
        OpenForm(form, $"{nameof(ClaimsImportForm)}_{Guid.NewGuid():N}");
    }

    private void CheckListsToolbarBtn_ItemClick(object? sender, ItemClickEventArgs e)
    {
        var form = new DocChecklistListForm();
        OpenForm(form, typeof(DocChecklistModel).GetTableViewName() + "_listform");
    }

    private void CatalogToolbarBtn_ItemClick(object? sender, ItemClickEventArgs e)
    {
        var form = new VehicleCatalogForm();
        OpenForm(form, $"{nameof(VehicleCatalogForm)}FormCtrl");
    }

    private void FgisBtn_ItemClick(object? sender, ItemClickEventArgs e)
    {
        var form = new FgisDraftProtocolsListForm();
        // A fixed key, so only one tab of this list can be open.
        OpenForm(form, $"{nameof(FgisDraftProtocolsListForm)}");
    }
    #endregion

    /// <summary>
    /// A null alert is ignored. Each alert gets its own AlertControl. Clicking the pop-up opens the
    /// record the alert points to, and the check-mark button marks the alert as read. Both actions
    /// close the pop-up only once their work is done.
    /// </summary>
    public void ShowAlert(AlertModel? alert)
    {
        // всплывашка
        if (alert == null) return;
        var alertControl = new AlertControl
        {
            ShowPinButton = false
        };

        alertControl.AlertClick += (a, args) =>
        {
            // Nothing happens unless the alert names a source table and has a positive SourceId.
            if (string.IsNullOrWhiteSpace(alert.Source) ||
                alert.SourceId <= 0) return;
            // Resolves the table name to a model type, then to its CRUD service. If any step
            // yields null, the click is dropped without a message.
            var targetType = alert.Source.TableNameToType();
            if (targetType == null) return;
            var serviceType = targetType.GetCrudServiceType();
            if (serviceType == null) return;
            var service = Activator.CreateInstance(serviceType);
            if (service == null) return;
            var getRecFormMethod = typeof(UiExts).GetMethod(nameof(UiExts.GetRecordForm));
            if (getRecFormMethod == null) return;
            var genericMethod = getRecFormMethod.MakeGenericMethod(targetType);
            // Unlike the menu path, the arguments also carry SourceId, so the record form receives
            // the alert's record.
            object?[] methodParams = [service, alert.SourceId];
            var form = genericMethod.Invoke(null, [null, methodParams]);
            if (form == null) return;
            var f = (XtraForm)form;
            // The key combines form type, model type and id, so for id 42 it ends in "_42", and a
            // second click on any alert for the same record reactivates that tab.
            Program.MainForm!.OpenForm(f, $"{f.GetType().Name}_{targetType.Name}_{alert.SourceId}");
            args.AlertForm?.Close();
        };

        var btn = new AlertButton(Properties.Resources.check_mark_16)
        {
            Hint = "Прочитано",
            Name = "checkedBtn"
        };
        alertControl.Buttons.Add(btn);
        alertControl.ButtonClick += async (_, args) =>
        {
            // Only the check-mark button is handled here. The pop-up closes after SetReadAsync
            // completes.
            if (args.ButtonName != "checkedBtn") return;
            var service = new AlertService();
            await service.SetReadAsync(alert);
            args.AlertForm?.Close();
        };
        var img = Properties.Resources.info_32;
        // The two verification-related alert types get the checks icon; every other type gets the
        // info icon.
        if (alert.Type is AlertType.ОтзывПоверки or AlertType.ПоверкаОборудования)
        {
            img = Properties.Resources.checks_32;
        }

        System.Media.SystemSounds.Asterisk.Play();
        // The pop-up is owned by this form and shows the alert's header, message and chosen icon.
        alertControl.Show(this, alert.Header, alert.Message, img);

    }

    /// <summary>
    /// The Shown event is handled as async void, so scheduling starts only after the window is
    /// first displayed and the handler does not block the UI.
    /// </summary>
    private async void OnShown(object? sender, EventArgs e)
    {
        await SetJobManagerAsync();
    }

}
