// Stand-in for IntexReptServBLClient, the client of INTEX's report service. The real service runs each
// statement on INTEX's Oracle database; this one runs it on the PostgreSQL database that the setting
// INTEX_DB names (stubs/intex.sql holds its tables), turning the Oracle forms that the statements use
// into PostgreSQL's, and answers with upper-case column names as Oracle does.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;

namespace WPFExcelReport
{
    public class IntexReptServBLClient
    {
        private readonly string connectionString = Environment.GetEnvironmentVariable("INTEX_DB")
            ?? "Host=localhost;Username=intex;Password=intex;Database=intex";

        public DataSet GetData(string commandText, Dictionary<string, object> parameters)
        {
            var result = new DataSet();
            using (var connection = new NpgsqlConnection(connectionString))
            using (var command = new NpgsqlCommand(ToPostgres(commandText), connection))
            {
                foreach (var parameter in parameters)
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value);
                new NpgsqlDataAdapter(command).Fill(result);
            }
            foreach (DataColumn column in result.Tables[0].Columns)
                column.ColumnName = column.ColumnName.ToUpperInvariant();
            return result;
        }

        private static string ToPostgres(string sql)
        {
            sql = Regex.Replace(sql, @"\bSYSDATE\b", "CURRENT_TIMESTAMP", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bTO_NUMBER\(([^(),]+)\)", "CAST($1 AS NUMERIC)", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"(?<![:\w]):(\w+)", "@$1");
            return sql.Contains("(+)") ? OuterJoins(sql) : sql;
        }

        // FROM A a, F f WHERE a.x = f.y(+) AND c  ->  FROM A a LEFT JOIN F f ON a.x = f.y WHERE c
        private static string OuterJoins(string sql)
        {
            var where = SplitTopLevel(sql, " WHERE ");
            var from = SplitTopLevel(where[0], " FROM ");
            var tables = SplitTopLevel(from[1], ",").Select(t => t.Trim()).ToList();
            var conditions = SplitTopLevel(where[1], " AND ");
            var outer = conditions.Where(c => c.Contains("(+)"))
                .ToLookup(c => Regex.Match(c, @"(\w+)\.\w+\s*\(\+\)").Groups[1].Value, c => c.Replace("(+)", ""));
            Func<string, string> alias = table => table.Split(' ').Last();
            return from[0] + " FROM " + string.Join(" CROSS JOIN ", tables.Where(t => !outer.Contains(alias(t))))
                + string.Concat(tables.Where(t => outer.Contains(alias(t)))
                    .Select(t => " LEFT JOIN " + t + " ON " + string.Join(" AND ", outer[alias(t)])))
                + " WHERE " + string.Join(" AND ", conditions.Where(c => !c.Contains("(+)")));
        }

        private static List<string> SplitTopLevel(string text, string separator)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '(') depth++;
                else if (text[i] == ')') depth--;
                else if (depth == 0 && string.Compare(text, i, separator, 0, separator.Length, true) == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + separator.Length;
                }
            }
            parts.Add(text.Substring(start));
            return parts;
        }
    }
}
