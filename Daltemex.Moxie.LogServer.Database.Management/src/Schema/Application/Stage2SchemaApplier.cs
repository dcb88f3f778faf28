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
    using Daltemex.Moxie.ContentLogging.Configuration.Validation;
    using Daltemex.Moxie.ContentLogging.Storage.Sql.Helpers.SqlClient;
    using Daltemex.Moxie.LogServer.Database.Management.Naming;

    /// <summary>
    ///  Apply schema to stage2 database.
    /// </summary>
    [Switch("Daltemex Moxie Log Server Database Management Trace Switch", typeof(TraceSwitch))]
    public class Stage2SchemaApplier : SchemaApplier, ISchemaApplier
    {
        /// <summary>
        ///  Represents the place holder for stage1 database name in sql queures
        ///  that reference Stage2 objects to resolve cross database reference problem.
        /// </summary>
        private const string Stage1DatabaseNamePlaceHolder = "{Stage1DatabaseName}";

        /// <summary>
        ///  Backingfield to hold value of the Stage1DatabaseName property.
        /// </summary>
        private readonly string _Stage1DatabaseName;

        /// <summary>
        ///  Initializes a new instance of the <see cref="Stage2SchemaApplier"/> class.
        /// </summary>
        /// <param name="stage1DatabaseName"> The database name to the stage1. </param>
        public Stage2SchemaApplier(string stage1DatabaseName)
        {
            // The name is substituted into every statement of every script this instance runs, so
            // a null or blank value is rejected here rather than later.
            if (stage1DatabaseName == null)
            {
                throw new ArgumentNullException(nameof(stage1DatabaseName));
            }
            if (String.IsNullOrWhiteSpace(stage1DatabaseName))
            {
                throw new ArgumentException("is empty or white spaces", nameof(stage1DatabaseName));
            }
            // Replaces Stage1DatabaseNamePlaceHolder in each batch inside ExecuteScript.
            _Stage1DatabaseName = stage1DatabaseName;
        }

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
            // Unlike TryApplySchemaToClean, this method throws on bad arguments instead of
            // reporting them through errors.
            if (databaseName == null)
            {
                throw new ArgumentNullException(nameof(databaseName));
            }
            if (String.IsNullOrWhiteSpace(databaseName))
            {
                throw new ArgumentException("is empty or white spaces", nameof(databaseName));
            }
            if (connectionString == null)
            {
                throw new ArgumentNullException(nameof(connectionString));
            }

            // The schema type is checked inside the internal method, so an unsupported type comes
            // back as an error message, not an exception.
            return this.CanApplySchemaToCleanInternal(schemaType, databaseName, connectionString, out errors);
        }

        /// <summary>
        /// Try to apply the schema to database
        /// </summary>
        /// <param name="schemaType">Type of the schema.</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="errors">The errors.</param>
        public bool TryApplySchemaToClean(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors)
        {
            // The Try methods never throw for bad input; they report it through errors and return
            // false.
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
            // This applier accepts only the Stage2 schema type; every other type is refused before
            // any connection is opened.
            if (schemaType != DatabaseSchemaType.DaltemexLogStage2)
            {
                errors = new string[] { "can't apply schema type" };
                return false;
            }

            return this.TryApplyCurrentSchemaToCleanInternal(databaseName, connectionString, out errors);
        }

        /// <summary>
        /// Check if the schema type applied can be upgraded
        /// </summary>
        /// <param name="schemaType">The type of schema to test for.</param>
        /// <param name="databaseName">The database name to apply the schema to.</param>
        /// <param name="connectionString">The connection string to the database.</param>
        /// <param name="errors">The errors.</param>
        /// <returns>Returns true can be upgraded.</returns>
        public bool CanApplySchemaToUpgrade(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors)
        {
            if (databaseName == null)
            {
                throw new ArgumentNullException(nameof(databaseName));
            }
            if (String.IsNullOrWhiteSpace(databaseName))
            {
                throw new ArgumentException("is empty or white spaces", nameof(databaseName));
            }
            if (connectionString == null)
            {
                throw new ArgumentNullException(nameof(connectionString));
            }

            // The version recorded in the named database decides whether an upgrade applies.
            Version version = this.GetVersion(databaseName, connectionString);
            // Already current means nothing to do, so this returns false with errors left null
            // rather than reporting an error.
            if (this.IsVersionCurrent(version))
            {
                errors = null;
                return false;
            }

            if (version < _708RTMStage2Version)
            {
                errors = null;
                return true;
            }
            errors = null;
            return false;
        }

        /// <summary>
        /// Try to apply an upgrade of the schema to a database.
        /// </summary>
        /// <param name="schemaType">The schema type.</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="errors"> The errors.</param>
        /// <returns>Return true if could be applied successfully.</returns>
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
            if (schemaType != DatabaseSchemaType.DaltemexLogStage2)
            {
                errors = new string[] { "can't apply schema type" };
                return false;
            }
            return this.TryUpgradeCurrentSchemaInternal(databaseName, connectionString, out errors);
        }

        #endregion ISchemaApplier Methods

        #region TryApplySchemaToClean Methods

        /// <summary>
        /// Determines whether this instance [can apply schema to database internal] the specified schema type.
        /// </summary>
        /// <param name="schemaType">Type of the schema.</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="errors">The errors.</param>
        private bool CanApplySchemaToCleanInternal(
            DatabaseSchemaType schemaType,
            string databaseName,
            string connectionString,
            out string[] errors)
        {
            // The list holds only the schema type message; the database checks report their own
            // errors.
            List<string> exceptionMessages = new List<string>();
            if (schemaType != DatabaseSchemaType.DaltemexLogStage2)
            {
                string message = String.Format(CultureInfo.InvariantCulture, "this schema applier can't apply {0}", schemaType);
                exceptionMessages.Add(message);
                errors = exceptionMessages.ToArray();
                return false;
            }

            // The database-level checks are done by the base class.
            return this.CanApplySchemaToDatabase(databaseName, connectionString, out errors);
        }

        /// <summary>
        /// Trys the apply schema to database internal.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="errors">The errors.</param>
        private bool TryApplyCurrentSchemaToCleanInternal(
            string databaseName,
            string connectionString,
            out string[] errors)
        {
            List<string> exceptionMessages = new List<string>();
            errors = null;
            bool isSucceeded = false;
            SqlConnection sqlConnection = null;
            SqlTransaction sqlTransaction = null;
            try
            {
                // The pre-check runs inside the try so that an exception from it becomes an error
                // message, not a throw.
                if (!this.CanApplySchemaToDatabase(databaseName, connectionString, out errors))
                {
                    isSucceeded = false;
                    return isSucceeded;
                }

                // Points the connection at the named database regardless of what the given
                // connection string names.
                SqlClientConnectionStringFactory sqlClientConnectionStringFactory = new SqlClientConnectionStringFactory();
                string newConnectionString = sqlClientConnectionStringFactory.EnsureDatabaseNameOnConnectionString(
                    databaseName, connectionString);

                sqlConnection = new SqlConnection(newConnectionString);
                sqlConnection.Open();
                // All batches run in one transaction, so a failure part way through leaves no
                // partial schema behind.
                sqlTransaction = sqlConnection.BeginTransaction();
                this.ApplyCurrentSchemaToClean(sqlConnection, sqlTransaction);
                sqlTransaction.Commit();
                isSucceeded = true;
                sqlConnection.Close();
                // Nulled after closing so the finally block does not close it a second time.
                sqlConnection = null;
            }
            catch (Exception exception)
            {
                // OutOfMemoryException is rethrown; every other exception is turned into a message
                // in errors.
                if (exception is OutOfMemoryException)
                {
                    throw;
                }

                exceptionMessages.Add(exception.Message);
                isSucceeded = false;

                // A failed rollback is recorded after the original message, so errors can hold two
                // entries for one failure.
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

                    isSucceeded = false;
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

            // Reached only when the pre-check passed; on success the array is empty, not null.
            errors = exceptionMessages.ToArray();
            return isSucceeded;
        }

        /// <summary>
        /// Applies the current schema to clean.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="transaction">The transaction.</param>
        internal void ApplyCurrentSchemaToClean(SqlConnection connection, SqlTransaction transaction)
        {
            // A clean install always builds the 7.8 schema.
            this.ApplySpecificSchemaToClean(StageSchemaVersion.DaltemexLog708Stage2Rtm, connection, transaction);
        }

        internal void ApplySpecificSchemaToClean(StageSchemaVersion schemaVersion, SqlConnection connection, SqlTransaction transaction)
        {
            switch (schemaVersion)
            {
                case StageSchemaVersion.DaltemexLog610Stage2Rtm:
                case StageSchemaVersion.DaltemexLog611Stage2Rtm:
                case StageSchemaVersion.DaltemexLog708Stage2Rtm:
                    // Whichever script runs, the major, minor and build recorded are those of 7.8.
                    string cleanScript = GetCleanScript(schemaVersion);
                    this.ExecuteScript(connection, transaction, cleanScript);
                    this.SetCurrentSchemaVersion(_708RTMStage2Version.Major,
                                                 _708RTMStage2Version.Minor,
                                                 _708RTMStage2Version.Build,
                                                 _611RTMStage2Version.MajorRevision,
                                                 connection,
                                                 transaction);
                    return;
            }
            // Any other enum value throws; the caller turns this into an error message and rolls
            // back.
            throw new InvalidOperationException($"{nameof(schemaVersion)} is not valid");
        }

        /// <summary>
        /// Gets the clean script.
        /// </summary>
        /// <param name="schemaVersion">The schema version.</param>
        internal static string GetCleanScript(StageSchemaVersion schemaVersion)
        {
            StageSchemaVersion sv = schemaVersion;
            switch (sv)
            {
                case StageSchemaVersion.DaltemexLog610Stage2Rtm:
                    return SqlClientScriptReader.Get610RTMCreateStage2SchemaScript();

                case StageSchemaVersion.DaltemexLog611Stage2Rtm:
                    return SqlClientScriptReader.Get611RTMCreateStage2SchemaScript();

                case StageSchemaVersion.DaltemexLog708Stage2Rtm:
                    return SqlClientScriptReader.Get708RTMCreateStage2SchemaScript();

            }
            // Only the three listed versions have create scripts.
            throw new ArgumentException(
                    String.Format(CultureInfo.InvariantCulture, "Invalid schema version '{0}'", schemaVersion));
        }
        #endregion Apply Schema To Database for Clean Applications Methods

        #region Check Schema is Current with Product

        /// <summary>
        ///  Check the current database version is equl to the current version of client.
        /// </summary>
        /// <param name="version"> The version to test for. </param>
        /// <returns> True if the current version is equal to the version of client. </returns>
        internal bool IsVersionCurrent(Version version)
        {
            // A database with no recorded version counts as not current.
            if (version == null)
            {
                return false;
            }

            return AreMajorMinorEqual(version, _708RTMStage2Version);
        }
        #endregion Check Schema is Current with Product

        #region Try Upgrade Current Database Methods

        /// <summary>
        /// Upgrades to current Version.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="connectionString">The connection string to the database.</param>
        /// <param name="errors">The errors.</param>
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
                // When no upgrade applies, this returns false with errors still null instead of an
                // empty array.
                if (!this.CanApplySchemaToUpgrade(DatabaseSchemaType.DaltemexLogStage2, databaseName, connectionString, out errors)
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
                // The version is read through the original connection string, separately from this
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
            Version currentVersion = _708RTMStage2Version;
            if (databaseVersion == _610RTMStage2Version)
            {
                string upgradeScript = this.GetUpgradeScriptScript(StageSchemaVersion.DaltemexLog610Stage2Rtm, StageSchemaVersion.DaltemexLog611Stage2Rtm);
                this.ExecuteScript(connection, transaction, upgradeScript);
                this.SetCurrentSchemaVersion(_611RTMStage2Version.Major,
                                             _611RTMStage2Version.Minor,
                                             _611RTMStage2Version.Build,
                                             _611RTMStage2Version.MajorRevision,
                                             connection,
                                             transaction);
            }

            // With the current version fixed at 7.8, this branch always runs and records 7.8 in
            // the same transaction.
            if (currentVersion == _708RTMStage2Version)
            {
                this.SetCurrentSchemaVersion(_708RTMStage2Version.Major,
                                             _708RTMStage2Version.Minor,
                                             _708RTMStage2Version.Build,
                                             _611RTMStage2Version.MajorRevision,
                                             connection,
                                             transaction);
                return;
            }

            // The message includes the version found so the caller can see which one had no path.
            string message = "Could not upgrade the Stage 2 schema from version " + databaseVersion.ToString();
            throw new InvalidOperationException(message);
        }

        /// <summary>
        ///  Get the upgrade script for upgrading a database that has version {oldversion}'
        ///  to {newVersion}.
        /// </summary>
        /// <param name="oldVersion"> The old version of the database being upgraded. </param>
        /// <param name="newVersion"> The new version of the database being upgraded. </param>
        /// <returns> The upgrade script. </returns>
        private string GetUpgradeScriptScript(StageSchemaVersion oldVersion, StageSchemaVersion newVersion)
        {
            // Only the 6.10 to 6.11 pair has an upgrade script; any other pair throws.
            if (oldVersion == StageSchemaVersion.DaltemexLog610Stage2Rtm && newVersion == StageSchemaVersion.DaltemexLog611Stage2Rtm)
            {
                return SqlClientScriptReader.Get611RTMUpgradeStage2From610RTMScript();
            }
            throw new ArgumentException(
                    String.Format(CultureInfo.InvariantCulture, "Could not find upgrade schmea to upgrade from version '{0}' to version '{1}'", oldVersion, newVersion));
        }

        #endregion Try Upgrade Current Database Methods

        #region General Methods

        /// <summary>
        /// Executes the script.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="transaction">The transaction.</param>
        /// <param name="sqlScript">The SQL script.</param>
        private void ExecuteScript(SqlConnection connection, SqlTransaction transaction, string sqlScript)
        {
            // A blank script is treated as an error rather than a no-op, so a missing resource is
            // not mistaken for success.
            if (String.IsNullOrWhiteSpace(sqlScript))
            {
                throw new InvalidOperationException("Schema script is blank.");
            }

            // http://stackoverflow.com/questions/10878415/pattern-for-matching-go-delimiter
            string[] sqlStatements = Regex.Split(sqlScript, @"^GO\s", RegexOptions.Multiline);
            // The whole script is traced before any batch runs, so the trace shows it even if
            // execution fails.
            DiagnosticsTraceSource.TraceData(TraceEventType.Information, 0, sqlScript);
            // Drops empty pieces, such as those between two consecutive GO lines or before a
            // leading GO.
            sqlStatements = sqlStatements.Where(item => !String.IsNullOrWhiteSpace(item)).ToArray();

            string commandScript;
            foreach (string sqlCommandText in sqlStatements)
            {
                // Removes every block opened and closed by six asterisks; the match is lazy, so
                // each block ends at its own closing.
                commandScript = Regex.Replace(sqlCommandText, @"[/][*]{6}(\w|\W)*?[*]{6}[/]", Environment.NewLine);
                // Substitution happens per batch, after comments are removed, so a placeholder
                // inside such a removed block is never replaced.
                commandScript = commandScript.Replace(Stage1DatabaseNamePlaceHolder, _Stage1DatabaseName);
                try
                {
                    DatabaseHelper.Execute(commandScript, connection, transaction);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        #endregion General Methods

        private static readonly Version _610RTMStage2Version = new Version(6, 10, 0, 0);
        private static readonly Version _611RTMStage2Version = new Version(6, 11, 0, 0);
        private static readonly Version _708RTMStage2Version = new Version(7, 8, 0, 0);
    }
}
