/*
 * These xUnit tests drive the program's registry client and its registry and DaData forms against
 * a web service whose data matches the WebStandIn constants. FgisTests needs no database: each
 * test builds its own client and checks lookups, request JSON, the house name, the error for a
 * refused token and date formatting. WebServicesTests shares one laboratory through the static
 * _lab cache, which Lab fills on first use by inserting rows, running the sync form's SyncAsync
 * and mapping the synced rows. Claim depends on that laboratory, and Draft and Protocol take a
 * claim id. Every private form step is reached by reflection on a form built through Made, and the
 * Api getter puts the token-holding client into the program's static field before each use.
 */
using FgisLibV2;
using FgisLibV2.Models;
using FgisLibV2.Models.Bi;
using FgisLibV2.Models.Protocol;
using FgisLibV2.Models.Request;
using FgisLibV2.Models.Request.Address;
using FgisLibV2.Utils;
using System.Reflection;
using Dapper;
using Expert.Forms.Fgis;
using Expert.Models;
using Expert.Services;
using ExpertModels;
using ExpertModels.Fgis;
using ExpertModels.Laboratory;
using ExpertModels.Parameters;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using Xunit;

namespace Expert.Tests;

/// <summary>
/// These tests touch no database, so each one builds its own client and depends only on the web
/// service and the shipped data file.
/// </summary>
public class FgisTests
{
    [Fact]
    public async Task ConsumerTypes_ComeFromTheShippedDataFile()
    {
        // As FgisBiApi.MakeConsumerTypeAsync asks: NsiApiCached over NsiApi, reading
        // FgisLocalData/CustomerTypes.json beside the program (here the tests).
        var api = new FgisApiCached(new FgisApi("fgis.fsa.gov.ru", null), 60d, 50000L);
        // Every key of ConsumerTypesDic must resolve to a type whose Id equals the mapped value
        // and whose name is not blank, so a data file that lacks any listed type fails this loop.
        foreach (var pair in FgisConstants.ConsumerTypesDic)
        {
            var type = await api.Nsi.GetConsumerTypeAsync(pair.Key);
            Assert.Equal(pair.Value, type.Id);
            Assert.False(string.IsNullOrWhiteSpace(type.Name));
        }
        // One name is compared word for word, beyond the non-blank check in the loop.
        Assert.Equal("Индивидуальный предприниматель", (await api.Nsi.GetConsumerTypeAsync(ConsumerBiType.ИП)).Name);
    }

    [Fact]
    public void ObjectTypeRequest_SerializesAsTheRegistryExpects()
    {
        // Built as FgisBiApi.MakeObjectTypeAsync builds it and serialized as CommonApi posts it.
        var request = new ObjectTypeRequestModel
        {
            Limit = 1,
            Attrs =
            {
                new NsiAttrModel
                {
                    // The attribute name is read from ObjectTypeModel's JSON mapping of Id, so
                    // renaming that mapping changes the request and this test follows it.
                    Name = nameof(ObjectTypeModel.Id).GetJsonProperty(typeof(ObjectTypeModel)),
                    Operation = NsiOperation.Equal,
                    Value = 1
                }
            }
        };
        // The comparison is exact, so any change to the serializer's property order or to the
        // model's defaults fails it. Those defaults are offset 0, a preset isUsedForTestReport
        // attribute ahead of the added one, and a columns entry with an empty search.
        Assert.Equal(
            "{\"offset\":0,\"limit\":1,\"attrs\":[{\"name\":\"isUsedForTestReport\",\"operation\":\"=\",\"value\":1}," +
            "{\"name\":\"id\",\"operation\":\"=\",\"value\":1}],\"columns\":[{\"names\":[\"name\"],\"search\":\"\"}]}",
            JsonConvert.SerializeObject(request));
    }

    [Fact]
    public async Task FiasHouse_KeepsTheHousesFullName()
    {
        // As FgisBiApi asks for the house of an address on the street that holds it.
        var request = new FiasHouseRequestModel(new List<string> { "9ac2dbd2-7b23-4b8f-9d0b-6c2f1d6a5e11" }) { Limit = 1 };
        // Single fails if the service returns no house or more than one, even though Limit is 1.
        // ToFiasHouse must carry the full name through unchanged.
        var houses = await new FgisApi("fgis.fsa.gov.ru", null) { Token = WebStandIn.Token }.Addresses.FiasHouseAsync(request);
        Assert.Equal("дом 5, строение 1", houses.Items.Single().ToFiasHouse().Name);
    }

