// Part of the SQL Server stand-in: statement splitting, expressions, DDL and procedures (T-SQL → PostgreSQL).
using System.Text;
using static Microsoft.Data.SqlClient.TSql;

namespace Microsoft.Data.SqlClient
{
  internal sealed class Translator
  {
    private readonly Dictionary<string, List<T>> _vars = new(StringComparer.OrdinalIgnoreCase); // DECLAREd batch values
    private readonly HashSet<string> _strVars = new(StringComparer.OrdinalIgnoreCase);
    private readonly List<string> _decl = new();
    private bool _proc, _do;                                                                           // plpgsql body: @x → _x

    private static T W(string s) => new(K.W, s);
    private static T O(string s) => new(K.O, s);
    private static List<T> L(string sql) => Lex(sql);
    private static T At(List<T> t, int i) => i >= 0 && i < t.Count ? t[i] : null;
    private static bool Is(List<T> t, int i, params string[] w) => At(t, i)?.Is(w) == true;

    internal static int Close(List<T> t, int open)
    {
      int d = 0;
      for (int i = open; i < t.Count; i++)
      {
        if (t[i].Op("(")) d++;
        else if (t[i].Op(")") && --d == 0) return i;
      }
      throw new NotSupportedException("Unbalanced parentheses: " + Join(t));
    }

    /// <summary>Splits t[from..to) at depth-0 commas.</summary>
    internal static List<List<T>> Args(List<T> t, int from, int to)
    {
      var r = new List<List<T>> { new() };
      for (int i = from, d = 0; i < to; i++)
      {
        if (t[i].Op("(")) d++;
        if (t[i].Op(")")) d--;
        if (d == 0 && t[i].Op(",")) r.Add(new List<T>());
        else r[r.Count - 1].Add(t[i]);
      }
      return r.Count == 1 && r[0].Count == 0 ? new List<List<T>>() : r;
    }

    // ------------------------------------------------------------------ batches
    public string Batch(List<T> t)
    {
      int h = Is(t, 0, "create") && Is(t, 1, "or") && Is(t, 2, "alter") ? 3 : Is(t, 0, "create", "alter") ? 1 : -1;
      if (h > 0 && Is(t, h, "proc", "procedure")) return Procedure(t, h + 1);
      if (h > 0 && Is(t, h, "function")) return Function(t, h + 1);
      if (h > 0 && Is(t, h, "view")) return View(t, h + 1);
      var stmts = Split(t, 0, t.Count);
      // update …; if @@rowcount = 0 insert … → one statement
      for (int k = 0; k + 2 < stmts.Count; k++)
        if (stmts[k][0].Is("update") && Join(stmts[k + 1]).Replace(" ", "").Equals("if@@rowcount=0", StringComparison.OrdinalIgnoreCase) && stmts[k + 2][0].Is("insert"))
        {
          stmts[k] = L("with __u as (" + Join(stmts[k]) + " returning 1) " + Join(stmts[k + 2]).Replace(" values (", " select ").TrimEnd(')', ' ') + " where not exists (select 1 from __u)");
          stmts.RemoveRange(k + 1, 2);
        }
      if (stmts.Any(IsControl)) return Do(t);
      var r = new List<string>();
      foreach (var s in stmts)
      {
        if (s[0].Is("declare")) { Declare(s); continue; }
        var x = Simple(s);
        if (!string.IsNullOrWhiteSpace(x)) r.Add(x.TrimEnd(';'));
      }
      return r.Count == 0 ? "select" : string.Join(";\n", r);
    }

    private static bool IsControl(List<T> s) => s[0].Is("if", "while", "print", "raiserror", "throw", "exec", "execute", "return")
                                                || (s[0].Is("begin") && !Is(s, 1, "tran", "transaction"))
                                                || (s[0].Is("set") && At(s, 1)?.K == K.V)
                                                || (s[0].Is("select") && At(s, 1)?.K == K.V && Is(s, 2) == false && At(s, 2)?.Op("=") == true);

    private List<List<T>> Split(List<T> t, int from, int to)
    {
      var r = new List<List<T>>();
      int i = from;
      while (i < to)
      {
        if (t[i].Op(";")) { i++; continue; }
        int e = End(t, i, to);
        r.Add(t.GetRange(i, e - i));
        i = e;
      }
      return r;
    }

    /// <summary>End (exclusive) of the statement that starts at i.</summary>
    private static int End(List<T> t, int i, int to)
    {
      int d = 0, cas = 0;
      for (int j = i; j < to; j++)
      {
        var x = t[j];
        if (d == 0 && j > i && (x.Op(";") || StartsStmt(t, i, j, cas))) return j;
        if (x.Op("(")) d++;
        else if (x.Op(")")) d--;
        else if (x.Is("case")) cas++;
        else if (x.Is("end") && cas > 0) cas--;
      }
      return to;
    }

