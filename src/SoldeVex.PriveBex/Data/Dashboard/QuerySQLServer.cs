namespace SoldeVex.PriveBex.Data.Dashboard
{
    /// <summary>
    /// Named queries of the dashboard, run by <see cref="MsSQLServer.RetrieveDatabaseData"/>
    /// with the parameters @LangId, @TableName and @DatasetName.
    /// </summary>
    public static class QuerySQLServer
    {
        /// <summary>
        /// The languages: LangId, Description.
        /// </summary>
        public const string Query_ListOfLanguage =
            "SELECT \"LangId\", \"Description\" FROM slanguage ORDER BY \"LangId\"";

        /// <summary>
        /// The columns of the table @TableName: ColumnName, DataType, MaxLength, IsNullable, OrdinalPosition.
        /// </summary>
        public const string Query_ListOfColumnsAttributes =
            "SELECT column_name AS \"ColumnName\", data_type AS \"DataType\", " +
            "character_maximum_length AS \"MaxLength\", is_nullable AS \"IsNullable\", " +
            "ordinal_position AS \"OrdinalPosition\" " +
            "FROM information_schema.columns " +
            "WHERE table_schema NOT IN ('information_schema', 'pg_catalog') AND LOWER(table_name) = LOWER(@TableName) " +
            "ORDER BY ordinal_position";
    }
}
