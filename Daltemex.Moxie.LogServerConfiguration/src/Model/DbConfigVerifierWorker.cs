/*
 * Provides static checks of SQL Server setup before configuration proceeds: admin access to the
 * stage databases, reader/writer access, whether SQL Agent is running, and whether the server
 * version is supported. Each check delegates to DatabaseAccessVerifier or
 * SqlServerVersionValidator, traces the result, and turns the details into messages returned
 * through out parameters. Missing permissions are joined into one comma-terminated string by
 * ConstructPermissionsMessage.
 */
namespace Daltemex.Moxie.ContentLogging.Configuration.Model
{
    using System;
    using System.Globalization;
    using System.Text;
    using Daltemex.Moxie.ContentLogging.Configuration.Database;
    using Daltemex.Moxie.ContentLogging.Configuration.Properties;
    using Daltemex.Moxie.ContentLogging.Configuration.SqlClient;
    using Daltemex.Moxie.LogServer.Database.Management.Schema.Validation;
    using System.Diagnostics;

    using Daltemex.Moxie.LogServer.Database.Management.Security;

    internal class DbConfigVerifierWorker
    {
        private static System.Diagnostics.TraceSource _TraceSource = LogServerConfigGlobalTraces.DatabaseAccessVerifierTrace;
        /// <summary>
        /// Captured once when the type is initialised and then shared by every call.
        /// </summary>
        private static ConfigOptions _ConfigOptions = ConfigOptions.ConfigurationOptions;

        public static DatabaseAccessVerifierResponse VerifyAdminConfiguration(ILogServerDatabaseConfiguration dbConfig, out string missingPermissionString )
        {
            // Admin access is verified against the stage 1 and stage 2 databases only, not against
            // the database named in dbConfig.
            string[] databaseNames = new string[] {_ConfigOptions.Stage1DatabaseName, _ConfigOptions.Stage2DatabaseName};
            missingPermissionString = null;
            string[] missingPermissions = null;

            DatabaseAccessVerifierResponse lastDbAccessResponse =
                DatabaseAccessVerifier.VerifyDatabaseAccess( dbConfig, databaseNames,out missingPermissions);

            _TraceSource.TraceInformation("VerifyAdminConfiguration for {0}  lastDbAccessResponse:{1}", dbConfig.DatabaseName,lastDbAccessResponse);

            // The message stays null when the verifier reports no missing-permission array.
            // Callers can use null to mean there is nothing to show.
            if (missingPermissions != null)
            {
                missingPermissionString = ConstructPermissionsMessage(string.Empty, missingPermissions);
                _TraceSource.TraceInformation("VerifyAdminConfiguration for {0}  missing perm string: {1}", dbConfig.DatabaseName, missingPermissionString);
            }
            
            return lastDbAccessResponse;
        }

        public static bool VerifyReaderWriterConfiguration(ILogServerDatabaseConfiguration dbConfig, out string missingPermissionString, out DatabaseAccessVerifierResponse response)
        {
            missingPermissionString = null;
            string[] missingPermissions = null;
            // Unlike the admin check, this returns the verifier's bool and passes the detailed
            // response back through an out parameter.
            bool result = DatabaseAccessVerifier.VerifyWriterReaderDatabaseAccess( dbConfig, out missingPermissions, out response );
            _TraceSource.TraceInformation("VerifyReaderWriterConfiguration for {0}  result:{1} response: {2}", dbConfig.DatabaseName, result, response);

            if (missingPermissions != null)
            {
                missingPermissionString = ConstructPermissionsMessage(string.Empty, missingPermissions);
                _TraceSource.TraceInformation("VerifyReaderWriterConfiguration for {0}  missing perm string: {1}", dbConfig.DatabaseName, missingPermissionString);
            }

            return result;
        }

        public static bool VerifySqlAgentConfiguration(ILogServerDatabaseConfiguration dbConfig, out string sqlAgentConfigInfoMsg )
        {
            sqlAgentConfigInfoMsg = null;
            string sqlServiceState = null;
            bool result = DatabaseAccessVerifier.VerifySqlAgentIsRunning(dbConfig, out sqlServiceState);
            // There are three outcomes. On success the message reports that the service was found;
            // with a null service state the state could not be determined; otherwise the message
            // reports a lookup error.
            if (result == true)
            {
                sqlAgentConfigInfoMsg = Resources.SqlAgentServiceFound;
            }
            else if (sqlServiceState == null)
            {
                // The resource string is formatted with an empty argument, so any placeholder it
                // contains is filled with nothing.
                sqlAgentConfigInfoMsg = string.Format(CultureInfo.InvariantCulture, Resources.SqlAgentServiceCantDetermineState, string.Empty);
            }
            else
            {
                sqlAgentConfigInfoMsg = Resources.SqlAgentServiceFindingError;
            }
            return result;
        }

        public static bool IsSqlServerSupported(ILogServerDatabaseConfiguration dbConfig, out string sqlServerVersion, out int sqlEngineEdition)
        {
            if (dbConfig == null)
            {
                // Only dbConfig is checked here; other argument errors surface from the validator
                // itself.
                throw new ArgumentNullException("dbConfig");
            }

            var result = IsSqlServerSupportedInternal(dbConfig, out sqlServerVersion, out sqlEngineEdition);
            return result;
        }

        /// <summary>
        /// Writes baseEntry, then a space, then each permission followed by a comma. For example,
        /// an empty base with ["A","B"] produces " A,B,", which keeps both the leading space and
        /// the trailing comma.
        /// </summary>
        private static string ConstructPermissionsMessage(string baseEntry, string[] permissions)
        {
            StringBuilder missingPermsSb = new StringBuilder();
            StringBuilder permissionsMessage = new StringBuilder();
            if (permissions != null)
            {
                foreach (string p in permissions)
                {
                    missingPermsSb.Append(p).Append(",");
                }
            }
            permissionsMessage.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}", baseEntry, missingPermsSb.ToString());
            return permissionsMessage.ToString();
        }

        private static bool IsSqlServerSupportedInternal(
            ILogServerDatabaseConfiguration dbConfig,
            out string sqlServerVersion,
            out int sqlEngineEdition)
        {
            bool result = false;
            var connMgr = new SqlClientConnectionStringFactory();
            
            // A connection string without a catalog is enough here, because only the server
            // version and engine edition are queried, not any one database.
            string connString = connMgr.GetAConnectionStringNoCatalog(dbConfig);
            var verifier = new SqlServerVersionValidator();
            result = verifier.IsServerVersionSupported(connString, out sqlServerVersion, out sqlEngineEdition);
            
            return result;
        }
    }
}
