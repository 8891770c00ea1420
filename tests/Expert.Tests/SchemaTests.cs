using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using Dapper;
using Expert;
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
    public static readonly string Name = Env("EXPERT_DB_NAME", "expert_tests"), UserLogin = Name + "_user";
    public static readonly string Login = Env("EXPERT_DB_LOGIN", "admin"), Password = Env("EXPERT_DB_PASSWORD", "Expert-2025");
    public readonly string ConnectionString = $"Server=127.0.0.1,5432;Database={Name};User Id={Login};password={Password}";
    public readonly int CustomerId, LaboratoryId, AddressId, GaugeTypeId, GaugeId, StateId;

    private static string Env(string name, string value) => Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : value;

    public SchemaDatabase()
    {
        var root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "stubs/SqlServer/setup.sh")))
            root = Path.GetDirectoryName(root.TrimEnd('/'))!;
        Run("runuser", $"-u postgres -- psql -X -q -c \"drop database if exists {Name} with (force)\" -c \"drop role if exists {UserLogin}\"", root);
        Run("bash", "stubs/SqlServer/setup.sh", root);

        const BindingFlags @static = BindingFlags.NonPublic | BindingFlags.Static;
        var settings = (LocalSettings)Program.GetField("LocalSettings", @static)!.GetValue(null)!;
        (settings.Host, settings.Port, settings.Name, settings.Login, settings.Password) = ("127.0.0.1", 5432, Name, Login, Password);
        // A manager: the administrator alone may only read through the services.
        Program.GetField("CurrentUser", @static)!.SetValue(null, new UserModel { Login = Login, Type = UserType.Руководитель, Roles = [UserType.Руководитель], Rights = [], Laboratories = [] });

        using var db = new SqlConnection(ConnectionString);
        CustomerId = db.ExecuteScalar<int>("insert into customers (Name, BossBasis) values (N'ООО Ромашка', N'Устава'); select max(Id) from customers");
        LaboratoryId = db.ExecuteScalar<int>("insert into laboratories (Name, CustomerId) values (N'Лаборатория', @CustomerId); select max(Id) from laboratories", new { CustomerId });
        AddressId = db.ExecuteScalar<int>("insert into laboratories_address (LaboratoryId, Name, Address1) values (@LaboratoryId, N'Основной', N'г. Москва'); select max(Id) from laboratories_address", new { LaboratoryId });
        GaugeTypeId = db.ExecuteScalar<int>("insert into gauge_types (Name, GaugeType, ControlType) values (N'Манометр', 0, 0); select max(Id) from gauge_types");
        db.Execute("insert into gauge_ranges (GaugeTypeId, ParameterName, RangeText, MeasureUnit, ErrorLimit, Sort) values (@GaugeTypeId, N'Давление', N'0-10', N'МПа', N'±1%', 1)", new { GaugeTypeId });
        GaugeId = db.ExecuteScalar<int>("insert into gauges (GaugeTypeId, Tag, InvNo, LaboratoryAddressId, HasChecks) values (@GaugeTypeId, N'М1', N'001', @AddressId, 1); select max(Id) from gauges", new { GaugeTypeId, AddressId });
        StateId = db.ExecuteScalar<int>("insert into gauge_states (GaugeId, Period, StateKindId, LaboratoryAddressId) select @GaugeId, @period, Id, @AddressId from gauge_state_kinds where IsOperational = 1; select max(Id) from gauge_states",
            new { GaugeId, period = new DateTime(2024, 1, 10), AddressId });
        db.Execute("insert into gauges_checks (GaugeId, Document, Start, Expired, Delimeter, Format, IsSuitable) values (@GaugeId, N'С-1', @start, @expired, 0, 0, 1)",
            new { GaugeId, start = new DateTime(2024, 2, 1), expired = DateTime.Today.AddDays(20) });
        db.Execute("insert into gauge_owners (GaugeId, Period, OwnerId, OwnershipTypeId, IsTemporary) select @GaugeId, @period, @CustomerId, Id, 0 from ownership_types where Name = N'Собственность'",
            new { GaugeId, period = new DateTime(2024, 1, 10), CustomerId });
    }

    /// <summary>The program's (internal) Program class.</summary>
    public static readonly Type Program = typeof(LocalSettings).Assembly.GetType("Expert.Program")!;

    private static void Run(string file, string args, string dir)
    {
        var start = new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        start.EnvironmentVariables["EXPERT_DB_NAME"] = Name;
        using var p = Process.Start(start)!;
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
    public void Setup_JournalsEveryEmbeddedMigrationScript()
    {
        var embedded = typeof(AppVersion).Assembly.GetManifestResourceNames()
            .Where(n => n.StartsWith("Expert.Migrations._") && n.EndsWith(".sql")).ToList();
        using var db = new SqlConnection(database.ConnectionString);
        var journal = db.Query<string>("select ScriptName from dbo.schemaversions").ToList();
        Assert.NotEmpty(embedded);
        Assert.Equal(embedded.Count, journal.Count);
        Assert.All(embedded, n => Assert.Contains(journal, j => n.EndsWith("._" + j.Replace('/', '.'))));
    }

    [Fact]
    public void EveryModel_ReadsFromItsViewAndTable()
    {
        // As BaseCrudService reads (select * from the view the model names, or <table>_vw) and
        // Dommel reads (select * from the table) before an update or delete.
        var failures = new List<string>();
        using var db = new SqlConnection(database.ConnectionString);
        foreach (var type in typeof(BaseModel).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(BaseModel)) && !t.IsAbstract))
        {
            var table = type.GetCustomAttribute<TableAttribute>()?.Name;
            var view = type.GetCustomAttribute<UseViewAttribute>();
            var sources = new List<string>();
            if (view is { UseView: true }) sources.Add(view.ViewName ?? table + "_vw");
            if (table != null && view?.ViewName == null) sources.Add(table);
            foreach (var source in sources)
                try { db.Query(type, $"select * from {source}").ToList(); }
                catch (Exception e) { failures.Add($"{type.Name} {source}: {e.Message}"); }
        }
        Assert.Empty(failures);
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
        using var db = new SqlConnection(database.ConnectionString);
        var before = db.QuerySingle<int?>("select StateRecordId from dbo.gauge_states_at(@d) where GaugeId = @GaugeId", new { d = new DateTime(2024, 1, 9), database.GaugeId });
        Assert.Null(before);
        var now = db.QuerySingle<int?>("select StateRecordId from dbo.gauge_states_at(@d) where GaugeId = @GaugeId", new { d = DateTime.Today, database.GaugeId });
        Assert.Equal(database.StateId, now);

        var form = db.QuerySingle<FormRow>("select e.TypeName, e.CheckDocument, e.OwnerName, e.Address1, e.CommissionedOn, r.RangesText from dbo.equipment_form_at(@d) e outer apply dbo.gauge_type_ranges_text(e.GaugeTypeId) r where e.GaugeId = @GaugeId and e.IsRetired = 0",
            new { d = DateTime.Today, database.GaugeId });
        Assert.Equal("Манометр", form.TypeName);
        Assert.Equal("С-1", form.CheckDocument);
        Assert.Equal("ООО Ромашка", form.OwnerName);
        Assert.Equal("г. Москва", form.Address1);
        Assert.Equal(new DateTime(2024, 1, 10), form.CommissionedOn);
        Assert.Equal("Давление: 0-10 МПа", form.RangesText);
        // A check that started after the date is not in force on it.
        Assert.Null(db.QuerySingle<string>("select CheckDocument from dbo.equipment_form_at(@d) where GaugeId = @GaugeId", new { d = new DateTime(2024, 1, 20), database.GaugeId }));
    }

    private sealed class FormRow
    {
        public string? TypeName { get; set; }
        public string? CheckDocument { get; set; }
        public string? OwnerName { get; set; }
        public string? Address1 { get; set; }
        public string? RangesText { get; set; }
        public DateTime? CommissionedOn { get; set; }
    }

    [Fact]
    public void UserProcedures_CreateDisableAndEnableALogin()
    {
        // Called as DbExts.ExecuteProcedureWithRetValAsync calls them from UsersCrudService.
        static int Call(IDbConnection db, string name, object args)
        {
            var p = new DynamicParameters(args);
            p.Add("@RetVal", dbType: DbType.Int32, direction: ParameterDirection.ReturnValue);
            db.Execute(name, p, commandType: CommandType.StoredProcedure);
            return p.Get<int>("@RetVal");
        }
        var login = SchemaDatabase.UserLogin;
        var cs = $"Server=127.0.0.1,5432;Database={SchemaDatabase.Name};User Id={login};password=Secret-1";
        using var db = new SqlConnection(database.ConnectionString);
        Call(db, "dbo.user_add", new { login, pass = "Secret-1" });
        var id = db.ExecuteScalar<int>("insert into users (Name, Type, ShowAlerts, Login) values (@login, 1, 1, @login); select max(Id) from users", new { login });

        using (var user = new SqlConnection(cs))
            Assert.Equal(login, user.ExecuteScalar<string>("select Login from users where Login = suser_sname()"));

        Assert.Equal(1, Call(db, "dbo.user_disable", new { id, disable = 1 }));
        Assert.True(db.QuerySingle<UserModel>("select * from users_vw where Id = @id", new { id }).Locked);
        Assert.ThrowsAny<Exception>(() => new SqlConnection(cs).Open());

        Assert.Equal(1, Call(db, "dbo.user_disable", new { id, disable = 0 }));
        Assert.Equal(1, Call(db, "dbo.user_change_password", new { id, pass = "Secret-2" }));
        using (var user = new SqlConnection(cs.Replace("Secret-1", "Secret-2")))
            Assert.Equal(1, user.ExecuteScalar<int>("select count(*) from users_vw where Id = @id", new { id }));
        Assert.Equal(0, Call(db, "dbo.user_disable", new { id = -1, disable = 1 }));
    }
}
