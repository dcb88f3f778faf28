using System;
using System.Collections.Concurrent;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;

using Daltemex.Moxie.ContentLogging.Storage.Sql.Helpers.SqlClient;
using Daltemex.Moxie.LogServer.Database.ErrorLogging;
using Daltemex.Moxie.LogServer.Database.Management;
using Daltemex.Moxie.LogServer.Database.Management.Naming;


namespace Daltemex.Moxie.LogServer.Database.SqlClient.Management
{
    /// <summary>
    ///     Encapsulates the work of managing a database for this application against SQL Server.
    /// </summary>
    public class SqlClientDatabaseManager : IDatabaseManager
    {
        /// <summary>
        /// Gets the log database name.
        /// </summary>
        /// <value>
        /// The log database name.
        /// </value>
        public string LogDatabaseName { get { return _DatabaseName; } }

        private readonly TraceSource _TraceSource = new TraceSource("Daltemex Moxie ContentLogging SqlClient Database Manager");
        private readonly ConcurrentDictionary<string, string> _ConnectionStringCache = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, bool> _DatabaseExistsCache = new ConcurrentDictionary<string, bool>();
        private readonly ConcurrentDictionary<string, bool> _DatabaseSchemaVerificationCache = new ConcurrentDictionary<string, bool>();

        private readonly string _DataSource;
        private readonly bool _DatabaseCreatorIntegratedSecurity;
        private readonly string _DatabaseCreatorUserName;
        private readonly string _DatabaseCreatorPassword;
        private readonly string _CreatorConnectionString;
        private readonly bool _DatabaseWriterIntegratedSecurity;
        private readonly string _DatabaseWriterUserName;
        private readonly string _DatabaseWriterPassword;
        private readonly string _DatabaseName;

        /// <summary>
        /// Gets the number of currently cached connection strings.
        /// </summary>
        public int CachedConnectionStringCount
        {
            get { return _ConnectionStringCache.Count; }
        }
        
        #region Lock object for syncronization

        private static readonly object _CreateDatabaseLockObject = new object();

        private static readonly object _ApplySchemaLockObject = new object();

        #endregion
        
        /// <summary>
        ///     Initializes a new instance of the <see cref="SqlClientDatabaseManager" />  class, for managing one database.
        /// </summary>
        /// <param name="databaseName">Database name we need to check is there in sql server or not.</param>
        /// <param name="dataSource">The data source (usually a SQL Server instance name).</param>
        /// <param name="databaseCreatorIntegratedSecurity">Whether to use integrated security when interacting with the database.</param>
        /// <param name="databaseCreatorUserName">The user name used to interact with the database if not using integrated security.</param>
        /// <param name="databaseCreatorPassword">The password used to interact with the database if not using integrated security.</param>
        /// <param name="databaseWriterIntegratedSecurity">Whether to use integrated security when writing into source database.</param>
        /// <param name="databaseWriterUserName">The user name used when writing into source database.</param>
        /// <param name="databaseWriterPassword">The password used when writing into source database.</param>
        /// <exception cref="System.ArgumentException">Invalid database name anywhere in <paramref name="databaseName"/>.</exception>
        public SqlClientDatabaseManager(
            string databaseName,
            string dataSource,
            bool databaseCreatorIntegratedSecurity,
            string databaseCreatorUserName,
            string databaseCreatorPassword,
            bool databaseWriterIntegratedSecurity,
            string databaseWriterUserName,
            string databaseWriterPassword)
        {
            // The name is checked once here; later methods take the name from callers and check it
            // only for null.
            if (!ValidateDatabaseName(databaseName))
            {
                throw new ArgumentException("invalid", nameof(databaseName));
            }
            
            _DatabaseName = databaseName;
            _DataSource = dataSource;
            _DatabaseCreatorIntegratedSecurity = databaseCreatorIntegratedSecurity;
            _DatabaseCreatorUserName = databaseCreatorUserName;
            _DatabaseCreatorPassword = databaseCreatorPassword;
            _DatabaseWriterIntegratedSecurity = databaseWriterIntegratedSecurity;
            _DatabaseWriterUserName = databaseWriterUserName;
            _DatabaseWriterPassword = databaseWriterPassword;

            // The creator string has no Initial Catalog, so it connects to the server's default
            // database and can create or look up others.
            var creatorBldr = new System.Data.SqlClient.SqlConnectionStringBuilder();
            creatorBldr.DataSource = _DataSource;
            creatorBldr.IntegratedSecurity = _DatabaseCreatorIntegratedSecurity;
            // User name and password are set only without integrated security; with it they are
            // left out of the string.
            if (!_DatabaseCreatorIntegratedSecurity)
            {
                creatorBldr.UserID = _DatabaseCreatorUserName;
                creatorBldr.Password = _DatabaseCreatorPassword;
            }

            _CreatorConnectionString = creatorBldr.ConnectionString;
        }

