/*
 * Decides whether a SQL Server instance and a database on it meet the minimums: server major
 * version at least 10 with an engine edition other than 1 or 5, and database compatibility level
 * at least 100. Public methods check their arguments and pass to private Internal methods.
 * GetSqlServerVersionInternal reads the server version string and SERVERPROPERTY('EngineEdition'),
 * and GetDatabaseCompatibilityLevel looks the database up in sys.databases. IsSqlServerSupported
 * and IsDatabaseCompatibilitySupported then judge the results. Each lookup opens and closes its
 * own connection, and query failures are traced and rethrown, so callers get an exception rather
 * than false.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using Daltemex.Moxie.ContentLogging.Configuration.SqlClient;
using Daltemex.Moxie.LogServer.Database.Management.Diagnostics;

namespace Daltemex.Moxie.LogServer.Database.Management.Schema.Validation
{
    /// <summary>
    /// Holds no state besides its trace source, so one instance can check several servers in turn.
    /// </summary>
    public class SqlServerVersionValidator
    {
        /// <summary>
        /// Every step traces its outcome at Information level, and query failures at Error level.
        /// </summary>
        private TraceSource _TraceSource = SharedTraceSources.DatabaseManagementTraceSource;

        /// <summary>
        /// Returns only the version string; the engine edition is read as well but dropped.
        /// </summary>
        public string GetSqlServerVersion(string connectionString)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentException("is empty or white spaces", "connectionString");
            }

            // These initial values are replaced by the call below, which throws rather than
            // returning on failure.
            string sqlServerVersion = null;
            int sqlEngineEdition = -1;


            GetSqlServerVersionInternal(connectionString, out sqlServerVersion, out sqlEngineEdition);


            return sqlServerVersion;
        }

        /// <summary>
        /// False means an old version or a rejected edition, and the out values carry what was read
        /// so the caller can report it.
        /// </summary>
        public bool IsServerVersionSupported(string connectionString, out string sqlServerVersion, out int sqlEngineEdition)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentException("is empty or white spaces", "connectionString");
            }

            return IsServerVersionSupportedInternal(connectionString, out sqlServerVersion, out sqlEngineEdition);
        }

        /// <summary>
        /// True only when both the server check and the compatibility check pass.
        /// </summary>
        public bool IsServerVersionAndDatabaseSupported(string databaseName, string connectionString, out string sqlServerVersion, out int sqlEngineEdition)
        {
            if (databaseName == null)
            {
                throw new ArgumentNullException("databaseName");
            }

            if (string.IsNullOrWhiteSpace(databaseName))
            {
                throw new ArgumentException("is empty or white spaces", "databaseName");
            }

            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentException("is empty or white spaces", "connectionString");
            }

            return IsServerVersionAndDatabaseSupportedInternal(databaseName, connectionString, out sqlServerVersion, out sqlEngineEdition);
        }

        /// <summary>
        /// Checks only the compatibility level of databaseName, not the server version or edition.
        /// </summary>
        public bool IsDatabaseCompatibilityLevelSupported(string databaseName, string connectionString)
        {
            if (databaseName == null)
            {
                throw new ArgumentNullException("databaseName");
            }

            if (string.IsNullOrWhiteSpace(databaseName))
            {
                throw new ArgumentException("is empty or white spaces", "databaseName");
            }

            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentException("is empty or white spaces", "connectionString");
            }

            return IsDatabaseCompatibilityLevelSupportedInternal(databaseName, connectionString);
        }

        private bool IsDatabaseCompatibilityLevelSupportedInternal(string databaseName, string connectionString)
        {
            var result = false;
            byte dbCompatLevel = 0;

            // dbCompatLevel either receives the queried value or the call throws, so the 0 default
            // is never judged.
            GetDatabaseCompatibilityLevel(databaseName, connectionString, out dbCompatLevel);
            result = IsDatabaseCompatibilitySupported(dbCompatLevel);

            _TraceSource.TraceEvent(TraceEventType.Information, 0, "IsDatabaseCompatibilityLevelSupported returns {0}", result);

            return result;
        }

        private bool IsServerVersionAndDatabaseSupportedInternal(string databaseName, string connectionString, out string sqlServerVersion, out int sqlEngineEdition)
        {
            var result = false;
            byte dbCompatLevel = 0;

            // Both lookups run before either check, so a failure in either throws even when the
            // other alone would make the result false.
            GetSqlServerVersionInternal(connectionString, out sqlServerVersion, out sqlEngineEdition);
            GetDatabaseCompatibilityLevel(databaseName, connectionString, out dbCompatLevel);

            // Example: version "10.50.1600.1", edition 3 and level 100 give true, while the same
            // server with level 90 gives false.
            result = IsSqlServerSupported(sqlServerVersion, sqlEngineEdition) && IsDatabaseCompatibilitySupported(dbCompatLevel);

            _TraceSource.TraceEvent(TraceEventType.Information, 0, "IsServerVersionAndDatabaseSupported returns {0}", result);

            return result;
        }


        private bool IsServerVersionSupportedInternal(string connectionString, out string sqlServerVersion, out int sqlEngineEdition)
        {
            var result = false;

            GetSqlServerVersionInternal(connectionString, out sqlServerVersion, out sqlEngineEdition);
            result = IsSqlServerSupported(sqlServerVersion, sqlEngineEdition);

            return result;
        }

        /// <summary>
        /// Reads compatibility_level for databaseName from sys.databases, over a connection opened
        /// to that database.
        /// </summary>
        private void GetDatabaseCompatibilityLevel(string databaseName, string connectionString, out byte dbCompatLevel)
        {
            dbCompatLevel = 0;

            SqlConnection connection = null;
            SqlCommand command = null;


            try
            {
                var csFactory = new SqlClientConnectionStringFactory();

                var connectionStringWithDbName = csFactory.EnsureDatabaseNameOnConnectionString(databaseName, connectionString);


                // The database name goes in as the @dbName parameter, not as text spliced into the
                // query.
                var query = "SELECT compatibility_level  FROM sys.databases WHERE name = @dbName";

                // Only this copy with the password removed reaches the trace; the full string is
                // used to connect.
                var connStringWithoutPassWord = csFactory.EnsurePasswordRemoval(connectionStringWithDbName);

                _TraceSource.TraceEvent(TraceEventType.Information, 0, "GetDatabaseCompatibilityLevel connstring {0}", connStringWithoutPassWord);
                _TraceSource.TraceEvent(TraceEventType.Information, 0, "GetDatabaseCompatibilityLevel sql command: {0} -> @dbName={1}", query, databaseName);

                connection = new SqlConnection(connectionStringWithDbName);
                command = new SqlCommand(query, connection);

                var dbNameParam = new SqlParameter("@dbName", databaseName);
                command.Parameters.Add(dbNameParam);

                connection.Open();

                var queryResult = command.ExecuteScalar();
                // The unboxing cast succeeds only when the value arrives as a byte. If no row
                // matches, ExecuteScalar returns null and the cast throws, which the catch traces
                // and rethrows.
                dbCompatLevel = (byte)queryResult;

                // Disposing and nulling here on success lets the finally block skip both objects.
                command.Dispose();
                command = null;

                connection.Close();
                connection = null;

            }
            catch (Exception ex)
            {
                // Rethrown immediately without tracing.
                if (ex is OutOfMemoryException)
                {
                    throw;
                }

                _TraceSource.TraceEvent(TraceEventType.Error, 0, "GetDatabaseCompatibilityLevel exception {0} {1}", ex.Message, ex.StackTrace);

                // Rethrown after tracing, so the caller receives the original exception.
                throw;

            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }

                if (command != null)
                {
                    command.Dispose();
                }
            }

        }


        /// <summary>
        /// Connects with the connection string exactly as given, without adding a database name.
        /// </summary>
        private void GetSqlServerVersionInternal(string connectionString, out string sqlServerVersion, out int sqlEngineEdition)
        {
            sqlServerVersion = null;
            sqlEngineEdition = -1;

            SqlConnection connection = null;
            SqlCommand command = null;

            //https://msdn.microsoft.com/en-us/library/microsoft.sqlserver.management.smo.version.aspx
            var query = "select SERVERPROPERTY('EngineEdition')";


            try
            {
                connection = new SqlConnection(connectionString);
                command = new SqlCommand(query, connection);
                connection.Open();
                // ServerVersion is available only on an open connection, so it is read after Open.
                // Its dotted form, such as "11.00.2100", is parsed later for the major version.
                sqlServerVersion = connection.ServerVersion;

                var queryResult = command.ExecuteScalar();

                // The property value must be boxed as an int for this cast; anything else throws
                // and is traced below.
                sqlEngineEdition = (int)queryResult;

                command.Dispose();
                command = null;

                connection.Close();
                connection = null;

            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException)
                {
                    throw;
                }

                _TraceSource.TraceEvent(TraceEventType.Error, 0, "GetSqlServerVersion exception {0} {1}", ex.Message, ex.StackTrace);


                throw;

            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }

                if (command != null)
                {
                    command.Dispose();
                }
            }

            // Reached only on success, because every caught exception is rethrown.
            _TraceSource.TraceEvent(TraceEventType.Information, 0, "GetSqlServerVersion returns {0}  edition: {1}", sqlServerVersion, sqlEngineEdition);
        }

        private bool IsSqlServerSupported(string sqlServerVersion, int sqlEdition)
        {
            var result = false;

            // This is -1 for a null string and 0 when the first segment is not numeric; both are
            // below 10, so the server counts as unsupported.
            int majorVersion = ParseMajorVersionFromSqlServerString(sqlServerVersion);

            if (majorVersion >= 10)//SQL Server 2008 or greater
            {
                // Editions 1 and 5 are rejected and any other edition value passes. For example,
                // major 11 with edition 3 gives true, and major 11 with edition 5 gives false.
                if (sqlEdition == 1 || sqlEdition == 5)
                {
                    result = false;

                    _TraceSource.TraceEvent(TraceEventType.Information, 0, @"IsSqlServerSupported detected unsupported edition. Id {0} ,4 = Express 1 = Personal or Desktop Engine", sqlEdition);
                }
                else
                {
                    result = true;
                    _TraceSource.TraceEvent(TraceEventType.Information, 0, @"IsSqlServerSupported detected edition id {0} which is supported", sqlEdition);
                }
            }
            else
            {
                // Any major version below 10 fails regardless of edition.
                _TraceSource.TraceEvent(TraceEventType.Information, 0, @"Found unsupported version {0}. Supported versions 10.xx.xxxx.x, 11.xx.xxxx.x or greater", sqlServerVersion);
            }

            _TraceSource.TraceEvent(TraceEventType.Information, 0, "IsSqlServerSupported version returns {0}", result);



            return result;
        }

        //https://msdn.microsoft.com/en-us/library/bb510680.aspx

        private bool IsDatabaseCompatibilitySupported(byte dbCompatibilityLevel)
        {
            // Example: level 100 or 110 gives true and 90 gives false.
            var result = false;

            if (dbCompatibilityLevel >= 100)
            {
                result = true;
                _TraceSource.TraceEvent(TraceEventType.Information, 0, "IsDatabaseCompatibilityModeSupported returns true. {0}>=10", dbCompatibilityLevel);
            }
            else
            {
                result = false;
                _TraceSource.TraceEvent(TraceEventType.Information, 0, "IsDatabaseCompatibilityModeSupported returns false. found level {0} , minimum supported is 10", dbCompatibilityLevel);
            }

            return result;
        }

        private int ParseMajorVersionFromSqlServerString(string sqlServerVersion)
        {
            // -1 survives only when the string is null, because int.TryParse sets result to 0 when
            // parsing fails.
            int result = -1;

            if (sqlServerVersion != null)
            {
                // Example: "11.00.2100" splits into "11", "00" and "2100", and the first piece
                // parses to 11.
                var splitResult = sqlServerVersion.Split(new string[] { @"." }, StringSplitOptions.None);

                if (splitResult != null && splitResult.Length > 0)
                {
                    var majorVersion = splitResult[0];

                    if (int.TryParse(majorVersion, out result))
                    {
                        _TraceSource.TraceEvent(TraceEventType.Information, 0, "ParseMajorVersionFromSqlServerString parsed majorVersion value is {0}", result);
                    }
                    else
                    {
                        _TraceSource.TraceEvent(TraceEventType.Information, 0, "ParseMajorVersionFromSqlServerString failed to parse {0}", majorVersion);
                    }
                }
                else
                {
                    _TraceSource.TraceEvent(TraceEventType.Error, 0, "ParseMajorVersionFromSqlServerString parameter value {0} could not be split", sqlServerVersion);
                }
            }
            else
            {

                _TraceSource.TraceEvent(TraceEventType.Error, 0, "ParseMajorVersionFromSqlServerString parameter value {0} is invalid version string", sqlServerVersion);
            }

            return result;
        }
    }
}
