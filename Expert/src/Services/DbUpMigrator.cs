/*
 * Applies SQL migration scripts embedded in this assembly to the configured SQL Server database
 * through DbUp. Upgrade and IsUpgradeRequired both read the connection string from
 * Program.LocalSettings, load the embedded scripts in date-then-number order, and build the same
 * engine. That engine records applied script names in dbo.schemaversions, so each name runs only
 * once. Upgrade executes the pending scripts, while IsUpgradeRequired only asks whether any
 * remain.
 */
using Expert.Utils;
using DbUp;
using DbUp.Engine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Expert.Services
{
  public class DbUpMigrator
  {
    private const string Schema = "dbo";
    private const string JournalTable = "schemaversions";

    /// <summary>
    /// Each script runs in its own transaction, so a failure rolls back only that script while
    /// earlier ones stay applied. Variable substitution is off, so $name$ tokens in the SQL are
    /// left as written.
    /// </summary>
    private UpgradeEngine BuildEngine(string cs, IEnumerable<SqlScript> scripts)
      => DeployChanges.To
          .SqlDatabase(cs)
          .WithScripts(scripts)
          .WithTransactionPerScript()
          .WithVariablesDisabled()
          .JournalToSqlTable(Schema, JournalTable)
          .LogTo(new DbUpNLogAdapter(Program.Log))
          .Build();

    private static string GetConnectionString()
    {
      var cs = Program.LocalSettings?.ConnectionString;
      if (string.IsNullOrWhiteSpace(cs))
        throw new InvalidOperationException("Строка подключения не настроена.");
      return cs;
    }

    public void Upgrade()
    {
      var cs = GetConnectionString();

      var asm = typeof(DbUpMigrator).Assembly;

      // Собираем все скрипты в формате yyyyMMdd/NNN_*.sql, сортируем
      var scripts = LoadEmbeddedScripts(asm).ToList();
      if (scripts.Count == 0)
      {
        Program.Log.Info("DbUp: скриптов не найдено (Migrations/yyyyMMdd/NNN_name.sql).");
        return;
      }
      Program.Log.Info($"{asm.GetName().Name} DbUp: найдено {scripts.Count} скриптов sql");

      var engine = BuildEngine(cs, scripts);
      // A failed run rethrows the error DbUp reports; scripts that succeeded before it remain in
      // the journal.
      if (engine.PerformUpgrade() is { Successful: false } r) throw r.Error;
    }

    public bool IsUpgradeRequired()
    {
      var cs = GetConnectionString();
      var scripts = LoadEmbeddedScripts(typeof(DbUpMigrator).Assembly).ToList();
      if (scripts.Count == 0) return false;

      var engine = BuildEngine(cs, scripts);
      // Pending scripts are found by comparing names of the form "date/file" with the journal, so
      // renaming a resource makes it look new and it runs again.
      return engine.GetScriptsToExecute().Any();
    }

    // Регэксп для имени ресурса: <AssemblyName>.Migrations._yyyyMMdd.NNN_name.sql
    private static IEnumerable<SqlScript> LoadEmbeddedScripts(Assembly asm)
    {
      var prefix = asm.GetName().Name; // обычно совпадает с namespace по умолчанию
      // For a resource ending in "Migrations._yyyyMMdd.002_add.sql", date holds the eight digits,
      // file is "002_add.sql" and ord parses to 2.
      var re = new Regex(
          $@"{prefix}\.Migrations\._(?<date>\d{{8}})\.(?<file>(?<ord>\d+)_.*\.sql)$",
          RegexOptions.IgnoreCase | RegexOptions.Compiled);

      // Dates are compared as fixed eight-digit strings. Ord is numeric, so "10_x" sorts after
      // "9_y". The file name only breaks ties.
      var files = asm.GetManifestResourceNames()
          .Select(n => new { Name = n, Match = re.Match(n) })
          .Where(x => x.Match.Success)
          .Select(x => new
          {
            x.Name,
            date = x.Match.Groups["date"].Value,
            ord = int.Parse(x.Match.Groups["ord"].Value),
            file = x.Match.Groups["file"].Value
          })
          // сортировка по дате, затем по номеру в пределах дня
          .OrderBy(x => x.date, StringComparer.Ordinal)
          .ThenBy(x => x.ord)
          .ThenBy(x => x.file, StringComparer.OrdinalIgnoreCase)
          .ToList();

      foreach (var f in files)
      {
        using var stream = asm.GetManifestResourceStream(f.Name)
                           ?? throw new InvalidOperationException("Ресурс не найден: " + f.Name);
        // BOM detection is on, so a leading UTF-8 BOM is stripped rather than sent to the server
        // as part of the SQL.
        using var reader = new StreamReader(stream, new UTF8Encoding(false), detectEncodingFromByteOrderMarks: true);
        var content = reader.ReadToEnd();

        // Возвращаем DbUp-скрипт как SqlScript(name, content)
        yield return new SqlScript($"{f.date}/{f.file}", content);
      }
    }
  }
}