    [Fact]
    public async Task RefusedToken_StopsTheJobWithTheProgramsMessage()
    {
        // As MainForm's token function answers with the text pasted in TokenForm.
        var api = new FgisBiApi("fgis.fsa.gov.ru", a => { a.Token = "not-a-token"; return Task.CompletedTask; });
        // The refusal must reach the caller as an FgisException, and its message is checked
        // exactly.
        var error = await Assert.ThrowsAsync<FgisException>(() => api.SendProtocolAsync(WebStandIn.RegNumber, 1));
        Assert.Equal("Переданный токен не действителен", error.Message);
    }

    [Fact]
    public void ProtocolDates_AreWrittenInTheRegistryFormat()
    {
        // Trunc drops the time of day, so 14:30 on 6 May becomes midnight. The nullable overload
        // does the same to the start date.
        var requisites = new RequisitesModel
        {
            ProtocolDate = new DateTime(2024, 5, 6, 14, 30, 0).Trunc(),
            ResearchStartDate = ((DateTime?)new DateTime(2024, 5, 3, 9, 0, 0)).Trunc(),
            ResearchEndDate = null
        };
        var json = JsonConvert.SerializeObject(requisites);
        // Dates serialize with milliseconds and a Z suffix.
        Assert.Contains("\"protocolDate\":\"2024-05-06T00:00:00.000Z\"", json);
        Assert.Contains("\"researchStartDate\":\"2024-05-03T00:00:00.000Z\"", json);
        // A null end date is written as an explicit null rather than left out.
        Assert.Contains("\"researchEndDate\":null", json);
    }
}

/// <summary>
/// The registry's and DaData's jobs against the web stand-in (stubs/WebServices, started by .ci/run),
/// run as the program's forms run them. A laboratory of its own (the stand-in's reg number) is
/// synchronised once through Синхронизация and mapped as a user maps it; each claim has its scan PDF
/// in the laboratory's scan folder.
/// </summary>
[Collection("Database")]
public class WebServicesTests(SchemaDatabase database)
{
    private const BindingFlags Instance = BindingFlags.Instance | BindingFlags.NonPublic;
    /// <summary>
    /// The folder name includes the database name, so runs against different schema databases keep
    /// their scan PDFs apart.
    /// </summary>
    private static readonly string Scans = Path.Combine(Path.GetTempPath(), "expert-scans-" + SchemaDatabase.Name);
    /// <summary>
    /// The cache is static because xUnit builds a new instance for each test. It stays null until
    /// Lab has finished.
    /// </summary>
    private static (int Lab, int Header, int Brand, int Model, int Frame, int Checklist)? _lab;

    /// <summary>
    /// The table and column names are placed into the SQL text and the values go in as parameters.
    /// The returned id is max(Id), which is only the new row's id while nothing else inserts into
    /// that table.
    /// </summary>
    private static int Add(SqlConnection db, string table, string columns, string values, object? args = null) =>
        db.ExecuteScalar<int>($"insert into {table} ({columns}) values ({values}); select max(Id) from {table}", args);

    /// <summary>
    /// A form made on a test thread. Making a control installs WinForms' context, whose posts go to the
    /// thread of the first form made in the run: its handlers' awaits come back through the test's instead.
    /// </summary>
    private static T Made<T>(Func<T> make)
    {
        var context = SynchronizationContext.Current;
        var form = make();
        // Restoring the earlier context, which may be null, keeps the test's later awaits from
        // being posted to the thread of the first form made in the run.
        SynchronizationContext.SetSynchronizationContext(context);
        return form;
    }

