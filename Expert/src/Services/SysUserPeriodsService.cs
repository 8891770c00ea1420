/*
 * Saves and restores a Start/End period per SQL login and per model source in sys_user_periods,
 * keyed by suser_sname() and a SourceName derived from T. GetAsync returns null when no row
 * exists. SetAsync and Set delete the row for an empty period and upsert it otherwise, and Set
 * uses short connect and command timeouts.
 */
using Dapper;
using Expert.Models;
using Expert.Utils;
using ExpertModels;
using Microsoft.Data.SqlClient;

namespace Expert.Services;

public class SysUserPeriodsService<T> where T : BaseModel
{
    private readonly string _sourceName;

    public SysUserPeriodsService()
    {
        _sourceName = typeof(T).GetTableViewName();
    }

    public async Task<PeriodModel> GetAsync()
    {
        await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);

        return await db.QueryFirstOrDefaultAsync<PeriodModel>(
            "SELECT [Start], [End]\n" +
            "                FROM sys_user_periods\n" +
            "                WHERE CreatedBy = suser_sname () \n" +
            "                AND SourceName = @sourceName",
            new { sourceName = _sourceName });
    }

#pragma warning disable CA1416, CS0168
    /// <summary>
    /// Тот же паттерн что у sys_user_list_views — без merge,
    /// update-then-insert под updlock/serializable.
    /// </summary>
    private const string UpsertSql = @"set xact_abort on;
          begin tran;

          update dbo.sys_user_periods with (updlock, serializable)
             set [Start] = @Start, [End] = @End
           where CreatedBy = suser_sname()
             and SourceName = @sourceName;

          if @@rowcount = 0
              insert into dbo.sys_user_periods (SourceName, CreatedBy, [Start], [End])
              values (@sourceName, suser_sname(), @Start, @End);

          commit;";

    private const string DeleteSql = @"delete from dbo.sys_user_periods
           where CreatedBy = suser_sname()
             and SourceName = @sourceName";

    public async Task SetAsync(PeriodModel model)
    {
        await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);

        if (IsEmpty(model))
        {
            await db.ExecuteAsync(DeleteSql, new { sourceName = _sourceName });
            return;
        }

        // The anonymous members Start and End bind to @Start and @End by name.
        await db.ExecuteAsync(UpsertSql, new
        {
            sourceName = _sourceName,
            model.Start,
            model.End
        });
    }

    /// <summary>Синхронный Set для закрытия формы, с короткими таймаутами.</summary>
    public void Set(PeriodModel model)
    {
        var cs = Program.LocalSettings.ConnectionString.WithConnectTimeout(3);

        using var db = new SqlConnection(cs);

        if (IsEmpty(model))
        {
            db.Execute(DeleteSql, new { sourceName = _sourceName }, commandTimeout: 5);
            return;
        }

        // Runs the same statements as SetAsync, but connecting times out after 3 seconds and each
        // command after 5.
        db.Execute(UpsertSql, new
        {
            sourceName = _sourceName,
            model.Start,
            model.End
        }, commandTimeout: 5);
    }
#pragma warning restore CA1416, CS0168

    /// <summary>
    /// A null model counts as empty. Otherwise a date that is null or DateTime.MinValue is unset,
    /// and the period is empty only when both ends are unset. An unset Start with End set is not
    /// empty, so that period is stored.
    /// </summary>
    private static bool IsEmpty(PeriodModel model)
    {
        if (model != null)
        {
            var value = model.Start == null || model.Start == DateTime.MinValue;
            // When Start is set, value is false and is returned directly without looking at End.
            return value ? model.End == null || model.End == DateTime.MinValue : value;
        }

        return true;
    }
}
