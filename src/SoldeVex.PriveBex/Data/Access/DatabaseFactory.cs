namespace SoldeVex.PriveBex.Data.Access
{
    /// <summary>
    /// Creates the database access for the connection string "PriveBex" of the configuration file.
    /// </summary>
    public static class DatabaseFactory
    {
        public static IDatabase Create()
        {
            return new ProviderDatabase("PriveBex");
        }
    }
}
