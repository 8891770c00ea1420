// Stand-in for Microsoft.Data.SqlClient (the SQL Server client): the classes the program calls,
// over PostgreSQL 15 through Npgsql. Command texts are T-SQL and are translated by TSql before they
// run; PostgreSQL errors come back as SqlException with SQL Server's numbers and message forms.
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Npgsql;

namespace Microsoft.Data.SqlClient
{
  public sealed class SqlConnection : DbConnection, IAsyncDisposable
  {
    static SqlConnection() => AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

    internal readonly NpgsqlConnection Pg = new();
    private string _cs = "";

    public SqlConnection() { }
    public SqlConnection(string connectionString) => ConnectionString = connectionString;

    public override string ConnectionString
    {
      get => _cs;
      set { _cs = value ?? ""; Pg.ConnectionString = ToNpgsql(_cs); }
    }

    /// <summary>Server=host,port;Database=;User Id=;Password=;Connect Timeout= → Npgsql's keys.</summary>
    internal static string ToNpgsql(string cs)
    {
      var b = new DbConnectionStringBuilder { ConnectionString = cs };
      string Get(params string[] keys) => keys.Where(b.ContainsKey).Select(k => Convert.ToString(b[k])).FirstOrDefault();
      var n = new NpgsqlConnectionStringBuilder { IncludeErrorDetail = true, SearchPath = "dbo,public" };
      var server = Get("Server", "Data Source", "Address", "Addr") ?? "localhost";
      server = Regex.Replace(server, "^tcp:", "", RegexOptions.IgnoreCase);
      var parts = server.Split(',');
      n.Host = parts[0].Trim() is "." or "(local)" or "" ? "localhost" : parts[0].Trim();
      if (parts.Length > 1 && int.TryParse(parts[1], out var port)) n.Port = port;
      if (Get("Database", "Initial Catalog") is { } db) n.Database = db;
      if (Get("User Id", "UID", "User") is { } user) n.Username = user;
      if (Get("Password", "PWD") is { } pw) n.Password = pw;
      if (Get("Connect Timeout", "Connection Timeout", "Timeout") is { } t) n.Timeout = int.Parse(t);
      return n.ConnectionString;
    }

    public override string Database => Pg.Database;
    public override string DataSource => Pg.DataSource;
    public override string ServerVersion => Pg.State == ConnectionState.Open ? Pg.ServerVersion : "";
    public override ConnectionState State => Pg.State;
    public override void ChangeDatabase(string databaseName) => Pg.ChangeDatabase(databaseName);
    public override void Close() { Current?.End(); Pg.Close(); }
    public Task CloseAsync() { Current?.End(); return Pg.CloseAsync(); }

    /// <summary>The last transaction begun here; it ends at the latest when the connection closes.</summary>
    internal SqlTransaction Current;

    /// <summary>The program sets MultipleActiveResultSets: its commands on one connection take turns here (SqlCommand.Run).</summary>
    internal readonly SemaphoreSlim Turn = new(1, 1);

    public override void Open()
    {
      try { Pg.Open(); }
      catch (Exception e) when (SqlException.From(e, this) is { } x) { throw x; }
    }

    public override async Task OpenAsync(CancellationToken cancellationToken)
    {
      try { await Pg.OpenAsync(cancellationToken).ConfigureAwait(false); }
      catch (Exception e) when (SqlException.From(e, this) is { } x) { throw x; }
    }

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
      => Current = new SqlTransaction(this, Pg.BeginTransaction(isolationLevel == IsolationLevel.Unspecified ? IsolationLevel.ReadCommitted : isolationLevel));

    public new SqlTransaction BeginTransaction() => (SqlTransaction)BeginDbTransaction(IsolationLevel.Unspecified);

    public Task<SqlTransaction> BeginTransactionAsync(CancellationToken cancellationToken = default)
      => Task.FromResult(Current = new SqlTransaction(this, Pg.BeginTransaction()));

    public new SqlCommand CreateCommand() => new() { Connection = this };
    protected override DbCommand CreateDbCommand() => CreateCommand();

    protected override void Dispose(bool disposing)
    {
      if (disposing) { Current?.End(); Pg.Dispose(); }
      base.Dispose(disposing);
    }

