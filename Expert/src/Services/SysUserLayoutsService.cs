/*
 * Saves and restores a list layout XML per SQL login and per model source, in sys_user_list_views
 * keyed by suser_sname() and SourceName. The text is UTF-8 encoded and compressed on write, then
 * decompressed on read. Blank XML deletes the row instead of storing it. SetAsync and Set run the
 * same statements, and Set uses short timeouts.
 */
using Dapper;
using Expert.Utils;
using ExpertModels;
using Microsoft.Data.SqlClient;
using System.Text;

namespace Expert.Services;

public class SysUserLayoutsService<T> where T : BaseModel
{
    private readonly string _sourceName;

    public SysUserLayoutsService()
    {
        // Computed once from T, so each model type has its own saved layout row per login.
        _sourceName = typeof(T).GetTableViewName();
    }

    public async Task<string> GetAsync()
    {
        await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);

        // ключ записи — sys_user_list_views.CreatedBy, берём suser_sname()
        var zip = await db.QueryFirstOrDefaultAsync<byte[]>(
            "SELECT ZipXml\n" +
            "                FROM sys_user_list_views\n" +
            "                WHERE CreatedBy = suser_sname() \n" +
            "                AND SourceName = @sourceName",
            new { sourceName = _sourceName });

        // A missing row or an empty blob returns null rather than an empty string.
        if (zip == null || zip.Length == 0)
            return null;

        // DecompressAsync must reverse the CompressAsync and Compress calls used by the setters,
        // or stored layouts no longer read back.
        var xmlBytes = await zip.DecompressAsync();
        return Encoding.UTF8.GetString(xmlBytes);
    }

#pragma warning disable CA1416
#pragma warning disable CS0168
    /// <summary>
    /// Upsert без merge: update и insert идут в одной транзакции под updlock/serializable.
    /// </summary>
    private const string UpsertSql = @"set xact_abort on;
          begin tran;

          update dbo.sys_user_list_views with (updlock, serializable)
             set ZipXml = @zip
           where CreatedBy = suser_sname()
             and SourceName = @sourceName;

          if @@rowcount = 0
              insert into dbo.sys_user_list_views (SourceName, CreatedBy, ZipXml)
              values (@sourceName, suser_sname(), @zip);

          commit;";

    private const string DeleteSql = @"delete from dbo.sys_user_list_views
           where CreatedBy = suser_sname()
             and SourceName = @sourceName";

    public async Task SetAsync(string xml)
    {
        await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);

        if (string.IsNullOrWhiteSpace(xml))
        {
            // стереть запись — следующий запрос отдаст дефолт
            await db.ExecuteAsync(DeleteSql, new { sourceName = _sourceName });
            return;
        }

        var bytes = Encoding.UTF8.GetBytes(xml);
        var zip   = await bytes.CompressAsync();

        // Under updlock and serializable, two first saves for the same key cannot both insert: the
        // second waits, and its update then finds the row. With xact_abort on, any error rolls
        // back the whole transaction.
        await db.ExecuteAsync(UpsertSql, new
        {
            sourceName = _sourceName,
            zip        = zip
        });
    }

    /// <summary>Синхронный Set для закрытия формы, с короткими таймаутами.</summary>
    public void Set(string xml)
    {
        // Connecting gives up after 3 seconds and each command after 5, so a slow server delays
        // form closing only briefly.
        var cs = Program.LocalSettings.ConnectionString.WithConnectTimeout(3);

        using var db = new SqlConnection(cs);

        if (string.IsNullOrWhiteSpace(xml))
        {
            // стереть запись — следующий запрос отдаст дефолт
            db.Execute(DeleteSql, new { sourceName = _sourceName }, commandTimeout: 5);
            return;
        }

        var bytes = Encoding.UTF8.GetBytes(xml);
        var zip   = bytes.Compress();

        db.Execute(UpsertSql, new
        {
            sourceName = _sourceName,
            zip        = zip
        }, commandTimeout: 5);
    }
#pragma warning restore CA1416
}
