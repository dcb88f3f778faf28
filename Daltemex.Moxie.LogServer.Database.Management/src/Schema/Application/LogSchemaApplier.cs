/*
 * Creates or upgrades the Log database schema on SQL Server and stamps the resulting schema
 * version. The public Can methods throw on bad arguments and report whether the work is possible.
 * The Try methods turn bad arguments into error messages and then rerun the matching Can check.
 * After that they open one connection on the database-qualified connection string and run every
 * step in a single transaction, which is either committed or rolled back. Script text goes from
 * SqlClientScriptReader through ExecuteScript, which fills in the stage 2 database name given to
 * the constructor, splits the script into GO batches and runs each batch. Version reads and stamps
 * go through GetVersion and SetCurrentSchemaVersion.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Daltemex.Moxie.ContentLogging.Configuration.SqlClient;
using Daltemex.Moxie.ContentLogging.Storage.Sql.Helpers.SqlClient;
using Daltemex.Moxie.LogServer.Database.Management.Diagnostics;



namespace Daltemex.Moxie.LogServer.Database.Management.Schema.Application
{
    /// <summary>
    /// Declares a TraceSwitch under this name for the type, so its trace level can be named and set
    /// in configuration.
    /// </summary>
    [Switch("Daltemex Moxie Log Server Database Management Trace Switch", typeof(TraceSwitch))]
    public class LogSchemaApplier : SchemaApplier, ISchemaApplier
    {
        /// <summary>
        /// ExecuteScript swaps this token in every script for the stage 2 database name, so the
        /// created objects are bound to the stage 2 database chosen at construction.
        /// </summary>
        private const string Stage2DatabaseNamePlaceHolder = "{Stage2DatabaseName}";


        /// <summary>
        /// Only major and minor of these constants are meaningful to IsVersionCurrent; the upgrade
        /// path compares full versions with ==.
        /// </summary>
        private static readonly System.Version _610RTMVersion = new Version(6, 10, 0, 0);
        private static readonly System.Version _611RTMVersion = new Version(6, 11, 0, 0);
        private static readonly System.Version _708RTMVersion = new Version(7, 8, 0, 0);

        private readonly string _Stage2DatabaseName;


        /// <summary>
        /// Kept private so that no instance exists without the stage 2 database name that
        /// ExecuteScript needs for the placeholder.
        /// </summary>
        private LogSchemaApplier()
        {
            
        }
        public LogSchemaApplier(string stage2DatabaseName)
        {
            // Null and blank names get different exception types, and both are rejected here so
            // every script later receives a non-blank name in place of the placeholder.
            if (stage2DatabaseName == null)
            {
                throw new ArgumentNullException("stage2DatabaseName");
            }
            if (String.IsNullOrWhiteSpace(stage2DatabaseName))
            {
                throw new ArgumentException("is empty or white spaces", "stage2DatabaseName");
            }
            _Stage2DatabaseName = stage2DatabaseName;
        }

        /// <summary>
        /// Argument problems throw here. An unsupported schema type, or a database the clean check
        /// refuses, comes back as false with messages in errors. An empty connection string passes,
        /// because only null is rejected.
        /// </summary>
        public bool CanApplySchemaToClean(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors)
        {
            if (databaseName == null)
            {
                throw new ArgumentNullException("databaseName");
            }
            if (String.IsNullOrWhiteSpace(databaseName))
            {
                throw new ArgumentException("is empty or white spaces", "databaseName");
            }

            if(connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            return CanApplySchemaToCleanInternal(schemaType, databaseName, connectionString, out errors);
        }

        /// <summary>
        /// Unlike the Can methods, this reports bad arguments through errors instead of throwing.
        /// </summary>
        public bool TryApplySchemaToClean(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors)
        {
            // IsNullOrEmpty lets a whitespace-only name through, and it then reaches
            // CanApplySchemaToDatabase inside the try of TryApplyCurrentSchemaInternal.
            if (String.IsNullOrEmpty(databaseName))
            {
                errors = new string[] { "databaseName is invalid" };
                return false;
            }

            if(  connectionString == null)
            {
                errors = new string[] { "connectionString is invalid" };
                return false;
            }

            // Only the DaltemexLog type is handled, so every other type fails here before any
            // database work.
            if(schemaType != DatabaseSchemaType.DaltemexLog)
            {
                errors = new string[] { "can't apply schema type"  };
                return false;
            }
           
            return TryApplyCurrentSchemaInternal(databaseName, connectionString, out errors);
        }

        public bool CanApplySchemaToUpgrade(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors)
        {
            if (databaseName == null)
            {
                throw new ArgumentNullException("databaseName");
            }
            if (String.IsNullOrWhiteSpace(databaseName))
            {
                throw new ArgumentException("is empty or white spaces", "databaseName");
            }

            if(connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            // Upgrade is offered when the database is older than 7.8; 7.8 itself and anything
            // newer return false with no errors.
            Version version = GetVersion(databaseName, connectionString);

            if (IsVersionCurrent(version))
            {
                errors = null;
                return false;
            }

            if( version < _708RTMVersion)
            {
                errors =null;
                return true;
            }
            errors = null;
            return false;

        }


        /// <summary>
        /// The Can check, including the version test, is repeated inside the internal method, so
        /// callers need not call CanApplySchemaToUpgrade first.
        /// </summary>
        public bool TryApplySchemaToUpgrade(DatabaseSchemaType schemaType, string databaseName, string connectionString , out string[] errors)
        {
            if (String.IsNullOrEmpty(databaseName))
            {
                errors = new string[] { "databaseName is invalid" };
                return false;
            }

            if (connectionString == null)
            {
                errors = new string[] { "connectionString is invalid" };
                return false;
            }

            if (schemaType != DatabaseSchemaType.DaltemexLog)
            {
                errors = new string[] { "can't apply schema type" };
                return false;
            }

            return TryUpgradeCurrentSchemaInternal(databaseName, connectionString,  out errors);

        }


        /// <summary>
        /// The public method has already checked the names, so the only new check is the schema
        /// type, which becomes a message rather than an exception. For example, DaltemexLogStage1
        /// gives false with "this schema applier can't apply DaltemexLogStage1".
        /// </summary>
        private bool CanApplySchemaToCleanInternal(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors)
        {
            List<string> Errors = new List<string>();

            if(schemaType != DatabaseSchemaType.DaltemexLog)
            {
                string error = string.Format(CultureInfo.InvariantCulture, "this schema applier can't apply {0}", schemaType);
                Errors.Add(error);
                errors = Errors.ToArray();
                return false;
            }

            return this.CanApplySchemaToDatabase(databaseName,
                                                        connectionString,
                                                       out errors);
        }



        private bool TryApplyCurrentSchemaInternal(string databaseName, string connectionString,out string[] errors)
        {
            List<string> Errors = new List<string>();
            errors = null;
            bool retVal = false;
            SqlConnection connection = null;
            SqlTransaction transaction = null;
            try
            {

                // The early return skips the final assignment, so errors holds exactly what
                // CanApplySchemaToDatabase reported. Any later exception replaces it with the
                // collected messages.
                if (this.CanApplySchemaToDatabase(databaseName, connectionString, out errors) == false)
                {
                    retVal= false;
                    return retVal;
                }

                SqlClientConnectionStringFactory factory = new SqlClientConnectionStringFactory();
                // The Can check above used the original connection string; only the schema work
                // runs against the database-qualified one.
                connectionString = factory.EnsureDatabaseNameOnConnectionString(databaseName, connectionString);

                connection = new SqlConnection(connectionString);
                connection.Open();
                // The whole script and the version stamp share one transaction, so a failure
                // partway leaves neither applied.
                transaction = connection.BeginTransaction();

                // The enum value is fixed, so this path always runs the 7.8 create script and
                // never the 6.10 or 6.11 ones.
                this.ApplySpecificSchema(LogSchemaVersion.DaltemexLog708Rtm, connection, transaction);

                transaction.Commit();
                retVal = true;
                // Closing and nulling the connection here stops the finally block from closing it
                // a second time.
                connection.Close();
                connection = null;

            }
            catch (Exception ex)
            {
                // Out-of-memory is rethrown; every other failure is folded into errors and
                // triggers a rollback.
                if (ex is OutOfMemoryException)
                {
                    throw;
                }
                Errors.Add(ex.Message);
                retVal = false;
                try
                {
                    // transaction is still null if the failure came from opening the connection or
                    // beginning the transaction, so this call then throws and its message is added
                    // as a second error.
                    transaction.Rollback();
                }
                catch (Exception rollBackException)
                {
                    if (rollBackException is OutOfMemoryException)
                    {
                        throw;
                    }
                    retVal = false;
                    Errors.Add(rollBackException.Message);
                }



            }
            finally
            {
                // Covers the early return and every failure; on success the connection is already
                // closed and null.
                if (connection != null)
                {
                    connection.Close();
                }
            }
            // On success this yields an empty array; after a caught failure it holds the exception
            // message plus any rollback message.
            errors = Errors.ToArray();
            return retVal;
        }


        /// <summary>
        /// Whatever version's script is run, the recorded schema version is always 7.8.0.0.
        /// </summary>
        internal void ApplySpecificSchema(LogSchemaVersion schemaVersion, SqlConnection connection, SqlTransaction transaction)
        {
            // The script and the stamp both use the caller's connection and transaction, and the
            // caller decides whether to commit or roll back.
            string schemaScript = GetCleanScript(schemaVersion);
            this.ExecuteScript(connection, transaction, schemaScript);
            this.SetCurrentSchemaVersion(7,
                             8,
                                0,
                                0, connection, transaction);
        }
        /// <summary>
        /// Only 6.10, 6.11 and 7.8 have create scripts; 6.08, 6.09 and any other value throw.
        /// </summary>
        private static string GetCleanScript(LogSchemaVersion schemaVersion)
        {
            switch (schemaVersion)
            {
                // This label has no body of its own, so it shares the default's throw.
                case LogSchemaVersion.DaltemexLog608Rtm:

                default:
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid schema version '{0}'", schemaVersion));
                case LogSchemaVersion.DaltemexLog609Rtm:
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid schema version '{0}'", schemaVersion));

                case LogSchemaVersion.DaltemexLog610Rtm:
                    return SqlClientScriptReader.Get610RTMCreateLogSchemaScript();

                case LogSchemaVersion.DaltemexLog611Rtm:
                    return SqlClientScriptReader.Get611RTMCreateLogSchemaScript();

                case LogSchemaVersion.DaltemexLog708Rtm:
                    return SqlClientScriptReader.Get708RTMCreateLogSchemaScript();
            }
        }



        private bool TryUpgradeCurrentSchemaInternal(string databaseName, string connectionString, out string[] errors)
        {
            List<string> Errors = new List<string>();
            errors = null;
            bool retVal = false;
            SqlConnection connection = null;
            SqlTransaction transaction = null;
            try
            {

                // CanApplySchemaToUpgrade throws on a whitespace-only name, but inside this try
                // that becomes an error message. When it returns false instead, the early return
                // skips the final assignment, so errors stays null as that method set it.
                if (this.CanApplySchemaToUpgrade(DatabaseSchemaType.DaltemexLog, databaseName, connectionString, out errors) == false)
                {
                    retVal = false;
                    return retVal;
                }

                SqlClientConnectionStringFactory factory = new SqlClientConnectionStringFactory();
                // The original connectionString, not the database-qualified one, is passed on so
                // the version read inside the upgrade resolves the database by name itself.
                string databaseConnectionString = factory.EnsureDatabaseNameOnConnectionString(databaseName, connectionString);

                connection = new SqlConnection(databaseConnectionString);
                connection.Open();
                // One transaction covers the 6.10-to-6.11 script and both version stamps, so a
                // failure leaves the database at its old recorded version.
                transaction = connection.BeginTransaction();
                ApplyUpgradeSchema(databaseName, connectionString, connection, transaction);

                transaction.Commit();
                retVal = true;
                connection.Close();
                connection = null;

            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException)
                {
                    throw;
                }
                Errors.Add(ex.Message);
                retVal = false;
                try
                {
                    transaction.Rollback();
                }
                catch (Exception rollBackException)
                {
                    if (rollBackException is OutOfMemoryException)
                    {
                        throw;
                    }
                    retVal = false;
                    Errors.Add(rollBackException.Message);
                }



            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
            errors = Errors.ToArray();
            return retVal;
        }


     
        private void ApplyUpgradeSchema(string databaseName, string connectionString, SqlConnection connection, SqlTransaction transaction)
        {

            // The version is read on a separate connection outside this transaction.
            Version currentVersion = GetVersion(databaseName, connectionString);

            Version upgradedVersion = _708RTMVersion;

            // A 6.10 database is first brought to 6.11 and then goes on to be stamped 7.8.
            if (currentVersion == _610RTMVersion)
            {
                string schemaScript = GetUpgradeScriptScript(LogSchemaVersion.DaltemexLog610Rtm, LogSchemaVersion.DaltemexLog611Rtm);
                ExecuteScript(connection, transaction, schemaScript);
                this.SetCurrentSchemaVersion(_611RTMVersion.Major,
                                            _611RTMVersion.Minor,
                                            _611RTMVersion.Build,
                                            _611RTMVersion.MajorRevision, connection, transaction);
            }

            if(upgradedVersion == _708RTMVersion)
            {
                this.SetCurrentSchemaVersion(_708RTMVersion.Major,
                                            _708RTMVersion.Minor,
                                            _708RTMVersion.Build,
                                            _708RTMVersion.MajorRevision, connection, transaction);
                return;
            }

            string error = "Could not upgrade the Log schema from version " + currentVersion.ToString();
            throw new InvalidOperationException(error);

        }
        
        /// <summary>
        /// Only the 6.10-to-6.11 pair has a script. Any other pair throws ArgumentException, which
        /// the Try caller turns into an error message and a rollback.
        /// </summary>
        private string GetUpgradeScriptScript(LogSchemaVersion oldVersion, LogSchemaVersion newVersion)
        {
            if (oldVersion == LogSchemaVersion.DaltemexLog610Rtm && newVersion == LogSchemaVersion.DaltemexLog611Rtm)
            {
                return SqlClientScriptReader.Get611RTMUpgradeLogFrom610RTMScript();
            }
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Could not find upgrade schmea to upgrade from version '{0}' to version '{1}'", oldVersion, newVersion));
        }
        /// <summary>
        /// Runs a script batch by batch on the caller's connection and transaction. An exception
        /// from any batch propagates, and the caller's rollback undoes the earlier batches.
        /// </summary>
        private void ExecuteScript(SqlConnection connection, SqlTransaction transaction, string sqlScript)
        {
            // Throwing here also stops ApplySpecificSchema from stamping a version when no script
            // ran.
            if (String.IsNullOrWhiteSpace(sqlScript))
            {
                throw new InvalidOperationException("Schema script is blank.");
            }
            // The trailing newline lets a final "GO" line match the "^GO\s" split pattern even
            // when the script ends without one.
            sqlScript = sqlScript + "\r\n";

            // Every occurrence of the placeholder is replaced with the stage 2 database name given
            // to the constructor before the script runs.
            sqlScript = sqlScript.Replace(Stage2DatabaseNamePlaceHolder,
                _Stage2DatabaseName);


            // The whole script is traced at Information level after placeholder replacement and
            // before any batch runs.
            DiagnosticsTraceSource.TraceData(TraceEventType.Information, 0, sqlScript);

            // Splits on GO only at the start of a line and followed by whitespace, so GO inside
            // identifiers or mid-line is left alone; blank batches are dropped.
            string[] scriptsToExecute = Regex.Split(sqlScript, "^GO\\s", RegexOptions.Multiline);
            scriptsToExecute = scriptsToExecute.Where(item => !String.IsNullOrWhiteSpace(item)).ToArray();
            string updatedText;

            foreach (var sqlCode in scriptsToExecute)
            {
                updatedText = Regex.Replace(sqlCode, @"[/][*]{6}(\w|\W)*?[*]{6}[/]", Environment.NewLine);
                try
                {
                    // Each batch is passed with the shared transaction, so all batches commit or
                    // roll back together.
                    DatabaseHelper.Execute(updatedText, connection, transaction);
                }
                catch (Exception)
                {
                    throw;
                }
            }

        }

          

        /// <summary>
        /// A null version counts as not current; otherwise only major and minor are compared
        /// against 7.8.
        /// </summary>
        internal bool IsVersionCurrent(Version version)
        {
            if(version == null)
            {
                return false;
            }

            return AreMajorMinorEqual(version, _708RTMVersion);

        }





    }
}