    public ValueTask DisposeAsync()
    {
      Dispose();
      return default;
    }
  }

  /// <summary>
  /// SQL Server's read committed makes a reader wait for rows another transaction has written and
  /// not yet committed, and the program relies on it: a record form raises RecordSaved before its
  /// commit, and the list reads the new row on its own connection. PostgreSQL's reader does not
  /// wait, so a transaction that has written keeps its tables here until it ends, and an awaited
  /// read of those tables on another connection waits for that end (SqlCommand.Run).
  /// </summary>
  public sealed class SqlTransaction : DbTransaction, IAsyncDisposable
  {
    private readonly SqlConnection _connection;
    internal readonly NpgsqlTransaction Pg;

    internal SqlTransaction(SqlConnection connection, NpgsqlTransaction pg)
    {
      _connection = connection;
      Pg = pg;
    }

    public new SqlConnection Connection => Pg.Connection == null ? null : _connection;
    protected override DbConnection DbConnection => Connection;
    public override IsolationLevel IsolationLevel => Pg.IsolationLevel;
    public override void Commit() { try { Pg.Commit(); } finally { End(); } }
    public override void Rollback() { try { Pg.Rollback(); } finally { End(); } }
    public async Task CommitAsync(CancellationToken cancellationToken = default) { try { await Pg.CommitAsync(cancellationToken).ConfigureAwait(false); } finally { End(); } }
    public async Task RollbackAsync(CancellationToken cancellationToken = default) { try { await Pg.RollbackAsync(cancellationToken).ConfigureAwait(false); } finally { End(); } }

    private static readonly Dictionary<SqlTransaction, HashSet<string>> Writing = [];
    private readonly TaskCompletionSource<bool> _ended = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private static readonly Regex Written = new(@"\b(?:insert\s+(?:into\s+)?|update\s+|delete\s+(?:from\s+)?|merge\s+(?:into\s+)?)(?:\[?dbo\]?\.)?\[?(?<t>\w+)", RegexOptions.IgnoreCase);

    /// <summary>Notes the tables a command of this transaction writes.</summary>
    internal void Wrote(string sql)
    {
      var tables = Written.Matches(sql).Cast<Match>().Select(m => m.Groups["t"].Value.ToLowerInvariant()).ToList();
      if (tables.Count == 0) return;
      lock (Writing)
      {
        if (_ended.Task.IsCompleted) return;
        if (!Writing.TryGetValue(this, out var set)) Writing[this] = set = [];
        set.UnionWith(tables);
      }
    }

    internal void End()
    {
      lock (Writing) Writing.Remove(this);
      _ended.TrySetResult(true);
    }

    /// <summary>The ends of the other transactions that have written a table the text names (a view named after it included).</summary>
    internal static Task[] Blocking(SqlTransaction own, string sql)
    {
      lock (Writing)
        return Writing.Where(w => w.Key != own && w.Value.Any(t => Regex.IsMatch(sql, @"\b" + t, RegexOptions.IgnoreCase)))
          .Select(w => (Task)w.Key._ended.Task).ToArray();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing) { End(); Pg.Dispose(); }
      base.Dispose(disposing);
    }