    /// <summary>
    /// The laboratory, made once: settings, a gauge, a committed checklist and conditions, a staff plan
    /// with one expert signer; Синхронизация with a stored token (as after a TokenForm); then the
    /// user's mappings of address, equipment, employee, function, norm documents and one measure.
    /// </summary>
    private async Task<(int Lab, int Header, int Brand, int Model, int Frame, int Checklist)> Lab()
    {
        _ = Api; // the program's client is this one, holding the token (a MainForm may have made another)
        // Lab runs its setup at most once. If it throws partway, _lab stays null and the next call
        // inserts a second set of rows.
        if (_lab is { } lab)
            return lab;
        using var db = new SqlConnection(database.ConnectionString);
        var today = DateTime.Today;
        Directory.CreateDirectory(Scans);
        // LicenseNo holds the same registration number that GetApiCached is keyed by below.
        var id = Add(db, "laboratories", "Name, CustomerId, LicenseNo", "N'Лаборатория ФГИС', @CustomerId, @RegNumber", new { database.CustomerId, WebStandIn.RegNumber });
        var address = Add(db, "laboratories_address", "LaboratoryId, Name, Address1", "@id, N'Испытания', N'г. Москва'", new { id });
        // PathToScanProtocols points at Scans, the folder where Claim writes each claim's PDF.
        Add(db, "fgis_laboratory_settings", "LaboratoryId, FgisPhone, PathToScanProtocols, UsePi, UsePte, SendProtocolDelay", "@id, N'+79990000000', @Scans, 1, 0, 0", new { id, Scans });
        // The gauge takes the highest gauge type id, so the schema database must already hold at
        // least one gauge type.
        var gauge = Add(db, "gauges", "GaugeTypeId, Tag, InvNo, LaboratoryAddressId, HasChecks", "(select max(Id) from gauge_types), N'Ш1', N'002', @address, 0", new { address });
        // This inserts one state row for today for each operational state kind.
        db.Execute("insert into gauge_states (GaugeId, Period, StateKindId, LaboratoryAddressId) select @gauge, @today, Id, @address from gauge_state_kinds where IsOperational = 1", new { gauge, today, address });
        var header = Add(db, "gl_headers", "SourceName, SourceId", "N'doc', 0");
        var brand = Add(db, "vehicle_brands", "Name", "N'КАМАЗ'");
        var model = Add(db, "vehicle_models", "BrandId, Name", "@brand, N'6520'", new { brand });
        // The category and engine rows are inserted while the argument object is built, so their
        // ids go straight into the frame row.
        var frame = Add(db, "vehicle_frames", "Name, ModelId, CategoryId, EngineId", "N'Самосвал', @model, @category, @engine", new
        {
            model, category = Add(db, "vehicle_categories", "Code, Name", "N'N3', N'Грузовые'"), engine = Add(db, "vehicle_engines", "BrandId, Name", "@brand, N'740'", new { brand })
        });
        var config = Add(db, "vehicle_configs", "FrameId, ConfigTypeId, Name", "@frame, @type, N'Базовое'", new { frame, type = Add(db, "vehicle_config_types", "Name", "N'Основное'") });
        // The checklist's VIN and vehicle ids are the same ones Claim gives each claim.
        var checklist = Add(db, "doc_checklists", "HeaderId, LaboratoryAddressId, Dated, Vin, BrandId, ModelId, FrameId, ConfigId",
            "@header, @address, @today, N'XTC65200000000001', @brand, @model, @frame, @config", new { header, address, today, brand, model, frame, config });
        Add(db, "doc_conditions", "HeaderId, LaboratoryAddressId, Dated", "@header, @address, @today", new { header, address, today });
        var staff = Add(db, "staff", "LaboratoryId, NameFull, NameShort", "@id, N'Иванов Иван Иванович', N'И.И. Иванов'", new { id });
        Add(db, "staff_plan", "StaffType, PositionId, StaffId, Start, Sort", "@expert, @position, @staff, @today, 1",
            new { expert = StaffPlanType.Эксперт, position = Add(db, "staff_positions", "Name", "N'Эксперт'"), staff, today });
        // ExpertCnt is 1, matching the single expert row in the staff plan above.
        Add(db, "laboratory_signers_count", "LaboratoryId, BossCnt, ExpertCnt, Trainee, Agent, Other, DateBegin", "@id, 0, 1, 0, 0, 0, @today", new { id, today });

        using (var boxes = new Boxes())
        {
            using var form = Made(() => new FgisSyncForm());
            // The form's client comes from the same cache keyed by registration number. Setting
            // its token directly avoids the token prompt.
            var api = Api.GetApiCached(WebStandIn.RegNumber).Api;
            api.Token = WebStandIn.Token;
            // (A token that the stand-in refuses would open TokenForm.)
            Assert.True(await api.Actual.GetAsync(), "the web stand-in is not reachable or refuses the token");
            // Invoke returns an object, so the result is cast to Task and awaited. Shown must
            // still be empty after the sync.
            await (Task)typeof(FgisSyncForm).GetMethod("SyncAsync", Instance)!.Invoke(form, null)!;
            Assert.Empty(boxes.Shown);
        }

        // One argument object supplies the parameters for every mapping statement below.
        var args = new { id, address, gauge, staff, expert = StaffPlanType.Эксперт, today, WebStandIn.ObjectNormDoc, WebStandIn.MethodNormDoc, WebStandIn.Methodik };
        // These mappings run after the sync because they update or select rows that only the sync
        // creates. Where min(Id) is used, the first synced row is picked.
        db.Execute("update fgis_address set LaboratoryAddressId = @address, UsePi = 1 where LaboratoryId = @id", args);
        db.Execute("update fgis_equipments set GaugeId = @gauge where Id = (select min(Id) from fgis_equipments where LaboratoryId = @id)", args);
        db.Execute("update fgis_employee_roles set StaffId = @staff, StaffType = @expert where Id = (select min(r.Id) from fgis_employee_roles r join fgis_employees e on e.Id = r.FgisEmployeeId where e.LaboratoryId = @id)", args);
        db.Execute("insert into map_staff_type_fgis_functions (StaffType, FgisEmployeeFunctionId) select @expert, min(Id) from fgis_employee_functions", args);
        db.Execute("insert into map_norm_docs (LaboratoryId, FgisNormDocId) select @id, Id from fgis_norm_docs where FgisId = @ObjectNormDoc", args);
        // This inserts one measure mapping for protocol type 0, linking the method norm document
        // and the methodik through their registry ids.
        db.Execute(@"insert into map_measures (LaboratoryAddressId, ProtocolType, FgisMeasureId, HasCustomMeasure, Value, FgisUnitId, HasCustomMark, FgisNormDocId, HasCustomNormDoc, FgisMethodikId, HasCustomMethodik, StartDate)
            select @address, 0, (select min(Id) from fgis_measures), 0, N'1', (select min(Id) from fgis_units), 0, (select Id from fgis_norm_docs where FgisId = @MethodNormDoc), 0,
                   (select Id from fgis_testing_methods where FgisId = @Methodik), 0, @today", args);
        // The cache is set only after every step has succeeded.
        _lab = (id, header, brand, model, frame, checklist);
        return _lab.Value;
    }

    /// <summary>The program's registry client, as MainForm makes it; the token asked for is the stand-in's (as pasted in TokenForm).</summary>
    private static readonly FgisBiApi BiApi = new("fgis.fsa.gov.ru", a => { a.Token = WebStandIn.Token; return Task.CompletedTask; });

    /// <summary>
    /// Every read writes BiApi back into the program's static FgisBiApi field, because a form may
    /// have replaced it since the last read.
    /// </summary>
    private static FgisBiApi Api
    {
        get
        {
            SchemaDatabase.Program.GetField("FgisBiApi", BindingFlags.Static | BindingFlags.NonPublic)!.SetValue(null, BiApi);
            return BiApi;
        }
    }

    /// <summary>A committed claim of a company on the laboratory's checklist, with its scan "ПИ 0000n.pdf".</summary>
    private async Task<FgisDocClaimModel> Claim(int no)
    {
        // The laboratory must exist first, because the claim takes its header, checklist and
        // vehicle ids.
        var lab = await Lab();
        // The scan name pads the number to five digits, so claim 1 reads "ПИ 00001.pdf". Each test
        // uses its own number, so each gets its own file.
        File.WriteAllText(Path.Combine(Scans, $"ПИ {no:00000}.pdf"), "%PDF-1.4\n1 0 obj<</Type/Catalog>>endobj\ntrailer<</Root 1 0 R>>\n%%EOF\n");
        using var db = new SqlConnection(database.ConnectionString);
        // The claim is marked checked, is of the legal-entity type and carries the checklist's VIN
        // and vehicle ids.
        var claim = Add(db, "doc_claims", "HeaderId, LaboratoryId, No, Dated, ClaimType, Checked, Client, Ogrn, BrandId, ModelId, FrameId, Vin, ReleaseYear, CheckListId",
            "@Header, @Lab, @no, @today, @type, 1, N'ООО Ромашка', @Ogrn, @Brand, @Model, @Frame, N'XTC65200000000001', 2024, @Checklist",
            new { lab.Header, lab.Lab, no, today = DateTime.Today, type = ClaimType.ЗаявкаЮридическогоЛица, WebStandIn.Ogrn, lab.Brand, lab.Model, lab.Frame, lab.Checklist });
        // Single fails unless the service returns exactly the one claim asked for.
        return (await new DocClaimsService().GetFgisDocClaimsAsync([claim])).Single();
    }

    /// <summary>Черновик / Черновик и отправка: the list form's step for one claim, as its process form runs it.</summary>
    private static async Task<ProcessItemModel> Draft(FgisDocClaimModel claim, ToDoActionEnum action)
    {
        // The form is built through Made so that the step's awaits are not posted to another
        // form's thread.
        using var form = Made(() => new FgisDraftProtocolsListForm());
        // A local function of the button's handler, kept in its closure beside the form.
        var step = typeof(FgisDraftProtocolsListForm).GetNestedTypes(BindingFlags.NonPublic).SelectMany(t => t.GetMethods(Instance))
            .Single(m => m.Name.StartsWith("<SendBtnOnItemClick>g__ToDoAction"));
        var closure = Activator.CreateInstance(step.DeclaringType!)!;
        // A fresh closure object gets its reference to this form, so the step works against the
        // form made here.
        step.DeclaringType!.GetField("<>4__this")!.SetValue(closure, form);
        var result = new ProcessItemModel();
        // The arguments are the claim paired with its action, default process parameters and the
        // result object, which the step fills in.
        await (Task)step.Invoke(closure, [new KeyValuePair<FgisDocClaimModel, ToDoActionEnum>(claim, action), new ProcessFormParametersModel(), result])!;
        return result;
    }

    /// <summary>
    /// QuerySingle throws unless the claim has exactly one protocol row.
    /// </summary>
    private FgisProtocolModel Protocol(int claimId)
    {
        using var db = new SqlConnection(database.ConnectionString);
        return db.QuerySingle<FgisProtocolModel>("select * from fgis_protocols where DocClaimId = @claimId", new { claimId });
    }

    [Fact]
    public async Task Sync_FillsTheLaboratorysRegistryTables()
    {
        var lab = (await Lab()).Lab;
        using var db = new SqlConnection(database.ConnectionString);
        int Count(string table) => db.ExecuteScalar<int>($"select count(*) from {table} where LaboratoryId = @lab", new { lab });
        // These counts are those of the service's data for this laboratory: two addresses and
        // three pieces of equipment.
        Assert.Equal((2, 3), (Count("fgis_address"), Count("fgis_equipments")));
        Assert.Contains("Иванов Иван Иванович", db.Query<string>("select Name from fgis_employees where LaboratoryId = @lab", new { lab }));
        Assert.Contains("Подписание протоколов испытаний", db.Query<string>("select r.Name from fgis_employee_roles r join fgis_employees e on e.Id = r.FgisEmployeeId where e.LaboratoryId = @lab", new { lab }));
        // This table is not filtered by laboratory, so the count covers every synced measure.
        Assert.Equal(5, db.ExecuteScalar<int>("select count(*) from fgis_measures"));
        // The whole tree of test conditions, each with its path from the root.
        var paths = db.Query<string>("select Path from fgis_test_conditions").ToList();
        // The expected count of 11 is every node of the condition tree, not only its leaves.
        Assert.Equal(11, paths.Count);
        Assert.Contains("Климатические факторы / Температура среды / Повышенная рабочая температура среды", paths);
    }

    [Fact]
    public async Task Sync_KeepsWhetherANormDocIsAMethod()
    {
        await Lab();
        using var db = new SqlConnection(database.ConnectionString);
        // Reading bool? means a norm document missing from the table gives null, which fails the
        // comparison instead of reading as false.
        bool? IsMethod(int fgisId) => db.ExecuteScalar<bool?>("select IsMethod from fgis_norm_docs where FgisId = @fgisId", new { fgisId });
        Assert.Equal(((bool?)true, (bool?)false), (IsMethod(WebStandIn.MethodNormDoc), IsMethod(WebStandIn.ObjectNormDoc)));
    }

    [Fact]
    public async Task DraftAndSend_FromAClaim_StoresTheRegistrysProtocolAndSendDate()
    {
        var claim = await Claim(1);
        var result = await Draft(claim, ToDoActionEnum.ВыгрузитьИОтправитьВоФгис);
        // ErrorMessage becomes the failure text, so a failed send shows the program's own message.
        Assert.True(result.Result == ProcessItemResult.Успешно, result.ErrorMessage);
        var protocol = Protocol(claim.Id);
        // A positive FgisId shows that the id returned by the registry was stored on the protocol.
        Assert.True(protocol.FgisId > 0);
        Assert.NotNull(protocol.SendDate);
    }

    [Fact]
    public async Task SendExisting_FromTheProtocolsList_SetsTheSendDate()
    {
        var claim = await Claim(2);
        // ВыгрузитьВоФгис only drafts the protocol, which leaves it to be sent from the protocols
        // list.
        Assert.True((await Draft(claim, ToDoActionEnum.ВыгрузитьВоФгис)).Result == ProcessItemResult.Успешно);
        var protocol = Protocol(claim.Id);
        // A null SendDate here shows the draft step did not send the protocol.
        Assert.Null(protocol.SendDate);

        using var form = Made(() => new FgisProtocolListForm());
        var result = new ProcessItemModel();
        await (Task)typeof(FgisProtocolListForm).GetMethod("ToDoAction", Instance)!.Invoke(form,
            [new KeyValuePair<FgisProtocolModel, ToDoActionEnum>(protocol, ToDoActionEnum.ОтправитьВоФгис), new ProcessFormParametersModel(), result])!;
        Assert.True(result.Result == ProcessItemResult.Успешно, result.ErrorMessage);
        // The protocol is read again, so the send date must have been written to the database.
        Assert.NotNull(Protocol(claim.Id).SendDate);
    }

    [Fact]
    public async Task DaData_FillsTheCustomerAndItsBank()
    {
        using (var db = new SqlConnection(database.ConnectionString))
            db.Execute("update sys_options set DadataKey = @DadataKey where Id = 1", new { WebStandIn.DadataKey });
        // Single requires exactly one match for the INN, and likewise for the BIC below.
        var party = (await DaDataService.GetCustomersAsync(WebStandIn.PartyInn)).Single();
        Assert.Equal((WebStandIn.PartyInn, WebStandIn.PartyName), (party.Inn, party.Name));
        var bank = (await DaDataService.GetBanksAsync(WebStandIn.Bic)).Single();
        Assert.Equal((WebStandIn.Bic, WebStandIn.BankName), (bank.Bik, bank.Name));
    }
}

/// <summary>Values of the web stand-in's data file (stubs/WebServices/data.json) that a user enters.</summary>
internal static class WebStandIn
{
    /// <summary>
    /// These values must equal those in the service's data file. The laboratory row, the token set
    /// on the client and the claim's OGRN all come from here.
    /// </summary>
    public const string RegNumber = "RA.RU.21ES01", Token = "fgis-token-3f6a1c9e2b7d4058", Ogrn = "1027700123450";
    // Norm documents: of the object (a requirement), of the method; a methodik (TESTING_METHODS).
    public const int ObjectNormDoc = 303, MethodNormDoc = 301, Methodik = 401;
    /// <summary>
    /// The key is written into sys_options by the DaData test. The INN and BIC are the queries, and
    /// the two names are the expected answers.
    /// </summary>
    public const string DadataKey = "dadata-key-7c41e0b2d8f94a15", PartyInn = "7709045124", PartyName = "ООО \"МЯСОКОМБИНАТ ЗАРЯ\"",
        Bic = "044525987", BankName = "АО \"БАНК ЭКСПЕРТ\"";
}
