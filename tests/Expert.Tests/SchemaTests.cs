/*
 * Builds one shared test database and checks the program's schema, migrations, report query and
 * user logins against it. The SchemaDatabase constructor drops any earlier database and role, runs
 * the setup script, points the program's static settings and current user at the new database
 * through reflection, fills the row-policy cache, and seeds a customer, laboratory, address and
 * one gauge with its range, states, check, contract and owner. DatabaseCollection hands that one
 * instance to every class in the "Database" collection. Those classes run one after another, so
 * the global settings set here hold for all of them. SchemaTests reads the seeded ids and
 * connection string but changes neither.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Reflection;
using Dapper;
using Expert;
using Expert.Controls.QueryReport.Attributes;
using Expert.Reports.QueryReports.EquipmentForms;
using Expert.Services;
using ExpertModels;
using ExpertModels.Attributes;
using Microsoft.Data.SqlClient;
using Xunit;

namespace Expert.Tests;

/// <summary>
/// A database made by the SQL Server stand-in's setup (stubs/SqlServer/setup.sh) from the program's
/// embedded migration scripts, on an empty database, plus one gauge with its registers. Named as
/// .ci/run and setup.sh name it (EXPERT_DB_NAME, EXPERT_DB_LOGIN, EXPERT_DB_PASSWORD); the program
/// reaches it through its own settings, as entered in its settings and login windows.
/// </summary>
public sealed class SchemaDatabase
{
    /// <summary>
    /// Env falls back to the default when the variable is unset or empty. So with no variables set,
    /// Name is "expert_tests" and UserLogin is "expert_tests_user".
    /// </summary>
    public static readonly string Name = Env("EXPERT_DB_NAME", "expert_tests"), UserLogin = Name + "_user";
    public static readonly string Login = Env("EXPERT_DB_LOGIN", "admin"), Password = Env("EXPERT_DB_PASSWORD", "Expert-2025");
    /// <summary>
    /// Built from the same statics the constructor copies into the program's settings, so raw test
    /// queries and the program's services reach the same database.
    /// </summary>
    public readonly string ConnectionString = $"Server=127.0.0.1,5432;Database={Name};User Id={Login};password={Password}";
    /// <summary>
    /// Each id is read back with select max(Id) right after its insert. The tests use these as
    /// foreign keys for their own rows.
    /// </summary>
    public readonly int CustomerId, LaboratoryId, AddressId, GaugeId;

    private static string Env(string name, string value) => Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : value;

    public SchemaDatabase()
    {
        // Walks up from the test output folder until it reaches the folder holding the setup
        // script. TrimEnd('/') is needed because GetDirectoryName of a path with a trailing slash
        // returns that same folder. If no folder holds the script, root becomes null at the
        // filesystem root and Path.Combine throws.
        var root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "stubs/SqlServer/setup.sh")))
            root = Path.GetDirectoryName(root.TrimEnd('/'))!;
        // Drops the role as well as the database, because
        // UsersCrudService_CreatesAUserWhoseLoginConnects creates that server login and a rerun
        // would otherwise find it already there.
        Run("runuser", $"-u postgres -- psql -X -q -c \"drop database if exists {Name} with (force)\" -c \"drop role if exists {UserLogin}\"", root);
        Run("bash", "stubs/SqlServer/setup.sh", root);

        // Program and its LocalSettings and CurrentUser fields are not public, so they are reached
        // through reflection.
        const BindingFlags @static = BindingFlags.NonPublic | BindingFlags.Static;
        var settings = (LocalSettings)Program.GetField("LocalSettings", @static)!.GetValue(null)!;
        (settings.Host, settings.Port, settings.Name, settings.Login, settings.Password) = ("127.0.0.1", 5432, Name, Login, Password);
        // A manager: the administrator alone may only read through the services.
        Program.GetField("CurrentUser", @static)!.SetValue(null, new UserModel { Login = Login, Type = UserType.Руководитель, ShowAlerts = true, Roles = [UserType.Руководитель], Rights = [], Laboratories = [] });
        // BaseCrudService takes the row policies from the first loaded assembly named Expert*, in
        // a test run this one: the program's policies go into its cache as it would find them.
        var policies = Program.Assembly.GetTypes().Where(t => t.Namespace == "Expert.Policies").ToList();
        // For each model with a PolicyAttribute, the first Expert.Policies type whose name starts
        // with the attribute's Name is closed over the model and cached through the static Set
        // method.
        var cache = Program.Assembly.GetType("Expert.Policies.PoliciesCache")!.GetMethod("Set")!;
        foreach (var model in typeof(BaseModel).Assembly.GetTypes())
            if (model.GetCustomAttribute<PolicyAttribute>()?.Name is { } policy && policies.FirstOrDefault(t => t.Name.StartsWith(policy)) is { } type)
                cache.Invoke(null, [model, Activator.CreateInstance(type.MakeGenericType(model))]);

        using var db = new SqlConnection(ConnectionString);
        CustomerId = db.ExecuteScalar<int>("insert into customers (Name, BossBasis) values (N'ООО Ромашка', N'Устава'); select max(Id) from customers");
        LaboratoryId = db.ExecuteScalar<int>("insert into laboratories (Name, CustomerId) values (N'Лаборатория', @CustomerId); select max(Id) from laboratories", new { CustomerId });
        AddressId = db.ExecuteScalar<int>("insert into laboratories_address (LaboratoryId, Name, Address1) values (@LaboratoryId, N'Основной', N'г. Москва'); select max(Id) from laboratories_address", new { LaboratoryId });
        var gaugeTypeId = db.ExecuteScalar<int>("insert into gauge_types (Name, GaugeType, ControlType) values (N'Манометр', 0, 0); select max(Id) from gauge_types");
        db.Execute("insert into gauge_ranges (GaugeTypeId, ParameterName, RangeText, MeasureUnit, ErrorLimit, Sort) values (@gaugeTypeId, N'Давление', N'0-10', N'МПа', N'±1%', 1)", new { gaugeTypeId });
        GaugeId = db.ExecuteScalar<int>("insert into gauges (GaugeTypeId, Tag, InvNo, LaboratoryAddressId, HasChecks) values (@gaugeTypeId, N'М1', N'001', @AddressId, 1); select max(Id) from gauges", new { gaugeTypeId, AddressId });
        // Inserts one state row for each state kind marked IsOperational, all dated 2024-01-10.
        // That date is the CommissionedOn the report test expects.
        db.Execute("insert into gauge_states (GaugeId, Period, StateKindId, LaboratoryAddressId) select @GaugeId, @period, Id, @AddressId from gauge_state_kinds where IsOperational = 1",
            new { GaugeId, period = new DateTime(2024, 1, 10), AddressId });
        // The check starts 2024-02-01 and expires 20 days after today. So it is in force on
        // today's date but not on 2024-01-20.
        db.Execute("insert into gauges_checks (GaugeId, Document, Start, Expired, Delimeter, Format, IsSuitable) values (@GaugeId, N'С-1', @start, @expired, 0, 0, 1)",
            new { GaugeId, start = new DateTime(2024, 2, 1), expired = DateTime.Today.AddDays(20) });
        // The contract kind and ownership type are picked by name, so those rows must come from
        // the migration scripts.
        var contractId = db.ExecuteScalar<int>("insert into contracts (ContractKindId, No, Dated) select Id, N'7', @dated from contract_kinds where Name = N'Договор купли-продажи'; select max(Id) from contracts", new { dated = new DateTime(2024, 2, 1) });
        db.Execute("insert into gauge_owners (GaugeId, Period, OwnerId, OwnershipTypeId, IsTemporary, ContractId) select @GaugeId, @period, @CustomerId, Id, 0, @contractId from ownership_types where Name = N'Собственность'",
            new { GaugeId, period = new DateTime(2024, 1, 10), CustomerId, contractId });
    }

    /// <summary>The program's (internal) Program class.</summary>
    public static readonly Type Program = typeof(LocalSettings).Assembly.GetType("Expert.Program")!;

    private static void Run(string file, string args, string dir)
    {
        // Both output pipes are redirected so a failure message can carry them.
        var start = new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        start.EnvironmentVariables["EXPERT_DB_NAME"] = Name;
        using var p = Process.Start(start)!;
        // stdout is drained asynchronously while stderr is read to the end, so the child cannot
        // block on a full pipe. A nonzero exit code throws with both outputs.
        var output = p.StandardOutput.ReadToEndAsync();
        var error = p.StandardError.ReadToEnd();
        p.WaitForExit();
        if (p.ExitCode != 0) throw new Exception($"{file} {args}: {output.Result}\n{error}");
    }
}

/// <summary>The tests that use the database run one after another (the program's settings are global).</summary>
[CollectionDefinition("Database")]
public class DatabaseCollection : ICollectionFixture<SchemaDatabase>;

[Collection("Database")]
public class SchemaTests(SchemaDatabase database)
{
    [Fact]
    public void Setup_AppliesEveryEmbeddedScript_AsTheProgramsUpgradeSeesThem()
    {
        // Migration resources are named Expert.Migrations._ plus the script path with dots for
        // slashes. For example, journal entry "20261213/005_user_procedures.sql" matches a name
        // ending "._20261213.005_user_procedures.sql".
        var embedded = typeof(AppVersion).Assembly.GetManifestResourceNames()
            .Where(n => n.StartsWith("Expert.Migrations._") && n.EndsWith(".sql")).ToList();
        using var db = new SqlConnection(database.ConnectionString);
        var journal = db.Query<string>("select ScriptName from dbo.schemaversions").ToList();
        Assert.NotEmpty(embedded);
        // Equal counts plus every resource having a journal entry makes the match one-to-one,
        // unless names repeat.
        Assert.Equal(embedded.Count, journal.Count);
        Assert.All(embedded, n => Assert.Contains(journal, j => n.EndsWith("._" + j.Replace('/', '.'))));

        // The program's own upgrade (at an administrator's login) finds nothing to do, and applies a
        // script missing from the journal once.
        var migrator = new DbUpMigrator();
        Assert.False(migrator.IsUpgradeRequired());
        const string script = "20261213/005_user_procedures.sql";
        // Removing one journal row makes the upgrade see that script as new. The count of 1
        // afterwards shows it ran and was logged once, over objects it had already made.
        db.Execute("delete from dbo.schemaversions where ScriptName = @script", new { script });
        Assert.True(migrator.IsUpgradeRequired());
        migrator.Upgrade();
        Assert.False(migrator.IsUpgradeRequired());
        Assert.Equal(1, db.ExecuteScalar<int>("select count(*) from dbo.schemaversions where ScriptName = @script", new { script }));
    }

    [Fact]
    public void EveryModel_ReadsFromItsViewAndTable()
    {
        // As BaseCrudService reads (select * from the view the model names, or <table>_vw) and
        // Dommel reads (select * from the table) before an update or delete.
        var failures = new List<string>();
        using var db = new SqlConnection(database.ConnectionString);
        // Takes every concrete BaseModel subclass from the models assembly.
        foreach (var type in typeof(BaseModel).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(BaseModel)) && !t.IsAbstract))
        {
            var table = type.GetCustomAttribute<TableAttribute>()?.Name;
            var view = type.GetCustomAttribute<UseViewAttribute>();
            var sources = new List<string>();
            // With UseView and no ViewName, both <table>_vw and the table are read: for table
            // "gauges", that is "gauges_vw" then "gauges". A ViewName reads only that view. A
            // model with no attributes reads only its table, and one with neither attribute reads
            // nothing.
            if (view is { UseView: true }) sources.Add(view.ViewName ?? table + "_vw");
            if (table != null && view?.ViewName == null) sources.Add(table);
            // Failures are collected rather than thrown, so one run lists every model that does
            // not map.
            foreach (var source in sources)
                try { db.Query(type, $"select * from {source}").ToList(); }
                catch (Exception e) { failures.Add($"{type.Name} {source}: {e.Message}"); }
        }
        Assert.Empty(failures);
        // Checks the view's derived columns on the one seeded check: the gauge type with its tag
        // in parentheses, and the laboratory's name.
        Assert.Single(db.Query<GaugesCheckModelRow>("select GaugeName, LaboratoryName from gauges_checks_vw"),
            r => r.GaugeName == "Манометр (М1)" && r.LaboratoryName == "Лаборатория");
    }

    private sealed class GaugesCheckModelRow
    {
        public string GaugeName { get; set; } = "";
        public string LaboratoryName { get; set; } = "";
    }

    [Fact]
    public void Functions_AnswerForTheGaugeOnADate()
    {
        // As the equipment forms report reads its rows (MetrologyPrintReportForm.ReadAsync).
        var query = typeof(EquipmentFormsReportModel).GetCustomAttribute<ReportSqlQueryAttribute>()!.Value;
        // Opens a fresh connection on each call. Single requires exactly one report row for the
        // seeded address on that date.
        EquipmentFormsReportModel Row(DateTime dated)
        {
            using var db = new SqlConnection(database.ConnectionString);
            return db.Query<EquipmentFormsReportModel>(query, new EquipmentFormsReportParametersModel { Kind = EquipmentFormKind.Форма2, LaboratoryAddressId = database.AddressId, Dated = dated }).Single();
        }

        var form = Row(DateTime.Today);
        Assert.Equal("Манометр", form.TypeName);
        Assert.Equal("С-1", form.CheckDocument);
        Assert.Equal("ООО Ромашка", form.OwnerName);
        // Joins the contract kind, number and date (dd.MM.yyyy) from the rows seeded in the
        // constructor.
        Assert.Equal("Договор купли-продажи № 7 от 01.02.2024", form.ContractName);
        Assert.Equal("г. Москва", form.LaboratoryAddress);
        Assert.Equal(new DateTime(2024, 1, 10), form.CommissionedOn);
        Assert.Equal("Давление: 0-10 МПа", form.RangesText);
        // A check that started after the date is not in force on it; before its first state the gauge is not in service.
        Assert.Null(Row(new DateTime(2024, 1, 20)).CheckDocument);
        Assert.Null(Row(new DateTime(2024, 1, 9)).CommissionedOn);
    }

    [Fact]
    public async Task UsersCrudService_CreatesAUserWhoseLoginConnects()
    {
        var users = new UsersCrudService();
        var login = SchemaDatabase.UserLogin;
        void Connect(string password)
        {
            // Connects as the created login itself, so an open connection proves the server login
            // exists with that password.
            using var db = new SqlConnection($"Server=127.0.0.1,5432;Database={SchemaDatabase.Name};User Id={login};password={password}");
            db.Open();
        }
        var id = await users.InsertAsync(new UserModel { Name = "Иванов И.И.", Type = UserType.Эксперт, ShowAlerts = true, Login = login, Password = "Secret-1" });

        Connect("Secret-1");
        // LoginForm's look-up, with the login typed in another case.
        using (var db = new SqlConnection(database.ConnectionString))
            Assert.Equal(id, db.QueryFirstOrDefault<UserModel>("select * from users where Login = @Login", new { Login = login.ToUpperInvariant() })?.Id);

        var user = (await users.GetAsync(id))!;
        user.Password = "Secret-2";
        // Updating with a new Password changes the server login's password; the next Connect fails
        // unless it took.
        Assert.True(await users.UpdateAsync(user));
        Connect("Secret-2");

        // Locking makes the login refuse connections with a SqlException, and unlocking lets the
        // same password connect again.
        Assert.True(await users.LockUnlockAsync(id, true));
        Assert.True((await users.GetAsync(id))!.Locked);
        Assert.ThrowsAny<SqlException>(() => Connect("Secret-2"));
        Assert.True(await users.LockUnlockAsync(id, false));
        Connect("Secret-2");
    }
}
