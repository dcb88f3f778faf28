using Daltemex.Moxie.ContentLogging.Configuration.Enums;

namespace Daltemex.Moxie.ContentLogging.Configuration.Database
{
    /// <summary>
    /// Provides handling for application related to managing Log Server DB.
    /// </summary>
    public interface ILogServerDbSchemaHandler
    {
        /// <summary>
        /// Determines the state of the database given config details.
        /// </summary>
        /// <param name="configDetails">Configuration details.</param>
        /// <returns>Result of the check as enum.</returns>
        DatabaseStatusCheckResult DetermineStateSchema(ILogServerDatabaseConfiguration configDetails);

        /// <summary>
        /// Creates the database and applies current schema.
        /// </summary>
        /// <param name="configDetails">Configuration details.</param>
        void CreateDatabaseAndApplyCurrentSchema(ILogServerDatabaseConfiguration configDetails);

        /// <summary>
        /// Applies the static and dynamic schema.
        /// </summary>
        /// <param name="configDetails">Configuration details.</param>
        void ApplyCurrentSchema(ILogServerDatabaseConfiguration configDetails);

        /// <summary>
        /// Upgrades the existing database to current schema.
        /// </summary>
        /// <param name="configDetails">Configuration details.</param>
        void UpgradeToCurrentSchema(ILogServerDatabaseConfiguration configDetails);
    }
}
