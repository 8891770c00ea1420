using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Windows.Forms;
using Dapper;
using DevExpress.XtraEditors;
using Expert.Controls;
using DevExpress.XtraGrid.Views.Grid;
using Expert.Forms;
using Expert.Forms.Documents;
using Expert.Forms.Refs;
using Expert.Forms.Users;
using Expert.ParametersControls;
using Expert.Reports.QueryReports.DocClaimsAddQueryReport;
using Expert.Services;
using Expert.Utils;
using FgisLibV2.Models.Bi;
using ExpertModels;
using ExpertModels.Documents;
using ExpertModels.Fgis;
using ExpertModels.Laboratory;
using ExpertModels.Parameters;
using ExpertModels.Vehicle;
using Microsoft.Data.SqlClient;
using Xunit;

namespace Expert.Tests;

/// <summary>
/// The program's own jobs run through its record forms: the staff form's name buttons
/// (NameCaseLib), record validation in Russian (ResourceManagerHack), FGIS claims
/// (FgisDocClaimModel) and Arshin links on verification documents.
/// Forms are made on the test thread, so these run in one collection with the other UI tests.
/// </summary>
[Collection("Database")]
public class RecordFormsTests
{
    private const BindingFlags Instance = BindingFlags.Instance | BindingFlags.NonPublic;

    private static StaffRecordForm StaffForm(StaffModel record) => new(UiExts.GetCrudService<StaffModel>(), record);

    [Fact]
    public void StaffForm_NameButtons_DeclineAndShortenARussianFullName()
    {
        string[] Buttons(string nameFull)
        {
            var record = new StaffModel { NameFull = nameFull };
            using var form = StaffForm(record);
            foreach (var button in new[] { "BtnNameRodEditOnButtonClick", "BtnNameShortEditOnButtonClick", "BtnNameShortRodEditOnButtonClick" })
                typeof(StaffRecordForm).GetMethod(button, Instance)!.Invoke(form, [null, null]);
            return [record.NameRod, record.NameShort, record.NameShortRod];
        }

        // The gender is told by the name, and the genitive follows it.
        Assert.Equal(["Смирнова Ивана Петровича", "И.П. Смирнов", "И.П. Смирнова"], Buttons("Смирнов Иван Петрович"));
        Assert.Equal(["Смирновой Анны Сергеевны", "А.С. Смирнова", "А.С. Смирновой"], Buttons("Смирнова Анна Сергеевна"));
    }

    [Fact]
    public void RecordForm_Validation_SpeaksRussianAfterTheProgramsResourcesAreSet()
    {
        // As Program.Main does at start.
        ResourceManagerHack.OverrideComponentModelAnnotationsResourceManager();
        using var form = StaffForm(new StaffModel { NameFull = "" });
        var error = Assert.IsType<ValidationException>(Assert.Throws<TargetInvocationException>(() =>
            typeof(StaffRecordForm).GetMethod("ValidateRecord", Instance)!.Invoke(form, null)).InnerException);

        var lines = error.Message.Split(["\r\n"], StringSplitOptions.None);
        Assert.Equal("Поле \"ФИО\" обязательно для заполнения.", lines[0]);
        Assert.Equal("Поле Лаборатория # является обязательным", lines.Last());
        Assert.DoesNotContain(lines, l => l.StartsWith("The "));
    }
}

