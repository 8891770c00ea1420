// Setup entry of the SQL Server stand-in: loads the program's embedded migration scripts
// (<assembly>.Migrations._yyyyMMdd.NNN_name.sql) and applies them the way Expert.Services.DbUpMigrator
// does, journaling them in dbo.schemaversions. Args: connection string, path of Expert.exe (optional).
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using DbUp;
using DbUp.Engine;

var cs = args[0];
var scripts = new List<SqlScript>();
if (args.Length > 1 && File.Exists(args[1]))
{
  var asm = Assembly.LoadFrom(args[1]);
  var re = new Regex($@"{asm.GetName().Name}\.Migrations\._(?<date>\d{{8}})\.(?<file>(?<ord>\d+)_.*\.sql)$", RegexOptions.IgnoreCase);
  foreach (var f in asm.GetManifestResourceNames().Select(n => (n, m: re.Match(n))).Where(x => x.m.Success)
             .OrderBy(x => x.m.Groups["date"].Value, StringComparer.Ordinal).ThenBy(x => int.Parse(x.m.Groups["ord"].Value))
             .ThenBy(x => x.m.Groups["file"].Value, StringComparer.OrdinalIgnoreCase))
  {
    using var reader = new StreamReader(asm.GetManifestResourceStream(f.n)!, new UTF8Encoding(false), true);
    scripts.Add(new SqlScript($"{f.m.Groups["date"].Value}/{f.m.Groups["file"].Value}", reader.ReadToEnd()));
  }
}
Console.WriteLine($"DbSetup: {scripts.Count} migration script(s)");
var result = DeployChanges.To.SqlDatabase(cs).WithScripts(scripts).WithTransactionPerScript().WithVariablesDisabled()
  .JournalToSqlTable("dbo", "schemaversions").LogToConsole().Build().PerformUpgrade();
if (!result.Successful) { Console.Error.WriteLine(result.Error); return 1; }
return 0;