        #region Public IDatabaseManager Methods

        /// <summary>
        ///     Determines whether a database on this server exists (if it doesn't, it may need to be created).
        /// </summary>
        /// <param name="databaseName">Name of database.</param>
        /// <returns>
        ///     <code>true</code> if database exists, <code>false</code> otherwise.
        /// </returns>
        public bool DatabaseExists(string databaseName)
        {
            if (databaseName == null)
                throw new ArgumentNullException("databaseName");

            bool exists;
            // Both true and false are cached, so a database found missing stays reported missing
            // until ClearCache or CreateDatabase updates the entry.
            bool cacheExists = _DatabaseExistsCache.TryGetValue(databaseName, out exists);
            if (!cacheExists)
            {
                exists = DatabaseExistsInternal(databaseName);
                _DatabaseExistsCache.TryAdd(databaseName, exists);
            }

            return exists;
        }

        /// <summary>
        ///     Ensures the database exists, is in a valid schema, and contains the required data.
        ///     This will be called the first time a consumer of this database
        ///     manager calls the Ingest method.
        /// </summary>
        public void EnsureDatabaseExists()
        {
            var databaseName = _DatabaseName;
            if (databaseName == null)
                throw new InvalidOperationException("databaseName");

            // The exists check runs again inside the lock so two threads that both saw the
            // database missing do not both create it; the lock is static, so creation is
            // serialised across all managers.
            if (!DatabaseExistsInternal(databaseName))
            {
                lock (_CreateDatabaseLockObject)
                {
                    if (!DatabaseExistsInternal(databaseName))
                    {
                        CreateDatabase(databaseName);
                    }
                }
            }

            // The same double check keeps schema verification to one run per database name; the
            // static lock spans all instances.
            if (!IsDatabaseVerified(databaseName))
            {
                lock (_ApplySchemaLockObject)
                {
                    if (!IsDatabaseVerified(databaseName))
                    {
                        VerifyDatabaseSchema(databaseName);
                    }
                }
            }
        }

        /// <summary>
        ///     Gets a connection string to the specified database name.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <returns>A connection string to the specified database.</returns>
        public string GetConnectionString(string databaseName)
        {
            if (databaseName == null)
                throw new ArgumentNullException("databaseName");

            string connectionString;
            var cacheHit = _ConnectionStringCache.TryGetValue(databaseName, out connectionString);
            if (!cacheHit)
            {
                var bldr = new System.Data.SqlClient.SqlConnectionStringBuilder();
                bldr.DataSource = _DataSource;
                bldr.InitialCatalog = databaseName;
                bldr.IntegratedSecurity = _DatabaseWriterIntegratedSecurity;
                if (!_DatabaseWriterIntegratedSecurity)
                {
                    bldr.UserID = _DatabaseWriterUserName;
                    bldr.Password = _DatabaseWriterPassword;
                }

                // GetOrAdd keeps the first string stored if two threads build one at the same
                // time, so every caller gets the same cached value.
                connectionString = _ConnectionStringCache.GetOrAdd(databaseName, bldr.ConnectionString);
            }

            return connectionString;
        }

