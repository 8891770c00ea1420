/*
 * Marks alerts as read per database login and lists the ones still unread. SetReadAsync records a
 * read marker, and GetUnReadListAsync filters alerts against those markers through the inherited
 * list query.
 */
using Microsoft.Data.SqlClient;
using Dapper;
using Expert.Services.Interfaces;
using ExpertModels;

namespace Expert.Services;

public class AlertService: BaseCrudService<AlertModel>, IAlertService
{
    public async Task SetReadAsync(AlertModel alert)
    {
        try
        {
            await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);
            // The MERGE inserts only when no row exists for this alert and the current login
            // (SUSER_SNAME), so marking the same alert twice leaves a single row.
            const string sql = @"MERGE INTO users_alerts_read AS target
                    USING (SELECT @Id AS AlertId,
                                  GETDATE () AS Created,
                                  SUSER_SNAME () AS CreatedBy) AS source
                    ON target.AlertId = source.AlertId AND target.CreatedBy = source.CreatedBy
                    WHEN NOT MATCHED BY TARGET
                    THEN
                       INSERT (AlertId, Created, CreatedBy)
                       VALUES (source.AlertId, source.Created, source.CreatedBy);";
            // Dapper binds @Id from the alert's Id property.
            await db.ExecuteAsync(sql, alert);
        }
        catch (Exception e)
        {
            // Failures are logged and swallowed, so callers never see an exception from marking an
            // alert read.
            Program.Log.Error(e);
        }
    }

    public async Task<List<AlertModel>> GetUnReadListAsync()
    {
        if (!Program.CurrentUser.ShowAlerts)
            return [];
        // The subquery correlates on alias x, which GetListAsync assigns to the alert table or
        // view, and excludes alerts the current login has already marked read.
        const string conditions = @" NOT EXISTS
         (SELECT NULL
          FROM users_alerts_read a
          WHERE a.AlertId = x.Id AND a.CreatedBy = suser_sname()) ";

        return await GetListAsync(conditions: conditions, orderBy: " x.Id ");
    }
}
