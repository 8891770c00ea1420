using System.Reflection;
using System.Windows.Forms;
using Dapper;
using Expert.Models;
using Expert.Services;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Fgis;
using Microsoft.Data.SqlClient;
using Xunit;

namespace Expert.Tests;

/// <summary>The program's data access on the SQL Server stand-in: the paths its forms and services rely on.</summary>
[Collection("Database")]
public class SqlTests(SchemaDatabase database)
{
    [Fact]
    public async Task ConstraintErrors_ComeAsTheRecordFormsReadThem()
    {
        // BaseRecordForm's delete of a customer that a laboratory refers to: 547 offers the links.
        var e547 = await Assert.ThrowsAsync<SqlException>(() => UiExts.GetCrudService<CustomerModel>().DeleteAsync(database.CustomerId));
        Assert.Equal(547, e547.Number);

        // BaseRecordForm's save of a user given another user's login: 2601 names the fields.
        var users = new UsersCrudService();
        int id;
        using (var db = new SqlConnection(database.ConnectionString))
            id = db.ExecuteScalar<int>("insert into users (Name, Type, ShowAlerts, Login) values (N'Петров', 1, 1, N'petrov'); select max(Id) from users");
        var user = (await users.GetAsync(id))!;
        user.Login = SchemaDatabase.Login;
        var e2601 = await Assert.ThrowsAsync<SqlException>(() => users.UpdateAsync(user));
        Assert.Equal(2601, e2601.Number);
        Assert.Equal($"Запрещено вставлять повторяющиеся значения для `Имя пользователя (Login). Значения `{SchemaDatabase.Login}`",
            await e2601.Message.GetSqlUniqueIndexExceptionDescription<UserModel>());
    }

    [Fact]
    public async Task FgisEquipments_SavedAndThenLinkedToGaugesByBulkMerge()
    {
        var service = new FgisEquipmentsService();
        var id = await service.InsertAsync(new FgisEquipmentModel { LaboratoryId = database.LaboratoryId, Name = "Манометр", InventoryNumber = "№ 001" });
        var saved = (await service.GetAsync(id))!;
        Assert.Equal(("Манометр", "№ 001", (int?)null), (saved.Name, saved.InventoryNumber, saved.GaugeId));
        saved.Name = "Манометр МП";
        Assert.True(await service.UpdateAsync(saved));

        // Linked by inventory number (the gauge's is "001"): the merge updates the row, adds none.
        Assert.Equal(1, await service.SetMappingAsync(FgisEquipmentMappingType.ИнвНомер));
        var linked = (await service.GetAsync(id))!;
        Assert.Equal(("Манометр МП", database.GaugeId, 1), (linked.Name, linked.GaugeId, linked.OptimisticLockField));
        Assert.Single(await service.GetListAsync());
    }

    [Fact]
    public async Task PerLoginRows_AreWrittenOnceAndReadBack()
    {
        // An alert marked read twice (the MERGE) leaves the unread list with one row read.
        var alerts = new AlertService();
        var alertId = await alerts.InsertAsync(new AlertModel { Message = "Поверка", Header = "М1", SourceId = database.GaugeId, Dated = DateTime.Today });
        var alert = (await alerts.GetAsync(alertId))!;
        await alerts.SetReadAsync(alert);
        await alerts.SetReadAsync(alert);
        Assert.DoesNotContain(await alerts.GetUnReadListAsync(), a => a.Id == alertId);

        // A list's period saved twice (update … if @@rowcount = 0 insert) keeps the last one.
        var periods = new SysUserPeriodsService<CustomerModel>();
        await periods.SetAsync(new PeriodModel { Start = new DateTime(2024, 1, 1), End = new DateTime(2024, 1, 31) });
        await periods.SetAsync(new PeriodModel { Start = new DateTime(2024, 2, 1), End = new DateTime(2024, 2, 29) });
        var period = await periods.GetAsync();
        Assert.Equal((new DateTime(2024, 2, 1), new DateTime(2024, 2, 29)), (period.Start, period.End));

        // A list's layout saved as the list closes, twice (update … if @@rowcount = 0 insert), keeps the last one.
        var layouts = new SysUserLayoutsService<CustomerModel>();
        layouts.Set("<Layout>1</Layout>");
        layouts.Set("<Layout>2</Layout>");
        Assert.Equal("<Layout>2</Layout>", await layouts.GetAsync());

        using var db = new SqlConnection(database.ConnectionString);
        Assert.Equal((1, 1, 1), db.QuerySingle<(int, int, int)>("select (select count(*) from users_alerts_read), (select count(*) from sys_user_periods), (select count(*) from sys_user_list_views)"));
        // Its reset drops it.
        await layouts.SetAsync(null);
        Assert.Null(await layouts.GetAsync());
    }

    [Fact]
    public void DapperPlusLicence_IsRefusedAndTheProgramSaysSo()
    {
        // Program.SetDapperPlusLicence at start-up: its message box is shown, closed here, and it carries on.
        var shown = new List<string>();
        var thread = new Thread(() =>
        {
            using var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (_, _) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToList())
                {
                    shown.Add(form.GetType().Name);
                    form.Close();
                }
            };
            timer.Start();
            SchemaDatabase.Program.GetMethod("SetDapperPlusLicence", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        Assert.True(thread.Join(TimeSpan.FromSeconds(30)));
        Assert.NotEmpty(shown);
    }
}
