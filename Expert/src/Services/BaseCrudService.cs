/*
 * Provides generic CRUD over SQL Server for any BaseModel type, using Dapper and Dommel. Each
 * public method first checks the current user's role rights for T, then runs the query, either on
 * a fresh connection or on the connection of a passed transaction. A per-type policy, found by
 * reflection and cached, filters read results and can deny access to individual rows. Writes use
 * an optimistic lock counter, and every insert, update or delete queues an audit record on a
 * background task. Subclasses hook in through CheckBeforeUpdate, CheckBeforeDelete and
 * ClearAfterCopyAsync.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Reflection;
using Dapper;
using Dommel;
using Expert.Services.Interfaces;
using ExpertModels;
using ExpertModels.Attributes;
using ExpertModels.Interfaces;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using DevExpress.Xpo.DB.Exceptions;
using DbExts = Expert.Utils.DbExts;
using Exts = Expert.Utils.Exts;
using Expert.Utils;

namespace Expert.Services;

public class BaseCrudService<T> : IBaseCrudService<T> where T : BaseModel
{
    /// <summary>
    /// Both names are resolved once per service instance from T. Reads default to the view name,
    /// while deletes and raw table queries use the table name.
    /// </summary>
    protected string TableName = DbExts.GetTableName(typeof(T));
    protected string TableViewName = DbExts.GetTableViewName(typeof(T));

    /// <summary>
    /// Conditions and orderBy are spliced into the SQL text as given, with the table or view
    /// aliased as x so conditions can refer to x columns. Values should travel in parameters.
    /// </summary>
    public virtual async Task<List<T>> GetListAsync(string? conditions = null, object? parameters = null,
        IDbTransaction? transaction = null, string? orderBy = null, bool useView = true, int? page = null,
        int? rows = null)
    {
        // A role check happens before any connection is opened, and it throws instead of returning
        // an empty list.
        if (!HasRead())
        {
            var displayAttribute = typeof(T).GetCustomAttribute<DisplayAttribute>();
            var displayName = displayAttribute?.Name;
            displayName = string.IsNullOrWhiteSpace(displayName) ? typeof(T).FullName : displayName;

            throw new UnauthorizedAccessException($"Нарушение прав доступа к '{displayName}' (ограничения по ролям)");
        }

        var db = new SqlConnection(Program.LocalSettings.ConnectionString);
        try
        {
            // When a transaction carries a connection, the query must run on it, so it replaces
            // the new connection. The finally block then leaves that connection open for the
            // caller.
            if (transaction?.Connection != null)
                db = (SqlConnection)transaction.Connection;
            var where = string.IsNullOrWhiteSpace(conditions) ? string.Empty : $"where {conditions}";
            var order = string.IsNullOrWhiteSpace(orderBy) ? string.Empty : $"order by {orderBy}";
            var pageRows = string.Empty;
            // Paging needs both values. Passing just one of them throws instead of silently
            // ignoring it.
            if (page == null && rows != null || page != null && rows == null)
                throw new Exception("Необходимо задать оба параметра page и rows");

            if (page != null)
            {
                if (page < 1)
                    throw new Exception("page >= 1");
                // Example: page 3 with rows 20 gives offset 40, producing "OFFSET 40 ROWS FETCH
                // NEXT 20 ROWS ONLY".
                int? offset = (page - 1) * rows;
                // SQL Server accepts OFFSET/FETCH only after an ORDER BY, so Id ascending is
                // supplied when the caller gave no order.
                if (string.IsNullOrWhiteSpace(order))
                    order = "order by Id asc";
                pageRows = $"OFFSET {offset} ROWS FETCH NEXT {rows} ROWS ONLY";
            }

            var data = (await db.QueryAsync<T>(
                    $"select * from {(useView ? TableViewName : TableName)} x {where} {order} {pageRows}",
                    param: parameters, transaction: transaction))
                .ToList();
            // The policy may remove or alter rows in the list in place. Its result is not
            // reassigned, so the returned list is the same object.
            await PolicyClearAsync(data, transaction);
            return data;
        }
        finally
        {
            if (transaction?.Connection == null)
                await db.DisposeAsync();
        }
    }

    /// <summary>
    /// Reads always go through the view, unlike GetListAsync, which can switch to the table.
    /// Returns null when no row has this Id.
    /// </summary>
    public virtual async Task<T?> GetAsync(int id, IDbTransaction? transaction = null)
    {
        if (!HasRead())
        {
            var displayAttribute = typeof(T).GetCustomAttribute<DisplayAttribute>();
            var displayName = displayAttribute?.Name;
            displayName = string.IsNullOrWhiteSpace(displayName) ? typeof(T).FullName : displayName;

            throw new UnauthorizedAccessException($"Нарушение прав доступа к '{displayName}' (ограничения по ролям)");
        }

        var db = new SqlConnection(Program.LocalSettings.ConnectionString);
        try
        {
            if (transaction?.Connection != null) db = (SqlConnection)transaction.Connection;

            var payload =
                await db.QueryFirstOrDefaultAsync<T>($"select * from {TableViewName} where Id = @id",
                    new { id }, transaction: transaction);
            // A null payload is still passed to the policy when one exists, so the policy decides
            // what a missing row returns.
            return await PolicyClearAsync(payload, transaction);
        }
        finally
        {
            if (transaction?.Connection == null)
                await db.DisposeAsync();
        }
    }

    public virtual async Task<int> InsertAsync(T payload, IDbTransaction? transaction = null)
    {
        if (!HasWrite())
        {
            var displayAttribute = typeof(T).GetCustomAttribute<DisplayAttribute>();
            var displayName = displayAttribute?.Name;
            displayName = string.IsNullOrWhiteSpace(displayName) ? typeof(T).FullName : displayName;

            throw new UnauthorizedAccessException($"Нарушение прав доступа к '{displayName}' (ограничения по ролям)");
        }

        var db = new SqlConnection(Program.LocalSettings.ConnectionString);
        if (transaction?.Connection != null) db = (SqlConnection)transaction.Connection;
        // The policy checks the row before it is written, so an insert the policy rejects never
        // reaches the database.
        await PolicyHasAccessAsync(payload, transaction);
        // Dommel returns the new key as an object, which is converted to int here.
        var newId = Convert.ToInt32(await db.InsertAsync(payload, transaction));
        // The audit entry is not awaited and is written through a separate service on its own
        // connection, outside any caller transaction. A rollback therefore does not remove it, and
        // a failure only reaches the log.
        _ = Task.Run(async () =>
        {
            try
            {
                await new LogsCrudService().InsertAsync(new LogModel
                {
                    Operation = LogOperationType.Создание,
                    Source = TableName,
                    SourceId = newId,
                    Data = null
                });
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex);
            }
        });
        if (transaction?.Connection == null)
            await db.DisposeAsync();
        return newId;
    }

    /// <summary>
    /// The update is optimistic. The stored row's lock value must equal the payload's, and the
    /// payload then carries the incremented value into the write.
    /// </summary>
    public virtual async Task<bool> UpdateAsync(T payload, IDbTransaction? transaction = null)
    {
        if (!HasWrite())
        {
            var displayAttribute = typeof(T).GetCustomAttribute<DisplayAttribute>();
            var displayName = displayAttribute?.Name;
            displayName = string.IsNullOrWhiteSpace(displayName) ? typeof(T).FullName : displayName;

            throw new UnauthorizedAccessException($"Нарушение прав доступа к '{displayName}' (ограничения по ролям)");
        }

        var db = new SqlConnection(Program.LocalSettings.ConnectionString);
        if (transaction?.Connection != null) db = (SqlConnection)transaction.Connection;
        // The current stored state is loaded on the same connection or transaction, both for the
        // lock comparison and for the audit snapshot.
        var old = await db.GetAsync<T>(payload.Id, transaction);
        await PolicyHasAccessAsync(old, transaction);

        // A missing row is reported as a lock conflict, just like a concurrent change.
        if (old == null || old.OptimisticLockField != payload.OptimisticLockField) throw new LockingException();

        CheckBeforeUpdate(old);
        // Example: a lock value of null becomes 1, and 5 becomes 6. The caller's payload object
        // holds the new value after a successful update.
        payload.OptimisticLockField =
            payload.OptimisticLockField != null ? payload.OptimisticLockField + 1 : 1;
        // The policy is checked against both the old and the new state, so a row cannot be edited
        // into or out of the user's allowed scope.
        await PolicyHasAccessAsync(payload, transaction);
        var result = await db.UpdateAsync(payload, transaction);
        // The audit record stores the JSON of the state before the update.
        _ = Task.Run(async () =>
        {
            try
            {
                await new LogsCrudService().InsertAsync(new LogModel
                {
                    Operation = LogOperationType.Изменение,
                    Source = TableName,
                    SourceId = payload.Id,
                    Data = JsonConvert.SerializeObject(old)
                });
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex);
            }
        });
        if (transaction?.Connection == null)
            await db.DisposeAsync();
        return result;
    }

    public virtual async Task<bool> DeleteAsync(int id, IDbTransaction? transaction = null)
    {
        if (!HasDelete())
        {
            var displayAttribute = typeof(T).GetCustomAttribute<DisplayAttribute>();
            var displayName = displayAttribute?.Name;
            displayName = string.IsNullOrWhiteSpace(displayName) ? typeof(T).FullName : displayName;

            throw new UnauthorizedAccessException($"Нарушение прав доступа к '{displayName}' (ограничения по ролям)");
        }

        var db = new SqlConnection(Program.LocalSettings.ConnectionString);
        if (transaction?.Connection != null) db = (SqlConnection)transaction.Connection;
        // Deleting a row that no longer exists throws LockingException instead of returning false.
        var old = await db.GetAsync<T>(id, transaction) ?? throw new LockingException();
        await PolicyHasAccessAsync(old, transaction);
        CheckBeforeDelete(old);

        // The delete targets the base table. The result is true only if at least one row was
        // affected.
        var result =
            await db.ExecuteAsync($"delete from {TableName} where Id = @id", new { id }, transaction: transaction) >
            0;
        // The JSON snapshot of the deleted row is kept in the audit log.
        _ = Task.Run(async () =>
        {
            try
            {
                await new LogsCrudService().InsertAsync(new LogModel
                {
                    Operation = LogOperationType.Удаление,
                    Source = TableName,
                    SourceId = id,
                    Data = JsonConvert.SerializeObject(old)
                });
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex);
            }
        });
        if (transaction?.Connection == null)
            await db.DisposeAsync();
        return result;
    }

    /// <summary>
    /// Builds an unsaved duplicate of an existing row for the caller to edit and insert. Nothing is
    /// written to the database here.
    /// </summary>
    public virtual async Task<T?> GetCopyAsync(int id, IDbTransaction? transaction = null)
    {
        var db = new SqlConnection(Program.LocalSettings.ConnectionString);
        try
        {
            if (transaction?.Connection != null) db = (SqlConnection)transaction.Connection;
            // GetAsync applies the read-right check and the policy's read filtering before the
            // copy is made.
            var exists = await GetAsync(id, transaction);
            await PolicyHasAccessAsync(exists, transaction);

            // Clearing Id, the lock value and the creation fields makes the copy look like a new
            // record to InsertAsync.
            exists.OptimisticLockField = null;
            exists.Id = 0;
            exists.Created = null;
            exists.CreatedBy = null;

            // Any property named Code1C, matched without regard to case, is cleared so the copy
            // does not carry that value from the source.
            var idProperty = exists.GetType().GetProperties()
                .FirstOrDefault(f => f.Name.Equals("Code1C",
                    StringComparison.InvariantCultureIgnoreCase));
            if (idProperty != null)
                exists.SetValue(idProperty.Name, null);

            // The subclass hook runs before Comments and CreatedIndex are cleared, so it still
            // sees those values.
            await ClearAfterCopyAsync(exists);

            if (typeof(ICommentsModel).IsAssignableFrom(typeof(T)))
            {
                exists.SetValue("Comments", null);
            }

            if (typeof(ICreatedIndexModel).IsAssignableFrom(typeof(T)))
            {
                exists.SetValue("CreatedIndex", null);
            }

            return exists;
        }
        finally
        {
            if (transaction?.Connection == null)
                await db.DisposeAsync();
        }
    }

    /// <summary>
    /// Override to reject an update by throwing. It receives the stored state, after the lock check
    /// and before the write.
    /// </summary>
    protected virtual void CheckBeforeUpdate(T payload)
    {
    }

    /// <summary>
    /// Override to reject a delete by throwing. It receives the stored state, after the policy
    /// check and before the delete.
    /// </summary>
    protected virtual void CheckBeforeDelete(T payload)
    {
    }

    protected virtual Task ClearAfterCopyAsync(T payload) => Task.CompletedTask;

    /// <summary>
    /// Получить экземпляр BasePolicy
    /// </summary>
    protected virtual Policies.BasePolicy<T>? GetPolicy()
    {
        // Types without a PolicyAttribute name, or with an empty one, have no policy, and all
        // Policy* helpers then do nothing.
        var policyName = typeof(T).GetCustomAttribute<PolicyAttribute>()?.Name;
        if (string.IsNullOrWhiteSpace(policyName)) return null;

        // The cache is keyed by model type, so the reflection search below runs once per type.
        var instance = Policies.PoliciesCache.Get(typeof(T));
        if (instance == null)
        {
            // Only the first loaded assembly whose name starts with "Expert" but does not contain
            // "ExpertModels" is searched.
            var assembly = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(f => f.FullName.StartsWith("Expert") && !f.FullName.Contains("ExpertModels"));
            // The match is by name prefix in namespace Expert.Policies. The found type must be an
            // open generic definition, because it is closed over T next.
            var policyType = assembly
                ?.GetTypes()
                .FirstOrDefault(t =>
                    t.Namespace == "Expert.Policies" && t.Name.StartsWith(policyName));

            if (policyType == null)
                throw new Exception($"Не найден тип политики {policyName}");

            var policyInstance = Activator.CreateInstance(policyType.MakeGenericType(typeof(T)));
            if (policyInstance == null)
                throw new Exception($"Не удалось инициализировать политику {policyName}");

            Policies.PoliciesCache.Set(typeof(T), policyInstance);
            instance = policyInstance;
        }

        // A cached instance of another closed type throws here instead of being returned.
        if (instance is Policies.BasePolicy<T> policy1)
            return policy1;
        throw new Exception($"Политика {policyName} = null");
    }

    /// <summary>
    /// Очистка списка
    /// </summary>
    protected async Task PolicyClearAsync(List<T> data, IDbTransaction? transaction)
    {
        var policy = GetPolicy();
        if (policy == null) return;
        // The list policy works by side effect on the passed list.
        await policy.ClearAsync(data, transaction);
    }

    /// <summary>
    /// Очистка payload
    /// </summary>
    protected async Task<T?> PolicyClearAsync(T? payload, IDbTransaction? transaction)
    {
        var policy = GetPolicy();
        if (policy == null) return payload;

        // The policy may return a different or null object in place of the payload.
        return await policy.ClearAsync(payload, transaction);
    }

    /// <summary>
    /// Проверка прав
    /// </summary>
    /// <exception cref="UnauthorizedAccessException"></exception>
    protected async Task PolicyHasAccessAsync(T? payload, IDbTransaction? transaction)
    {
        var policy = GetPolicy();
        if (policy == null) return;
        // A denial is reported as a laboratory restriction, unlike the role-based denial messages
        // in the CRUD methods.
        if (await policy.HasAccessAsync(payload, transaction)) return;
        var displayAttribute = typeof(T).GetCustomAttribute<DisplayAttribute>();
        var displayName = displayAttribute?.Name;
        displayName = string.IsNullOrWhiteSpace(displayName) ? typeof(T).FullName : displayName;

        throw new UnauthorizedAccessException($"Нарушение прав доступа к '{displayName}' (ограничения по лабораториям)");
    }

    /// <summary>
    /// Вернуть уровень прав в разрезе объекта
    /// </summary>
    /// <returns>Если не найден, то вернуть null</returns>
    protected UserRoleRightModel? GetRoleRight()
    {
        // Администратор с единственной ролью получает право только на чтение
        if (Program.CurrentUser.Roles.Count == 1 &&
            Program.CurrentUser.Roles.HasRight(UserType.Администратор))
            return new UserRoleRightModel
            {
                UserType = UserType.Администратор,
                ObjectType = typeof(T).FullName!,
                ObjectTypeName = typeof(T).FullName!,
                HasRead = true,
                HasWrite = false,
                HasDelete = false,
                HasDoc = false
            };

        // Rights are looked up by the exact model type. A subclass does not inherit its base
        // type's entry.
        if (Program.CurrentUser.Rights.ContainsKey(typeof(T)))
            return Program.CurrentUser.Rights[typeof(T)];

        return null;
    }

    /// <summary>
    /// Проверка, есть ли право read
    /// При отсутствии записи возвращает true
    /// </summary>
    protected bool HasRead()
    {
        var item = GetRoleRight();
        // Example: an entry with HasRead false denies reads, and a type with no entry allows all
        // four operations.
        return item == null || item.HasRead;
    }

    /// <summary>
    /// Проверка, есть ли право write
    /// При отсутствии записи возвращает true
    /// </summary>
    protected bool HasWrite()
    {
        var item = GetRoleRight();
        return item == null || item.HasWrite;
    }

    /// <summary>
    /// Проверка, есть ли право delete
    /// При отсутствии записи возвращает true
    /// </summary>
    protected bool HasDelete()
    {
        var item = GetRoleRight();
        return item == null || item.HasDelete;
    }

    /// <summary>
    /// Проверка, есть ли право doc
    /// При отсутствии записи возвращает true
    /// </summary>
    protected bool HasDoc()
    {
        var item = GetRoleRight();
        return item == null || item.HasDoc;
    }
}
