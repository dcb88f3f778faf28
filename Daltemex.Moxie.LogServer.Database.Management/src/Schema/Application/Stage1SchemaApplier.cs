using Daltemex.Moxie.ContentLogging.Configuration.SqlClient;
using Daltemex.Moxie.ContentLogging.Storage.Sql.Helpers.SqlClient;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Daltemex.Moxie.LogServer.Database.Management.Schema.Application
{
    /// <summary>
    /// Allows stage schema (like 6.10 Stage 1) to be applied to clean databases
    /// </summary>
    [System.Diagnostics.Switch("Daltemex Moxie Log Server Database Management Trace Switch", typeof(System.Diagnostics.TraceSwitch))]
    public class Stage1SchemaApplier : SchemaApplier, ISchemaApplier
    {
        
        /// <summary>
        /// The version recorded after the script runs and the one IsVersionCurrent compares
        /// against; only major and minor matter for that comparison.
        /// </summary>
        private static readonly Version _610RTMStage1Version = new Version(6, 10, 0, 0);


        /// <summary>
        /// Determines whether the specified database can have the current schema applied to it given a connection string to
        /// the database
        /// </summary>
        /// <param name="schemaType">Type of the schema.</param>
        /// <param name="databaseName">the name of the database</param>
        /// <param name="connectionString">the connection string to the database</param>
        /// <param name="errors">The errors.</param>
        /// <returns>
        ///   <c>true</c> if this instance can apply schema to clean database the specified connection string; otherwise,
        ///    <c>false</c>.
        /// </returns>
        public bool CanApplySchemaToClean(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors)
        {
            if (databaseName == null) { throw new ArgumentNullException("databaseName"); }
            if (string.IsNullOrWhiteSpace(databaseName)) { throw new ArgumentException("is empty or white spaces", "databaseName"); }
            if (connectionString == null) { throw new ArgumentNullException("connectionString"); }
            return CanApplySchemaToCleanInternal(schemaType, databaseName, connectionString, out errors);
        }

        /// <summary>
        /// Determines whether the specified database can have the 6.10 schema applied to it given a connection string to
        /// the database
        /// </summary>
        /// <param name="schemaType">Type of the schema.</param>
        /// <param name="databaseName">the name of the database</param>
        /// <param name="connectionString">the connection string to the database</param>
        /// <param name="errors">The errors.</param>
        /// <returns>
        ///   <c>true</c> if this instance can apply schema to upgrade database the specified connection string; otherwise,
        ///   <c>false</c>.
        /// </returns>
        public bool CanApplySchemaToUpgrade(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors)
        {
            if (databaseName == null) { throw new ArgumentNullException("databaseName"); }
            if (string.IsNullOrWhiteSpace(databaseName)) { throw new ArgumentException("is empty or white spaces", "databaseName"); }
            if (connectionString == null) { throw new ArgumentNullException("connectionString"); }
            // Upgrade uses the same clean-database check, so upgrading is only allowed on a blank,
            // non-system database.
            return CanApplySchemaToCleanInternal(schemaType, databaseName, connectionString, out errors);
        }

        /// <summary>
        /// Tries to applies the schema to the blank DaltemexLog database specified by the database name and connection string
        /// </summary>
        /// <param name="schemaType">Type of the schema.</param>
        /// <param name="databaseName">the name of the database</param>
        /// <param name="connectionString">the connection string to the database</param>
        /// <param name="errors">The errors.</param>
        /// <returns></returns>
        public bool TryApplySchemaToClean(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors)
        {
            // Unlike the Can methods, these return false with an error message instead of
            // throwing; a whitespace-only name passes this check.
            if (string.IsNullOrEmpty(databaseName)) { errors = new string[] { "databaseName is invalid" }; return false; }
            if (connectionString == null) { errors = new string[] { "connectionString is invalid" }; return false; }
            if (schemaType != DatabaseSchemaType.DaltemexLogStage1)
            { errors = new string[] { "can't apply schema type" }; return false; }
            return TryApplyCurrentSchemaInternal(databaseName, connectionString, out errors);
        }

        /// <summary>
        /// Tries to applies the schema to the blank DaltemexLog database specified by the database name and connection string
        /// </summary>
        /// <param name="schemaType">Type of the schema.</param>
        /// <param name="databaseName">the name of the database</param>
        /// <param name="connectionString">the connection string to the database</param>
        /// <param name="errors">The errors.</param>
        /// <returns></returns>
        public bool TryApplySchemaToUpgrade(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors)
        {
            if (string.IsNullOrEmpty(databaseName)) { errors = new string[] { "databaseName is invalid" }; return false; }
            if (connectionString == null) { errors = new string[] { "connectionString is invalid" }; return false; }
            if (schemaType != DatabaseSchemaType.DaltemexLogStage1)
            { errors = new string[] { "can't apply schema type" }; return false; }
            return TryApplyCurrentSchemaInternal(databaseName, connectionString, out errors);
        }

        /// <summary>
        /// Determines whether [is version current] [the specified version].
        /// </summary>
        /// <param name="version">The version.</param>
        /// <returns>
        ///   <c>true</c> if [is version current] [the specified version]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsVersionCurrent(Version version)
        {
            // A null version, meaning none is recorded, is never treated as current.
            if (version == null)
            {
                return false;
            }
            return AreMajorMinorEqual(version, _610RTMStage1Version);
        }

        /// <summary>
        /// Determines whether this instance [can apply schema to clean database] for a specified schema type and connection string
        /// </summary>
        /// <param name="schemaType">Type of the schema.</param>
        /// <param name="databaseName">the name of the database</param>
        /// <param name="connectionString">the connection string to the database</param>
        /// <param name="errors">The errors.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can apply schema to clean database] of type schema else, <c>false</c>.
        /// </returns>
        private bool CanApplySchemaToCleanInternal(DatabaseSchemaType schemaType, string databaseName, string connectionString, out string[] errors)
        {
            List<string> errorsList = new List<string>();
            if (schemaType != DatabaseSchemaType.DaltemexLogStage1)
            {
                var errorMessage = string.Format(CultureInfo.InvariantCulture, "this schema applier can't apply {0}", schemaType);
                errorsList.Add(errorMessage);
                errors = errorsList.ToArray();
                return false;
            }
            // The errors from the database check replace the local list, which is used only when
            // the schema type is rejected.
            return CanApplySchemaToDatabase(databaseName, connectionString, out errors);
        }

        /// <summary>
        /// Tries to applies the schema to database.
        /// </summary>
        /// <param name="databaseName">the name of the database</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="errors">The errors.</param>
        /// <returns></returns>
        private bool TryApplyCurrentSchemaInternal(string databaseName, string connectionString, out string[] errors)
        {
            List<string> errorsList = new List<string>();
            // Errors is reassigned at the end from errorsList, so messages from the failed
            // pre-check are discarded and the caller gets an empty array with false.
            errors = null;
            bool result = false;
            SqlConnection connection = null;
            SqlTransaction transaction = null;
            try
            {
                //do the check
                if (!CanApplySchemaToDatabase(databaseName, connectionString, out errors))
                {
                    result = false;
                    return result;
                }
                //can apply schema so apply
                var connStringFactory = new SqlClientConnectionStringFactory();
                string connString = connStringFactory.EnsureDatabaseNameOnConnectionString(databaseName, connectionString);
                connection = new SqlConnection(connString);
                connection.Open();
                // The whole script and the version update run in one transaction, so a failing
                // statement leaves neither partial schema nor a version row.
                transaction = connection.BeginTransaction();
                ApplyCurrentSchema(connection, transaction);
                transaction.Commit();
                result = true;
                connection.Close();
                connection = null;
            }
            catch (Exception x)
            {
                if (x is System.OutOfMemoryException) { throw; }
                errorsList.Add(x.Message);
                result = false;
                // A rollback failure is caught and added as a second error, so it does not hide
                // the original exception message.
                try
                {
                    if (transaction != null)
                    {
                        transaction.Rollback();
                    }
                }
                catch (Exception rollBackException)
                {
                    if (rollBackException is System.OutOfMemoryException) { throw; }
                    errorsList.Add(rollBackException.Message);
                    result = false;
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
            errors = errorsList.ToArray();
            return result;
        }

        /// <summary>
        /// Applies the latest current schema to the connection and transaction
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="transaction">The transaction.</param>
        internal void ApplyCurrentSchema(SqlConnection connection, SqlTransaction transaction)
        {
            ApplySpecificSchema(StageSchemaVersion.DaltemexLog610Stage1Rtm, connection, transaction);
        }

        /// <summary>
        /// Applies the specific type of the schema.
        /// </summary>
        /// <param name="schemaVersion">The schema version.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="transaction">The transaction.</param>
        /// <exception cref="System.ArgumentException"></exception>
        /// <exception cref="System.InvalidOperationException"></exception>
        internal void ApplySpecificSchema(StageSchemaVersion schemaVersion, SqlConnection connection, SqlTransaction transaction)
        {
            if (schemaVersion != StageSchemaVersion.DaltemexLog610Stage1Rtm)
            {
                throw new InvalidOperationException("schemaVersion is not valid");
            }
            string script = GetCleanScript(schemaVersion);
            if (string.IsNullOrWhiteSpace(script))
            {
                throw new InvalidOperationException("Schema script is blank.");
            }

            //http://msdn.microsoft.com/en-us/library/2yfce773(v=vs.80).aspx
            //you can't run a create view on the same batch as a comment
            //so split
            string[] sqlStatements = Regex.Split(script, "^GO\\s", RegexOptions.Multiline);
            // The full script is traced before anything executes, so the trace shows the script
            // even if a batch fails.
            DiagnosticsTraceSource.TraceData(TraceEventType.Information, 0, script);
            // Drops empty fragments, such as one before a leading GO.
            sqlStatements = sqlStatements.Where(item => !string.IsNullOrWhiteSpace(item)).ToArray();
            string alteredSqlStatement;
            foreach (string querystring in sqlStatements)
            {
                // Replaces each block comment opened and closed by six asterisks with a newline
                // before running the batch; the pattern is lazy, so each such block ends at its
                // own closer.
                alteredSqlStatement = Regex.Replace(querystring, "[/][*]{6}(\\w|\\W)*?[*]{6}[/]", Environment.NewLine);
                try
                {
                    DatabaseHelper.Execute(alteredSqlStatement, connection, transaction);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            //update schema version
            SetCurrentSchemaVersion(_610RTMStage1Version.Major, _610RTMStage1Version.Minor, _610RTMStage1Version.Build, _610RTMStage1Version.MajorRevision,
                connection, transaction);
        }
        internal static string GetCleanScript(StageSchemaVersion schemaVersion)
        {
            switch (schemaVersion)
            {
                case StageSchemaVersion.DaltemexLog610Stage1Rtm:
                    return SqlClientScriptReader.Get610RTMCreateStage1SchemaScript();
                default:
                    // Only reached for versions without a script; ApplySpecificSchema already
                    // rejects those with InvalidOperationException.
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid schema version '{0}'", schemaVersion));
            }
        }
    }
}
