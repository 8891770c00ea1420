// Stand-in for Z.Dapper.Plus (not served, licensed): the members the program calls. Its licence check
// always refuses; BulkInsert/BulkMerge do the real inserts and merges row by row (Dommel's SQL) and
// write the new identity values back.
using System.Collections.Concurrent;
using System.Data;
using System.Linq.Expressions;
using System.Reflection;
using Dapper;
using Dommel;
using Z.BulkOperations;

namespace Z.Dapper.Plus
{
  public enum DapperProviderType { None, SqlServer }

  public static class DapperPlusManager
  {
    internal static readonly ConcurrentDictionary<Type, PropertyInfo> Identities = new();

    /// <summary>
    /// Both arguments are ignored here, whereas the package registers the licence for its later
    /// checks.
    /// </summary>
    public static void AddLicense(string licenseName, string licenseKey) { }

    /// <summary>There is no licence server here: the check always refuses.</summary>
    public static bool ValidateLicense(DapperProviderType providerType) => false;

    public static DapperPlusEntityMapper<T> Entity<T>() => new();
  }

  public sealed class DapperPlusEntityMapper<T>
  {
    public DapperPlusEntityMapper<T> Identity(Expression<Func<T, object>> selector, bool isKey = false)
    {
      var body = selector.Body is UnaryExpression u ? u.Operand : selector.Body;
      DapperPlusManager.Identities[typeof(T)] = (PropertyInfo)((MemberExpression)body).Member;
      return this;
    }
  }

  /// <summary>The actions recorded by BulkActionAsync, run in order on one connection.</summary>
  public sealed class DapperPlusActionSet
  {
    internal readonly List<Func<IDbConnection, IDbTransaction, Task>> Actions = new();

    public DapperPlusActionSet BulkInsert<T>(IEnumerable<T> items) where T : class
    {
      Actions.Add(async (db, trn) => { foreach (var item in items.ToList()) await Insert(db, trn, item); });
      return this;
    }

    public DapperPlusActionSet BulkMerge<T>(IEnumerable<T> items) where T : class
    {
      Actions.Add(async (db, trn) =>
      {
        foreach (var item in items.ToList())
        {
          var key = Key<T>();
          var id = key.GetValue(item);
          // The package merges in one set-based statement, whereas here each row is decided by its
          // key: a non-default key that is found is updated, and anything else is inserted.
          if (id != null && !Equals(id, Activator.CreateInstance(key.PropertyType)) && await db.GetAsync<T>(id, trn) != null)
            await db.UpdateAsync(item, trn);
          else
            await Insert(db, trn, item);
        }
      });
      return this;
    }

    private static PropertyInfo Key<T>() => DapperPlusManager.Identities.TryGetValue(typeof(T), out var p) ? p : typeof(T).GetProperties().FirstOrDefault(p => p.IsDefined(typeof(System.ComponentModel.DataAnnotations.KeyAttribute), true)) ?? typeof(T).GetProperty("Id");

    private static async Task Insert<T>(IDbConnection db, IDbTransaction trn, T item) where T : class
    {
      var id = await db.InsertAsync(item, trn);
      var key = Key<T>();
      if (id != null && id != DBNull.Value)
        key.SetValue(item, Convert.ChangeType(id, Nullable.GetUnderlyingType(key.PropertyType) ?? key.PropertyType));
    }
  }

  public sealed class DapperPlusContext
  {
    internal readonly IDbConnection Connection;
    /// <summary>
    /// This stub's BulkOperation has only Transaction, so UseBulkOptions can set nothing else. The
    /// package's class has many more options.
    /// </summary>
    internal readonly BulkOperation Options = new();

    internal DapperPlusContext(IDbConnection connection) => Connection = connection;

    public async Task BulkActionAsync(Action<DapperPlusActionSet> action)
    {
      var set = new DapperPlusActionSet();
      action(set);
      var wasClosed = Connection.State == ConnectionState.Closed;
      if (wasClosed) Connection.Open();
      try
      {
        foreach (var a in set.Actions) await a(Connection, Options.Transaction);
      }
      finally
      {
        if (wasClosed) Connection.Close();
      }
    }
  }

  public static class DapperPlusExtensions
  {
    public static DapperPlusContext UseBulkOptions(this IDbConnection connection, Action<BulkOperation> options)
    {
      var context = new DapperPlusContext(connection);
      options(context.Options);
      return context;
    }

    public static Task BulkActionAsync(this IDbConnection connection, Action<DapperPlusActionSet> action)
      => new DapperPlusContext(connection).BulkActionAsync(action);
  }
}

namespace Z.BulkOperations
{
  /// <summary>Options of a bulk operation.</summary>
  public sealed class BulkOperation
  {
    public IDbTransaction Transaction { get; set; }
  }
}
