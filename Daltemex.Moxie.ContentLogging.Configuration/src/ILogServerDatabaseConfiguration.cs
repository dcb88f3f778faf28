namespace Daltemex.Moxie.ContentLogging.Configuration
{
    /// <summary>
    /// Defines properties to configure a database for a LogServer instance.
    /// </summary>
    public interface ILogServerDatabaseConfiguration
    {
        #region Public Properties

        /// <summary>
        /// Gets the database name.
        /// </summary>
        string DatabaseName { get; }

        /// <summary>
        /// Gets the database source (e.g., IP address/Port or TCP.
        /// </summary>
        string DataSource { get; }

        /// <summary>
        /// Gets a value indicating if integrated security should be used. If true, then the username and password should be empty or null as they are ignored.
        /// </summary>
        bool UseIntegratedSecurity { get; }

        /// <summary>
        /// Gets the database username to use if integrated security is false. If not empty or null and integrated security is true, then validation will fail.
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// Gets the database encrypted password to use if integrated security is false. If not empty or null and integrated security is true, then validation will fail.
        /// </summary>
        string EncryptedPassword { get; }

        /// <summary>
        /// Gets the TCP port to use to when having the database SqlClient connect to the database instance. This does not need to be defined in the connection string.
        /// </summary>
        int? TcpPort { get; }

        #endregion Public Properties
    }
}