    public ValueTask DisposeAsync()
    {
      Dispose();
      return default;
    }
  }

  /// <summary>A command: parameters are Npgsql's; the T-SQL text is translated when it runs.</summary>
  public sealed class SqlCommand : DbCommand
  {
    private readonly NpgsqlCommand _params = new();
    private SqlConnection _connection;

    public SqlCommand() { }
    public SqlCommand(string cmdText, SqlConnection connection = null) { CommandText = cmdText; _connection = connection; }

    public override string CommandText { get; set; } = "";
    public override int CommandTimeout { get; set; } = 30;
    public override CommandType CommandType { get; set; } = CommandType.Text;
    public override bool DesignTimeVisible { get; set; }
    public override UpdateRowSource UpdatedRowSource { get; set; }
    public new SqlConnection Connection { get => _connection; set => _connection = value; }
    protected override DbConnection DbConnection { get => _connection; set => _connection = (SqlConnection)value; }
    protected override DbParameterCollection DbParameterCollection => _params.Parameters;
    protected override DbTransaction DbTransaction { get; set; }
    public override void Cancel() { }
    public override void Prepare() { }
    protected override DbParameter CreateDbParameter() => new NpgsqlParameter();

    private NpgsqlCommand Build()
    {
      var inputs = _params.Parameters.Where(p => p.Direction is ParameterDirection.Input or ParameterDirection.InputOutput).ToList();
      var sql = CommandType == CommandType.StoredProcedure
        ? TSql.Call(CommandText, inputs.Select(p => p.ParameterName))
        : TSql.Translate(CommandText);
      // A null parameter goes as a NULL literal: SQL Server takes a null anywhere, PostgreSQL cannot type
      // a bare null parameter (`@p IS NULL`: "could not determine data type of parameter $1").
      var nulls = inputs.Where(p => p.Value is null or DBNull).Select(p => "@" + p.ParameterName.TrimStart('@')).ToList();
      if (nulls.Count > 0)
        sql = Regex.Replace(sql, @"'[^']*'|""[^""]*""|@\w+", m => nulls.Contains(m.Value, StringComparer.OrdinalIgnoreCase) ? "null" : m.Value);
      var cmd = new NpgsqlCommand(sql, _connection.Pg, (DbTransaction as SqlTransaction)?.Pg) { CommandTimeout = CommandTimeout };
      foreach (var p in inputs.Where(p => p.Value is not (null or DBNull)))
      {
        var c = p.Clone();
        c.ParameterName = p.ParameterName.TrimStart('@').ToLowerInvariant();
        c.Value = p.Value switch
        {
          bool b => (short)(b ? 1 : 0),               // bit columns are smallint
          Enum e => Convert.ChangeType(e, Enum.GetUnderlyingType(e.GetType())),
          _ => p.Value
        };
        if (p.Value is bool || p.DbType == DbType.Boolean) c.DbType = DbType.Int16;
        cmd.Parameters.Add(c);
      }
      return cmd;
    }

    private void SetReturnValue(object value)
    {
      foreach (var p in _params.Parameters.Where(p => p.Direction == ParameterDirection.ReturnValue))
        p.Value = value ?? DBNull.Value;
    }

    private async Task<T> Run<T>(Func<NpgsqlCommand, Task<T>> run, bool awaited = false)
    {
      var own = DbTransaction as SqlTransaction;
      own?.Wrote(CommandText);
      // An awaited command waits, as on SQL Server, for the other transactions that wrote its
      // tables; not at all on a blocking call (the UI thread's own transaction could not end
      // meanwhile), and at most 2 s, since SQL Server locks rows, not whole tables.
      if (awaited && SqlTransaction.Blocking(own, CommandText) is { Length: > 0 } blocking)
        await Task.WhenAny(Task.WhenAll(blocking), Task.Delay(2000)).ConfigureAwait(false);
      // As SQL Server with MultipleActiveResultSets, commands sent at once on one connection all run:
      // here one after another, each when the one before (and its reader) is done.
      await _connection.Turn.WaitAsync().ConfigureAwait(false);
      try
      {
        while (_connection.Pg.FullState.HasFlag(ConnectionState.Fetching)) await Task.Delay(1).ConfigureAwait(false);
        using var cmd = Build();
        if (CommandType != CommandType.StoredProcedure) return await run(cmd).ConfigureAwait(false);
        var ret = await cmd.ExecuteScalarAsync().ConfigureAwait(false);
        SetReturnValue(ret);
        NpgsqlConnection.ClearAllPools(); // procedures change logins: idle pooled sessions must log in again
        return typeof(T) == typeof(int) ? (T)(object)-1 : default;
      }
      catch (Exception e) when (SqlException.From(e, _connection) is { } x) { throw x; }
      finally { _connection.Turn.Release(); }
    }

    public override int ExecuteNonQuery() => Run(c => Task.FromResult(c.ExecuteNonQuery())).GetAwaiter().GetResult();
    public override object ExecuteScalar() => Run(c => Task.FromResult(c.ExecuteScalar())).GetAwaiter().GetResult();
    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
      => Run<DbDataReader>(c => Task.FromResult<DbDataReader>(c.ExecuteReader(behavior))).GetAwaiter().GetResult();
    public override Task<int> ExecuteNonQueryAsync(CancellationToken ct) => Run(c => c.ExecuteNonQueryAsync(ct), true);
    public override Task<object> ExecuteScalarAsync(CancellationToken ct) => Run(c => c.ExecuteScalarAsync(ct), true);
    protected override async Task<DbDataReader> ExecuteDbDataReaderAsync(CommandBehavior behavior, CancellationToken ct)
      => await Run<DbDataReader>(async c => await c.ExecuteReaderAsync(behavior, ct).ConfigureAwait(false), true).ConfigureAwait(false);
  }

  /// <summary>SQL Server's error, made from PostgreSQL's: Number and Message as SQL Server gives them.</summary>
  public sealed class SqlException : DbException
  {
    private SqlException(string message, int number, Exception inner) : base(message, inner) => Number = number;

    public int Number { get; }
    public byte Class => 16;
    public byte State => 1;

    internal static SqlException From(Exception e, SqlConnection connection)
    {
      if (e is AggregateException { InnerException: { } ie }) e = ie;
      var db = connection?.Database;
      if (e is PostgresException p)
      {
        var table = "dbo." + p.TableName;
        var verb = Regex.Match(p.MessageText, @"^(insert|update|delete)", RegexOptions.IgnoreCase).Value.ToUpperInvariant();
        var key = Regex.Match(p.Detail ?? "", @"^Key \((?<c>.*?)\)=\((?<v>.*)\)");
        var (number, message) = p.SqlState switch
        {
          "23503" when p.MessageText.StartsWith("update or delete") => (547,
            $"The DELETE statement conflicted with the REFERENCE constraint \"{p.ConstraintName}\". The conflict occurred in database \"{db}\", table \"{table}\", column '{key.Groups["c"].Value}'."),
          "23503" => (547,
            $"The {verb} statement conflicted with the FOREIGN KEY constraint \"{p.ConstraintName}\". The conflict occurred in database \"{db}\", table \"{table}\", column '{key.Groups["c"].Value}'."),
          "23514" => (547, $"The {verb} statement conflicted with the CHECK constraint \"{p.ConstraintName}\". The conflict occurred in database \"{db}\", table \"{table}\"."),
          "23505" when p.ConstraintName.EndsWith("_pkey") || p.ConstraintName.StartsWith("pk", StringComparison.OrdinalIgnoreCase) => (2627,
            $"Violation of PRIMARY KEY constraint '{p.ConstraintName}'. Cannot insert duplicate key in object '{table}'. The duplicate key value is ({key.Groups["v"].Value})."),
          "23505" => (2601,
            $"Cannot insert duplicate key row in object '{table}' with unique index '{p.ConstraintName}'. The duplicate key value is ({key.Groups["v"].Value})."),
          "23502" => (515, $"Cannot insert the value NULL into column '{p.ColumnName}', table '{db}.{table}'; column does not allow nulls. {verb} fails."),
          "28000" => (18470, $"Login failed for user '{connection?.Pg.UserName}'. Reason: The account is disabled."),
          "28P01" => (18456, $"Login failed for user '{connection?.Pg.UserName}'."),
          "3D000" => (4060, $"Cannot open database \"{connection?.Pg.Database}\" requested by the login. The login failed."),
          "40001" or "40P01" => (1205, "Transaction was deadlocked on lock resources with another process and has been chosen as the deadlock victim. Rerun the transaction."),
          "P0001" when int.TryParse(p.Detail, out var n) => (n, p.MessageText),
          "P0001" => (50000, p.MessageText),
          _ => (50000, p.MessageText)
        };
        return new SqlException(message, number, e);
      }
      if (e is NpgsqlException or System.Net.Sockets.SocketException or TimeoutException)
        return new SqlException("A network-related or instance-specific error occurred while establishing a connection to SQL Server. (" + e.Message + ")", 53, e);
      return null;
    }
  }

  public sealed class SqlConnectionStringBuilder : DbConnectionStringBuilder
  {
    public SqlConnectionStringBuilder() { }
    public SqlConnectionStringBuilder(string connectionString) => ConnectionString = connectionString;

    public int ConnectTimeout
    {
      get => TryGetValue("Connect Timeout", out var v) ? Convert.ToInt32(v) : 15;
      set => this["Connect Timeout"] = value;
    }
  }
}
