namespace Daltemex.Moxie.ContentLogging.Configuration.Enums
{
    /// <summary>
    /// Class to hold all the views
    /// </summary>
    public enum ViewOption
    {
        /// <summary>
        /// Connect to Data Server
        /// </summary>
        ConnectToDataServer,

        /// <summary>
        /// Logging Server Communication
        /// </summary>
        LoggingServerCommunication,

        /// <summary>
        /// Logging Server Cache Disk Options
        /// </summary>
        LoggingServerCacheDisk,

        /// <summary>
        /// Sql Modification Warning
        /// </summary>
        SqlModificationWarning,

        /// <summary>
        /// Sql Information and Structure
        /// </summary>
        SqlInfoAndStructure,

        /// <summary>
        /// Create Or Update Sql Database
        /// </summary>
        CreateOrUpdateSqlDb,

        /// <summary>
        /// Sql General Operation
        /// </summary>
        SqlGeneralOperation,

        /// <summary>
        /// Logging Configuration
        /// </summary>
        LoggingConfiguration,

        /// <summary>
        /// Retrieve Logging Configuration
        /// </summary>
        RetrieveLogServerConfiguration,
    }
}
