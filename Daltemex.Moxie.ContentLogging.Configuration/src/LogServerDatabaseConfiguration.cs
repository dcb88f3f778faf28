namespace Daltemex.Moxie.ContentLogging.Configuration
{
    /// <summary>Represents the data needed to communicate with a LogServer's database.</summary>
    public class LogServerDatabaseConfiguration : ILogServerDatabaseConfiguration
    {
        #region ILogServerDatabaseConfiguration Members

        /// <summary>Gets or sets the name of the database.</summary>
        public string DatabaseName { get; set; }

        /// <summary>Gets or sets the data source unique to the provider.</summary>
        public string DataSource { get; set; }

        /// <summary>Gets or sets a value indicating whether the database uses integrated security.</summary>
        public bool UseIntegratedSecurity { get; set; }

        /// <summary>Gets or sets the username to connect with.</summary>
        public string UserName { get; set; }

        /// <summary>Gets or sets the password to connect with.</summary>
        public string EncryptedPassword { get; set; }

        /// <summary>Gets or sets the TCP port that the Microsoft SQL Server instance is listening on.</summary>
        public int? TcpPort { get; set; }

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="LogServerDatabaseConfiguration"/> class.</summary>
        public LogServerDatabaseConfiguration()
        {
            // Strings start empty rather than null, so comparers and connection string builders
            // see "" for unset values. TcpPort stays null and UseIntegratedSecurity stays false
            // until set.
            this.DatabaseName = string.Empty;
            this.DataSource = string.Empty;
            this.UserName = string.Empty;
            this.EncryptedPassword = string.Empty;
        }

        #endregion
    }
}
