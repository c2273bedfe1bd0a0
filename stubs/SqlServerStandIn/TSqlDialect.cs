// Part of the stand-in for Microsoft SQL Server (stubs/SqlServerStandIn): not SQL Server itself.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// Turns a T-SQL batch of the DAOs into SQLite statements: the batch is split into its
    /// statements, and the few T-SQL forms that SQLite reads otherwise are rewritten.
    /// </summary>
    public static class TSqlDialect
    {
        private static readonly Regex TokenPattern = new Regex(
            @"\G(?:(?<space>\s+|--[^\n]*)|(?<str>[Nn]?'(?:[^']|'')*')|(?<name>\[(?:[^\]]|\]\])*\])|(?<word>[\w@#$]+)|(?<op>.))",
            RegexOptions.Singleline);

        private static readonly string[] StatementWords = { "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE" };
        private static readonly string[] ContinuingWords = { "UNION", "ALL", "AS" };

        private struct Token
        {
            public string Kind;
            public string Text;
            public string Upper { get { return Text.ToUpperInvariant(); } }
        }

        /// <summary>
        /// Splits a batch into SQLite statements.
        /// </summary>
        /// <param name="batch">T-SQL batch, its statements back to back</param>
        /// <returns>the statements, rewritten for SQLite</returns>
        public static List<string> ToSqlite(string batch)
        {
            List<Token> tokens = TokenPattern.Matches(batch).Select(m => new Token
            {
                Kind = new[] { "space", "str", "name", "word" }.FirstOrDefault(k => m.Groups[k].Success) ?? "op",
                Text = m.Value
            }).ToList();
            List<string> statements = new List<string>();
            StringBuilder sb = new StringBuilder();
            // One entry for each open parenthesis: true where it closes a convert to text.
            Stack<bool> parens = new Stack<bool>();
            Token prev = new Token { Kind = "space", Text = "" };
            for (int i = 0; i < tokens.Count; i++)
            {
                Token t = tokens[i];
                if (t.Kind == "space")
                {
                    sb.Append(t.Text);
                    continue;
                }
                int next;
                if (t.Kind == "word" && parens.Count == 0 && prev.Text != "" && StatementWords.Contains(t.Upper) && !ContinuingWords.Contains(prev.Upper))
                {
                    statements.Add(sb.ToString());
                    sb.Clear();
                }
                if ((next = Match(tokens, i, "*", ".", "DBO", ".")) > 0 || (next = Match(tokens, i, "DBO", ".")) > 0)
                {
                    // [db].[dbo]. and dbo. name no database or schema in SQLite.
                    i = next - 1;
                    continue;
                }
                if ((next = Match(tokens, i, "TOP", "1")) > 0)
                {
                    // top 1 stands only in scalar subqueries, where SQLite takes the first row.
                    i = next - 1;
                    continue;
                }
                if ((next = Match(tokens, i, "HIERARCHYID", ":", ":", "PARSE")) > 0)
                {
                    // hierarchyid::Parse(x) becomes the stand-in's function hierarchyid(x).
                    sb.Append("hierarchyid");
                    i = next - 1;
                }
                else if ((next = Match(tokens, i, "CONVERT", "(", "NVARCHAR", "(", "#", ")", ",")) > 0)
                {
                    sb.Append("cast(");
                    parens.Push(true);
                    i = next - 1;
                }
                else if (t.Kind == "str")
                {
                    string text = t.Text.StartsWith("'") ? t.Text : t.Text.Substring(1);
                    // case x when '0': a count is a number in SQLite, and never equals the text '0'.
                    bool number = prev.Upper == "WHEN" && Regex.IsMatch(text, "^'[0-9]+'$");
                    sb.Append(number ? text.Trim('\'') : text);
                }
                else if (Match(tokens, i, "ISNULL", "(") > 0) sb.Append("ifnull");
                else if (t.Text == "(")
                {
                    parens.Push(false);
                    sb.Append(t.Text);
                }
                else if (t.Text == ")") sb.Append(parens.Count > 0 && parens.Pop() ? " as text)" : ")");
                else if (t.Text == "+" && (prev.Kind == "str" || NextKind(tokens, i) == "str")) sb.Append("||");
                else sb.Append(t.Text);
                prev = t;
            }
            // A batch of white space and comments alone has no statement.
            if (prev.Text != "") statements.Add(sb.ToString());
            return statements;
        }

        /// <summary>
        /// Matches the tokens from i on, white space left out, against a pattern: "*" is any name,
        /// "#" any number, else a word or sign in any case.
        /// </summary>
        /// <returns>the index after the match, or -1</returns>
        private static int Match(List<Token> tokens, int i, params string[] pattern)
        {
            foreach (string p in pattern)
            {
                while (i < tokens.Count && tokens[i].Kind == "space") i++;
                if (i == tokens.Count) return -1;
                Token t = tokens[i];
                bool ok = p == "*" ? t.Kind == "name" || t.Kind == "word"
                    : p == "#" ? Regex.IsMatch(t.Text, "^[0-9]+$")
                    : t.Upper == p || t.Upper == "[" + p + "]";
                if (!ok) return -1;
                i++;
            }
            return i;
        }

        private static string NextKind(List<Token> tokens, int i)
        {
            for (i++; i < tokens.Count; i++)
            {
                if (tokens[i].Kind != "space") return tokens[i].Kind;
            }
            return "";
        }
    }
}
