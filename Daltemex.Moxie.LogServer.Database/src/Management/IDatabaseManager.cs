namespace Daltemex.Moxie.LogServer.Database.Management
{
    //
    // Summary:
    //     Interface that exposes methods and functionality needed to manage logging database
    //     instances.
    public interface IDatabaseManager
    {
        #region Properties (1)

        //
        // Summary:
        //     The name of the logging database.
        string LogDatabaseName { get; }

        #endregion Properties

        #region Methods (4)

        //
        // Summary:
        //     Determines whether the specified database exists.
        //
        // Parameters:
        //   databaseName:
        //     Name the database.
        //
        // Returns:
        //     Boolean flag indicating if the database exists.
        bool DatabaseExists(string databaseName);
        //
        // Summary:
        //     Clears any cached data.
        void ClearCache();
        //
        // Summary:
        //     Ensure the logging database exists and is configured properly.
        void EnsureDatabaseExists();
        //
        // Summary:
        //     Gets the formatted connection string for the given database.
        //
        // Parameters:
        //   databaseName:
        //     Name of the database to which the formatted connection string should connect.
        //
        // Returns:
        //     The database connection string.
        string GetConnectionString(string databaseName);

        #endregion Methods
    }
}
