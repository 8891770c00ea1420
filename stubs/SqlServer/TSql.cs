// Part of the SQL Server stand-in: translates the T-SQL that the program and its migration scripts
// send into PostgreSQL 15 SQL. It covers what they use (see the README), not all of T-SQL.
using System.Collections.Concurrent;
using System.Text;

namespace Microsoft.Data.SqlClient
{
  internal static class TSql
  {
    internal enum K { W, Q, S, N, V, O }   // word, quoted identifier, string, number, @variable, operator

    internal sealed class T
    {
      public K K;
      public string S;
      public T(K k, string s) { K = k; S = s; }
      public bool Is(params string[] words) => K == K.W && words.Any(w => string.Equals(w, S, StringComparison.OrdinalIgnoreCase));
      public bool Op(string o) => K == K.O && S == o;
      public override string ToString() => S;
    }

    private static readonly ConcurrentDictionary<string, string> Cache = new();

    /// <summary>T-SQL batch → PostgreSQL text.</summary>
    public static string Translate(string sql) => Cache.GetOrAdd(sql, s => new Translator().Batch(Lex(s)));

    /// <summary>A stored procedure call: a procedure is a function returning its RETURN value.</summary>
    public static string Call(string name, IEnumerable<string> parameters)
      => "select " + string.Join(".", name.Split('.').Select(p => Ident(p.Trim('[', ']')))) + "(" +
         string.Join(", ", parameters.Select(p => p.TrimStart('@').ToLowerInvariant()).Select(p => $"_{p} => @{p}")) + ")";

    /// <summary>
    /// Every identifier, bracketed or not, is folded to lower case here, while SQL Server keeps the
    /// case a name was created with; Column records the original spelling of a mixed-case column
    /// name in a column comment.
    /// </summary>
    internal static string Ident(string name)
    {
      var s = name.ToLowerInvariant();
      return "\"" + s.Replace("\"", "\"\"") + "\"";
    }

    // ---------------------------------------------------------------- lexer
    internal static List<T> Lex(string s)
    {
      var r = new List<T>();
      int i = 0, n = s.Length;
      while (i < n)
      {
        char c = s[i];
        if (char.IsWhiteSpace(c)) { i++; continue; }
        if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
        if (c == '/' && i + 1 < n && s[i + 1] == '*')
        {
          int depth = 0;
          do
          {
            if (s[i] == '/' && i + 1 < n && s[i + 1] == '*') { depth++; i += 2; }
            else if (s[i] == '*' && i + 1 < n && s[i + 1] == '/') { depth--; i += 2; }
            else i++;
          } while (i < n && depth > 0);
          continue;
        }
        int st = i;
        if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; st++; c = '\''; }
        if (c == '\'')
        {
          i++;
          while (i < n && !(s[i] == '\'' && (i + 1 >= n || s[i + 1] != '\''))) i += s[i] == '\'' ? 2 : 1;
          i++;
          r.Add(new T(K.S, s.Substring(st, Math.Min(i, n) - st)));
        }
        else if (c == '[' || c == '"')
        {
          char close = c == '[' ? ']' : '"';
          var sb = new StringBuilder();
          i++;
          while (i < n && !(s[i] == close && (i + 1 >= n || s[i + 1] != close))) { sb.Append(s[i]); i += s[i] == close ? 2 : 1; }
          i++;
          r.Add(new T(K.Q, sb.ToString()));
        }
        else if (c == '@')
        {
          i++;
          while (i < n && (s[i] == '@' || char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '$' || s[i] == '#')) i++;
          r.Add(new T(K.V, s.Substring(st, i - st)));
        }
        else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
        {
          while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '.')) i++;
          r.Add(new T(K.N, s.Substring(st, i - st)));
        }
        else if (char.IsLetter(c) || c == '_' || c == '#')
        {
          while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '$' || s[i] == '#')) i++;
          r.Add(new T(K.W, s.Substring(st, i - st)));
        }
        else
        {
          var two = i + 1 < n ? s.Substring(i, 2) : "";
          if (two is "<>" or "!=" or ">=" or "<=" or "::" or "||" or "!<" or "!>" or "+=" or "-=") { r.Add(new T(K.O, two)); i += 2; }
          else { r.Add(new T(K.O, c.ToString())); i++; }
        }
      }
      return r;
    }

    internal static string Join(IEnumerable<T> toks)
    {
      var sb = new StringBuilder();
      T prev = null;
      foreach (var t in toks)
      {
        if (prev != null && !(prev.Op("(") || prev.Op(".") || t.Op(")") || t.Op(",") || t.Op(".") || t.Op(";") || prev.Op("::") || t.Op("::")
                              || (t.Op("(") && prev.K == K.W && !IsKeyword(prev))))
          sb.Append(' ');
        sb.Append(t.K switch { K.Q => Ident(t.S), _ => t.S });
        prev = t;
      }
      return sb.ToString();
    }

    private static readonly HashSet<string> Keywords = new(StringComparer.OrdinalIgnoreCase)
    {
      "select", "from", "where", "and", "or", "not", "in", "exists", "on", "as", "join", "when", "then", "else", "case",
      "union", "all", "values", "into", "set", "by", "lateral", "using", "over", "with", "is", "end", "if", "return",
      "begin", "while", "top", "order", "group", "having", "inner", "left", "right", "outer", "cross", "full", "apply",
      "insert", "update", "delete", "merge", "create", "alter", "drop", "declare", "exec", "execute", "table", "view",
      "function", "procedure", "proc", "index", "unique", "primary", "key", "foreign", "references", "constraint",
      "default", "null", "like", "between", "print", "raiserror", "throw", "go", "commit", "rollback", "grant", "distinct",
      "limit", "offset", "fetch", "asc", "desc", "include", "add", "column", "check", "nocheck", "truncate", "returns", "output"
    };

    internal static bool IsKeyword(T t) => t.K == K.W && Keywords.Contains(t.S);
  }
}
