// Stand-in for Dommel (not served): the members the program calls — AddSqlBuilder, SqlServerSqlBuilder,
// InsertAsync/UpdateAsync/GetAsync — generating SQL from [Table]/[Key]/[DatabaseGenerated]/[NotMapped], over Dapper.
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Reflection;
using Dapper;


namespace Dommel
{
  /// <summary>Builds the dialect-specific parts of the generated SQL.</summary>
  public interface ISqlBuilder
  {
    string QuoteIdentifier(string identifier);
    /// <summary>
    /// Dommel's own ISqlBuilder has more members than these two, such as paging and parameter
    /// prefixing, and its BuildInsert also takes the entity type; this stub's builders only quote
    /// names and build inserts.
    /// </summary>
    string BuildInsert(string tableName, string[] columnNames, string[] paramNames, PropertyInfo keyProperty);
  }

  public sealed class SqlServerSqlBuilder : ISqlBuilder
  {
    public string QuoteIdentifier(string identifier) => $"[{identifier}]";

    /// <summary>
    /// Dommel's SQL Server builder starts its insert with set nocount on; this stub leaves that
    /// out.
    /// </summary>
    public string BuildInsert(string tableName, string[] columnNames, string[] paramNames, PropertyInfo keyProperty)
      => columnNames.Length == 0
        ? $"insert into {tableName} default values; select scope_identity()"
        : $"insert into {tableName} ({string.Join(", ", columnNames)}) values ({string.Join(", ", paramNames)}); select scope_identity()";
  }

  public static class DommelMapper
  {
    private static readonly ConcurrentDictionary<string, ISqlBuilder> Builders = new(StringComparer.OrdinalIgnoreCase);
    private static readonly ConcurrentDictionary<Type, Map> Maps = new();

    public static void AddSqlBuilder(Type connectionType, ISqlBuilder builder) => Builders[connectionType.Name] = builder;

    internal static ISqlBuilder Builder(IDbConnection connection)
      => Builders.TryGetValue(connection.GetType().Name, out var b) ? b : new SqlServerSqlBuilder();

    /// <summary>Table, key and the writable columns of an entity type.</summary>
    internal sealed class Map
    {
      public string Table;
      public PropertyInfo Key;
      public bool KeyIsIdentity;
      public PropertyInfo[] Columns;
    }

    internal static Map MapOf(Type type) => Maps.GetOrAdd(type, t =>
    {
      var props = t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToArray();
      var key = props.FirstOrDefault(p => p.IsDefined(typeof(KeyAttribute), true)) ?? props.FirstOrDefault(p => p.Name.Equals("Id", StringComparison.OrdinalIgnoreCase))
                ?? throw new InvalidOperationException($"Could not find the key property for type '{t.Name}'.");
      var table = t.GetCustomAttribute<TableAttribute>(true);
      var keyGen = key.GetCustomAttribute<DatabaseGeneratedAttribute>(true)?.DatabaseGeneratedOption;
      return new Map
      {
        Table = table == null ? t.Name + "s" : string.IsNullOrEmpty(table.Schema) ? table.Name : table.Schema + "." + table.Name,
        Key = key,
        KeyIsIdentity = keyGen != DatabaseGeneratedOption.None,
        Columns = props.Where(p => p != key && p.CanWrite && IsSimple(p.PropertyType)
                                   && !p.IsDefined(typeof(NotMappedAttribute), true)
                                   && (p.GetCustomAttribute<DatabaseGeneratedAttribute>(true)?.DatabaseGeneratedOption ?? DatabaseGeneratedOption.None) == DatabaseGeneratedOption.None)
          .ToArray()
      };
    });

    private static bool IsSimple(Type t)
    {
      t = Nullable.GetUnderlyingType(t) ?? t;
      return t.IsPrimitive || t.IsEnum || t == typeof(object) || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(DateTimeOffset)
             || t == typeof(TimeSpan) || t == typeof(Guid) || t == typeof(byte[]);
    }

    internal static string Quote(ISqlBuilder b, string table) => string.Join(".", table.Split('.').Select(b.QuoteIdentifier));

    internal static string InsertSql(IDbConnection connection, Type type)
    {
      var b = Builder(connection);
      var m = MapOf(type);
      var cols = m.KeyIsIdentity ? m.Columns : new[] { m.Key }.Concat(m.Columns).ToArray();
      return b.BuildInsert(Quote(b, m.Table), cols.Select(c => b.QuoteIdentifier(c.Name)).ToArray(), cols.Select(c => "@" + c.Name).ToArray(), m.Key);
    }

    internal static string UpdateSql(IDbConnection connection, Type type)
    {
      var b = Builder(connection);
      var m = MapOf(type);
      return $"update {Quote(b, m.Table)} set {string.Join(", ", m.Columns.Select(c => $"{b.QuoteIdentifier(c.Name)} = @{c.Name}"))} where {b.QuoteIdentifier(m.Key.Name)} = @{m.Key.Name}";
    }

    /// <summary>Inserts the entity and returns the new key (the identity value).</summary>
    public static async Task<object> InsertAsync<TEntity>(this IDbConnection connection, TEntity entity, IDbTransaction transaction = null, CancellationToken cancellationToken = default)
      where TEntity : class
    {
      var m = MapOf(typeof(TEntity));
      var id = await connection.ExecuteScalarAsync(new CommandDefinition(InsertSql(connection, typeof(TEntity)), entity, transaction, cancellationToken: cancellationToken));
      return m.KeyIsIdentity ? id : m.Key.GetValue(entity);
    }

    public static async Task<bool> UpdateAsync<TEntity>(this IDbConnection connection, TEntity entity, IDbTransaction transaction = null, CancellationToken cancellationToken = default)
      => await connection.ExecuteAsync(new CommandDefinition(UpdateSql(connection, typeof(TEntity)), entity, transaction, cancellationToken: cancellationToken)) > 0;

    public static Task<TEntity> GetAsync<TEntity>(this IDbConnection connection, object id, IDbTransaction transaction = null, CancellationToken cancellationToken = default)
      where TEntity : class
    {
      var b = Builder(connection);
      var m = MapOf(typeof(TEntity));
      var table = Quote(b, m.Table);
      var p = new DynamicParameters();
      p.Add("Id", id);
      return connection.QueryFirstOrDefaultAsync<TEntity>(new CommandDefinition(
        $"select * from {table} where {table}.{b.QuoteIdentifier(m.Key.Name)} = @Id", p, transaction, cancellationToken: cancellationToken));
    }
  }

}
