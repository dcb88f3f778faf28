/*
 * Creates or upgrades the status schema of a SQL Server database, running each whole operation
 * inside one transaction that is committed at the end or rolled back on any failure. The Can
 * methods throw on null or empty arguments, while the Try methods report bad input and failures
 * through errors and return false; only OutOfMemoryException escapes them. A clean apply checks
 * CanApplySchemaToDatabase, opens a connection built for the target database, runs the 7.8
 * creation script and records the version. An upgrade reads the stored version and walks the steps
 * 6.10 to 6.11 to 7.8, recording the version after each step. Every script is split on GO lines
 * and run statement by statement through ExecuteScript.
 */
namespace Daltemex.Moxie.LogServer.Database.Management.Schema.Application
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Daltemex.Moxie.ContentLogging.Configuration.SqlClient;

    /// <summary>
    ///  Apply Status schema to database
    /// </summary>
    [Switch("Daltemex Moxie Log Server Database Management Trace Switch", typeof(TraceSwitch))]
    public class StatusSchemaApplier : SchemaApplier, ISchemaApplier
    {
        #region ISchemaApplier Methods

        /// <summary>
        ///  Check if the database can have the schema type applied.
        /// </summary>
        /// <param name="schemaType"> The type of schema to test for. </param>
        /// <param name="databaseName"> The database name to to bug with the schema. </param>
        /// <param name="connectionString"> The SqlClient connection string to test for the database with the schema. </param>
        /// <param name="errors"> Any errors that prevented the schema from being applied to the database. </param>
        /// <returns> returns true if the database can have the schema type applied. </returns>
        public bool CanApplySchemaToClean(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors)
        {
            // IsNullOrEmpty is used, so a name or connection string made only of whitespace passes
            // these checks and reaches CanApplySchemaToDatabase.
            if (databaseName == null)
            {
                throw new ArgumentNullException(nameof(databaseName));
            }
            if (String.IsNullOrEmpty(databaseName))
            {
                throw new ArgumentException(" is empty or white spaces", nameof(databaseName));
            }

            if (connectionString == null)
            {
                throw new ArgumentNullException(nameof(connectionString));
            }
            if (String.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentException(" is empty or white spaces", nameof(connectionString));
            }

            return this.CanApplySchemaToCleanInternal(schemaType, databaseName, connectionString, out errors);
        }

        /// <summary>
        /// Try to apply the schema to status database
        /// </summary>
        /// <param name="schemaType">Type of the schema.</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="errors">The errors.</param>
        public bool TryApplySchemaToClean(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors)
        {
            // Unlike CanApplySchemaToClean, bad input comes back as false with a one-element
            // errors array. An empty connection string is not rejected at this point.
            if (String.IsNullOrEmpty(databaseName))
            {
                errors = new string[] { $"{nameof(databaseName)} is invalid" };
                return false;
            }

            if (connectionString == null)
            {
                errors = new string[] { $"{nameof(connectionString)} is invalid" };
                return false;
            }
            // Any other schema type, such as DaltemexLogStage2, returns false before a connection
            // is opened.
            if (schemaType != DatabaseSchemaType.DaltemexLogStatus)
            {
                errors = new string[] { "can't apply schema type" };
                return false;
            }
            return this.TryApplyCurrentSchemaInternal(databaseName, connectionString, out errors);
        }

        /// <summary>
        /// The schemaType argument is not consulted; only the version stored in the database
        /// decides the result, and errors is always null.
        /// </summary>
        public bool CanApplySchemaToUpgrade(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors)
        {
            if (databaseName == null)
            {
                throw new ArgumentNullException(nameof(databaseName));
            }
            if (String.IsNullOrEmpty(databaseName))
            {
                throw new ArgumentException(" is empty or white spaces", nameof(databaseName));
            }

            if (connectionString == null)
            {
                throw new ArgumentNullException(nameof(connectionString));
            }
            if (String.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentException(" is empty or white spaces", nameof(connectionString));
            }

            Version version = this.GetVersion(databaseName, connectionString);
            if (this.IsVersionCurrent(version))
            {
                errors = null;
                return false;
            }

            // If GetVersion yields null, IsVersionCurrent returns false, and System.Version's
            // less-than operator treats null as lower than any version, so the result is true.
            if (version < _708RTMStatusSchemaVersion)
            {
                errors = null;
                return true;
            }
            // A version above 7.8 that is not current also lands here, so from errors alone a
            // caller cannot tell a newer database from a current one.
            errors = null;
            return false;
        }

        public bool TryApplySchemaToUpgrade(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors)
        {
            if (String.IsNullOrEmpty(databaseName))
            {
                errors = new string[] { $"{nameof(databaseName)} is invalid" };
                return false;
            }

            if (connectionString == null)
            {
                errors = new string[] { $"{nameof(connectionString)} is invalid" };
                return false;
            }
            if (schemaType != DatabaseSchemaType.DaltemexLogStatus)
            {
                errors = new string[] { "can't apply schema type" };
                return false;
            }
            return this.TryUpgradeCurrentSchemaInternal(databaseName, connectionString, out errors);
        }

        #endregion ISchemaApplier Methods

        #region TryApplySchemaToClean Methods

        private bool CanApplySchemaToCleanInternal(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors)
        {
            // errors starts out null so that the out parameter is assigned on every path; the
            // message names the rejected type by its enum name.
            errors = null;
            string message;
            if (schemaType != DatabaseSchemaType.DaltemexLogStatus)
            {
                message = String.Format(CultureInfo.InvariantCulture, "this schema applier can't apply {0}", schemaType);
                errors = new string[] { message };
                return false;
            }

            return this.CanApplySchemaToDatabase(databaseName, connectionString, out errors);
        }

        /// <summary>
        /// Try to apply schema to database
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="errors">The errors.</param>
        private bool TryApplyCurrentSchemaInternal(
            string databaseName,
            string connectionString,
            out string[] errors)
        {
            List<string> exceptionMessages = new List<string>();
            errors = null;
            bool isSuccess = false;
            SqlConnection sqlConnection = null;
            SqlTransaction sqlTransaction = null;
            try
            {
                // Returning from inside try skips the final assignment at the end of the method,
                // so the errors set by CanApplySchemaToDatabase reach the caller unchanged. No
                // connection is open yet for finally to close.
                if (!this.CanApplySchemaToDatabase(databaseName, connectionString, out errors))
                {
                    isSuccess = false;
                    return isSuccess;
                }

                SqlClientConnectionStringFactory sqlClientConnectionStringFactory =
                    new SqlClientConnectionStringFactory();
                string newConnectionString = sqlClientConnectionStringFactory.EnsureDatabaseNameOnConnectionString(
                    databaseName, connectionString);

                sqlConnection = new SqlConnection(newConnectionString);
                sqlConnection.Open();
                // The creation script and the version record share this one transaction, so after
                // a rollback the database holds neither.
                sqlTransaction = sqlConnection.BeginTransaction();
                this.ApplySchemaInternal(StatusSchemaVersion.DaltemexLog708StatusRtm, sqlConnection, sqlTransaction);
                sqlTransaction.Commit();
                // Nulling the connection after close tells finally there is nothing left to close.
                // isSuccess becomes true only after both commit and close succeed.
                sqlConnection.Close();
                sqlConnection = null;
                isSuccess = true;
            }
            catch (Exception exception)
            {
                if (exception is OutOfMemoryException)
                {
                    throw;
                }

                // The first failure's message is kept, and a rollback that also fails adds a
                // second message.
                exceptionMessages.Add(exception.Message);
                isSuccess = false;

                try
                {
                    sqlTransaction.Rollback();
                }
                catch (Exception rollBackException)
                {
                    if (rollBackException is OutOfMemoryException)
                    {
                        throw;
                    }

                    exceptionMessages.Add(rollBackException.Message);
                    isSuccess = false;
                }
            }
            finally
            {
                if (sqlConnection != null)
                {
                    sqlConnection.Close();
                }
            }

            // On success errors is an empty array rather than null; after a failure it holds one
            // or two messages.
            errors = exceptionMessages.ToArray();
            return isSuccess;
        }

        /// <summary>
        ///  Apply status database schema for the given version
        /// </summary>
        /// <param name="schemaVersion">The schema version.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="transaction">The transaction.</param>
        private void ApplySchemaInternal(StatusSchemaVersion schemaVersion, SqlConnection connection, SqlTransaction transaction)
        {
            // Runs the creation script for the requested version, then records the version in the
            // same transaction. The major, minor and build that are recorded come from 7.8 for
            // every schemaVersion passed in.
            string cleanScript = GetCleanScript(schemaVersion);
            this.ExecuteScript(connection, transaction, cleanScript);
            this.SetCurrentSchemaVersion(
                _708RTMStatusSchemaVersion.Major,
                _708RTMStatusSchemaVersion.Minor,
                _708RTMStatusSchemaVersion.Build,
                _611RTMStatusSchemaVersion.Revision,
                connection,
                transaction);
        }

        private static string GetCleanScript(StatusSchemaVersion schemaVersion)
        {
            StatusSchemaVersion sv = schemaVersion;
            // Each of the three known status versions maps to its creation script; any other enum
            // value falls through to the ArgumentException below.
            switch (sv)
            {
                case StatusSchemaVersion.DaltemexLog610StatusRtm:
                    return SqlClientScriptReader.Get610RTMCreateStatusSchemaScript();

                case StatusSchemaVersion.DaltemexLog611StatusRtm:
                    return SqlClientScriptReader.Get611RTMCreateStatusSchemaScript();

                case StatusSchemaVersion.DaltemexLog708StatusRtm:
                    return SqlClientScriptReader.Get708RTMCreateStatusSchemaScript();

            }
            throw new ArgumentException(
                    String.Format(CultureInfo.InvariantCulture, "Invalid schema version '{0}'", schemaVersion));
        }

        #endregion TryApplySchemaToClean Methods

        #region TryUpgradeCurrentSchema Methods

        private bool TryUpgradeCurrentSchemaInternal(
            string databaseName,
            string connectionString,
            out string[] errors)
        {
            List<string> exceptionMessages = new List<string>();
            errors = null;
            bool isSucceed = false;
            SqlConnection sqlConnection = null;
            SqlTransaction sqlTransaction = null;
            try
            {
                // CanApplySchemaToUpgrade does not consult the schema type passed here. When it
                // returns false, the final assignment is skipped and the caller gets false with
                // null errors.
                if (!this.CanApplySchemaToUpgrade(DatabaseSchemaType.DaltemexLog, databaseName, connectionString, out errors)
                    )
                {
                    isSucceed = false;
                    return isSucceed;
                }

                SqlClientConnectionStringFactory sqlClientConnectionStringFactory =
                new SqlClientConnectionStringFactory();
                string newConnectionString = sqlClientConnectionStringFactory.EnsureDatabaseNameOnConnectionString(databaseName, connectionString);
                sqlConnection = new SqlConnection(newConnectionString);
                sqlConnection.Open();
                sqlTransaction = sqlConnection.BeginTransaction();
                // ApplyUpgradeSchema reads the stored version through GetVersion, using the
                // database name and the original connection string rather than this connection or
                // transaction.
                this.ApplyUpgradeSchema(databaseName, connectionString, sqlConnection, sqlTransaction);
                sqlTransaction.Commit();
                isSucceed = true;
                sqlConnection.Close();
                sqlConnection = null;
            }
            catch (Exception exception)
            {
                if (exception is OutOfMemoryException)
                {
                    throw;
                }

                exceptionMessages.Add(exception.Message);
                isSucceed = false;

                try
                {
                    sqlTransaction.Rollback();
                }
                catch (Exception operationException)
                {
                    if (operationException is OutOfMemoryException)
                    {
                        throw;
                    }

                    isSucceed = false;
                    exceptionMessages.Add(operationException.Message);
                }
            }
            finally
            {
                if (sqlConnection != null)
                {
                    sqlConnection.Close();
                }
            }

            errors = exceptionMessages.ToArray();
            return isSucceed;
        }

        private void ApplyUpgradeSchema(string databaseName
            , string connectionString
            , SqlConnection connection
            , SqlTransaction transaction)
        {
            Version databaseVersion = this.GetVersion(databaseName, connectionString);
            Version currentVersion = _708RTMStatusSchemaVersion;
            string upgradeScript;
            // A 6.10 database is first brought to 6.11 and then continues to the 6.11 to 7.8 step;
            // every other version throws below.
            if (databaseVersion == this._610RTMStatusSchemaVersion)
            {
                upgradeScript = this.GetUpgradeScriptScript(StatusSchemaVersion.DaltemexLog610StatusRtm, StatusSchemaVersion.DaltemexLog611StatusRtm);
                this.ExecuteScript(connection, transaction, upgradeScript);
                this.SetCurrentSchemaVersion(_611RTMStatusSchemaVersion.Major,
                                             _611RTMStatusSchemaVersion.Minor,
                                             _611RTMStatusSchemaVersion.Build,
                                             _611RTMStatusSchemaVersion.MajorRevision,
                                             connection,
                                             transaction);
                // Updating the local copy lets the 6.11 check below match within this same call.
                databaseVersion = this._611RTMStatusSchemaVersion;
            }

            if (databaseVersion == this._611RTMStatusSchemaVersion && currentVersion == this._708RTMStatusSchemaVersion)
            {
                upgradeScript = this.GetUpgradeScriptScript(StatusSchemaVersion.DaltemexLog611StatusRtm, StatusSchemaVersion.DaltemexLog708StatusRtm);
                this.ExecuteScript(connection, transaction, upgradeScript);
                this.SetCurrentSchemaVersion(_708RTMStatusSchemaVersion.Major,
                                             _708RTMStatusSchemaVersion.Minor,
                                             _708RTMStatusSchemaVersion.Build,
                                             _611RTMStatusSchemaVersion.MajorRevision,
                                             connection,
                                             transaction);
                return;
            }

            // The thrown message reaches the caller's errors, and the caller rolls back any step
            // already run, including a finished 6.10 to 6.11 step.
            string message = "Could not upgrade the Log schema from version " + databaseVersion.ToString();
            throw new InvalidOperationException(message);
        }

        /// <summary>
        ///  Get the upgrade script for upgrading a database that has version {oldversion}'
        ///  to {newVersion}.
        /// </summary>
        /// <param name="oldVersion"> The old version of the database being upgraded. </param>
        /// <param name="newVersion"> The new version of the database being upgraded. </param>
        /// <returns> The upgrade script. </returns>
        private string GetUpgradeScriptScript(StatusSchemaVersion oldVersion, StatusSchemaVersion newVersion)
        {
            // Scripts exist only for single consecutive steps. A pair that skips a step, such as
            // 6.10 to 7.8, throws below rather than chaining the steps.
            if (oldVersion == StatusSchemaVersion.DaltemexLog610StatusRtm && newVersion == StatusSchemaVersion.DaltemexLog611StatusRtm)
            {
                return SqlClientScriptReader.Get611RTMUpgradeStatusFrom610RTMScript();
            }

            if (oldVersion == StatusSchemaVersion.DaltemexLog611StatusRtm && newVersion == StatusSchemaVersion.DaltemexLog708StatusRtm)
            {
                return SqlClientScriptReader.Get708RTMUpgradeStatusFrom611RTMScript();
            }

            throw new ArgumentException(
                    String.Format(CultureInfo.InvariantCulture, "Could not find upgrade schmea to upgrade from version '{0}' to version '{1}'", oldVersion, newVersion));
        }

        #endregion TryUpgradeCurrentSchema Methods

        #region General Methods

        /// <summary>
        /// Executes the script.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="transaction">The transaction.</param>
        /// <param name="sqlScript">The SQL script.</param>
        private void ExecuteScript(SqlConnection connection, SqlTransaction transaction, String sqlScript)
        {
            if (String.IsNullOrWhiteSpace(sqlScript))
            {
                throw new InvalidOperationException("Schema script is blank.");
            }

            // The appended line break gives a GO on the script's last line the whitespace that the
            // split pattern requires. Without it, a trailing GO with no newline would stay inside
            // the final statement.
            sqlScript = sqlScript + "\r\n";

            DiagnosticsTraceSource.TraceData(TraceEventType.Information, 0, sqlScript);

            // Split on the GO delimiter. http://stackoverflow.com/questions/10878415/pattern-for-matching-go-delimiter
            string[] sqlStatements = Regex.Split(sqlScript, @"^GO\s", RegexOptions.Multiline);
            // With Multiline, ^ matches at every line start, so only an uppercase GO that begins a
            // line and is followed by whitespace splits the script. Example:
            // "A\r\nGO\r\nB\r\nGO\r\n" plus the appended break splits into "A\r\n", "\nB\r\n" and
            // a whitespace remainder, and this line drops the remainder.
            sqlStatements = sqlStatements.Where(item => !String.IsNullOrWhiteSpace(item)).ToArray();
            SqlCommand sqlCommand;
            foreach (String commandText in sqlStatements)
            {
                // Each statement gets its own command carrying the transaction, because SqlClient
                // rejects commands on a connection with a pending local transaction unless they
                // are enlisted in it.
                sqlCommand = connection.CreateCommand();
                sqlCommand.CommandText = commandText;
                sqlCommand.Transaction = transaction;
                // Statements run exactly as split, with no text replaced. An error throws out of
                // the loop, so later statements never run and the caller rolls back the earlier
                // ones.
                sqlCommand.ExecuteNonQuery();
            }
        }

        #endregion General Methods

        #region Check Schema is Upgraded to Assembly
        internal bool IsVersionCurrent(Version version)
        {
            if (version == null)
            {
                return false;
            }

            // CanApplySchemaToUpgrade uses this result to refuse an upgrade of a database already
            // at 7.8, as judged by AreMajorMinorEqual.
            return SchemaApplier.AreMajorMinorEqual(version, _708RTMStatusSchemaVersion);
        }
        #endregion Check Schema is Upgraded to Assembly


        /// <summary>
        /// These three versions bound the upgrade chain 6.10, 6.11 and 7.8. A clean apply and the
        /// last upgrade step both record 7.8's major, minor and build.
        /// </summary>
        readonly Version _610RTMStatusSchemaVersion = new Version(6, 10, 0, 0);
        readonly Version _611RTMStatusSchemaVersion = new Version(6, 11, 0, 0);
        readonly Version _708RTMStatusSchemaVersion = new Version(7, 8, 0, 0);
    }
}
