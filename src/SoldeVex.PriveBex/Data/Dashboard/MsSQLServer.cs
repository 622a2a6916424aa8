using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;

namespace SoldeVex.PriveBex.Data.Dashboard
{
    /// <summary>
    /// Data of the dashboard on the connection string "PriveBex" (any ADO.NET provider; the SQL keeps to information_schema and standard SQL).
    /// </summary>
    public static class MsSQLServer
    {
        /// <summary>
        /// Reads "field op value". The two-character operators come first so that "&lt;&gt;" is not
        /// read as "&lt;". Quotes around the value are dropped: "variant_name='abc'" gives
        /// variant_name, = and abc.
        /// </summary>
        private static readonly Regex WhereCondition = new Regex(@"^\s*(?<field>[^<>=]+?)\s*(?<op><>|>=|<=|=|>|<)\s*'?(?<value>.*?)'?\s*$");

        /// <summary>
        /// The tables whose name is like the pattern ('%' for any text), in a column TableName.
        /// </summary>
        public static DataTable RetrieveListOfTable(string pattern)
        {
            // Both sides are lowered, so the pattern matches whatever the case of the table name.
            return Query("SELECT table_name AS \"TableName\" FROM information_schema.tables WHERE table_schema NOT IN ('information_schema', 'pg_catalog') AND LOWER(table_name) LIKE LOWER(@Pattern) ORDER BY table_name",
                "Pattern", pattern);
        }

        /// <summary>
        /// Runs a query of QuerySQLServer, or, when query is empty, selects the fields of the table (all when none)
        /// with the where conditions ("Field&lt;op&gt;value", op one of = &lt;&gt; &gt;= &lt;= &gt; &lt;) and the sort fields ("Field [asc|desc]").
        /// </summary>
        public static DataTable RetrieveDatabaseData(string query, string langId, string tableName, string datasetName, string[] fields, string[] sortFields, string[] whereConditions)
        {
            if (!string.IsNullOrEmpty(query))
            {
                return Query(query, "LangId", langId, "TableName", tableName, "DatasetName", datasetName);
            }
            // Maps each column name to its data type, so every where value, which arrives as text,
            // can be cast to its column's type. A field that is not a column of the table, or a
            // condition the pattern cannot read, throws KeyNotFoundException.
            Dictionary<string, string> columns = Query("SELECT column_name, data_type FROM information_schema.columns WHERE table_schema NOT IN ('information_schema', 'pg_catalog') AND table_name = @TableName", "TableName", tableName)
                .Rows.Cast<DataRow>().ToDictionary(r => r[0].ToString(), r => r[1].ToString());
            List<object> parameters = new List<object>();
            string sql = "SELECT " + (fields == null || fields.Length == 0 ? "*" : string.Join(", ", fields.Select(Quote))) + " FROM " + Quote(tableName);
            List<string> conditions = new List<string>();
            foreach (string condition in whereConditions ?? new string[0])
            {
                Match match = WhereCondition.Match(condition);
                string field = match.Groups["field"].Value;
                // Parameter names follow the order of the conditions: the second condition uses
                // @w1. conditions.Count and parameters.Count / 2 give the same index only while
                // every condition adds exactly one name and one value.
                conditions.Add(Quote(field) + " " + match.Groups["op"].Value + " CAST(@w" + conditions.Count + " AS " + columns[field] + ")");
                parameters.Add("w" + parameters.Count / 2);
                parameters.Add(match.Groups["value"].Value);
            }
            if (conditions.Count > 0)
            {
                sql += " WHERE " + string.Join(" AND ", conditions);
            }
            if (sortFields != null && sortFields.Length > 0)
            {
                // "page_name desc" gives "page_name" DESC. A last word other than desc sorts
                // ascending.
                sql += " ORDER BY " + string.Join(", ", sortFields.Select(s => s.Trim().Split(' ')).Select(s => Quote(s[0]) + (s.Length > 1 && s.Last().ToLower() == "desc" ? " DESC" : "")));
            }
            return Query(sql, parameters.ToArray());
        }

        /// <summary>
        /// Stores a variant of a dashboard page: updates the row of that variant and page, or adds it.
        /// </summary>
        public static int SaveVariantData(string variantName, string pageName, string variantVersion, string variantGroup, string data)
        {
            object[] parameters = { "Name", variantName, "Page", pageName, "Version", variantVersion, "Group", variantGroup, "Data", data };
            // The update comes first, and an insert follows only when no row of that variant and
            // page exists.
            int rows = Execute("UPDATE svariant SET variant_version = @Version, variant_group = @Group, data = @Data WHERE variant_name = @Name AND page_name = @Page", parameters);
            if (rows == 0)
            {
                rows = Execute("INSERT INTO svariant (variant_name, variant_version, variant_group, page_name, data) VALUES (@Name, @Version, @Group, @Page, @Data)", parameters);
            }
            return rows;
        }

        /// <summary>
        /// Names are put in double quotes with inner quotes doubled, so standard SQL matches them
        /// with their case.
        /// </summary>
        private static string Quote(string name)
        {
            return "\"" + name.Trim().Replace("\"", "\"\"") + "\"";
        }

        private static DataTable Query(string sql, params object[] namesAndValues)
        {
            DataTable table = new DataTable();
            // Disposing the command does not close its connection, so the connection gets a using
            // of its own.
            using (DbCommand command = Command(sql, namesAndValues))
            using (command.Connection)
            using (DbDataReader reader = command.ExecuteReader())
            {
                table.Load(reader);
            }
            return table;
        }

        private static int Execute(string sql, params object[] namesAndValues)
        {
            using (DbCommand command = Command(sql, namesAndValues))
            using (command.Connection)
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A command on an open connection, with the named values the SQL uses as parameters.
        /// </summary>
        private static DbCommand Command(string sql, object[] namesAndValues)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["PriveBex"];
            DbConnection connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
            connection.ConnectionString = settings.ConnectionString;
            connection.Open();
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                // Only names the SQL uses are bound, so callers may pass more pairs than a query
                // needs. The \b keeps "@w1" from matching inside "@w10".
                if (Regex.IsMatch(sql, "@" + namesAndValues[i] + @"\b"))
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = (string)namesAndValues[i];
                    // A null value is bound as DBNull.Value, which ADO.NET needs for SQL NULL.
                    parameter.Value = namesAndValues[i + 1] ?? DBNull.Value;
                    command.Parameters.Add(parameter);
                }
            }
            return command;
        }
    }
}
