// Stand-in for DbUp's SQL Server support (dbup-sqlserver): DeployChanges.To.SqlDatabase and
// JournalToSqlTable, built on the served dbup-core over the SqlConnection stand-in.
using System.Data;
using DbUp.Builder;
using DbUp.Engine;
using DbUp.Engine.Output;
using DbUp.Engine.Transactions;
using DbUp.Support;
using Microsoft.Data.SqlClient;

namespace DbUp
{
  public static class SqlServerExtensions
  {
    public static UpgradeEngineBuilder SqlDatabase(this SupportedDatabases supported, string connectionString, string schema = null)
    {
      var builder = new UpgradeEngineBuilder();
      builder.Configure(c => c.ConnectionManager = new SqlConnectionManager(connectionString));
      builder.Configure(c => c.ScriptExecutor = new SqlScriptExecutor(() => c.ConnectionManager, () => c.Log, schema,
        () => c.VariablesEnabled, c.ScriptPreprocessors, () => c.Journal));
      builder.Configure(c => c.Journal = new SqlTableJournal(() => c.ConnectionManager, () => c.Log, schema ?? "dbo", "SchemaVersions"));
      return builder;
    }

    public static UpgradeEngineBuilder JournalToSqlTable(this UpgradeEngineBuilder builder, string schema, string table)
    {
      builder.Configure(c => c.Journal = new SqlTableJournal(() => c.ConnectionManager, () => c.Log, schema, table));
      return builder;
    }
  }

  internal sealed class SqlObjects : SqlObjectParser
  {
    public SqlObjects() : base("[", "]") { }
  }

  internal sealed class SqlConnectionManager : DatabaseConnectionManager
  {
    public SqlConnectionManager(string connectionString) : base(_ => new SqlConnection(connectionString)) { }

    public override IEnumerable<string> SplitScriptIntoCommands(string scriptContents)
      => new SqlCommandSplitter().SplitScriptIntoCommands(scriptContents);
  }

  internal sealed class SqlScriptExecutor : ScriptExecutor
  {
    public SqlScriptExecutor(Func<IConnectionManager> connectionManager, Func<IUpgradeLog> log, string schema,
      Func<bool> variablesEnabled, IEnumerable<IScriptPreprocessor> preprocessors, Func<IJournal> journal)
      : base(connectionManager, new SqlObjects(), log, schema, variablesEnabled, preprocessors, journal) { }

    /// <summary>
    /// dbup-sqlserver looks the schema up in sys.schemas and creates it through T-SQL when it is
    /// missing; this stub sends create schema if not exists instead.
    /// </summary>
    protected override string GetVerifySchemaSql(string schema) => $"create schema if not exists {schema}";

    protected override void ExecuteCommandsWithinExceptionHandler(int index, SqlScript script, Action executeCommand)
    {
      try { executeCommand(); }
      catch (SqlException e)
      {
        Log().LogInformation("SQL exception has occurred in script: '{0}'", script.Name);
        Log().LogError("Script block number: {0}; Error number: {1}; Message: {2}", index, e.Number, e.Message);
        throw;
      }
    }
  }

  internal sealed class SqlTableJournal : TableJournal
  {
    public SqlTableJournal(Func<IConnectionManager> connectionManager, Func<IUpgradeLog> logger, string schema, string table)
      : base(connectionManager, logger, new SqlObjects(), schema, table) { }

    protected override string GetInsertJournalEntrySql(string scriptName, string applied)
      => $"insert into {FqSchemaTableName} (ScriptName, Applied) values ({scriptName}, {applied})";

    protected override string GetJournalEntriesSql() => $"select [ScriptName] from {FqSchemaTableName} order by [ScriptName]";

    protected override string CreateSchemaTableSql(string quotedPrimaryKeyName)
      => $"create table {FqSchemaTableName} ([Id] int identity(1,1) not null constraint {quotedPrimaryKeyName} primary key, " +
         "[ScriptName] nvarchar(255) not null, [Applied] datetime not null)";

    protected override string DoesTableExistSql()
      => $"select count(*) from information_schema.tables where table_name = '{UnquoteSqlObjectName(FqSchemaTableName.Split('.').Last())}'" +
         (string.IsNullOrEmpty(SchemaTableSchema) ? "" : $" and table_schema = '{SchemaTableSchema}'");
  }
}