[Collection("Database")]
public class RecordFormsDatabaseTests(SchemaDatabase database)
{
    [Fact]
    public async Task FgisClaims_ComeOncePerProtocolType_WithTheRegistrysConsumerType()
    {
        using var db = new SqlConnection(database.ConnectionString);
        db.Execute("insert into fgis_laboratory_settings (LaboratoryId, FgisPhone, UsePi, UsePte, PiMask, SendProtocolDelay) values (@LaboratoryId, N'+79990000000', 1, 1, N'ПИ-{{No}}', 3)",
            new { database.LaboratoryId });
        int Claim(ClaimType type, string? ogrn) => db.ExecuteScalar<int>(
            "insert into doc_claims (LaboratoryId, No, Dated, ClaimType, Checked, Client, Ogrn) values (@LaboratoryId, 1, '2024-03-01', @type, 0, N'Клиент', @ogrn); select max(Id) from doc_claims",
            new { database.LaboratoryId, type, ogrn });
        var company = Claim(ClaimType.ЗаявкаЮридическогоЛица, "1027700132195");
        var entrepreneur = Claim(ClaimType.ЗаявкаЮридическогоЛицаИспытания, "304500116000157");
        var person = Claim(ClaimType.ЗаявкаФизическогоЛица, null);
        var wrongOgrn = Claim(ClaimType.ЗаявкаЮридическогоЛица, "12345");

        var claims = await new DocClaimsService().GetFgisDocClaimsAsync([company, entrepreneur, person, wrongOgrn]);

        Assert.Equal(8, claims.Count);
        var pi = claims.Single(c => c.Id == company && c.ProtocolType == FgisProtocolType.ПротоколИспытаний);
        Assert.Equal(("ПИ-{{No}}", "+79990000000", 3), (pi.NumberMask, pi.FgisPhone, pi.SendProtocolDelay));
        Assert.Null(claims.Single(c => c.Id == company && c.ProtocolType == FgisProtocolType.ПротоколТехническойЭкспертизы).NumberMask);
        Assert.Equal(ConsumerBiType.ЮрЛицо, pi.GetConsumerBiType());
        Assert.Equal(ConsumerBiType.ИП, claims.First(c => c.Id == entrepreneur).GetConsumerBiType());
        Assert.Equal(ConsumerBiType.ФизЛицо, claims.First(c => c.Id == person).GetConsumerBiType());
        Assert.Throws<ArgumentOutOfRangeException>(() => claims.First(c => c.Id == wrongOgrn).GetConsumerBiType());
    }

    [Fact]
    public async Task GaugeCheck_PastedArshinLink_IsSavedAsTheRecordNumber()
    {
        var service = new DocGaugeChecksService();
        var check = new DocGaugeCheckModel
        {
            Dated = new DateTime(2024, 3, 1), GaugeId = database.GaugeId, Document = "С-2", CheckFrom = new DateTime(2024, 3, 1), CheckTo = new DateTime(2025, 3, 1),
            IsSuitable = true, ArshinId = " https://fgis.gost.ru/fundmetrology/cm/results/1-412 345 678 "
        };
        check.Id = await service.InsertAsync(check);
        using var db = new SqlConnection(database.ConnectionString);
        string Saved() => db.ExecuteScalar<string>("select ArshinId from doc_gauge_checks where Id = @Id", new { check.Id });
        Assert.Equal("412345678", Saved());

        // Other text is kept, trimmed.
        check.ArshinId = " 1-412345679 ";
        await service.UpdateAsync(check);
        Assert.Equal("1-412345679", Saved());
    }

    /// <summary>A form's code run as on the program's UI thread: its awaits come back to this thread, which pumps messages until
    /// the job ends (Mono's WindowsFormsSynchronizationContext, which every new control installs, sends them to the thread that made the first one).</summary>
    internal sealed class UiThread : SynchronizationContext
    {
        private readonly System.Collections.Concurrent.ConcurrentQueue<(SendOrPostCallback, object?)> _posted = new();
        public override void Post(SendOrPostCallback d, object? state) => _posted.Enqueue((d, state));

        public static void Run(Func<Task> job)
        {
            var previous = Current;
            var context = new UiThread();
            SetSynchronizationContext(context);
            WindowsFormsSynchronizationContext.AutoInstall = false;
            try
            {
                var task = job();
                while (!task.IsCompleted || !context._posted.IsEmpty)
                {
                    while (context._posted.TryDequeue(out var posted)) posted.Item1(posted.Item2);
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                task.GetAwaiter().GetResult();
            }
            finally { SetSynchronizationContext(previous); WindowsFormsSynchronizationContext.AutoInstall = true; }
        }
    }

    private static Control Focused(Control c) => c.Focused ? c : c.Controls.Cast<Control>().Select(Focused).FirstOrDefault(f => f != null);

    /// <summary>Shows a record form for a new record and waits until it has loaded (its title is set last).</summary>
    private static void ShowNew(Form form) => UiThread.Run(async () =>
    {
        form.Show();
        for (var i = 0; i < 1000 && !form.Text.EndsWith("новая запись"); i++) await Task.Delay(10);
    });

