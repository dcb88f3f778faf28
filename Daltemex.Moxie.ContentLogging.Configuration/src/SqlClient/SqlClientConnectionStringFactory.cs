using System;
using System.Data.SqlClient;
using System.Globalization;

namespace Daltemex.Moxie.ContentLogging.Configuration.SqlClient
{
    /// <summary>
    /// This class is a factory that builds new connection strings using a provided <see cref="ILogServerDatabaseConfiguration"/>
    /// or leveraging <see cref="System.Data.SqlClient.SqlConnectionStringBuilder"/> to build and update.
    /// </summary>
    public class SqlClientConnectionStringFactory
    {
        /// <summary>
        /// The name of the TCP network library "dbmssocn" that should be used when serving SQL via Network Library.
        /// </summary>
        private const string DefaultSqlNetLibraryName = "dbmssocn";
        /// <summary>Builds a SQL Server connection string from the properties of an
        /// <see cref="ILogServerDatabaseConfiguration"/>, excludes the catalog parameter.</summary>
        /// <param name="configDetails">Configuration source.</param>
        /// <returns>Connection string.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="configDetails"/> is <see langword="null"/></exception>
        public string GetAConnectionStringNoCatalog(ILogServerDatabaseConfiguration configDetails)
        {
            if (configDetails == null)
            {
                throw new ArgumentNullException("configDetails");
            }

            string connectionString = null;
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            // The port is appended after a comma, so a DataSource of "db01" with TcpPort 1433
            // becomes "db01,1433". When TcpPort is null the DataSource is used alone, with no
            // comma.
            builder.DataSource = configDetails.TcpPort == null ? configDetails.DataSource : string.Format(CultureInfo.InvariantCulture, "{0},{1}", configDetails.DataSource, configDetails.TcpPort);
            // Set before the credentials so the UserID and Password below are only added when SQL
            // authentication is used.
            builder.IntegratedSecurity = configDetails.UseIntegratedSecurity;

            if (!configDetails.UseIntegratedSecurity)
            {
                builder.UserID = configDetails.UserName;
                // The stored value goes into the connection string exactly as held in the
                // configuration; nothing here transforms it.
                builder.Password = configDetails.EncryptedPassword;
            }

            // Reading ConnectionString serializes only the keys set above, so no Initial Catalog
            // appears and the server picks the login's default database.
            connectionString = builder.ConnectionString;

            return connectionString;
        }

        /// <summary>Builds a SQL Server connection string from the properties of an
        /// <see cref="ILogServerDatabaseConfiguration"/>, including the catalog parameter.</summary>
        /// <param name="configDetails">Configuration source.</param>
        /// <returns>Connection string.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="configDetails"/> is <see langword="null"/></exception>
        public string GetAConnectionStringWithCatalog(ILogServerDatabaseConfiguration configDetails)
        {
            if (configDetails == null)
            {
                throw new ArgumentNullException("configDetails");
            }

            string connectionString = null;
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            // Same "server,port" form as the no-catalog builder; a null TcpPort leaves the
            // DataSource alone.
            builder.DataSource = configDetails.TcpPort == null ? configDetails.DataSource : string.Format(CultureInfo.InvariantCulture, "{0},{1}", configDetails.DataSource, configDetails.TcpPort);
            // An empty DatabaseName, the constructor default, is still assigned and gives an empty
            // Initial Catalog.
            builder.InitialCatalog = configDetails.DatabaseName;
            builder.IntegratedSecurity = configDetails.UseIntegratedSecurity;

            if (!configDetails.UseIntegratedSecurity)
            {
                builder.UserID = configDetails.UserName;
                builder.Password = configDetails.EncryptedPassword;
            }

            connectionString = builder.ConnectionString;

            return connectionString;
        }


