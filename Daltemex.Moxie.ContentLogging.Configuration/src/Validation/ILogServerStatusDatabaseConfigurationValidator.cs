namespace Daltemex.Moxie.ContentLogging.Configuration.Validation
{
    /// <summary>
    /// Defines a interface to determine if a Status database configuration instance is valid.
    /// </summary>
    public interface ILogServerStatusDatabaseConfigurationValidator
    {
        /// <summary>
        /// Determines if the configuration passed in a ILogServerStatusDatabaseConfiguration instance is valid.
        /// </summary>
        /// <param name="configuration">The ILogServerStatusDatabaseConfiguration instance to determine if it is considered valid.</param>
        /// <param name="errors">Any errors that occurred while determining validity.</param>
        /// <returns>If the configuration passed in is valid.</returns>
        bool IsValid(ILogServerDatabaseConfiguration configuration, out string[] errors);
    }
}
