namespace Daltemex.Moxie.ContentLogging.Configuration
{
    /// <summary>
    /// Defines properties to configure an overall LogServer instance in a general-purpose object that can be constructed by a human using a configuration file before being passed to a LogServer instance.
    /// </summary>
    public interface ILogServerConfiguration
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the caching configuration of the Log Server.
        /// </summary>
        ILogServerCacheConfiguration Cache { get; set; }

        /// <summary>
        /// Gets or sets the communication configuration of the Log Server.
        /// </summary>
        ILogServerCommunicationConfiguration Communication { get; set; }

        /// <summary>
        /// Gets or sets the database configuration of the Log Server for the Status database.
        /// </summary>
        ILogServerDatabaseConfiguration StatusDatabase { get; set; }

        /// <summary>
        /// Gets or sets the database configuration of the Log Server for the Stage1 database.
        /// </summary>
        ILogServerDatabaseConfiguration Stage1Database { get; set; }

        /// <summary>
        /// Gets or sets the database configuration of the Log Server for the Stage2 database.
        /// </summary>
        ILogServerDatabaseConfiguration Stage2Database { get; set; }

        /// <summary>
        /// Gets or sets the database configuration of the Log Server for the LogData database.
        /// </summary>
        ILogServerDatabaseConfiguration LogDatabase { get; set; }

        /// <summary>
        /// Gets or sets the database name prefix of the Log Server for the Status and Log databases.
        /// </summary>
        string DatabaseNamesPrefix { get; set; }

        /// <summary>
        /// Gets or sets whether the clients' content logging is kept off the data server; it is
        /// handed on to the clients' default configuration as LogToPipe.
        /// </summary>
        bool ExcludeDataServerLogging { get; set; }

        #endregion Public Properties
    }
}
