/*
 * Checks, against SQL Server, whether the login in a log server database configuration can reach
 * the server, whether the target database exists, and whether the login holds the permissions
 * needed to create the database, update its schema, or read and write its data. Each public method
 * checks its argument for null and passes it to a private worker. The workers build connection
 * strings with SqlClientConnectionStringFactory, check sys.databases through DbExists, and then
 * read the login's effective rights from sys.fn_my_permissions through GetPermissionsForObject.
 * When a database named in the index-verification list exists, DbExists also adds an ID primary
 * key to its FlatLog table. Most failures are traced to the shared trace source and turned into a
 * DatabaseAccessVerifierResponse value. The SQL Agent check instead traces the exception and
 * rethrows it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.Configuration.SqlClient;
using Daltemex.Moxie.LogServer.Database.Management.Diagnostics;

namespace Daltemex.Moxie.LogServer.Database.Management.Security
{
    /// <summary>
    /// Verifies the construct (database) where logs are written is accessible and has the required permissions.
    /// </summary>
    [Switch("Log Server Configuration Database Access Verifier Trace Switch", typeof(TraceSwitch))]
    public static class DatabaseAccessVerifier
    {
        #region Constants
        #region SQL specific integer constants
        /// <summary>
        /// SQL Server error code
        /// </summary>
        // ReSharper disable InconsistentNaming
        private const int FAILED_TO_CONNECT = -2146232060;
        // ReSharper restore InconsistentNaming
        /// <summary>
        /// SQL Server port.
        /// </summary>
        private const int DefaultSQLServerPort = 1433;
        /// <summary>
        /// The default sql net library name
        /// </summary>
        private const string DefaultSqlNetLibraryName = "dbmssocn";
        #endregion
        #endregion
        #region Private fields
        /// <summary>
        /// Every method in the class writes to this one shared database-management trace source, so
        /// its listeners and switch level control all of the output below.
        /// </summary>
        private static readonly TraceSource _TraceSource = SharedTraceSources.DatabaseManagementTraceSource;
        #endregion
        /// <summary>
        /// Verifies the SQL agent is running.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="errors">The errors.</param>
        /// <returns>true if running, false otherwise</returns>
        public static bool VerifySqlAgentIsRunning(ILogServerDatabaseConfiguration config,
                                                    out string errors)
        {
            // The out parameter has to be assigned before the throw below can happen; the worker
            // assigns it again.
            errors = null;
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }
            // The worker rethrows any failure after putting its message in errors, so callers see
            // either a true or false result or an exception.
            return VerifySqlAgentIsRunningInternal(config, out errors);

        }

        /// <summary>
        /// Verifies the database is accessible via the connection and has the required
        /// permissions for the specific user.
        /// Being dbo, or db_owner, or having specific permissions.
        /// db_owner
        ///   Create PROCEDURE
        ///   Create Table
        ///   Ddl Trigger/EventNotification/Logon Trigger/DDL EventNotifications
        ///   Table Permissions:  Create Index, Create Trigger, Delete, Insert, etc.
        ///
        /// db_DataReader/DataWriter: etc.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="databaseForIndexVerification"></param>
        /// <param name="missingPermission"></param>
        /// <returns></returns>
        public static DatabaseAccessVerifierResponse VerifyDatabaseAccess(ILogServerDatabaseConfiguration config,
                                                                          string[] databaseForIndexVerification,
                                                                          out string[] missingPermission)
        {
            // The null check runs before the worker reads config.DatabaseName, so a null config
            // gives an ArgumentNullException instead of a NullReferenceException inside the
            // worker's try blocks.
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }
            // The worker returns a connection or existence error on failure. If the database is
            // missing, it returns the result of the server-level create check; if it exists, it
            // returns the result of the database-level update check.
            return VerifyDatabaseAccessInternal(config, databaseForIndexVerification, out missingPermission);
        }

        /// <summary>
        /// Verifies the database is accessible via the connection and has the required
        /// permissions for the reader/writer user.
        /// </summary>
        /// <param name="config">The database access configuration.</param>
        /// <param name="missingPermissions">Problems specifying what was missing that needs fixing.</param>
        /// <param name="reasons">The reasons it failed</param>
        /// <returns></returns>
        public static bool VerifyWriterReaderDatabaseAccess(ILogServerDatabaseConfiguration config,
                                                             out string[] missingPermissions,
                                                             out DatabaseAccessVerifierResponse reasons)
        {
            // Same null guard as above, so a missing config never reaches the worker's catch
            // blocks.
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }
            // A null index-verification list means DbExists never calls EnsureFlatLogPrimaryKey on
            // this path, so checking reader/writer access never changes the schema.
            return VerifyWriterReaderDatabaseAccessInternal(config, null, out missingPermissions, out reasons);
        }

        /// <summary>
        /// Determines whether [database exists] [the specified SQL connection string].
        /// </summary>
        /// <param name="sqlConnectionStringNoIntialCatalog">The SQL connection string.</param>
        /// <param name="dbName">The expected database name.</param>
        /// <returns>
        ///   <c>true</c> if [database exists] [the specified SQL connection string]; otherwise, <c>false</c>.
        /// </returns>
        private static bool DbExists(string sqlConnectionStringNoIntialCatalog, string[] databaseForIndexVerification, string dbName)
        {
            // Both objects start as null and are set back to null once used normally, so the
            // finally block disposes them only when an exception interrupts the try.
            SqlConnection conn = null;
            SqlCommand cmd = null;
            SharedTraceSources.DatabaseManagementTraceSource.TraceInformation("DATABASE {0} exists was called", dbName);
            try
            {
                // Database names are unique in sys.databases, so the count is 0 or 1. The
                // connection string carries no catalog, which lets this run even when the database
                // does not exist.
                const string dbExistsCommandSql = @"SELECT COUNT(*) FROM sys.databases WHERE [NAME] = @dbName";
                conn = new SqlConnection(sqlConnectionStringNoIntialCatalog);
                cmd = new SqlCommand(dbExistsCommandSql, conn);
                // The name is sent as a parameter rather than joined into the SQL text, so a name
                // containing quotes or brackets is compared literally.
                cmd.Parameters.AddWithValue("@dbName", dbName);
                _TraceSource.TraceInformation("@dbName {1} Executing command {0}.", cmd.CommandText, dbName);
                conn.Open();
                // ExecuteScalar returns the single COUNT value as an object; Convert turns it into
                // an int with no dependence on the current culture.
                int numRows = Convert.ToInt32(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
                conn.Close();
                cmd.Dispose();
                // Clearing the references here tells the finally block that cleanup is already
                // done.
                cmd = null;
                conn = null;
                // The FlatLog key step runs only when the database was found and its name is in
                // the caller's list. For example, with dbName "LogA" and the list {"LogA","LogB"},
                // the key is ensured for LogA. With a null or empty list it never runs.
                if (numRows > 0 && databaseForIndexVerification != null && databaseForIndexVerification.Count() > 0 && databaseForIndexVerification.Contains(dbName))
                {
                // Ensure our FlatLog has it's Primary Key
                    EnsureFlatLogPrimaryKey(sqlConnectionStringNoIntialCatalog, dbName);
                }
                // If EnsureFlatLogPrimaryKey threw, this line is never reached: its SqlException
                // leaves DbExists, and the caller reports it as a failure to check whether the
                // database exists.
                return numRows == 1;
            }
            finally
            {
                // Only reached with non-null references when an exception occurred before the
                // cleanup in the try block.
                if (conn != null)
                {
                    conn.Dispose();
                }
                if (cmd != null)
                {
                    cmd.Dispose();
                }
            }
        }


        private static bool CanOpenConnection(string connectionString)
        {
            // A null or empty string counts as unreachable without trying to connect. Callers pass
            // the string they were building when the first failure happened, and it can still be
            // null if the factory itself threw.
            if (string.IsNullOrEmpty(connectionString))
            {
                return false;
            }
            // The connection is opened and disposed right away; the attempt itself is the test.
            // Only SqlException becomes false, so other exceptions, such as a malformed connection
            // string, reach the caller.
            try
            {
                using (var conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                }
                return true;
            }
            catch (SqlException)
            {
                return false;
            }
        }

        private static void EnsureFlatLogPrimaryKey(string sqlConnectionStringNoInitialCatalog, string dbName)
        {
            // The same server connection string with the catalog set to dbName, so the batch below
            // runs inside that database and resolves dbo.FlatLog there.
            var builder = new SqlConnectionStringBuilder(sqlConnectionStringNoInitialCatalog)
            {
                InitialCatalog = dbName
            };

            string connectionString = builder.ConnectionString;
            // The batch is idempotent. If FlatLog already has an ID column, nothing changes.
            // Otherwise a BIGINT identity column is added and made the clustered primary key,
            // inside one transaction so both steps succeed or fail together. A missing FlatLog
            // table raises error 50001, which the CATCH block rolls back and re-raises at severity
            // 16, so the client receives a SqlException.
            const string sql = @"
                        SET XACT_ABORT ON;

                        BEGIN TRY
                            BEGIN TRANSACTION;
                        
                            IF OBJECT_ID('dbo.FlatLog', 'U') IS NOT NULL
                            BEGIN
                                -- Only act if ID column does NOT exist
                                IF COL_LENGTH('dbo.FlatLog', 'ID') IS NULL
                                BEGIN
                                    ALTER TABLE [dbo].[FlatLog]
                                    ADD [ID] BIGINT IDENTITY(1,1) NOT NULL;
                        
                                    ALTER TABLE [dbo].[FlatLog]
                                    ADD CONSTRAINT [PK_FlatLog_ID] 
                                    PRIMARY KEY CLUSTERED ([ID]);
                                END
                            END
                            ELSE
                            BEGIN
                                THROW 50001, 'Table dbo.FlatLog does not exist.', 1;
                            END
                        
                            COMMIT TRANSACTION;
                        END TRY
                        BEGIN CATCH
                            IF @@TRANCOUNT > 0
                                ROLLBACK TRANSACTION;
                        
                            DECLARE @ErrorMessage NVARCHAR(4000) = ERROR_MESSAGE();
                            RAISERROR (@ErrorMessage, 16, 1);
                        END CATCH;
                        ";

            // The using blocks dispose the command and connection even when ExecuteNonQuery
            // throws.
            using (var conn = new SqlConnection(connectionString))
            using (var cmd = new SqlCommand(sql, conn))
            {
                conn.Open();
                // A timeout of 0 removes the client-side limit, because adding an identity column
                // and building a clustered index on a large table can take a long time.
                cmd.CommandTimeout = 0; // Index creation can be slow
                cmd.ExecuteNonQuery();
            }
            _TraceSource.TraceInformation("FlatLog ID + PK ensured.");
        }



        /// <summary>
        /// Verifies the database access internal.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="databaseForIndexVerification"></param>
        /// <param name="missingPermissions">Problems specifying what was missing that needs fixing.</param>
        /// <returns></returns>
        /// <exception cref="T:System.ComponentModel.WarningException"></exception>
        private static DatabaseAccessVerifierResponse VerifyDatabaseAccessInternal(ILogServerDatabaseConfiguration config,
                                                                                    string[] databaseForIndexVerification,
                                                                                    out string[] missingPermissions)
        {
            // The out parameter stays null on the connection and existence error paths; only the
            // two permission checks below set it.
            missingPermissions = null;
            bool dbExists = false;
            // The configured database name is read before the try block so the error traces in
            // both catch blocks can include it.
            string dbName = config.DatabaseName;
            _TraceSource.TraceEvent(TraceEventType.Information, 0, "VerifyDatabaseAccessInternal was called.");

            string connectionString = null;
            try
            {
                // A connection string without a catalog lets the existence check connect even when
                // the target database does not exist.
                connectionString = new SqlClientConnectionStringFactory().GetAConnectionStringNoCatalog(config);
                EnsureConnectionStringIsWithNoPasswordTraced(connectionString);
                // Determine if the database exists
                dbExists = DbExists(connectionString, databaseForIndexVerification, dbName);
                _TraceSource.TraceInformation("DATABASE {0} exists? -> {1}", dbName, dbExists);
            }
            catch (SqlException sqlException)
            {
                // The exception is traced in full before it is classified, so the message and
                // stack trace are kept whichever response is returned.
                _TraceSource.TraceEvent(TraceEventType.Error, 0,
                                        "UNABLE TO VERIFY WHETHER DATABASE {0} exists -> {1} {2}", dbName,
                                        sqlException.Message, sqlException.StackTrace);
                // The HRESULT carried by SqlException is the same value for every SqlException,
                // so a fresh connection attempt decides whether the server was reachable.
                if (sqlException.ErrorCode == FAILED_TO_CONNECT && !CanOpenConnection(connectionString))
                {
                    return DatabaseAccessVerifierResponse.CouldNotConnectToServer;
                }
                // This covers SQL errors raised after a successful connection, including the
                // FlatLog key batch failing in a database named in the index-verification list.
                return DatabaseAccessVerifierResponse.ErrorVerifyingDbExistence;
            }
            catch (Exception exception)
            {
                // OutOfMemoryException is rethrown; every other exception becomes an
                // existence-check error.
                if (exception is OutOfMemoryException)
                {
                    throw;
                }
                _TraceSource.TraceEvent(TraceEventType.Error, 0, "UNABLE TO VERIFY WHETHER DATABASE {0} exists -> {1} {2}", dbName, exception.Message, exception.StackTrace);
                return DatabaseAccessVerifierResponse.ErrorVerifyingDbExistence;
            }
            // If the database is missing, the login must be able to create it, so server
            // permissions are checked. If it exists, database-level permissions are checked
            // instead.
            if (dbExists == false)
            {
                return CheckServerPermissions(config, out missingPermissions);
            }

            return CheckDatabasePermissions(config, out missingPermissions);
        }

        /// <summary>
        /// Checks the server permissions.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="missingPermissions">The problem with permissions.</param>
        /// <returns></returns>
        /// <exception cref="T:System.ComponentModel.WarningException"></exception>
        private static DatabaseAccessVerifierResponse CheckServerPermissions(ILogServerDatabaseConfiguration config,
                                                                              out string[] missingPermissions)
        {
            // connection is set to null after it is used normally, so the finally block closes it
            // only if an exception interrupted the work.
            SqlConnection connection = null;
            missingPermissions = null;
            List<string> missing = new List<string>();
            _TraceSource.TraceEvent(TraceEventType.Information, 0,
                                    "CheckServerPermissions was called.");
            try
            {
                // The server check needs no catalog, since the database may not exist yet.
                string connectionStringServerOnly =
                            new SqlClientConnectionStringFactory().GetAConnectionStringNoCatalog(config);
                EnsureConnectionStringIsWithNoPasswordTraced(connectionStringServerOnly);
                connection = new SqlConnection(connectionStringServerOnly);
                // The connection is never opened explicitly here: SqlDataAdapter.Fill inside
                // GetPermissionsForObject opens a closed connection itself and closes it again
                // afterwards.
                List<string> serverPermissions = GetDbServerPermissions(connection);
                connection.Close();
                connection = null;

                // CREATE DATABASE or CREATE ANY DATABASE or ALTER ANY DATABASE
                // there are multiple grants that grant db creation.

                bool hasCreateAbilities = serverPermissions.Any(c => c.Equals("CREATE DATABASE", StringComparison.OrdinalIgnoreCase) ||
                                                             c.Equals("CREATE ANY DATABASE", StringComparison.OrdinalIgnoreCase) ||
                                                             c.Equals("ALTER ANY DATABASE", StringComparison.OrdinalIgnoreCase));
                // Any one of the three grants is enough. For example, a login whose server
                // permissions include only ALTER ANY DATABASE passes; a login with none of them
                // gets a single combined entry naming all three.
                if (hasCreateAbilities == false)
                {
                    const string missingPerm = "CREATE DATABASE or CREATE ANY DATABASE or ALTER ANY DATABASE";
                    _TraceSource.TraceEvent(TraceEventType.Error, 0, "CheckServerPermissions  determined {0} is missing", missingPerm);
                    missing.Add(missingPerm);
                    missingPermissions = missing.ToArray();
                    return DatabaseAccessVerifierResponse.LacksDbCreationPermissions;
                }
                // On success missingPermissions stays null, not an empty array, so callers must
                // handle both.
                return DatabaseAccessVerifierResponse.DbCreationNeededGoodTogo;
            }
            catch (Exception exception)
            {
                // Any other failure, including being unable to connect, is reported as
                // ErrorAscertainingServerPermissions rather than CouldNotConnectToServer.
                if (exception is OutOfMemoryException)
                {
                    throw;
                }
                _TraceSource.TraceEvent(TraceEventType.Error, 0,
                                        "AN ERROR OCCURRED ASCERTAINING PERMISSIONS FOR DB CREATION -> {0} {1}",
                                        exception.Message, exception.StackTrace);
                return DatabaseAccessVerifierResponse.ErrorAscertainingServerPermissions;
            }
            finally
            {
                // Only a connection left over by an exception reaches this close.
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Checks the database permissions.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="missingPermissions">The problems with permissions.</param>
        /// <returns></returns>
        /// <exception cref="T:System.ComponentModel.WarningException"></exception>
        private static DatabaseAccessVerifierResponse CheckDatabasePermissions(ILogServerDatabaseConfiguration config,
                                                                               out string[] missingPermissions)
        {
            // missingPermissions stays null on success and on error; only the lacking-permissions
            // path assigns an array.
            missingPermissions = null;
            List<string> missing = new List<string>();
            _TraceSource.TraceEvent(TraceEventType.Information, 0,
                                    "CheckDatabasePermissions was called.");
            SqlConnection connection = null;
            try
            {
                // Unlike the server check, this connects to the target database, because
                // sys.fn_my_permissions reports DATABASE and SCHEMA rights for the current
                // database.
                string connectionStringWithCatalog =
                                new SqlClientConnectionStringFactory().GetAConnectionStringWithCatalog(config);
                EnsureConnectionStringIsWithNoPasswordTraced(connectionStringWithCatalog);
                connection = new SqlConnection(connectionStringWithCatalog);

                // Both permission queries run on the same closed connection, which Fill opens and
                // closes for each query.
                List<string> dbPermissions = GetDbPermissions(connection);
                // CREATE TABLE
                // CREATE PROCEDURE
                // CREATE FUNCTION
                // CREATE VIEW
                bool hasDbUpdateAbilities = dbPermissions.Contains("CREATE TABLE", StringComparer.OrdinalIgnoreCase) &&
                                     dbPermissions.Contains("CREATE PROCEDURE", StringComparer.OrdinalIgnoreCase) &&
                                     dbPermissions.Contains("CREATE FUNCTION", StringComparer.OrdinalIgnoreCase) &&
                                     dbPermissions.Contains("CREATE VIEW", StringComparer.OrdinalIgnoreCase);

                // For the dbo schema, the import thing is ALTER, that implies the rest.
                List<string> dboPermissions = GetPermissionsForObject(connection, "SCHEMA", "dbo");
                // Closing and clearing the connection before the decisions below means the rest of
                // the method works only on the fetched lists.
                connection.Close();
                connection = null;
                // Every comparison ignores case, so "alter" and "ALTER" both match.
                bool dboSchemaHasAlter = dboPermissions.Contains("ALTER", StringComparer.OrdinalIgnoreCase);
                // Success needs all four CREATE rights and ALTER on dbo. Otherwise the checks that
                // follow collect each missing item. For example, a login with every CREATE right
                // but no ALTER on dbo returns LacksDbUpdatePermissions with the single entry ALTER
                // ("dbo" schema).
                if (hasDbUpdateAbilities)
                {
                    if (dboSchemaHasAlter)
                    {
                        return DatabaseAccessVerifierResponse.DbUpdateNeededGoodTogo;
                    }
                }
                // Create the missing Database Owner error message.
                if (dbPermissions.Contains("CREATE TABLE", StringComparer.OrdinalIgnoreCase) == false)
                {
                    string missingPerm = "CREATE TABLE";
                    missing.Add(missingPerm);
                    _TraceSource.TraceEvent(TraceEventType.Error, 0, "CheckDatabasePermissions for {0} determined {1} is missing", config.DatabaseName, missingPerm);
                }
                if (dbPermissions.Contains("CREATE PROCEDURE", StringComparer.OrdinalIgnoreCase) == false)
                {
                    string missingPerm = "CREATE PROCEDURE";
                    missing.Add(missingPerm);
                    _TraceSource.TraceEvent(TraceEventType.Error, 0, "CheckDatabasePermissions for {0} determined {1} is missing", config.DatabaseName, missingPerm);
                }
                if (dbPermissions.Contains("CREATE FUNCTION", StringComparer.OrdinalIgnoreCase) == false)
                {
                    string missingPerm = "CREATE FUNCTION";
                    missing.Add(missingPerm);
                    _TraceSource.TraceEvent(TraceEventType.Error, 0, "CheckDatabasePermissions for {0} determined {1} is missing", config.DatabaseName, missingPerm);
                }
                if (dbPermissions.Contains("CREATE VIEW", StringComparer.OrdinalIgnoreCase) == false)
                {
                    string missingPerm = "CREATE VIEW";
                    missing.Add(missingPerm);
                    _TraceSource.TraceEvent(TraceEventType.Error, 0, "CheckDatabasePermissions for {0} determined {1} is missing", config.DatabaseName, missingPerm);
                }
                if (dboPermissions.Contains("ALTER", StringComparer.OrdinalIgnoreCase) == false)
                {
                    string missingPerm = "ALTER (\"dbo\" schema)";
                    missing.Add(missingPerm);
                    _TraceSource.TraceEvent(TraceEventType.Error, 0, "CheckDatabasePermissions for {0} determined {1} is missing", config.DatabaseName, missingPerm);
                }
                // The list keeps the order of the checks above, and it holds at least one entry,
                // because this point is reached only when some required right is absent.
                missingPermissions = missing.ToArray();
                return DatabaseAccessVerifierResponse.LacksDbUpdatePermissions; // Lacks DbUpdatePermissions
            }
            catch (Exception exception)
            {
                if (exception is OutOfMemoryException)
                {
                    throw;
                }
                _TraceSource.TraceEvent(TraceEventType.Error, 0,
                                        "AN ERROR OCCURRED ASCERTAINING PERMISSIONS FOR DB UPDATE -> {0} {1} {2}",
                                        config.DatabaseName, exception.Message, exception.StackTrace);
                // Connection failures also end here and are reported as
                // ErrorAscertainingDbPermissions.
                return DatabaseAccessVerifierResponse.ErrorAscertainingDbPermissions;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Verify database access with writer/reader
        /// </summary>
        /// <param name="config"></param>
        /// <param name="missingPermissions"></param>
        /// <param name="reasons"></param>
        /// <returns></returns>
        private static bool VerifyWriterReaderDatabaseAccessInternal(ILogServerDatabaseConfiguration config,
                                                                      string[] databaseForIndexVerification,
                                                                      out string[] missingPermissions,
                                                                      out DatabaseAccessVerifierResponse reasons)
        {
            // A single list collects missing permissions throughout the method. It is copied to
            // the out parameter at every exit, so callers get an empty array rather than null on
            // every path.
            List<string> missing = new List<string>();
            missingPermissions = missing.ToArray();
            bool dbExists = false;
            bool hasPerms = false;
            // reasons is changed only on failure paths. When every permission is present, the
            // method returns true and reasons is still NotAttempted.
            reasons = DatabaseAccessVerifierResponse.NotAttempted;

            _TraceSource.TraceEvent(TraceEventType.Information, 0, "VerifyWriterReaderDatabaseAccessInternal was called.");
            // String constant for the name of the database.
            string dbName = config.DatabaseName;

            // Get the non-database, ie serveronly, portion of the connection string.
            string connectionstringServerOnly = null;
            // The existence check and its error handling match VerifyDatabaseAccessInternal, but
            // here the response goes into the reasons out parameter and false is returned.
            try
            {
                connectionstringServerOnly = new SqlClientConnectionStringFactory().GetAConnectionStringNoCatalog(config);
                EnsureConnectionStringIsWithNoPasswordTraced(connectionstringServerOnly);
                // Determine if the database exists
                dbExists = DbExists(connectionstringServerOnly, databaseForIndexVerification, dbName);
                _TraceSource.TraceInformation("DATABASE {0} exists? -> {1}", dbName, dbExists);
            }
            catch (SqlException sqlException)
            {
                _TraceSource.TraceEvent(TraceEventType.Error, 0,
                                                             " UNABLE TO VERIFY WHETHER DATABASE {0} exists -> {1} {2}", dbName,
                                                             sqlException.Message, sqlException.StackTrace);
                // As in VerifyDatabaseAccessInternal, a fresh connection attempt decides between
                // CouldNotConnectToServer and an existence error.
                if (sqlException.ErrorCode == FAILED_TO_CONNECT && !CanOpenConnection(connectionstringServerOnly))
                {
                    reasons = DatabaseAccessVerifierResponse.CouldNotConnectToServer;
                }
                else
                {
                    reasons = DatabaseAccessVerifierResponse.ErrorVerifyingDbExistence;
                }
                hasPerms = false;
                missingPermissions = missing.ToArray();
                return hasPerms;
            }
            catch (Exception exception)
            {
                if (exception is OutOfMemoryException)
                {
                    throw;
                }
                _TraceSource.TraceEvent(TraceEventType.Error, 0, " UNABLE TO VERIFY WHETHER DATABASE {0} exists -> {1} {2}", dbName, exception.Message, exception.StackTrace);
                reasons = DatabaseAccessVerifierResponse.ErrorVerifyingDbExistence;
                hasPerms = false;
                missingPermissions = missing.ToArray();
                return hasPerms;
            }


            // For the reader/writer user to connect we require that the database exist.
            if (dbExists == false)
            {
                // A missing database is reported with the same response as a failed existence
                // check, and missingPermissions is empty, because without the database there is
                // nothing to check permissions on.
                reasons = DatabaseAccessVerifierResponse.ErrorVerifyingDbExistence;
                hasPerms = false;
                missingPermissions = missing.ToArray();
                return hasPerms;
            }
            // This is set to null once used normally, so the finally block closes it only after an
            // exception.
            SqlConnection connection = null;

            // We need:
            //   SELECT, UPDATE, INSERT, DELETE, EXECUTE
            try
            {

                // This user's rights are checked inside the target database, so the connection
                // string includes the catalog.
                string fullConnectionString = new SqlClientConnectionStringFactory().GetAConnectionStringWithCatalog(config);
                EnsureConnectionStringIsWithNoPasswordTraced(fullConnectionString);
                connection = new SqlConnection(fullConnectionString);
                // The DATABASE-level permission list includes rights such as SELECT and EXECUTE
                // when they are granted at database scope. Grants made only on individual tables
                // or schemas do not appear in this list.
                List<string> dbPermissions = GetDbPermissions(connection);
                bool hasSelect = dbPermissions.Contains("SELECT", StringComparer.OrdinalIgnoreCase);
                bool hasUpdate = dbPermissions.Contains("UPDATE", StringComparer.OrdinalIgnoreCase);
                bool hasInsert = dbPermissions.Contains("INSERT", StringComparer.OrdinalIgnoreCase);
                bool hasDelete = dbPermissions.Contains("DELETE", StringComparer.OrdinalIgnoreCase);
                bool hasExecute = dbPermissions.Contains("EXECUTE", StringComparer.OrdinalIgnoreCase);
                // All five rights are required. For example, a login with SELECT, INSERT, UPDATE
                // and DELETE but no EXECUTE gives false, the single entry EXECUTE, and
                // LacksDbUpdatePermissions.
                bool hasAllDbPermissions = (hasSelect && hasUpdate && hasInsert && hasDelete && hasExecute);

                if (hasSelect == false)
                {
                    string missingPerm = "SELECT";
                    missing.Add(missingPerm);
                    _TraceSource.TraceEvent(TraceEventType.Error, 0, "VerifyWriterReaderDatabaseAccess for {0} determined {1} is missing", config.DatabaseName, missingPerm);
                }
                if (hasUpdate == false)
                {
                    string missingPerm = "UPDATE";
                    missing.Add(missingPerm);
                    _TraceSource.TraceEvent(TraceEventType.Error, 0, "VerifyWriterReaderDatabaseAccess for {0} determined {1} is missing", config.DatabaseName, missingPerm);
                }
                if (hasInsert == false)
                {
                    string missingPerm = "INSERT";
                    missing.Add(missingPerm);
                    _TraceSource.TraceEvent(TraceEventType.Error, 0, "VerifyWriterReaderDatabaseAccess for {0} determined {1} is missing", config.DatabaseName, missingPerm);
                }
                if (hasDelete == false)
                {
                    string missingPerm = "DELETE";
                    missing.Add(missingPerm);
                    _TraceSource.TraceEvent(TraceEventType.Error, 0, "VerifyWriterReaderDatabaseAccess for {0} determined {1} is missing", config.DatabaseName, missingPerm);
                }
                if (hasExecute == false)
                {
                    string missingPerm = "EXECUTE";
                    missing.Add(missingPerm);
                    _TraceSource.TraceEvent(TraceEventType.Error, 0, "VerifyWriterReaderDatabaseAccess for {0} determined {1} is missing", config.DatabaseName, missingPerm);
                }
                // The result is the combined check, computed before the list was built, not
                // whether the list is empty; the two agree because each missing right adds exactly
                // one entry.
                hasPerms = hasAllDbPermissions;
                if (hasAllDbPermissions == false)
                {
                    reasons = DatabaseAccessVerifierResponse.LacksDbUpdatePermissions; // Lacks DbUpdatePermissions.
                }

                connection.Close();
                connection = null;
            }
            catch (Exception exception)
            {
                if (exception is OutOfMemoryException)
                {
                    throw;
                }
                _TraceSource.TraceEvent(TraceEventType.Error, 0, "AN ERROR OCCURRED ASCERTAINING PERMISSIONS FOR DB WRITER READER -> {0} {1} {2}", dbName, exception.Message, exception.StackTrace);
                // Any failure here, including being unable to connect with the catalog, is
                // reported as ErrorAscertainingDbPermissions; entries already collected are still
                // returned.
                reasons = DatabaseAccessVerifierResponse.ErrorAscertainingDbPermissions;
                hasPerms = false;
                missingPermissions = missing.ToArray();
                return hasPerms;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }

            // The list is copied again because entries were added after the empty copy made at the
            // start.
            missingPermissions = missing.ToArray();
            return hasPerms;
        }

        /// <summary>
        /// Gets the database permissions.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns></returns>
        private static List<string> GetDbPermissions(SqlConnection connection)
        {
            // A null securable makes fn_my_permissions report rights on the current database,
            // which is the catalog of the connection.
            return GetPermissionsForObject(connection, "DATABASE", null);
        }

        /// <summary>
        /// Gets the database server permissions.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns></returns>
        private static List<string> GetDbServerPermissions(SqlConnection connection)
        {
            // Server-scope rights need no securable name, so null is passed and becomes DBNull.
            return GetPermissionsForObject(connection, "SERVER", null);
        }

        /// <summary>
        /// Gets the permissions for object.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="securableClass">The securable class.</param>
        /// <param name="securable">The securable.</param>
        /// <returns></returns>
        /// <exception cref="T:System.ArgumentException">securableClass</exception>
        private static List<string> GetPermissionsForObject(SqlConnection connection, string securableClass, string securable)
        {
            // The securable class is required by fn_my_permissions, so an empty class is rejected
            // before any query is sent.
            if (string.IsNullOrEmpty(securableClass))
            {
                throw new ArgumentException("securableClass cannot be null or empty", securableClass);
            }
            const string commandText = "SELECT permission_name FROM sys.fn_my_permissions(@securable, @securableClass)";
            _TraceSource.TraceInformation("Executing {0}", commandText);
            SqlCommand cmd = null;
            SqlDataAdapter ad = null;
            DataTable dt = null;
            List<string> permissions = new List<string>();
            try
            {
                cmd = new SqlCommand(commandText, connection);
                // Both null and empty securable names are sent as SQL NULL, which the DATABASE and
                // SERVER scopes use.
                cmd.Parameters.AddWithValue("@securable", string.IsNullOrEmpty(securable) ? (object)DBNull.Value : securable);
                cmd.Parameters.AddWithValue("@securableClass", securableClass);
                ad = new SqlDataAdapter(cmd);
                dt = new DataTable();
                dt.Locale = CultureInfo.InvariantCulture;
                // Fill opens the connection if it is closed and closes it again afterwards, which
                // is why callers pass connections that were never opened.
                ad.Fill(dt);
                // Each returned row holds one permission name; the names are copied into a new
                // list before the DataTable is disposed, so the result does not depend on it.
                permissions = dt.AsEnumerable().Select(r => r.Field<string>("permission_name")).ToList();
                cmd.Dispose();
                ad.Dispose();
                cmd = null;
                ad = null;
                dt.Dispose();
                dt = null;
            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }
                if (ad != null)
                {
                    ad.Dispose();
                }
                if (dt != null)
                {
                    dt.Dispose();
                }
            }
            // If Fill throws, the exception propagates after cleanup and this empty initial list
            // is never returned.
            return permissions;
        }

        /// <summary>
        /// Ensures the connection string is with no password.
        /// </summary>
        /// <param name="connString">The connection string.</param>
        private static void EnsureConnectionStringIsWithNoPasswordTraced(string connString)
        {
            // What is traced is the factory's EnsurePasswordRemoval result, never the connection
            // string passed in.
            string written = new SqlClientConnectionStringFactory().EnsurePasswordRemoval(connString);
            _TraceSource.TraceInformation(written);
        }

        /// <summary>
        /// Verifies the SQL agent is running.
        /// </summary>
        /// <param name="config">The database configuration.</param>
        /// <param name="errors">The errors.</param>
        /// <returns>the result</returns>
        private static bool VerifySqlAgentIsRunningInternal(ILogServerDatabaseConfiguration config,
                                                            out string errors)
        {
            // The result stays false unless the count query runs and returns a positive number.
            bool bFound = false;
            errors = null;
            SqlConnection connection = null;
            SqlCommand command = null;
            bool rowExists = false;
            _TraceSource.TraceEvent(TraceEventType.Information, 0,
                                    "VerifySqlAgentIsRunningInternal was called.");
            try
            {
                // Agent sessions are visible server-wide, so no catalog is needed.
                string connectionString =
                                new SqlClientConnectionStringFactory().GetAConnectionStringNoCatalog(config);
                connection = new SqlConnection(connectionString);
                connection.Open();
                // The query runs inside a local transaction. SqlCommand requires its Transaction
                // property to be set while the connection has a pending transaction, which is why
                // the command gets it below.
                SqlTransaction transaction = connection.BeginTransaction();
                // Counts server processes whose program_name begins with SQL; any such session
                // counts, since LIKE with a trailing % is a prefix match.
                const string sql = @"select count(*) from sysprocesses where program_name like @sqlAgentName";
                SqlParameter param = new SqlParameter("@sqlAgentName", SqlDbType.NVarChar, 50);
                param.Value = "SQL%";
                _TraceSource.TraceEvent(TraceEventType.Information, 0,
                                            "VerifySqlAgentIsRunningInternal running sql command: {0}; @sqlAgentName={1}",
                                            sql, param.Value);
                command = new SqlCommand(sql, connection);
                command.Transaction = transaction;
                command.Parameters.Add(param);
                object scalarResult = command.ExecuteScalar();
                _TraceSource.TraceEvent(TraceEventType.Information, 0,
                                        "VerifySqlAgentIsRunningInternal sql command result {0}", scalarResult);
                // COUNT(*) comes back as a boxed int, so the direct cast works. For example, a
                // result of 2 sets rowExists to true, and 0 leaves it false.
                if (scalarResult != null
                    && (int)scalarResult > 0)
                {
                    rowExists = true;
                }
                command.Dispose();
                command = null;
                // The transaction is committed only after the command is disposed; nothing was
                // changed, so this just ends it.
                transaction.Commit();
                connection.Close();
                connection = null;
            }
            catch (Exception ex)
            {
                // The message is stored before rethrowing, so callers catching the exception can
                // also read errors.
                errors = ex.Message;
                _TraceSource.TraceEvent(TraceEventType.Error, 0,
                                        "VerifySqlAgentIsRunningInternal encountered and error : {0} {1}", ex.Message,
                                        ex.StackTrace);
                // Unlike the permission checks, this method turns no failure into a result: every
                // exception reaches the caller.
                throw;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
                if (connection != null)
                {
                    connection.Close();
                }
            }
            // The result is logged at Error level whatever its value, so it shows up in trace
            // output even when the switch filters out informational events.
            bFound = rowExists;
            _TraceSource.TraceEvent(TraceEventType.Error, 0,
                                    "VerifySqlAgentIsRunningInternal final result {0}", bFound);
            return bFound;
        }
    }
}
