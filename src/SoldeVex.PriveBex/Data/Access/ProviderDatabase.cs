using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;

namespace SoldeVex.PriveBex.Data.Access
{
    /// <summary>
    /// <see cref="IDatabase"/> over ADO.NET (System.Data.Common): the provider and the connection
    /// come from a connection string of the configuration file.
    /// </summary>
    internal sealed class ProviderDatabase : IDatabase
    {
        private static readonly Regex TableNamePattern = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$");

        private readonly string _connectionStringName;

        public ProviderDatabase(string connectionStringName)
        {
            _connectionStringName = connectionStringName;
        }

        public int DeleteData(string tableName, List<WhereClause> where)
        {
            if (string.IsNullOrEmpty(tableName) || !TableNamePattern.IsMatch(tableName))
            {
                throw new ArgumentException("Invalid table name: " + tableName, "tableName");
            }

            if (where == null || where.Count == 0)
            {
                throw new ArgumentException("At least one where clause is required to delete data.", "where");
            }

            var settings = ConfigurationManager.ConnectionStrings[_connectionStringName];
            if (settings == null)
            {
                throw new InvalidOperationException("The connection string '" + _connectionStringName + "' is not configured.");
            }

            var factory = DbProviderFactories.GetFactory(settings.ProviderName);

            using (var connection = factory.CreateConnection())
            {
                connection.ConnectionString = settings.ConnectionString;
                connection.Open();

                using (var command = connection.CreateCommand())
                {
                    var sql = new StringBuilder();
                    sql.Append("DELETE FROM ").Append(tableName).Append(" WHERE ");

                    for (int i = 0; i < where.Count; i++)
                    {
                        var clause = where[i];
                        if (clause == null || string.IsNullOrEmpty(clause.FieldName))
                        {
                            throw new ArgumentException("A where clause has no field name.", "where");
                        }

                        var parameterName = "p" + i;
                        if (i > 0)
                        {
                            sql.Append(" AND ");
                        }

                        sql.Append(QuoteIdentifier(clause.FieldName))
                           .Append(' ').Append(OperatorText(clause.Operator)).Append(' ')
                           .Append('@').Append(parameterName);

                        var parameter = command.CreateParameter();
                        parameter.ParameterName = parameterName;
                        parameter.Value = clause.TargetValue ?? DBNull.Value;
                        command.Parameters.Add(parameter);
                    }

                    command.CommandText = sql.ToString();
                    return command.ExecuteNonQuery();
                }
            }
        }

        private static string QuoteIdentifier(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private static string OperatorText(WhereClauseOperator op)
        {
            switch (op)
            {
                case WhereClauseOperator.Equal:
                    return "=";
            }

            throw new ArgumentOutOfRangeException("op", op, "Unsupported where clause operator.");
        }
    }
}
