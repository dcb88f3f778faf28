/*
 * Writes a whole batch of flattened content logs to the FlatLog table with one bulk copy inside
 * one transaction, so the batch either commits completely or every log is reported as failed. The
 * base class flattens the logs and calls OnTryWriteLogs. This override turns the flat logs into
 * one DataTable, opens a fresh connection, streams the table with SqlBulkCopy and commits.
 * Connection outcomes go to the base class connection events and to performance counters, and the
 * time from opening to commit is added to a counter only when the commit succeeds.
 */
namespace Daltemex.Moxie.LogServer.Database.SqlClient
{
    using Daltemex.Moxie.ContentLogging;
    using Daltemex.Moxie.ContentLogging.Configuration;
    using Daltemex.Moxie.LogServer.Flattening;
    using Daltemex.Moxie.LogServer.Flattening.Data;
    using Daltemex.Moxie.LogServer.PerformanceCounters;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Linq;

    public class BulkSqlClientFlatContentLoggingService
        : SqlClientFlatContentLoggingService
    {
        #region Fields (1)(1)

        /// <summary>
        /// Per-instance lock, so concurrent calls on the same service write one batch at a time;
        /// separate instances do not block each other.
        /// </summary>
        private readonly object _WriteLockObject = new object();

        #endregion Fields

        #region Constructors (1)(1)

        public BulkSqlClientFlatContentLoggingService(
            ILogServerDatabaseConfiguration databaseConfiguration)
            : base(databaseConfiguration)
        { }

        #endregion Constructors

        #region Methods (1)(1)

        // Protected Methods (1)(1)

        protected override void OnTryWriteLogs(
            IContentLog[] contentLogs,
            IFlatContentLog[] flatContentLogs,
            out IContentLog[] successfulContentLogs,
            out IContentLog[] failedContentLogs,
            out bool connectionFailed,
            out string[] errors)
        {
            if (contentLogs == null) throw new ArgumentNullException("contentLogs");
            if (flatContentLogs == null) throw new ArgumentNullException("flatContentLogs");

            lock (_WriteLockObject)
            {
                connectionFailed = false;

                IFlatContentLogDataTableFactory dataTableFactory = new FlatContentLogDataTableFactory();
                DataTable dataTable = null;
                string[] dataTableErrors = null;
                // Every flat log becomes a row of a single table; if that conversion fails,
                // nothing touches the database and every input log is returned as failed.
                if (!dataTableFactory.TryGetDataTable(flatContentLogs, out dataTable, out dataTableErrors))
                {
                    successfulContentLogs = null;
                    failedContentLogs = contentLogs;
                    // The fixed header message comes first, followed by the factory's own
                    // messages.
                    errors = new string[] { "Failed to get data table from flat content logs." }.Concat(dataTableErrors).ToArray();
                    return;
                }

                SqlTransaction transaction = null;
                SqlConnection connection = null;

                try
                {
                    var stopwatch = new Stopwatch();
                    stopwatch.Start();

                    // A new connection is created for each batch and disposed in the finally block
                    // below.
                    connection = new SqlConnection(this.GetConnectionString());
                    try
                    {
                        connection.Open();
                        // This event is raised inside the inner try, so an exception thrown by a
                        // subscriber is handled the same way as a failed Open.
                        this.OnEstablishConnectionSucceeded();

                        //+++++++performance counters+++++++
                        LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.NumberOfSuccessfulConnectionsToMSSQLServer, 1);
                    }
                    catch (Exception ex)
                    {
                        connectionFailed = true;
                        this.OnEstablishConnectionFailed(ex);

                        //+++++++performance counters+++++++
                        LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.NumberOfFailedConnectionsToMSSQLServer, 1);
                        // connectionFailed stays true through the outer catch, which reports every
                        // log as failed with the exception message; the base class then returns
                        // ConnectionFailed.
                        throw;//if we have failed to open the connection; there is no need to continue
                    }

                    transaction = connection.BeginTransaction();
                    // Passing the transaction enlists the copy in it, so a failure partway through
                    // is rolled back and no partial batch is committed.
                    using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection, SqlBulkCopyOptions.Default, transaction))
                    {
                        // Each DataTable column maps to the destination column of the same name,
                        // so the table's column names must match the FlatLog columns.
                        foreach (DataColumn column in dataTable.Columns)
                            bulkCopy.ColumnMappings.Add(column.ColumnName, column.ColumnName);

                        bulkCopy.DestinationTableName = "FlatLog";
                        bulkCopy.WriteToServer(dataTable);
                    }
                    transaction.Commit();

                    stopwatch.Stop();

                    //+++++++performance counters+++++++
                    LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.TimeToBulkCopyInTicks, stopwatch.Elapsed.Ticks);

                    // Success is all-or-nothing: the same input array is returned as successful,
                    // with no failed logs and no errors.
                    successfulContentLogs = contentLogs;
                    failedContentLogs = null;
                    connectionFailed = false;
                    errors = null;
                }
                catch (Exception ex)
                {
                    if (transaction != null)
                    {
                        try
                        {
                            // A rollback is attempted only if a transaction was begun, and a
                            // failure of the rollback itself is ignored so that the original error
                            // is the one reported.
                            transaction.Rollback();
                        }
                        catch (Exception)
                        {
                            // The transaction may already be completed; the original error is reported below.
                        }
                    }

                    successfulContentLogs = null;
                    failedContentLogs = contentLogs;
                    errors = new string[] { ex.Message };

                    // Out-of-memory is rethrown after the outputs are set; every other exception
                    // becomes a failed batch instead of propagating.
                    if (ex is OutOfMemoryException)
                        throw;
                }
                finally
                {
                    // Disposal runs on every path, including the rethrow after a connection
                    // failure.
                    if (transaction != null)
                    {
                        transaction.Dispose();
                        transaction = null;
                    }

                    if (connection != null)
                    {
                        connection.Dispose();
                        connection = null;
                    }
                }
            }
        }

        #endregion Methods
    }
}