        /// <summary> Leverages <see cref="System.Data.SqlClient.SqlConnectionStringBuilder"/> to replace the InitialCatalog value in a connection, 
        /// the <paramref name="databaseName"/> can be either valid Database Name or the initial catalog parameter (which is a lot more forgiving 
        /// for DB names with unusual characters).</summary>
        /// <param name="databaseName">Database Name or the initial catalog parameter</param>
        /// <param name="connectionString">Connection string.</param>
        /// <returns>The string modified to contain the specific database</returns>
        public string EnsureDatabaseNameOnConnectionString(string databaseName, string connectionString)
        {
            string updatedConnectionString = null;
            // The builder parses the input string and throws on malformed keys; a null or empty
            // input yields a builder with no keys, so the result holds only the catalog.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            // Replaces any existing Initial Catalog, or adds one if the input had none.
            builder.InitialCatalog = databaseName;
            updatedConnectionString = builder.ConnectionString;
            return updatedConnectionString;
        }

        /// <summary>
        /// Masks the Password of a connection string. If integrated security is used the connection string is returned
        /// without changing the Password.
        /// </summary>
        /// <param name="someConnectionString">Any connection string.</param>
        /// <returns>A valid version of the provided connection string, adjusted for the use of a password.</returns>
        public string EnsurePasswordRemoval(string someConnectionString)
        {
            string updatedConnectionString = null;
            // Parsing goes through the builder so the password is found under any of its accepted
            // key names, not only "Password".
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(someConnectionString);

            // With integrated security no password is used, so the string is returned as parsed.
            if (!builder.IntegratedSecurity)
            {
                // Setting "*" also adds a Password key when the input had none, so the result
                // always shows a masked password under SQL authentication.
                builder.Password = "*";
            }

            updatedConnectionString = builder.ConnectionString;
            return updatedConnectionString;
        }

        /// <summary>
        /// Reorganizes a connection string to the values intended, with overrides for the Library and Port Connection String Parameters 
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="portNumber">TCP port of the server.</param>
        /// <param name="databaseName">Name of the database, or <see langword="null"/> to leave it out.</param>
        /// <param name="userName">User name, or <see langword="null"/> to use integrated security.</param>
        /// <param name="password">Password of the user.</param>
        /// <returns>The connection string with specified parameters.</returns>
        public string BuildConnectionStringTcpLibAndPortEnforced(string serverName, int portNumber, string databaseName,string userName,string password)
        {
            string connectionString = null;
            // A null user name selects Windows authentication; an empty string still counts as a
            // user and takes the SQL authentication path.
            if (userName == null)
            {
                connectionString = BuildConnectionStringTcpLibAndPortEnforcedWinAuth(serverName, portNumber, databaseName);
            }
            else
            {
                connectionString = BuildConnectionStringTcpLibAndPortEnforcedSqlAuth(serverName, portNumber, databaseName, userName, password);
            }

            return connectionString;
        }

        private string BuildConnectionStringTcpLibAndPortEnforcedWinAuth(string serverName, int portNumber, string databaseName)
        {
            string connectionString = null;
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = string.Format(CultureInfo.InvariantCulture, "{0},{1}", serverName, portNumber);
            // Forces the TCP network library so the explicit port in DataSource is used for the
            // connection.
            builder.NetworkLibrary = DefaultSqlNetLibraryName;

            // Null leaves the catalog out entirely, letting the same method build strings for a
            // server-level connection.
            if (databaseName != null)
            {
                builder.InitialCatalog = databaseName;
            }

            // Set explicitly so no user or password keys are written for Windows authentication.
            builder.IntegratedSecurity = true;
            connectionString = builder.ConnectionString;
            return connectionString; 
        }

        private string BuildConnectionStringTcpLibAndPortEnforcedSqlAuth(string serverName, int portNumber, string databaseName, string userName, string password)
        {
            string connectionString = null;
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = string.Format(CultureInfo.InvariantCulture, "{0},{1}", serverName, portNumber);
            builder.NetworkLibrary = DefaultSqlNetLibraryName;

            if (databaseName != null)
            {
                builder.InitialCatalog = databaseName;
            }

            // Explicitly false so the user and password below are used for the login.
            builder.IntegratedSecurity = false;
            builder.UserID = userName;
            builder.Password = password;
            connectionString = builder.ConnectionString;
            return connectionString;
        }
    }
}
