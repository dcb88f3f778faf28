namespace Daltemex.Moxie.LogServer.Database.Management.Schema.Application
{
    /// <summary>
    /// Callers check existence and blankness first, then choose the clean or upgrade path from the
    /// reported schema type and version.
    /// </summary>
    public interface ISchemaApplier
    {
        /// <summary>
        /// Verifies that the specified database by name exists on the configured server.
        /// </summary>
        /// <param name="databaseName">Database name to verify existence of.</param>
        /// <returns>True if the database was found to exist, otherwise false.</returns>
        bool DatabaseExists(string databaseName, string connectionString);

        /// <summary>
        /// True when the named database holds no schema, which is the state the clean path expects.
        /// </summary>
        bool DatabaseIsBlank(string databaseName, string connectionString);

        /// <summary>
        /// Verifies what schema type the database currently has, if database is blank a schema type of None is returned
        /// </summary>
        DatabaseSchemaType GetDatabaseSchemaType(string databaseName, string connectionString);

        /// <summary>
        /// Verifies what schema version the database currently has, if database is blank a 0.0 version is returned
        /// </summary>
        System.Version GetVersion(string databaseName, string connectionString);

        /// <summary>
        /// Verifies whether or not the Requested Schema can be applied to clean to the database specified.
        /// If false is returned the errors are provided through the errors parameter, otherwise the schema can be applied
        /// </summary>
        bool CanApplySchemaToClean(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors);

        /// <summary>
        /// Verifies whether or not the Requested Schema can be applied to upgrade to the database specified.
        /// If false is returned the errors are provided through the errors parameter, otherwise the schema can be applied
        /// </summary>
        bool CanApplySchemaToUpgrade(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors);
        /// <summary>
        /// Returns false and fills errors when the schema could not be applied; check errors rather
        /// than assuming partial success.
        /// </summary>
        bool TryApplySchemaToClean(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors);
        /// <summary>
        /// Upgrade counterpart of the clean apply; errors carries the reasons whenever false is
        /// returned.
        /// </summary>
        bool TryApplySchemaToUpgrade(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors);
    }
}
