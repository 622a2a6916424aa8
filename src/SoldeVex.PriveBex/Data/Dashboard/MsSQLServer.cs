using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SoldeVex.PriveBex.Data.Dashboard
{
    /// <summary>
    /// Data of the dashboard, read and written on the connection string "PriveBex"
    /// (any ADO.NET provider; the SQL keeps to information_schema and standard SQL).
    /// </summary>
    public static class MsSQLServer
    {
        private const string ConnectionStringName = "PriveBex";

        private static readonly Regex WhereConditionPattern =
            new Regex(@"^\s*(?<field>[^<>=]+?)\s*(?<op><>|>=|<=|=|>|<)\s*(?<value>.*?)\s*$", RegexOptions.Singleline);

        private static readonly Regex SortFieldPattern =
            new Regex(@"^\s*(?<field>.+?)(\s+(?<direction>asc|desc))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Lists the tables of the public schema whose name is like the pattern (case-insensitive).
        /// </summary>
        /// <param name="pattern">a LIKE pattern ('%' for any text)</param>
        /// <returns>a table with one column, TableName</returns>
        public static DataTable RetrieveListOfTable(string pattern)
        {
            DbProviderFactory factory;
            using (var connection = OpenConnection(out factory))
            using (var command = connection.CreateCommand())
            {
                command.CommandText =
                    "SELECT table_name AS \"TableName\" FROM information_schema.tables " +
                    "WHERE table_schema = 'public' AND LOWER(table_name) LIKE LOWER(@Pattern) " +
                    "ORDER BY table_name";
                AddParameter(command, "Pattern", string.IsNullOrEmpty(pattern) ? "%" : pattern);

                return Fill(factory, command);
            }
        }

        /// <summary>
        /// Runs a named query of <see cref="QuerySQLServer"/>, or selects from a table.
        /// </summary>
        /// <param name="query">a query of QuerySQLServer (bound with @LangId, @TableName, @DatasetName), or empty to select from tableName</param>
        /// <param name="langId">the session language</param>
        /// <param name="tableName">the table</param>
        /// <param name="datasetName">the dataset of the dashboard</param>
        /// <param name="fields">the columns to select, all when null or empty</param>
        /// <param name="sortFields">the columns to sort on, each optionally followed by " asc" or " desc"</param>
        /// <param name="whereConditions">conditions joined with AND, each "Field&lt;op&gt;value" with op one of =, &lt;&gt;, &gt;=, &lt;=, &gt;, &lt;</param>
        /// <returns>the rows</returns>
        public static DataTable RetrieveDatabaseData(string query, string langId, string tableName, string datasetName, string[] fields, string[] sortFields, string[] whereConditions)
        {
            DbProviderFactory factory;
            using (var connection = OpenConnection(out factory))
            using (var command = connection.CreateCommand())
            {
                if (!string.IsNullOrEmpty(query))
                {
                    command.CommandText = query;
                    if (UsesParameter(query, "LangId"))
                    {
                        AddParameter(command, "LangId", langId);
                    }
                    if (UsesParameter(query, "TableName"))
                    {
                        AddParameter(command, "TableName", tableName);
                    }
                    if (UsesParameter(query, "DatasetName"))
                    {
                        AddParameter(command, "DatasetName", datasetName);
                    }

                    return Fill(factory, command);
                }

                string table;
                var columns = GetColumns(connection, tableName, out table);

                var sql = new StringBuilder("SELECT ");
                var selected = (fields ?? new string[0]).Where(f => !string.IsNullOrWhiteSpace(f) && f.Trim() != "*").ToList();
                if (selected.Count == 0)
                {
                    sql.Append('*');
                }
                else
                {
                    sql.Append(string.Join(", ", selected.Select(f => QuoteIdentifier(ResolveColumn(columns, f.Trim(), table)))));
                }

                sql.Append(" FROM ").Append(QuoteIdentifier(table));

                var conditions = new List<string>();
                foreach (var condition in (whereConditions ?? new string[0]).Where(c => !string.IsNullOrWhiteSpace(c)))
                {
                    var match = WhereConditionPattern.Match(condition);
                    if (!match.Success)
                    {
                        throw new ArgumentException("Invalid where condition: " + condition, "whereConditions");
                    }

                    var column = ResolveColumn(columns, match.Groups["field"].Value, table);
                    var parameterName = "w" + conditions.Count;
                    conditions.Add(QuoteIdentifier(column) + " " + match.Groups["op"].Value + " @" + parameterName);
                    AddParameter(command, parameterName, ConvertValue(Unquote(match.Groups["value"].Value), columns[column], condition));
                }

                if (conditions.Count > 0)
                {
                    sql.Append(" WHERE ").Append(string.Join(" AND ", conditions));
                }

                var sorts = new List<string>();
                foreach (var sortField in (sortFields ?? new string[0]).Where(s => !string.IsNullOrWhiteSpace(s)))
                {
                    var match = SortFieldPattern.Match(sortField);
                    var column = ResolveColumn(columns, match.Groups["field"].Value, table);
                    var direction = match.Groups["direction"].Success ? " " + match.Groups["direction"].Value.ToUpperInvariant() : "";
                    sorts.Add(QuoteIdentifier(column) + direction);
                }

                if (sorts.Count > 0)
                {
                    sql.Append(" ORDER BY ").Append(string.Join(", ", sorts));
                }

                command.CommandText = sql.ToString();
                return Fill(factory, command);
            }
        }

        /// <summary>
        /// Stores a variant of a dashboard page: updates the row of variantName and pageName, or adds it.
        /// </summary>
        /// <returns>the number of rows stored</returns>
        public static int SaveVariantData(string variantName, string pageName, string variantVersion, string variantGroup, string data)
        {
            if (string.IsNullOrEmpty(variantName))
            {
                throw new ArgumentException("The variant name is required.", "variantName");
            }

            if (string.IsNullOrEmpty(pageName))
            {
                throw new ArgumentException("The page name is required.", "pageName");
            }

            DbProviderFactory factory;
            using (var connection = OpenConnection(out factory))
            using (var transaction = connection.BeginTransaction())
            {
                int rows;
                using (var command = connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText =
                        "UPDATE svariant SET variant_version = @Version, variant_group = @Group, data = @Data " +
                        "WHERE variant_name = @Name AND page_name = @Page";
                    AddVariantParameters(command, variantName, pageName, variantVersion, variantGroup, data);
                    rows = command.ExecuteNonQuery();
                }

                if (rows == 0)
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandText =
                            "INSERT INTO svariant (variant_name, variant_version, variant_group, page_name, data) " +
                            "VALUES (@Name, @Version, @Group, @Page, @Data)";
                        AddVariantParameters(command, variantName, pageName, variantVersion, variantGroup, data);
                        rows = command.ExecuteNonQuery();
                    }
                }

                transaction.Commit();
                return rows;
            }
        }

        private static DbConnection OpenConnection(out DbProviderFactory factory)
        {
            var settings = ConfigurationManager.ConnectionStrings[ConnectionStringName];
            if (settings == null)
            {
                throw new InvalidOperationException("The connection string '" + ConnectionStringName + "' is not configured.");
            }

            factory = DbProviderFactories.GetFactory(settings.ProviderName);
            var connection = factory.CreateConnection();
            try
            {
                connection.ConnectionString = settings.ConnectionString;
                connection.Open();
                return connection;
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        private static DataTable Fill(DbProviderFactory factory, DbCommand command)
        {
            var table = new DataTable();
            using (var adapter = factory.CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(table);
            }

            return table;
        }

        private static void AddParameter(DbCommand command, string name, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        private static void AddVariantParameters(DbCommand command, string variantName, string pageName, string variantVersion, string variantGroup, string data)
        {
            AddParameter(command, "Name", variantName);
            AddParameter(command, "Page", pageName);
            AddParameter(command, "Version", variantVersion);
            AddParameter(command, "Group", variantGroup);
            AddParameter(command, "Data", data);
        }

        private static bool UsesParameter(string query, string name)
        {
            return Regex.IsMatch(query, "@" + name + @"\b", RegexOptions.IgnoreCase);
        }

        private static string QuoteIdentifier(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// The columns (name and data type) of a table of the public schema; the table is looked up
        /// by exact name first, then without regard to case.
        /// </summary>
        private static Dictionary<string, string> GetColumns(DbConnection connection, string tableName, out string table)
        {
            if (string.IsNullOrWhiteSpace(tableName))
            {
                throw new ArgumentException("The table name is required.", "tableName");
            }

            var rows = new List<string[]>();
            using (var command = connection.CreateCommand())
            {
                command.CommandText =
                    "SELECT table_name, column_name, data_type FROM information_schema.columns " +
                    "WHERE table_schema = 'public' AND LOWER(table_name) = LOWER(@TableName) " +
                    "ORDER BY table_name, ordinal_position";
                AddParameter(command, "TableName", tableName.Trim());

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(new[] { reader.GetString(0), reader.GetString(1), reader.GetString(2) });
                    }
                }
            }

            var tables = rows.Select(r => r[0]).Distinct().ToList();
            var found = tables.Contains(tableName.Trim()) ? tableName.Trim() : (tables.Count == 1 ? tables[0] : null);
            if (found == null)
            {
                throw new ArgumentException("Unknown table: " + tableName, "tableName");
            }

            var columns = new Dictionary<string, string>();
            foreach (var row in rows.Where(r => r[0] == found))
            {
                columns[row[1]] = row[2];
            }

            table = found;

            return columns;
        }

        private static string ResolveColumn(Dictionary<string, string> columns, string name, string table)
        {
            name = name.Trim();
            if (columns.ContainsKey(name))
            {
                return name;
            }

            var matches = columns.Keys.Where(c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase)).ToList();
            if (matches.Count == 1)
            {
                return matches[0];
            }

            throw new ArgumentException("Unknown column '" + name + "' of table " + table);
        }

        private static string Unquote(string value)
        {
            if (value.Length >= 2 && value[0] == '\'' && value[value.Length - 1] == '\'')
            {
                return value.Substring(1, value.Length - 2).Replace("''", "'");
            }

            return value;
        }

        /// <summary>
        /// The value of a where condition as the .NET type of its column, so that it compares as that type.
        /// </summary>
        private static object ConvertValue(string value, string dataType, string condition)
        {
            try
            {
                switch (dataType.ToLowerInvariant())
                {
                    case "smallint":
                    case "integer":
                    case "bigint":
                        return long.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);

                    case "numeric":
                    case "decimal":
                    case "real":
                    case "double precision":
                        return decimal.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);

                    case "boolean":
                        return value == "1" || (value != "0" && bool.Parse(value));

                    case "date":
                    case "timestamp without time zone":
                    case "timestamp with time zone":
                        return DateTime.Parse(value, CultureInfo.InvariantCulture);
                }
            }
            catch (FormatException)
            {
                throw new ArgumentException("Invalid value in where condition: " + condition, "whereConditions");
            }
            catch (OverflowException)
            {
                throw new ArgumentException("Invalid value in where condition: " + condition, "whereConditions");
            }

            return value;
        }
    }
}
