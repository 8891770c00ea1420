using Expert.Utils;
using ExpertModels.Laboratory;
using Microsoft.Data.SqlClient;
using Xunit;

namespace Expert.Tests;

/// <summary>Jobs behind the menus' list forms, as the forms run them.</summary>
[Collection("Database")]
public class MenusTests(SchemaDatabase database)
{
    [Fact]
    public async Task RecordAddedFromAList_IsReadByTheListBeforeTheRecordFormCommits()
    {
        // BaseRecordForm saves in its transaction and raises RecordSaved before the commit; the list
        // (ItemAddedAsync) then reads the new row through the same service on its own connection.
        var service = UiExts.GetCrudService<GaugeStateKindModel>();
        await using var connection = new SqlConnection(database.ConnectionString);
        await connection.OpenAsync();
        var transaction = await connection.BeginTransactionAsync();
        var id = await service.InsertAsync(new GaugeStateKindModel { Name = "На поверке" }, transaction);
        var listRead = service.GetAsync(id);
        // The form goes on in its transaction (add-ons saved, the record read back) before it commits.
        await Task.WhenAny(listRead, Task.Delay(500));
        await transaction.CommitAsync();

        Assert.Equal("На поверке", (await listRead)?.Name);
    }
}