    [Fact]
    public void ChangedRecord_ClosedWithSaving_StaysOpenWhenTheSaveFails()
    {
        // A card whose ФИО is changed to a blank and then closed: «Сохранить запись?» answered Yes, and the
        // validation refuses the save.
        ResourceManagerHack.OverrideComponentModelAnnotationsResourceManager(); // as Program.Main does at start
        using var boxes = new Boxes(DialogResult.Yes);
        using var form = new StaffRecordForm(UiExts.GetCrudService<StaffModel>(), new StaffModel { NameFull = "" });
        ShowNew(form);
        UiThread.Run(async () =>
        {
            form.Record.NameFull = " ";
            form.Close();
            for (var i = 0; i < 1000 && boxes.Shown.Count < 2; i++) await Task.Delay(10);
        });
        Assert.Equal("Запись изменена: Сохранить запись?", boxes.Shown[0]);
        Assert.StartsWith("Ошибки ввода: ", boxes.Shown[1]);
        Assert.True(form.Visible);
    }

    [Fact]
    public void ClaimForm_NumbersTypedInItsGeneratedEditors_AreSavedAtOnce()
    {
        var claim = new DocClaimModel { LaboratoryId = database.LaboratoryId, No = 1, Dated = new DateTime(2024, 3, 1), Client = "Клиент", EngineCapacity = 1600, MaxWeight = 3000 };
        using var db = new SqlConnection(database.ConnectionString);
        db.Execute("insert into vehicle_brands (Name) values (N'Марка 1'), (N'Марка 2'), (N'Марка 3')");
        using var boxes = new Boxes();
        using var form = new DocClaimRecordForm(claim);
        ShowNew(form);
        // Typed into the editors' text boxes, as keys do, and saved with the cursor still in the last one; a number is saved as it is shown.
        TextBox Typed(string editor) => form.Controls.Find(editor, true).Single().Controls.OfType<NumericUpDown>().Single().Controls.OfType<TextBox>().Single();
        Typed("ReleaseYearEdit").Text = "2015";
        Typed("EngineCapacityEdit").Text = "";
        Typed("PowerEdit").Text = 75.555m.ToString(System.Globalization.CultureInfo.CurrentCulture);
        // Tab follows the fields as shown, row by row: from Мощность it reaches РММ (shown above СНАР МАССА) first, its number selected,
        // so the key typed replaces it.
        var tab = typeof(Control).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic)!;
        Typed("PowerEdit").Focus();
        bool In(string editor) => form.Controls.Find(editor, true).Single().ContainsFocus;
        for (var i = 0; i < 20 && !In("MaxWeightEdit") && !In("EquipedWeightEdit"); i++) tab.Invoke(Focused(form), [Keys.Tab]); // as the focused control passes Tab on
        Assert.True(In("MaxWeightEdit"));
        Typed("MaxWeightEdit").SelectedText = "8";
        // Марка picked with the keys in its popup, opened on the current brand: Down from the search box into the list, Down, Return.
        var brand = (SearchLookUpEdit)form.Controls.Find("BrandIdEdit", true).Single();
        var view = brand.Properties.View;
        UiThread.Run(async () => { for (var i = 0; i < 500 && view.RowCount < 3; i++) await Task.Delay(10); });
        int Brand(string name) => ((BaseModel)view.GetRow(view.LocateByValue("Name", name))).Id;
        brand.EditValue = Brand("Марка 2");
        var next = Brand("Марка 3");
        // The popup reloads its list as it opens, where the current brand has moved up a row.
        db.Execute("delete from vehicle_brands where Id = @gone; insert into vehicle_brands (Name) values (N'Марка 4')", new { gone = Brand("Марка 1") });
        brand.ShowPopup();
        UiThread.Run(async () => { for (var i = 0; i < 500 && view.LocateByValue("Name", "Марка 4") == int.MinValue; i++) await Task.Delay(10); });
        Control drop = view.GridControl;
        while (drop is not ToolStripDropDown) drop = drop.Parent;
        var processKey = typeof(Control).GetMethod("ProcessKeyMessage", BindingFlags.Instance | BindingFlags.NonPublic)!;
        UiThread.Run(async () =>
        {
            foreach (var key in new[] { Keys.Down, Keys.Down, Keys.Enter })
            {
                await Task.Delay(50); // what the last key posted runs first, as between a user's keys
                // Mono's message loop hands a key, while a drop-down holds the keyboard, to the drop-down, then, unless it took it, to the focused control.
                var m = Message.Create(drop.Handle, 0x100, (IntPtr)key, IntPtr.Zero); // WM_KEYDOWN
                if (drop.PreProcessControlMessage(ref m) == PreProcessControlState.MessageProcessed) continue;
                var focused = Focused(drop)!;
                m.HWnd = focused.Handle;
                if (focused.PreProcessControlMessage(ref m) != PreProcessControlState.MessageProcessed) processKey.Invoke(focused, [m]);
            }
        });
        var id = 0;
        UiThread.Run(async () => id = await new DocClaimsService().InsertAsync(claim));

