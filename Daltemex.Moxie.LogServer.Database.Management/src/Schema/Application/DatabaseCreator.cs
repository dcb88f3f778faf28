/*
 * Creates a SQL Server database by name through DatabaseHelper.CreateDatabaseIfNotExists, and
 * traces the attempt, the success or the failure to the shared database management TraceSource.
 * The public method checks its arguments and hands off to the private one. The private method
 * builds a password-removed copy of the connection string for the trace messages and still
 * connects with the original.
 */
using Daltemex.Moxie.ContentLogging.Storage.Sql.Helpers.SqlClient;
using Daltemex.Moxie.ContentLogging.Configuration.SqlClient;
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;


namespace Daltemex.Moxie.LogServer.Database.Management.Schema.Application
{
    /// <summary>
    /// Class that creates databases
    /// </summary>
    public static class DatabaseCreator
    {
        /// <summary>
        /// /Creates a database
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="connectionString"></param>
        public static void CreateDatabase(string databaseName, string connectionString)
        {
            // The null test comes first, so a null name gives ArgumentNullException and an empty
            // or whitespace name gives ArgumentException; the connection string is only checked
            // for null, so an empty one is passed on.
            if (databaseName == null) { throw new ArgumentNullException("databaseName"); }
            if (string.IsNullOrWhiteSpace(databaseName)) { throw new ArgumentException("is empty or white spaces", "databaseName"); }
            if (connectionString == null) { throw new ArgumentNullException("connectionString"); }
            CreateDatabaseInternal(databaseName, connectionString);
        }

        private static void CreateDatabaseInternal(string databaseName, string connectionString)
        {
            if (databaseName == null) { throw new ArgumentNullException("databaseName"); }
            // The factory's password-removed form goes only into trace text; the unmodified
            // connectionString is still the one used to connect below.
            string safeConnectionString = new SqlClientConnectionStringFactory().EnsurePasswordRemoval(connectionString);
            string auditmessage = string.Format(CultureInfo.InvariantCulture, "Creating database '{0}' using  connectionString '{1}'.", databaseName, safeConnectionString);
            _TraceSource.TraceData(TraceEventType.Information,
                                   0,
                                   auditmessage);
            try
            {
                // The connection is handed to the helper without being opened here, and the using
                // block disposes it whether the helper succeeds or throws.
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    DatabaseHelper.CreateDatabaseIfNotExists(databaseName, connection);
                }

                // This success message is traced only when the helper returned without an
                // exception.
                auditmessage = string.Format(CultureInfo.InvariantCulture, "Successfully created database '{0}' using  connectionString '{1}'.", databaseName, safeConnectionString);
                _TraceSource.TraceData(TraceEventType.Information,
                       0,
                       auditmessage);
            }
            catch (System.Exception x)
            {
                // OutOfMemoryException is rethrown without tracing; any other failure is traced as
                // an error with its message and then rethrown, so callers still see it.
                if (x is System.OutOfMemoryException) { throw; }
                auditmessage = string.Format(CultureInfo.InvariantCulture, "Failed to create database '{0}' using  connectionString '{1}'. {2}", databaseName, safeConnectionString, x.Message);
                _TraceSource.TraceData(TraceEventType.Error,
                    0,
                    auditmessage);
                throw;
            }
        }

        /// <summary>
        /// This is the same instance that SchemaApplier traces through.
        /// </summary>
        private static TraceSource _TraceSource = Daltemex.Moxie.LogServer.Database.Management.Diagnostics.SharedTraceSources.DatabaseManagementTraceSource;

    }
}
