using System.Collections.Generic;

namespace SoldeVex.PriveBex.Data.Access
{
    /// <summary>
    /// Direct access to the application database.
    /// </summary>
    public interface IDatabase
    {
        /// <summary>
        /// Deletes the rows of a table that meet all the conditions.
        /// </summary>
        /// <param name="tableName">the table name, used as given</param>
        /// <param name="where">the conditions, joined with AND</param>
        /// <returns>the number of rows deleted</returns>
        int DeleteData(string tableName, List<WhereClause> where);
    }
}