        Assert.Equal(2015, db.ExecuteScalar<int?>("select ReleaseYear from doc_claims where Id = @id", new { id }));
        Assert.Null(db.ExecuteScalar<int?>("select EngineCapacity from doc_claims where Id = @id", new { id }));
        Assert.Equal(75.56m, db.ExecuteScalar<decimal?>("select Power from doc_claims where Id = @id", new { id }));
        Assert.Equal(next, db.ExecuteScalar<int?>("select BrandId from doc_claims where Id = @id", new { id }));
        Assert.Equal(8, db.ExecuteScalar<int?>("select MaxWeight from doc_claims where Id = @id", new { id }));
        Assert.Empty(boxes.Shown);
    }

    [Fact]
    public void VehicleCatalog_ChoosingABrand_ShowsItsModelsFrames()
    {
        using var db = new SqlConnection(database.ConnectionString);
        var category = db.ExecuteScalar<int>("insert into vehicle_categories (Code) values (N'M1'); select max(Id) from vehicle_categories");
        foreach (var (brand, model, frame) in new[] { ("TOYOTA", "CAMRY", "XV50"), ("LADA", "VESTA", "GFL") })
            db.Execute("insert into vehicle_brands (Name) values (@brand); insert into vehicle_engines (BrandId, Name) select max(Id), N'Двигатель' from vehicle_brands; " +
                "insert into vehicle_models (BrandId, Name) select max(Id), @model from vehicle_brands; " +
                "insert into vehicle_frames (ModelId, CategoryId, EngineId, Name) select (select max(Id) from vehicle_models), @category, max(Id), @frame from vehicle_engines",
                new { brand, model, frame, category });
        db.Execute("insert into vehicle_frames (ModelId, CategoryId, EngineId, Name) select ModelId, CategoryId, EngineId, N'XV70' from vehicle_frames where Name = N'XV50'; " +
            "insert into vehicle_config_types (Name) values (N'Тип'); " +
            "insert into vehicle_configs (FrameId, ConfigTypeId, Name) select f.Id, (select max(Id) from vehicle_config_types), f.Name from vehicle_frames f where f.Name in (N'XV50', N'XV70')");
        using var boxes = new Boxes();
        using var form = new VehicleCatalogForm();
        const BindingFlags Instance = BindingFlags.Instance | BindingFlags.NonPublic;
        BaseListControl<T> List<T>(string name) where T : BaseModel => (BaseListControl<T>)typeof(VehicleCatalogForm).GetField(name, Instance)!.GetValue(form)!;
        GridView View<T>(BaseListControl<T> list) where T : BaseModel => (GridView)typeof(BaseListControl<T>).GetField("GridVw", Instance)!.GetValue(list)!;
        var brands = View(List<VehicleBrandModel>("_brandsList"));
        var framesList = List<VehicleFrameModel>("_framesList");
        var frames = View(framesList);
        string Frames() => string.Join(",", Enumerable.Range(0, frames.RowCount).Select(h => frames.GetRowCellValue(h, "Name")));

        // A click on a brand: its model gets the focus, and the model's frames are shown.
        void Choose(string brand, string frame) => UiThread.Run(async () =>
        {
            brands.FocusedRowHandle = brands.LocateByValue("Name", brand);
            for (var i = 0; i < 500 && Frames() != frame; i++) await Task.Delay(10);
        });
        UiThread.Run(async () =>
        {
            form.Show();
            for (var i = 0; i < 500 && brands.RowCount == 0; i++) await Task.Delay(10);
        });
        Choose("TOYOTA", "XV50");
        Choose("LADA", "GFL");

        Assert.Equal("GFL", Frames());
        Assert.Equal(db.ExecuteScalar<int>("select Id from vehicle_models where Name = N'VESTA'"), framesList.Options.RecordDefaultValues[nameof(VehicleFrameModel.ModelId)]);

        // The second frame's form closed: the frames reload onto it, and the configurations shown and the new one's frame stay its own.
        Choose("TOYOTA", "XV50,XV70");
        var configsList = List<VehicleConfigModel>("_configsList");
        var configs = View(configsList);
        var xv70 = db.ExecuteScalar<int>("select Id from vehicle_frames where Name = N'XV70'");
        for (var i = 0; i < 10; i++)
        {
            UiThread.Run(async () =>
            {
                frames.FocusedRowHandle = frames.LocateByValue("Id", xv70);
                await framesList.LoadDataAsync(xv70);
                await Task.Delay(300);
            });
            Assert.Equal(xv70, configs.GetRowCellValue(0, nameof(VehicleConfigModel.FrameId)));
            Assert.Equal(xv70, configsList.Options.RecordDefaultValues[nameof(VehicleConfigModel.FrameId)]);
        }
        Assert.Empty(boxes.Shown);
    }

