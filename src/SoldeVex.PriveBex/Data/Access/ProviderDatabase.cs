/*
 * Runs deletes through ADO.NET, opening a new connection from the named connection string's
 * provider and text for each call and closing it when done.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Linq;

namespace SoldeVex.PriveBex.Data.Access
{
    /// <summary>
    /// IDatabase over ADO.NET (System.Data.Common), on the provider and connection of a connection string of the configuration file.
    /// </summary>
    internal class ProviderDatabase : IDatabase
    {
        private readonly string connectionStringName;

        public ProviderDatabase(string connectionStringName)
        {
            this.connectionStringName = connectionStringName;
        }

        public int DeleteData(string tableName, List<WhereClause> where)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[connectionStringName];
            using (DbConnection connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection())
            {
                connection.ConnectionString = settings.ConnectionString;
                connection.Open();
                DbCommand command = connection.CreateCommand();
                // Each clause becomes a quoted column compared with = to its own parameter; for
                // example, fields A and B give DELETE FROM T WHERE "A" = @p0 AND "B" = @p1.
                command.CommandText = "DELETE FROM " + tableName + " WHERE " + string.Join(" AND ", where.Select((clause, i) => "\"" + clause.FieldName + "\" = @p" + i));
                for (int i = 0; i < where.Count; i++)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "p" + i;
                    // Null is sent as DBNull, and under SQL's = comparison that matches no row.
                    parameter.Value = where[i].TargetValue ?? DBNull.Value;
                    command.Parameters.Add(parameter);
                }
                // Returns the number of rows deleted.
                return command.ExecuteNonQuery();
            }
        }
    }
}