    private static bool StartsStmt(List<T> t, int start, int j, int cas)
    {
      var x = t[j];
      var first = t[start];
      var prev = t[j - 1];
      if (x.K != K.W) return false;
      switch (x.S.ToLowerInvariant())
      {
        case "select":
          if (prev.Is("union", "all", "except", "intersect", "as") || prev.Op(")") || first.Is("with", "create", "alter", "if", "while")) return false;
          return !(first.Is("insert") && !Enumerable.Range(start, j - start).Any(k => t[k].Is("values")));
        case "with":
          return !first.Is("create", "alter") && At(t, j + 1)?.K is K.W or K.Q && (Is(t, j + 2, "as") || At(t, j + 2)?.Op("(") == true);
        case "set":
          return !first.Is("update", "merge", "alter");
        case "insert": case "update": case "delete":
          return !prev.Is("then", "for", "instead", "after", "grant", "revoke") && !(prev.Is("on") && !x.Is("insert")) && !prev.Op(",") && !first.Is("grant", "revoke", "create");
        case "drop":
          return !first.Is("alter");
        case "if":
          return !prev.Is("table", "view", "index", "function", "procedure", "proc", "schema", "trigger", "type", "column", "constraint", "exists");
        case "exec": case "execute":
          return !prev.Is("with", "grant");
        case "alter":
          return !prev.Is("or");
        case "else": case "end":
          return cas == 0;
        case "create": case "declare": case "while": case "print": case "grant": case "commit": case "rollback": case "return":
        case "merge": case "truncate": case "raiserror": case "throw": case "begin": case "go":
          return true;
        default:
          return false;
      }
    }

    // ------------------------------------------------------------------ statements
    private void Declare(List<T> s)
    {
      foreach (var a in Args(s, 1, s.Count))
      {
        int eq = a.FindIndex(x => x.Op("="));
        var type = MapType(a.GetRange(1, (eq < 0 ? a.Count : eq) - 1), false);
        if (_proc)
        {
          _decl.Add($"{Var(a[0])} {type};");
          if (IsText(type)) _strVars.Add(a[0].S);
          if (eq >= 0) _body.AppendLine($"{Var(a[0])} := {Expr(a.GetRange(eq + 1, a.Count - eq - 1))};");
        }
        else _vars[a[0].S] = L($"cast(({Expr(a.GetRange(eq + 1, a.Count - eq - 1))}) as {type})");
      }
    }

    private StringBuilder _body = new();

