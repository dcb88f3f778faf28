namespace Daltemex.Moxie.LogServer.Database.Management.Schema.Validation
{
    /// <summary>
    /// Only the database name and connection string are passed; callers get a yes or no without
    /// detail.
    /// </summary>
    public interface ISchemaValidator
    {
        /// <summary>
        /// Verifies if current database is set up correctly
        /// </summary>
        bool IsSchemaValid(string databaseName, string connectionString);
    }
}
