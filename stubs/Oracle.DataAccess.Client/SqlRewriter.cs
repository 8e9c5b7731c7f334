// Stand-in for ODP.NET (Oracle.DataAccess.Client) that hands on to MySqlConnector against MariaDB.
// This file: the one place where Oracle SQL text is rewritten before it is sent to MariaDB
// (sql_mode=ORACLE). String literals '...' ('' escapes, no backslash escapes) and quoted
// identifiers "..." / `...` are left untouched by every rewrite.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Oracle.DataAccess.Client
{
    internal static class SqlRewriter
    {
        static readonly Regex Placeholder = new Regex(@":(\w+)");
        static readonly Regex ToChar = new Regex(@"\bto_char\s*\(", RegexOptions.IgnoreCase);
        static readonly Regex NullsLastRe = new Regex(@"\s+NULLS\s+LAST\b", RegexOptions.IgnoreCase);
        static readonly Regex OrderBy = new Regex(@"\bORDER\s+BY\b", RegexOptions.IgnoreCase);
        static readonly Regex Direction = new Regex(@"^(\s*)(.*?)(\s+(?:ASC|DESC))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex Usage = new Regex(@"\bUSAGE\b", RegexOptions.IgnoreCase);
        // The X after || in decode(sign(X-1),-1,'0','')||X, as the masked text shows it ('0' is ' ').
        static readonly Regex LeadingZero = new Regex(@"(?<=\bdecode\s*\(\s*sign\s*\(\s*([\w.]+)\s*-\s*1\s*\)\s*,\s*-1\s*,\s*' '\s*,\s*''\s*\)\s*\|\|\s*)\1(?![\w.])", RegexOptions.IgnoreCase);

        // Rewrites sql for MariaDB. The i-th ":name" placeholder becomes "@p<i>";
        // names receives the placeholder names (without the colon) in order of occurrence.
        public static string Rewrite(string sql, List<string> names)
        {
            sql = Replace(sql, Placeholder, m => { names.Add(m.Groups[1].Value); return "@p" + (names.Count - 1); });
            sql = ToCharOneArg(sql);
            sql = NullsLast(sql);
            sql = Replace(sql, Usage, m => "\"" + m.Value + "\"");
            // Oracle writes a number between -1 and 1 without its 0 (.5), MariaDB with it (0.5): decode(...)||X adds the 0 itself.
            sql = Replace(sql, LeadingZero, m => "CASE WHEN ABS(" + m.Value + ")<1 THEN REPLACE(" + m.Value + ",'0.','.') ELSE " + m.Value + " END");
            return sql;
        }

        // The same text with the inside of every '...', "..." and `...` blanked (same length),
        // so that patterns can be searched outside of literals only.
        static string Mask(string sql)
        {
            var sb = new StringBuilder(sql);
            char quote = '\0';
            for (int i = 0; i < sb.Length; i++)
            {
                char c = sb[i];
                if (quote == '\0') { if (c == '\'' || c == '"' || c == '`') quote = c; }
                else if (c == quote) quote = '\0'; // a doubled quote closes and reopens
                else sb[i] = ' ';
            }
            return sb.ToString();
        }

        static string Replace(string sql, Regex re, MatchEvaluator evaluator)
        {
            var sb = new StringBuilder();
            int last = 0;
            foreach (Match m in re.Matches(Mask(sql)))
            {
                sb.Append(sql, last, m.Index - last).Append(evaluator(m));
                last = m.Index + m.Length;
            }
            return sb.Append(sql, last, sql.Length - last).ToString();
        }

        // TO_CHAR(x) with one argument (number to text) -> CAST(x AS CHAR); TO_CHAR(x, fmt) stays.
        static string ToCharOneArg(string sql)
        {
            foreach (Match m in ToChar.Matches(Mask(sql)).Cast<Match>().Reverse())
            {
                string masked = Mask(sql);
                int open = m.Index + m.Length - 1, close = -1, depth = 0, commas = 0;
                for (int i = open; i < masked.Length && close < 0; i++)
                {
                    if (masked[i] == '(') depth++;
                    else if (masked[i] == ')' && --depth == 0) close = i;
                    else if (masked[i] == ',' && depth == 1) commas++;
                }
                if (close > 0 && commas == 0)
                    sql = sql.Substring(0, m.Index) + "CAST(" + sql.Substring(open + 1, close - open - 1) + " AS CHAR)" + sql.Substring(close + 1);
            }
            return sql;
        }

        // ORDER BY ..., <expr> [ASC|DESC] NULLS LAST -> ORDER BY ..., <expr> IS NULL, <expr> [ASC|DESC]
        static string NullsLast(string sql)
        {
            Match m;
            while ((m = NullsLastRe.Match(Mask(sql))).Success)
            {
                string masked = Mask(sql);
                var orderByEnds = new HashSet<int>(OrderBy.Matches(masked).Cast<Match>().Select(ob => ob.Index + ob.Length));
                int start = 0, depth = 0;
                for (int i = m.Index - 1; i >= 0; i--)
                {
                    char c = masked[i];
                    if (c == ')') depth++;
                    else if ((c == '(' && --depth < 0) || (c == ',' && depth == 0) || (depth == 0 && orderByEnds.Contains(i + 1))) { start = i + 1; break; }
                }
                Match d = Direction.Match(sql.Substring(start, m.Index - start));
                string expr = d.Groups[2].Value;
                sql = sql.Substring(0, start) + d.Groups[1].Value + expr + " IS NULL, " + expr + d.Groups[3].Value
                    + sql.Substring(m.Index + m.Length);
            }
            return sql;
        }
    }
}