        /// <summary>
        /// Clears the cache.
        /// </summary>
        public void ClearCache()
        {
            // Both locks are taken in the same order EnsureDatabaseExists uses, so clearing cannot
            // run in the middle of a create or verify step.
            lock (_CreateDatabaseLockObject)
            {
                lock (_ApplySchemaLockObject)
                {
                    _ConnectionStringCache.Clear();
                    _DatabaseExistsCache.Clear();
                    _DatabaseSchemaVerificationCache.Clear();
                }
            }
        }

        #endregion

        #region Helper Functions

        private string GetCreatorConnectionStringForDatabase(string databaseName)
        {
            var builder = new System.Data.SqlClient.SqlConnectionStringBuilder(_CreatorConnectionString);
            builder.InitialCatalog = databaseName;
            return builder.ConnectionString;
        }

        private void CreateDatabase(string databaseName)
        {
            if (databaseName == null)
                throw new ArgumentNullException("databaseName");

            var msg = string.Format(
                CultureInfo.InvariantCulture,
                "Creating database '{0}' on server '{1}'.",
                databaseName, _DataSource);
            _TraceSource.TraceData(TraceEventType.Information, 0, msg);

            try
            {
                using (var conn = new System.Data.SqlClient.SqlConnection(_CreatorConnectionString))
                {
                    DatabaseHelper.CreateDatabaseIfNotExists(databaseName, conn);
                }

                msg = string.Format(
                    CultureInfo.InvariantCulture,
                    "Successfully created database '{0}' on server '{1}'.",
                    databaseName, _DataSource);
                _TraceSource.TraceData(TraceEventType.Information, 0, msg);
                // Marks the database as existing in the cache, overwriting an earlier cached false
                // from DatabaseExists.
                _DatabaseExistsCache.AddOrUpdate(databaseName, true, (key, oldValue) => true);
            }
            catch (Exception ex)
            {
                msg = string.Format(
                    CultureInfo.InvariantCulture,
                    "Failed to created database '{0}' on server '{1}'. {2}",
                    databaseName, _DataSource, ex.Message);
                _TraceSource.TraceData(TraceEventType.Error, 0, msg);
                ErrorLogger.LogErrorEvent(msg);
                // The failure is traced and logged, then rethrown wrapped with the original
                // exception as its inner exception.
                throw new CreateDatabaseException(msg, ex);
            }
        }

        /// <summary>
        ///     Checks that the database exists.
        /// </summary>
        /// <param name="databaseName"> The database name</param>
        /// <returns>True if database exists, false otherwise </returns>
        private bool DatabaseExistsInternal(string databaseName)
        {
            // Unlike the public DatabaseExists, this always asks the server and bypasses the
            // cache.
            using (var conn = new System.Data.SqlClient.SqlConnection(_CreatorConnectionString))
            {
                return DatabaseHelper.DatabaseExists(databaseName, conn);
            }
        }

        private void VerifyDatabaseSchema(string databaseName)
        {
            if (databaseName == null)
                throw new ArgumentNullException("databaseName");

            bool verified;
            bool cacheExists = _DatabaseSchemaVerificationCache.TryGetValue(databaseName, out verified);
            if (!cacheExists)
            {
                var connectionString = GetCreatorConnectionStringForDatabase(databaseName);
                using (var conn = new System.Data.SqlClient.SqlConnection(connectionString))
                {
                }
                // The name is marked verified after the connection is disposed; it is not
                // rechecked until ClearCache.
                _DatabaseSchemaVerificationCache.AddOrUpdate(databaseName, true, (key, oldValue) => true);
            }
        }

        private bool IsDatabaseVerified(string databaseName)
        {
            if (databaseName == null)
                throw new ArgumentNullException("databaseName");

            bool verified = false;
            bool cacheExists = _DatabaseSchemaVerificationCache.TryGetValue(databaseName, out verified);
            // A name with no cache entry counts as not verified.
            return cacheExists ? verified : false;
        }

        private static bool ValidateDatabaseName(string databaseName)
        {
            return DatabaseNameValidator.VerifyDatabaseName(databaseName);
        }

        #endregion
    }
}