    [Fact]
    public void PostedDocument_RolledBackInItsForm_CanBeEditedAtOnce()
    {
        var docs = new DocConditionsCrudService();
        var id = 0;
        using var db = new SqlConnection(database.ConnectionString);
        var humidity = DataAccessTests.Parameter(db, "Влажность", SourceType.ДокументИзменениеДанныхОкружения);
        string? Saved() => db.ExecuteScalar<string?>("select Value from doc_conditions_parameters where MasterId = @id", new { id });
        UiThread.Run(async () =>
        {
            id = await docs.InsertAsync(new DocConditionModel { Dated = new DateTime(2024, 3, 1), LaboratoryAddressId = database.AddressId });
            db.Execute("insert into doc_conditions_parameters (MasterId, ParameterId) values (@id, @humidity)", new { id, humidity });
            await docs.CommitAsync(id);
        });
        using var boxes = new Boxes();
        using var form = new DocConditionRecordForm(id);
        BaseEdit dated = null!;
        UiThread.Run(async () =>
        {
            form.Show();
            for (var i = 0; i < 1000 && !form.Text.EndsWith($"#{id}"); i++) await Task.Delay(10);
            dated = (BaseEdit)form.Controls.Find("DatedEdit", true).Single();
            Assert.True(dated.ReadOnly);
            // As Откатить in the form's toolbar.
            typeof(BaseRecordForm<DocConditionModel>).GetMethod("RollbackBtnOnItemClick", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(form, [null, null]);
            for (var i = 0; i < 1000 && form.Record.HeaderId != null; i++) await Task.Delay(10);
            // A value typed into the parameters' grid, once what the rollback posted has run (as before a user's click), and saved with the form.
            await Task.Delay(50);
            await DataAccessTests.TypeIntoValueCell(DataAccessTests.All(form).OfType<DocConditionsParametersControl>().Single(), humidity, "23");
            typeof(BaseRecordForm<DocConditionModel>).GetMethod("SaveBtnOnItemClick", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(form, [null, null]);
            for (var i = 0; i < 1000 && Saved() == null; i++) await Task.Delay(10);
        });
        Assert.False(dated.ReadOnly);
        Assert.Equal("23.0", Saved()); // with the parameter's one decimal
        Assert.Empty(boxes.Shown);
    }

    [Fact]
    public void UsersForm_TypedPassword_CreatesTheUser()
    {
        var user = new UserModel { Name = "Сидоров С.С.", Type = UserType.Эксперт, ShowAlerts = true, Login = SchemaDatabase.Name + "_form" };
        using var boxes = new Boxes();
        using var form = new UsersRecordForm(user);
        ShowNew(form);
        form.Controls.Find("PasswordEdit", true).Single().Controls.OfType<TextBox>().Single().Text = "Secret-1";
        Task Step(string name, params object?[] args) => (Task)typeof(UsersRecordForm).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(form, args)!;

        // As the form's save button: validated, saved and read back (the password comes back empty) in one transaction,
        // here rolled back, as the login is a server role that a next run makes again.
        UiThread.Run(async () =>
        {
            await using var connection = new SqlConnection(database.ConnectionString);
            await connection.OpenAsync();
            var transaction = await connection.BeginTransactionAsync();
            typeof(UsersRecordForm).GetMethod("ValidateRecord", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(form, null);
            await Step("SaveRecordAsync", transaction);
            await Step("ReadRecordAsync", transaction);
            Assert.True(user.Id > 0);
            await transaction.RollbackAsync();
        });
        Assert.Empty(boxes.Shown);
    }
}
