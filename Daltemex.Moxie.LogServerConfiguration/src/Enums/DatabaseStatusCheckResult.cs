namespace Daltemex.Moxie.ContentLogging.Configuration.Enums
{
    /// <summary>
    /// Enum describing determine schema operation result.
    /// </summary>
    public enum DatabaseStatusCheckResult
    {
        /// <summary>
        /// no result available.
        /// </summary>
        None,

        /// <summary>
        /// In the process of discovery.
        /// </summary>
        Discovering,

        /// <summary>
        /// The database found.
        /// </summary>
        DatabaseFound,

        /// <summary>
        /// The database not found.
        /// </summary>
        DatabaseNotFound,

        /// <summary>
        /// The database found and is current.
        /// </summary>
        DatabaseFoundAndCurrent,

        /// <summary>
        /// The database found and needs schema.
        /// </summary>
        DatabaseFoundAndNeedsSchema,

        /// <summary>
        /// The database found and needs schema upgrade.
        /// </summary>
        DatabaseFoundAndNeedsSchemaUpgrade,

        /// <summary>
        /// The database found and not compatible.
        /// </summary>
        DatabaseFoundAndNotCompatible,

        /// <summary>
        /// The database found and its schema is incomplete.
        /// </summary>
        DatabaseFoundAndIncompleteSchema,

        /// <summary>
        /// The unexpected error stat the status check failed. Cannot proceed.
        /// </summary>
        UnexpectedErrorStatusCheckFailed
    }
}
