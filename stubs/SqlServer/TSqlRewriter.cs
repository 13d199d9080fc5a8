// Stand-in for SQL Server's T-SQL dialect: the few rewrites that let SQLite run the T-SQL that EF6's SQL Server
// generator writes (schema-qualified names, N'' literals, typed casts, OUTPUT INTO @generated_keys, TOP, OFFSET/FETCH,
// statement batches and GO).
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServer.StandIn
{
    /// The few rewrite rules that turn EF6 SqlServer-generated T-SQL into SQLite SQL.
    public static class TSqlRewriter
    {
        static readonly RegexOptions O = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
        public static readonly string[] Schemas = { "auth", "dbo", "mobile", "ralranor" };

        public static string Rewrite(string sql)
        {
            if (string.IsNullOrEmpty(sql)) return sql;
            var s = sql.Replace("\r\n", "\n");

            // R0: all schemas live in one SQLite file:  [dbo].[X] -> [dbo.X];  a GO line ends a batch
            s = Regex.Replace(s, @"\[(" + string.Join("|", Schemas) + @")\]\.\[([^\]]+)\]", "[$1.$2]", O);
            s = Regex.Replace(s, @"^\s*GO\s*$", "", O | RegexOptions.Multiline);

            // R1: national string literals  N'x' -> 'x'
            s = Regex.Replace(s, @"(?<![\w\]])N'", "'", O);

            // R2: typed literals  cast('...' as uniqueidentifier|datetime2|datetime|datetimeoffset|time)
            s = Regex.Replace(s, @"cast\(\s*'([^']*)'\s+as\s+(uniqueidentifier|datetime2|datetime|datetimeoffset|date|time)\s*\)", m =>
            {
                var v = m.Groups[1].Value; var inv = CultureInfo.InvariantCulture;
                switch (m.Groups[2].Value.ToLowerInvariant())
                {
                    case "uniqueidentifier": return "'" + Guid.Parse(v).ToString("D") + "'";
                    case "datetimeoffset": return "'" + Values.ToStore(DateTimeOffset.Parse(v, inv)) + "'";
                    case "time": return "'" + v + "'";
                    default: return "'" + Values.ToStore(DateTime.Parse(v, inv)) + "'";
                }
            }, O);

            // R3: server-generated key via OUTPUT INTO @generated_keys  ->  rely on column DEFAULT + rowid
            //   DECLARE @generated_keys table([Id] uniqueidentifier)      -> (removed)
            //   OUTPUT inserted.[Id] INTO @generated_keys                  -> (removed)
            //   FROM @generated_keys AS g JOIN [s].[t] AS t ON g.[Id] = t.[Id] WHERE @@ROWCOUNT > 0
            //     -> FROM [s].[t] AS t WHERE @@ROWCOUNT > 0 AND t.rowid = last_insert_rowid()
            if (s.IndexOf("@generated_keys", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                s = Regex.Replace(s, @"DECLARE\s+@generated_keys\s+table\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)\s*", "", O);
                s = Regex.Replace(s, @"OUTPUT\s+inserted\.[^\n]*?INTO\s+@generated_keys\s*", "", O);
                s = Regex.Replace(s, @"FROM\s+@generated_keys\s+AS\s+g\s+JOIN\s+(?<tbl>(\[[^\]]+\]\.)?\[[^\]]+\])\s+AS\s+t\s+ON\s+.*?\n\s*WHERE\s+@@ROWCOUNT\s*>\s*0",
                    m => "FROM " + m.Groups["tbl"].Value + " AS t\nWHERE @@ROWCOUNT > 0 AND t.rowid = last_insert_rowid()", O | RegexOptions.Singleline);
            }

            // R4: INSERT [x] -> INSERT INTO [x];  DELETE [x] -> DELETE FROM [x]
            s = Regex.Replace(s, @"\bINSERT\s+(?!INTO\b)(?=\[)", "INSERT INTO ", O);
            s = Regex.Replace(s, @"\bDELETE\s+(?!FROM\b)(?=\[)", "DELETE FROM ", O);

            // R5: @@ROWCOUNT -> changes();  scope_identity() -> last_insert_rowid()
            s = Regex.Replace(s, @"@@ROWCOUNT", "changes()", O);
            s = Regex.Replace(s, @"scope_identity\(\)", "last_insert_rowid()", O);

            // R6: OFFSET n ROWS FETCH NEXT m ROWS ONLY -> LIMIT m OFFSET n   (manifest token 2012)
            s = Regex.Replace(s, @"OFFSET\s+(?<o>\S+?)\s+ROWS\s+FETCH\s+NEXT\s+(?<n>\S+?)\s+ROWS\s+ONLY", "LIMIT ${n} OFFSET ${o}", O);
            s = Regex.Replace(s, @"OFFSET\s+(?<o>\S+?)\s+ROWS\b(?!\s+FETCH)", "LIMIT -1 OFFSET ${o}", O);

            // R7: SELECT [DISTINCT] TOP (n) ... -> SELECT [DISTINCT] ... LIMIT n   (at the end of the same SELECT)
            s = RewriteTop(s);

            // R8: batches: T-SQL separates statements by newlines, SQLite needs ';'
            s = AddStatementSeparators(s);
            return s;
        }

        static readonly Regex TopRx = new Regex(@"\bSELECT\s+(DISTINCT\s+)?TOP\s*\(\s*(?<n>[^)]+?)\s*\)\s*", RegexOptions.IgnoreCase);

        static string RewriteTop(string s)
        {
            Match m;
            while ((m = TopRx.Match(s)).Success)
            {
                var head = "SELECT " + m.Groups[1].Value;
                int end = FindSelectEnd(s, m.Index + m.Length);
                s = s.Substring(0, m.Index) + head + s.Substring(m.Index + m.Length, end - (m.Index + m.Length)) +
                    " LIMIT " + m.Groups["n"].Value + s.Substring(end);
            }
            return s;
        }

        // End of the SELECT that starts at 'from': first ')' closing an outer level, or ';', or the start of the next top-level statement, or end of text.
        static int FindSelectEnd(string s, int from)
        {
            int depth = 0;
            for (int i = from; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\'') { i = SkipQuoted(s, i, '\''); continue; }
                if (c == '[') { i = SkipQuoted(s, i, ']'); continue; }
                if (c == '(') depth++;
                else if (c == ')') { if (depth == 0) return i; depth--; }
                else if (c == ';' && depth == 0) return i;
                else if (c == '\n' && depth == 0 && StartsStatement(s, i + 1)) return i;
            }
            return s.Length;
        }

        static int SkipQuoted(string s, int i, char close)
        {
            for (int j = i + 1; j < s.Length; j++)
                if (s[j] == close) { if (close == '\'' && j + 1 < s.Length && s[j + 1] == '\'') { j++; continue; } return j; }
            return s.Length - 1;
        }

        static readonly Regex StmtStart = new Regex(@"\G\s*(SELECT|INSERT|UPDATE|DELETE|DECLARE)\b", RegexOptions.IgnoreCase);
        static bool StartsStatement(string s, int i) => i < s.Length && StmtStart.IsMatch(s, i);

        static string AddStatementSeparators(string s)
        {
            var sb = new StringBuilder(s.Length + 8);
            int depth = 0; bool seenCode = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\'' || c == '[')
                {
                    int j = SkipQuoted(s, i, c == '[' ? ']' : '\''); sb.Append(s, i, j - i + 1); i = j; seenCode = true; continue;
                }
                if (c == '(') depth++; else if (c == ')') depth--;
                if (c == '\n' && depth == 0 && seenCode && StartsStatement(s, i + 1) && !PrevIsSetOp(sb)) sb.Append(';');
                if (!char.IsWhiteSpace(c)) seenCode = true;
                sb.Append(c);
            }
            return sb.ToString();
        }
        static bool PrevIsSetOp(StringBuilder sb)
        {
            var t = sb.ToString().TrimEnd();
            return t.EndsWith(";") || Regex.IsMatch(t, @"\b(UNION|UNION ALL|EXCEPT|INTERSECT|AS|IN|EXISTS)$", RegexOptions.IgnoreCase);
        }
    }
}