    /// <summary>A statement that is not control flow.</summary>
    private string Simple(List<T> s)
    {
      var f = s[0];
      if (f.Is("set"))
      {
        if (Is(s, 1, "identity_insert") && Is(s, s.Count - 1, "off"))
        {
          var tbl = Join(s.GetRange(2, s.Count - 3));
          // Only IDENTITY_INSERT OFF produces SQL: it moves the id sequence past max(id). Identity
          // columns made here accept explicit values at any time, whereas SQL Server rejects them
          // unless IDENTITY_INSERT is ON.
          return $"select setval(pg_get_serial_sequence('{tbl.Replace("\"", "").Replace("'", "''")}', 'id'), coalesce(max(id), 0) + 1, false) from {tbl}";
        }
        // Any other SET, such as NOCOUNT, XACT_ABORT or IDENTITY_INSERT ON, yields no SQL and has
        // no effect here, unlike SQL Server.
        return "";
      }
      // BEGIN TRAN, COMMIT and ROLLBACK give no SQL, so a batch opens and ends no transaction of
      // its own, unlike SQL Server.
      if (f.Is("begin") || f.Is("commit", "rollback", "go", "use")) return "";
      if (f.Is("create", "alter"))
      {
        if (Is(s, 1, "table")) return f.Is("create") ? CreateTable(s) : AlterTable(s);
        if (Is(s, 1, "schema")) return "create schema if not exists " + Expr(s.GetRange(2, s.Count - 2));
      }
      if (f.Is("drop") && Is(s, 1, "index"))
      {
        int on = s.FindIndex(x => x.Is("on"));
        var schema = on > 0 && At(s, on + 2)?.Op(".") == true ? Expr(s.GetRange(on + 1, 1)) + "." : "";
        var ifx = Is(s, 2, "if") ? "if exists " : "";
        return "drop index " + ifx + schema + Expr(s.GetRange(ifx == "" ? 2 : 4, 1));
      }
      if (f.Is("insert") && !Is(s, 1, "into")) s.Insert(1, W("into"));
      if (f.Is("delete") && !Is(s, 1, "from")) s.Insert(1, W("from"));
      return Expr(s);
    }

    private string Expr(List<T> s) => Join(Conv(s));

    private List<T> Conv(List<T> src)
    {
      var s = Pre(src);
      var o = new List<T>();
      var limits = new Dictionary<int, string>();
      int depth = 0;
      bool prevStr = false;
      for (int i = 0; i < s.Count; i++)
      {
        var x = s[i];
        var nx = At(s, i + 1);
        bool str = false;
        if (x.Op("(")) depth++;
        else if (x.Op(")"))
        {
          if (limits.TryGetValue(depth, out var l)) { o.Add(W("limit")); o.Add(new T(K.N, l)); limits.Remove(depth); }
          depth--;
          str = prevStr;
        }
        else if (x.Is("top"))
        {
          if (nx?.Op("(") == true) { limits[depth] = Expr(s.GetRange(i + 2, Close(s, i + 1) - i - 2)); i = Close(s, i + 1); }
          else { limits[depth] = nx.S; i++; }
          continue;
        }
        else if (x.K == K.W && nx?.Op("(") == true && Function(s, ref i, o, out str)) { prevStr = str; continue; }
        else if (x.Is("information_schema") && At(s, i + 1)?.Op(".") == true) x = W("mssql_information_schema");
        else if (x.K == K.V)
        {
          if (_vars.TryGetValue(x.S, out var repl)) { o.Add(O("(")); o.AddRange(repl); o.Add(O(")")); prevStr = false; continue; }
          str = _strVars.Contains(x.S);
          // @@TRANCOUNT and @@ERROR always read 0 here, where SQL Server gives the open
          // transaction count and the last error number.
          x = x.S.ToLowerInvariant() switch
          {
            "@@rowcount" => W("__rc"),
            "@@identity" => W("lastval()"),
            "@@trancount" or "@@error" => new T(K.N, "0"),
            var v when _proc => Var(x),
            var v => new T(K.V, v)
          };
        }
        else if (x.K == K.S) str = true;
        else if (x.Op("+") && (prevStr || nx?.K == K.S || (nx?.K == K.V && _strVars.Contains(nx.S)) || nx?.Is(StrFns) == true)) x = O("||");
        o.Add(x);
        prevStr = str;
      }
      if (limits.TryGetValue(0, out var l0)) { o.Add(W("limit")); o.Add(new T(K.N, l0)); }
      return o;
    }

    private static readonly string[] StrFns = { "quotename", "concat", "upper", "lower", "ltrim", "rtrim", "trim", "replace", "left", "right", "substring", "char", "nchar", "format" };

    /// <summary>Rewrites a T-SQL function call at s[i]; false leaves it as written.</summary>
    private bool Function(List<T> s, ref int i, List<T> o, out bool str)
    {
      str = s[i].Is(StrFns);
      int c = Close(s, i + 1);
      var a = Args(s, i + 2, c);
      // These calls differ from SQL Server. CHARINDEX ignores a start position. QUOTENAME with a
      // quote character always quotes with a single quote. DATEDIFF in any unit other than day or
      // month gives the difference of years. SUSER_SNAME ignores its argument. SCOPE_IDENTITY
      // becomes lastval(), which is not limited to the current scope. FORMAT with a culture or a
      // non-literal format is passed on as written.
      string r = s[i].S.ToLowerInvariant() switch
      {
        "isnull" => $"coalesce({string.Join(", ", a.Select(Expr))})",
        "getdate" or "sysdatetime" => "localtimestamp",
        "getutcdate" => "(now() at time zone 'utc')",
        "suser_sname" or "suser_name" or "original_login" => "(session_user::text collate ci)",
        "scope_identity" => "lastval()",
        "newid" => "gen_random_uuid()",
        "convert" => $"cast({Expr(a[1])} as {MapType(a[0], false)})",
        "cast" when a.Count == 1 && a[0].FindLastIndex(x => x.Is("as")) is var k and > 0 =>
          $"cast({Expr(a[0].GetRange(0, k))} as {MapType(a[0].GetRange(k + 1, a[0].Count - k - 1), false)})",
        "format" when a.Count == 2 && a[1][0].K == K.S => $"to_char({Expr(a[0])}, '{Picture(a[1][0].S.Trim('\''))}')",
        "openjson" => $"json_array_elements_text(cast({Expr(a[0])} as json))",
        "len" => $"length(rtrim({Expr(a[0])}))",
        "datalength" => $"octet_length({Expr(a[0])})",
        "iif" => $"(case when {Expr(a[0])} then {Expr(a[1])} else {Expr(a[2])} end)",
        "charindex" => $"strpos({Expr(a[1])}, {Expr(a[0])})",
        "object_id" => $"cast(to_regclass({Expr(a[0])}) as oid)",
        "string_agg" when Is(s, c + 1, "within") && Is(s, c + 2, "group") => WithinGroup(s, ref c, a),
        "dateadd" => $"(cast({Expr(a[2])} as timestamp) + ({Expr(a[1])}) * interval '1 {Unit(a[0])}')",
        "datediff" => Unit(a[0]) switch
        {
          "day" => $"(cast({Expr(a[2])} as date) - cast({Expr(a[1])} as date))",
          "month" => $"cast((date_part('year', {Expr(a[2])}) - date_part('year', {Expr(a[1])})) * 12 + date_part('month', {Expr(a[2])}) - date_part('month', {Expr(a[1])}) as int)",
          var u => $"cast(date_part('year', {Expr(a[2])}) - date_part('year', {Expr(a[1])}) as int)"
        },
        "quotename" when a.Count == 2 => $"('''' || replace({Expr(a[0])}, '''', '''''') || '''')",
        "quotename" => $"('[' || replace({Expr(a[0])}, ']', ']]') || ']')",
        _ => null
      };
      if (r == null) return false;
      o.AddRange(L(r));
      i = c;
      return true;
    }

    /// <summary>A .NET format picture → to_char's: dates as dd.MM.yyyy HH:mm:ss, numbers as 00000.</summary>
    private static string Picture(string f) => f.IndexOfAny("dMyHhms".ToCharArray()) < 0
      ? "FM" + f.Replace('#', '9')
      : System.Text.RegularExpressions.Regex.Replace(f, "yyyy|yy|MM|dd|HH|hh|mm|ss", m => m.Value switch
        { "yyyy" => "YYYY", "yy" => "YY", "dd" => "DD", "HH" => "HH24", "hh" => "HH12", "mm" => "MI", "ss" => "SS", var v => v });

    /// <summary>
    /// Any other datepart, such as ms or quarter, is taken as second here, where SQL Server would
    /// use that unit.
    /// </summary>
    private static string Unit(List<T> u) => u[0].S.ToLowerInvariant() switch
    {
      "dd" or "d" or "day" => "day", "mm" or "m" or "month" => "month", "yy" or "yyyy" or "year" => "year",
      "wk" or "ww" or "week" => "week", "hh" or "hour" => "hour", "mi" or "n" or "minute" => "minute", _ => "second"
    };

    /// <summary>STRING_AGG(x, sep) WITHIN GROUP (ORDER BY …) → string_agg(x, sep ORDER BY …).</summary>
    private string WithinGroup(List<T> s, ref int c, List<List<T>> a)
    {
      int open = c + 3, close = Close(s, open);
      var order = Expr(s.GetRange(open + 1, close - open - 1));
      c = close;
      return $"string_agg(cast({Expr(a[0])} as text), {Expr(a[1])} {order})";
    }

    /// <summary>(SELECT a, b … ORDER BY … FOR JSON PATH) → (SELECT json_agg(json_build_object('a', a, …) ORDER BY …)::text …).</summary>
    private static List<T> ForJson(List<T> s)
    {
      for (int f = s.FindIndex(x => x.Is("for")); f >= 0; f = s.FindIndex(f + 1, x => x.Is("for")))
      {
        if (!Is(s, f + 1, "json") || !Is(s, f + 2, "path")) continue;
        int open = f, d = 0;
        for (; open >= 0; open--)
        {
          if (s[open].Op(")")) d++;
          else if (s[open].Op("(") && d-- == 0) break;
        }
        int sel = open + 1, from = -1, order = -1;
        for (int k = sel + 1, dd = 0; k < f; k++)
        {
          if (s[k].Op("(")) dd++;
          else if (s[k].Op(")")) dd--;
          else if (dd == 0 && from < 0 && s[k].Is("from")) from = k;
          else if (dd == 0 && s[k].Is("order") && Is(s, k + 1, "by")) order = k;
        }
        var items = Args(s, sel + 1, from).Select(i =>
        {
          var key = Is(i, i.Count - 2, "as") ? i[i.Count - 1].S : i[i.Count - 1].S;
          var expr = Is(i, i.Count - 2, "as") ? i.GetRange(0, i.Count - 2) : i;
          return $"'{key}', {Join(expr)}";
        });
        var orderBy = order < 0 ? "" : " " + Join(s.GetRange(order, f - order));
        var repl = L($"select cast(json_agg(json_build_object({string.Join(", ", items)}){orderBy}) as text) {Join(s.GetRange(from, (order < 0 ? f : order) - from))}");
        s.RemoveRange(sel, f + 3 - sel);
        s.InsertRange(sel, repl);
        f = sel;
      }
      return s;
    }

    /// <summary>Token rewrites that need no expression context: APPLY, hints, storage clauses, MERGE … BY TARGET.</summary>
    private static List<T> Pre(List<T> src)
    {
      var s = ForJson(new List<T>(src));
      for (int i = 0; i < s.Count; i++)
      {
        var x = s[i];
        // Clustering keywords, filegroup clauses, WITH (…) options and table hints, and WITH
        // CHECK/NOCHECK are removed here and take no effect.
        if (x.Is("clustered", "nonclustered", "rowguidcol")) s.RemoveAt(i--);
        else if (x.Is("select") && At(s, i + 1)?.K == K.V && Join(s.GetRange(i + 2, Math.Min(4, s.Count - i - 2))).Equals("where 1 = 0", StringComparison.OrdinalIgnoreCase))
          s[i + 1] = W("null::int"); // Dapper's expansion of an empty list (the program's lists hold ints)
        else if (x.Is("on") && (At(s, i + 1) is { K: K.Q, S: var p } && p.Equals("primary", StringComparison.OrdinalIgnoreCase)
                                || (Is(s, i + 1, "primary") && !Is(s, i + 2, "key")))) s.RemoveRange(i--, 2);
        else if (x.Is("textimage_on")) s.RemoveRange(i--, 2);
        else if (x.Is("with") && At(s, i + 1)?.Op("(") == true) { s.RemoveRange(i, Close(s, i + 1) - i + 1); i--; }
        else if (x.Is("with") && Is(s, i + 1, "check", "nocheck")) s.RemoveRange(i--, 2);
        else if (x.Is("by") && Is(s, i + 1, "target") && Is(s, i - 1, "matched")) s.RemoveRange(i--, 2);
        else if (x.Is("outer", "cross") && Is(s, i + 1, "apply"))
        {
          bool outer = x.Is("outer");
          s.RemoveRange(i, 2);
          s.InsertRange(i, L(outer ? "left join lateral" : "cross join lateral"));
          int j = i + 3;
          if (s[j].Op("(")) j = Close(s, j) + 1;
          else
          {
            while (At(s, j + 1)?.Op(".") == true) j += 2;
            j++;
            if (At(s, j)?.Op("(") == true) j = Close(s, j) + 1;
          }
          if (Is(s, j, "as")) j++;
          if (At(s, j) is { } al && (al.K == K.Q || (al.K == K.W && !IsKeyword(al)))) j++;
          if (outer) s.InsertRange(j, L("on true"));
        }
      }
      return s;
    }

    internal static bool IsText(string type) => type.StartsWith("varchar") || type.StartsWith("text");

    /// <summary>SQL Server type → PostgreSQL type; text columns compare case-insensitively (collation ci).</summary>
    internal static string MapType(List<T> t, bool column, bool param = false)
    {
      if (t.Count == 0) throw new NotSupportedException("Missing type");
      var name = t[0].S.ToLowerInvariant();
      var args = t.Count > 2 && t[1].Op("(") ? Join(t.GetRange(2, t.Count - 3)) : null;
      var ci = column ? " collate ci" : "";
      // Character parameters become text, so an argument longer than the declared length reaches
      // the body whole, where SQL Server truncates it. bit and tinyint become smallint without
      // their narrower ranges. rowversion becomes a bytea column that writes do not update.
      return name switch
      {
        "nvarchar" or "varchar" or "nchar" or "char" => (args == null || args.Equals("max", StringComparison.OrdinalIgnoreCase) || param ? "text" : $"varchar({args})") + ci,
        "sysname" => (param ? "text" : "varchar(128)") + ci,
        "ntext" or "text" or "xml" => "text" + ci,
        "bit" or "tinyint" => param ? "int" : "smallint",
        "int" or "integer" => "int",
        "decimal" or "numeric" => args == null ? "numeric" : $"numeric({args})",
        "money" => "numeric(19,4)",
        "float" => "float8",
        "real" => "float4",
        "datetime" or "datetime2" or "smalldatetime" => "timestamp",
        "datetimeoffset" => "timestamptz",
        "varbinary" or "binary" or "image" or "rowversion" or "timestamp" => "bytea",
        "uniqueidentifier" => "uuid",
        _ => Join(t)
      };
    }

    // ------------------------------------------------------------------ DDL
    private readonly List<string> _comments = new();

    private string Column(string table, List<T> item)
    {
      var name = item[0];
      int j = 2;
      if (At(item, 2)?.Op("(") == true) j = Close(item, 2) + 1;
      var type = MapType(item.GetRange(1, j - 1), true);
      var rest = new List<T>();
      for (int k = j; k < item.Count; k++)
      {
        if (item[k].Is("identity"))
        {
          // IDENTITY's seed and increment are skipped, so such a column starts at 1 and steps by
          // 1. A COLLATE clause is dropped, and text columns take MapType's ci collation instead.
          rest.AddRange(L("generated by default as identity"));
          if (At(item, k + 1)?.Op("(") == true) k = Close(item, k + 1);
        }
        else if (item[k].Is("collate")) k++;
        else if (item[k].Is("sparse", "filestream")) { }
        else rest.Add(item[k]);
      }
      var col = name.K == K.Q ? name.S : name.S;
      if (col != col.ToLowerInvariant()) _comments.Add($"comment on column {table}.{Ident(col)} is '{col.Replace("'", "''")}'");
      return $"{Ident(col)} {type} {Expr(rest)}".TrimEnd();
    }

    private static bool IsConstraint(List<T> item) => item[0].Is("constraint", "primary", "unique", "foreign", "check");

    private string Constraint(List<T> item) => Expr(item.Where(x => !x.Is("asc", "desc") || item.Any(y => y.Is("check"))).ToList());

    private string CreateTable(List<T> s)
    {
      int p = s.FindIndex(x => x.Op("("));
      var table = Expr(s.GetRange(2, p - 2));
      var items = new List<string>();
      var after = new List<string>();
      foreach (var item in Args(s, p + 1, Close(s, p)))
        if (IsConstraint(item)) items.Add(Constraint(item));
        else if (item[0].Is("index"))
        {
          int q = item.FindIndex(x => x.Op("("));
          after.Add($"create {(item.Any(x => x.Is("unique")) ? "unique " : "")}index {Expr(item.GetRange(1, 1))} on {table} {Expr(item.GetRange(q, item.Count - q))}");
        }
        else items.Add(Column(table, item));
      var r = new List<string> { $"create table {table} ({string.Join(", ", items)})" };
      r.AddRange(after);
      r.AddRange(_comments);
      _comments.Clear();
      return string.Join(";\n", r);
    }

    private string AlterTable(List<T> s)
    {
      s = Pre(s);
      int i = 2;
      while (At(s, i + 1)?.Op(".") == true) i += 2;
      var table = Expr(s.GetRange(2, i - 1));
      i++;
      var head = $"alter table {table} ";
      // ALTER TABLE … CHECK/NOCHECK CONSTRAINT gives no SQL, so constraints are neither disabled
      // nor re-checked, unlike SQL Server.
      if (Is(s, i, "check", "nocheck")) return "";
      if (Is(s, i, "add"))
      {
        var parts = Args(s, i + 1, s.Count).Select(a => IsConstraint(a) ? "add " + Constraint(a) : "add column " + Column(table, a)).ToList();
        var r = head + string.Join(", ", parts);
        if (_comments.Count > 0) r += ";\n" + string.Join(";\n", _comments);
        _comments.Clear();
        return r;
      }
      if (Is(s, i, "alter") && Is(s, i + 1, "column"))
      {
        var c = Expr(s.GetRange(i + 2, 1));
        var rest = s.GetRange(i + 3, s.Count - i - 3);
        bool notNull = rest.Count >= 2 && rest[rest.Count - 2].Is("not") && rest[rest.Count - 1].Is("null");
        int tl = rest.Count - (notNull ? 2 : Is(rest, rest.Count - 1, "null") ? 1 : 0);
        var type = MapType(rest.GetRange(0, tl), true);
        return head + $"alter column {c} type {type} using {c}::{type.Replace(" collate ci", "")}, alter column {c} {(notNull ? "set" : "drop")} not null";
      }
      if (Is(s, i, "drop") && Is(s, i + 1, "column"))
        return head + string.Join(", ", Args(s, i + 2, s.Count).Select(a => "drop column " + Expr(a)));
      return Expr(s);
    }

    private string View(List<T> t, int i)
    {
      int a = t.FindIndex(i, x => x.Is("as"));
      var head = t.GetRange(i, a - i).TakeWhile(x => !x.Is("with")).ToList();
      return $"create or replace view {Expr(head)} as {Expr(t.GetRange(a + 1, t.Count - a - 1))}";
    }

    private List<(string name, string type, string def)> Params(List<T> t, int from, int to)
    {
      var r = new List<(string, string, string)>();
      foreach (var a in Args(t, from, to))
      {
        var p = a.Where(x => !x.Is("output", "out", "readonly")).ToList();
        int eq = p.FindIndex(x => x.Op("="));
        var type = MapType(p.GetRange(1, (eq < 0 ? p.Count : eq) - 1), false, true);
        if (IsText(type)) _strVars.Add(p[0].S);
        // SQL Server converts a datetime argument to a date parameter: the parameter takes a timestamp, the body its date
        if (type.Equals("date", StringComparison.OrdinalIgnoreCase)) _vars[p[0].S] = L($"cast({Var(p[0]).S} as date)");
        r.Add((Var(p[0]).S, type, eq < 0 ? null : Expr(p.GetRange(eq + 1, p.Count - eq - 1))));
      }
      return r;
    }

    private static string Arg(string type) => type.Equals("date", StringComparison.OrdinalIgnoreCase) ? "timestamp" : type;

    internal static T Var(T v) => W("_" + v.S.TrimStart('@').ToLowerInvariant());

    private static string Dollar(string body, string tag) => $"${tag}$\n{body}\n${tag}$";

    /// <summary>Inline table-valued function → SQL function; its columns are read from a temporary view of its query.</summary>
    private string Function(List<T> t, int i)
    {
      int p = t.FindIndex(i, x => x.Op("("));
      var name = Expr(t.GetRange(i, p - i));
      int c = Close(t, p);
      _proc = true;
      var ps = Params(t, p + 1, c);
      int ret = t.FindIndex(c, x => x.Is("return"));
      if (!Is(t, c + 1, "returns") || !Is(t, c + 2, "table") || ret < 0) throw new NotSupportedException("Only inline table-valued functions are supported: " + name);
      var q = t.GetRange(ret + 1, t.Count - ret - 1);
      if (q[0].Op("(") && Close(q, 0) == q.Count - 1) q = q.GetRange(1, q.Count - 2);
      var body = Expr(q);
      _proc = false;
      foreach (var (pn, pt, _) in ps) _vars["@" + pn.Substring(1)] = L($"cast(null as {pt})");
      var probe = Expr(q);
      var sig = string.Join(", ", ps.Select(x => $"{x.name} {Arg(x.type)}"));
      return "do " + Dollar($@"declare c text;
begin
  drop function if exists {name};
  create temp view __tvf as {probe};
  select string_agg(quote_ident(attname) || ' ' || format_type(atttypid, atttypmod), ', ' order by attnum) into c
    from pg_attribute where attrelid = 'pg_temp.__tvf'::regclass and attnum > 0;
  drop view __tvf;
  execute 'create function {name}({sig}) returns table(' || c || ') language sql stable as ' || quote_literal({Lit(body)});
end", "tvf");
    }

    private static string Lit(string s) => "'" + s.Replace("'", "''") + "'";

    /// <summary>Stored procedure → plpgsql function returning the procedure's RETURN value.</summary>
    private string Procedure(List<T> t, int i)
    {
      int a = i + 1;
      while (At(t, a)?.Op(".") == true) a += 2;
      var name = Expr(t.GetRange(i, a - i));
      int asIdx = a;
      for (int d = 0; asIdx < t.Count && !(d == 0 && t[asIdx].Is("as")); asIdx++)
        d += t[asIdx].Op("(") ? 1 : t[asIdx].Op(")") ? -1 : 0;
      _proc = true;
      int pf = a, pt = asIdx;
      if (At(t, pf)?.Op("(") == true) { pt = Close(t, pf); pf++; }
      else for (int k = pf; k < asIdx; k++) if (t[k].Is("with")) { pt = k; break; }
      var ps = Params(t, pf, pt);
      var body = Body(t, asIdx + 1, t.Count);
      var sig = string.Join(", ", ps.Select(x => $"{x.name} {Arg(x.type)}" + (x.def == null ? "" : " default " + x.def)));
      return $"drop function if exists {name};\ncreate function {name}({sig}) returns int language plpgsql as " + Dollar(body, "proc");
    }

    private string Do(List<T> t)
    {
      _proc = _do = true;
      return "do " + Dollar(Body(t, 0, t.Count), "batch");
    }

    private string Body(List<T> t, int from, int to)
    {
      _body = new StringBuilder();
      int i = from;
      Block(t, ref i, to, _ => false);
      return $"declare __rc bigint;\n{string.Join("\n", _decl)}\nbegin\n{_body}return{(_do ? "" : " 0")};\nend";
    }

    private void Block(List<T> t, ref int i, int to, Func<int, bool> stop)
    {
      while (i < to && !stop(i))
      {
        if (t[i].Op(";")) { i++; continue; }
        Stmt(t, ref i, to);
      }
    }

    private void Stmt(List<T> t, ref int i, int to)
    {
      var x = t[i];
      var b = _body;
      // BEGIN TRAN in a body is skipped, like COMMIT and ROLLBACK, so the body opens no
      // transaction of its own.
      if (x.Is("begin") && Is(t, i + 1, "tran", "transaction")) { i += 2; return; }
      if (x.Is("begin") && Is(t, i + 1, "try"))
      {
        i += 2;
        b.AppendLine("begin");
        var j = i;
        Block(t, ref i, to, k => Is(t, k, "end") && Is(t, k + 1, "try"));
        i += 4; // END TRY BEGIN CATCH
        // A PostgreSQL exception block undoes all of the TRY part's changes before the CATCH part
        // runs, whereas SQL Server keeps changes that completed unless they are rolled back.
        b.AppendLine("exception when others then");
        Block(t, ref i, to, k => Is(t, k, "end") && Is(t, k + 1, "catch"));
        i += 2;
        b.AppendLine("end;");
        return;
      }
      if (x.Is("begin"))
      {
        i++;
        Block(t, ref i, to, k => Is(t, k, "end"));
        i++;
        return;
      }
      if (x.Is("if", "while"))
      {
        int e = End(t, i, to);
        b.AppendLine($"{x.S.ToLowerInvariant()} {Expr(t.GetRange(i + 1, e - i - 1))} {(x.Is("if") ? "then" : "loop")}");
        i = e;
        Stmt(t, ref i, to);
        while (i < to && t[i].Op(";")) i++;
        if (x.Is("if") && Is(t, i, "else")) { b.AppendLine("else"); i++; Stmt(t, ref i, to); }
        b.AppendLine(x.Is("if") ? "end if;" : "end loop;");
        return;
      }
      int end = End(t, i, to);
      var s = t.GetRange(i, end - i);
      i = end;
      b.AppendLine(Plpgsql(s));
    }

    private string Plpgsql(List<T> s)
    {
      var f = s[0];
      if (f.Is("declare")) { Declare(s); return ""; }
      if (f.Is("set") && At(s, 1)?.K == K.V)
      {
        var op = s[2].S;
        var rhs = Expr(s.GetRange(3, s.Count - 3));
        return $"{Var(s[1])} := " + (op == "=" ? rhs : $"{Var(s[1])} {(op == "+=" && _strVars.Contains(s[1].S) ? "||" : op.Substring(0, 1))} {rhs}") + ";";
      }
      if (f.Is("select") && At(s, 1)?.K == K.V && At(s, 2)?.Op("=") == true)
      {
        int from = s.FindIndex(x => x.Is("from"));
        var items = Args(s, 1, from < 0 ? s.Count : from);
        return $"select {string.Join(", ", items.Select(a => Expr(a.GetRange(2, a.Count - 2))))} into {string.Join(", ", items.Select(a => Var(a[0]).S))}"
               + (from < 0 ? "" : " " + Expr(s.GetRange(from, s.Count - from))) + ";";
      }
      if (f.Is("exec", "execute"))
      {
        if (At(s, 1)?.Op("(") == true) return $"perform sys.exec_tsql({Expr(s.GetRange(2, Close(s, 1) - 2))});";
        // Parameters given after sp_executesql's statement are ignored: only the statement text is
        // passed on.
        if (Is(s, 1, "sp_executesql")) return $"perform sys.exec_tsql({Expr(Args(s, 2, s.Count)[0])});";
        int n = At(s, 1)?.K == K.V && At(s, 2)?.Op("=") == true ? 3 : 1;
        int e = n + 1;
        while (At(s, e)?.Op(".") == true) e += 2;
        var args = Args(s, e, s.Count).Select(a => a[0].K == K.V && At(a, 1)?.Op("=") == true ? $"{Var(a[0])} => {Expr(a.GetRange(2, a.Count - 2))}" : Expr(a));
        var call = $"{Expr(s.GetRange(n, e - n))}({string.Join(", ", args)})";
        return n == 3 ? $"{Var(s[1])} := {call};" : $"perform {call};";
      }
      if (f.Is("return")) return s.Count == 1 || _do ? (_do ? "return;" : "return 0;") : $"return {Expr(s.GetRange(1, s.Count - 1))};";
      if (f.Is("print")) return $"raise notice '%', {Expr(s.GetRange(1, s.Count - 1))};";
      // Only RAISERROR's message is used, and %-style arguments are not substituted. Severity and
      // state are ignored, so any severity raises an exception, where SQL Server only prints a
      // message of severity 10 or lower.
      if (f.Is("raiserror")) return $"raise exception '%', {Expr(Args(s, 2, Close(s, 1))[0])};";
      if (f.Is("throw"))
      {
        var a = Args(s, 1, s.Count);
        // THROW's error number goes into the detail, and its state is dropped.
        return a.Count == 0 ? "raise;" : $"raise exception '%', {Expr(a[1])} using detail = {Expr(a[0])};";
      }
      var sql = Simple(s);
      if (string.IsNullOrWhiteSpace(sql)) return "";
      if (f.Is("select")) sql = "perform " + sql.Substring(6);
      return sql + ";" + (f.Is("insert", "update", "delete", "merge", "select") ? "\nget diagnostics __rc = row_count;" : "");
    }
  }
}
