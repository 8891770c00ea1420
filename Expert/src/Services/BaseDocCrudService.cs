/*
 * Extends the generic CRUD service with posting and unposting of documents. CommitAsync and
 * RollbackAsync each open their own connection and transaction and read the document through
 * GetAsync on it. They then change the ledger header and the document's HeaderId column, run an
 * overridable hook, commit and queue an audit record. Any exception rolls the whole transaction
 * back, is logged and is rethrown. Update and delete are refused while the stored row has a
 * HeaderId, and copies have it cleared.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Reflection;
using Dapper;
using Expert.Services.Interfaces;
using ExpertModels;
using Microsoft.Data.SqlClient;

namespace Expert.Services;

/// <summary>
/// Adds posting: a committed document carries a HeaderId and cannot be changed or deleted until
/// rolled back.
/// </summary>
public class BaseDocCrudService<T> : BaseCrudService<T>, IBaseDocCrudService<T> where T : BaseDocModel
{
    public async Task<int> CommitAsync(int id)
    {
        if (!HasDoc())
        {
            var displayAttribute = typeof(T).GetCustomAttribute<DisplayAttribute>();
            var displayName = displayAttribute?.Name;
            displayName = string.IsNullOrWhiteSpace(displayName) ? typeof(T).FullName : displayName;

            throw new UnauthorizedAccessException($"Нарушение прав доступа к '{displayName}' (ограничения по ролям)");
        }

        // The connection and transaction are created here rather than taken from a caller, so
        // posting cannot join an outer transaction.
        await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);
        await db.OpenAsync();
        // The ledger header and the HeaderId update share one transaction and commit together.
        await using var transaction = await db.BeginTransactionAsync();
        try
        {
            // GetAsync also needs the read right, and a policy that clears the row to null makes
            // it look not found.
            var doc = await GetAsync(id, transaction) ??
                      throw new ArgumentException(
                          $"Документ #{id} не найден");
            await CheckBeforeCommit(doc, transaction);
            //запись проводки
            if (doc.HeaderId == null)
            {
                // An already posted document keeps its header; only CheckBeforeCommit and
                // AfterCommit run again.
                doc.HeaderId = await new GlHeadersCrudService().InsertAsync(new GlHeaderModel
                {
                    SourceName = TableName,
                    SourceId = id
                }, transaction);
                // The column is set with plain SQL rather than UpdateAsync, so CheckBeforeUpdate,
                // which would reject the now-set HeaderId, does not run, and OptimisticLockField
                // is not bumped.
                await db.ExecuteAsync($"UPDATE {TableName} SET {nameof(doc.HeaderId)} = @HeaderId WHERE Id = @id",
                    new { id, doc.HeaderId }, transaction: transaction);
            }

            await AfterCommit(doc, transaction);
            await transaction.CommitAsync();
            // Logging starts only after the commit succeeds.
            _ = Task.Run(async () =>
            {
                try
                {
                    await new LogsCrudService().InsertAsync(new LogModel
                    {
                        Operation = LogOperationType.Проведение,
                        Source = TableName,
                        SourceId = id,
                        Data = null
                    });
                }
                catch (Exception ex)
                {
                    Program.Log.Error(ex);
                }
            });
            // HeaderId is non-null here, either kept from an earlier posting or just assigned.
            return doc.HeaderId.Value;
        }
        catch (Exception ex)
        {
            // The rollback undoes the header insert and the HeaderId update together, so the
            // document is never left pointing at a missing header.
            await transaction.RollbackAsync();
            Program.Log.Error(ex);
            throw;
        }
    }

    public async Task<bool> RollbackAsync(int id)
    {
        if (!HasDoc())
        {
            var displayAttribute = typeof(T).GetCustomAttribute<DisplayAttribute>();
            var displayName = displayAttribute?.Name;
            displayName = string.IsNullOrWhiteSpace(displayName) ? typeof(T).FullName : displayName;

            throw new UnauthorizedAccessException($"Нарушение прав доступа к '{displayName}' (ограничения по ролям)");
        }

        await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);
        await db.OpenAsync();
        await using var transaction = await db.BeginTransactionAsync();
        try
        {
            // The document is read inside the transaction, so the HeaderId check and the updates
            // see the same row state.
            var doc = await GetAsync(id, transaction) ??
                      throw new ArgumentException(
                          $"Документ #{id} не найден");
            // An unposted document skips both steps, and only AfterRollback runs before the
            // commit.
            if (doc.HeaderId != null)
            {
                // HeaderId is cleared before the header is deleted, so the row no longer points at
                // it.
                await db.ExecuteAsync($"UPDATE {TableName} SET {nameof(doc.HeaderId)} = null WHERE Id = @id",
                    new { id }, transaction: transaction);
                // The header is deleted through its service, so its role, policy and audit checks
                // apply inside this transaction.
                await new GlHeadersCrudService().DeleteAsync(doc.HeaderId.Value, transaction);
            }

            await AfterRollback(doc, transaction);
            await transaction.CommitAsync();

            _ = Task.Run(async () =>
            {
                try
                {
                    await new LogsCrudService().InsertAsync(new LogModel
                    {
                        Operation = LogOperationType.Откат,
                        Source = TableName,
                        SourceId = id,
                        Data = null
                    });
                }
                catch (Exception ex)
                {
                    Program.Log.Error(ex);
                }
            });
            // Returns true whether or not the document was posted; failures surface only as
            // exceptions.
            return true;
        }
        catch (Exception ex)
        {
            await transaction.RollbackAsync();
            Program.Log.Error(ex);
            throw;
        }
    }

    protected override Task ClearAfterCopyAsync(T payload)
    {
        // A null payload is passed through unchanged.
        if (payload == null)
            return base.ClearAfterCopyAsync(null!);
        // A copy starts unposted, so it can be edited and committed on its own.
        payload.HeaderId = null;
        return base.ClearAfterCopyAsync(payload);
    }

    /// <summary>
    /// BaseCrudService.DeleteAsync passes the stored row here, loaded inside the caller's
    /// transaction.
    /// </summary>
    protected override void CheckBeforeDelete(T payload)
    {
        base.CheckBeforeDelete(payload);
        // Checks the stored row, so a posted document cannot be changed by sending a payload with
        // a null HeaderId.
        if (payload.HeaderId != null)
            throw new ArgumentException("Документ проведен. Откатите документ перед удалением!");
    }

    /// <summary>
    /// Gets the stored row, not the incoming payload, because BaseCrudService.UpdateAsync passes
    /// the old record.
    /// </summary>
    protected override void CheckBeforeUpdate(T payload)
    {
        base.CheckBeforeUpdate(payload);
        if (payload.HeaderId != null)
            throw new ArgumentException("Документ проведен. Откатите документ перед изменением!");
    }

    /// <summary>
    /// Runs inside the posting transaction after the document is read, so throwing here rolls back
    /// with no header created.
    /// </summary>
    protected virtual Task CheckBeforeCommit(T payload, IDbTransaction transaction) => Task.CompletedTask;

    /// <summary>
    /// Runs after HeaderId is set but before commit, on the same transaction, so its writes commit
    /// or roll back with the header.
    /// </summary>
    protected virtual Task AfterCommit(T payload, IDbTransaction transaction) => Task.CompletedTask;

    /// <summary>
    /// Runs after HeaderId is cleared and the header is deleted, inside the same transaction.
    /// </summary>
    protected virtual Task AfterRollback(T payload, IDbTransaction transaction) => Task.CompletedTask;
}
