/*
 * Writes flattened content logs one at a time, each with its own connection, transaction and bulk
 * copy into the FlatLog table, so a failing log neither stops nor undoes the others.
 * OnTryWriteLogs walks the input by index and pairs each log with the flat log at the same
 * position. It calls TryWriteSingleLog and sorts the results into success and failure lists, with
 * error text that names each failing index. Connection events and counters fire once per log,
 * because each attempt opens its own connection.
 */
namespace Daltemex.Moxie.LogServer.Database.SqlClient
{
    using Daltemex.Moxie.ContentLogging;
    using Daltemex.Moxie.ContentLogging.Configuration;
    using Daltemex.Moxie.LogServer.Flattening;
    using Daltemex.Moxie.LogServer.Flattening.Data;
    using Daltemex.Moxie.LogServer.PerformanceCounters;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;

    public class SerialSqlClientFlatContentLoggingService
        : SqlClientFlatContentLoggingService
    {
        #region Fields (1)(1)

        /// <summary>
        /// Per-instance lock that lets only one call to OnTryWriteLogs run at a time on the same
        /// service.
        /// </summary>
        private readonly object _WriteLockObject = new object();

        #endregion Fields

        #region Constructors (1)(1)

        public SerialSqlClientFlatContentLoggingService(
            ILogServerDatabaseConfiguration databaseConfiguration)
            : base(databaseConfiguration)
        { }

        #endregion Constructors

        #region Methods (3)(3)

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
                // Sticky flag: it starts false and becomes true if any single log fails to
                // connect, and it is never reset within the call.
                connectionFailed = false;

                List<IContentLog> successContentLogs = new List<IContentLog>();
                List<IContentLog> failContentLogs = new List<IContentLog>();
                List<string> allErrors = new List<string>();
                // flatContentLogs is read with the same index i, so it must line up with
                // contentLogs and be at least as long; a shorter array makes the indexer throw out
                // of this method. The remaining logs are still attempted after a connection
                // failure.
                for (int i = 0; i < contentLogs.Length; i++)
                {
                    IContentLog contentLog = contentLogs[i];
                    IFlatContentLog flatContentLog = flatContentLogs[i];

                    string[] singleErrors = null;
                    bool singleConnectionFailed = false;

                    //Process individual log
                    if (this.TryWriteSingleLog(
                        contentLog,
                        flatContentLog,
                        out singleConnectionFailed,
                        out singleErrors))
                    {
                        successContentLogs.Add(contentLog);
                    }
                    else
                    {
                        failContentLogs.Add(contentLog);

                        if (singleErrors != null)
                        {
                            // Each failed log adds a header naming its index, followed by its own
                            // errors. Example: with three logs where only index 1 fails with
                            // message X, successful holds logs 0 and 2, failed holds log 1, and
                            // errors holds the index '1' header followed by X.
                            allErrors.Add(string.Format(
                                CultureInfo.InvariantCulture,
                                "Failed to write content log at index '{0}'.",
                                i
                                ));

                            allErrors.AddRange(singleErrors);
                        }
                    }

                    // One failed connection marks the whole call, so the base class returns
                    // ConnectionFailed even if other logs were written.
                    if (singleConnectionFailed)
                        connectionFailed = true;
                }

                // Unlike the bulk writer, these outputs are never null; when there is nothing to
                // report they are empty arrays.
                successfulContentLogs = successContentLogs.ToArray();
                failedContentLogs = failContentLogs.ToArray();
                errors = allErrors.ToArray();
            }
        }

        #endregion Methods

        #region Methods (2)(2)

        // Private Methods (1)

        bool TryWriteSingleLog(
            IContentLog contentLog,
            IFlatContentLog flatContentLog,
            out bool connectionFailed,
            out string[] errors)
        {
            // A null entry fails only that log, with a message, and no connection is attempted.
            if (contentLog == null)
            {
                string message = string.Format(
                    CultureInfo.InvariantCulture,
                    "ContentLog cannot be null.");

                errors = new string[] { message };
                connectionFailed = false;

                return false;
            }

            if (flatContentLog == null)
            {
                string message = string.Format(
                    CultureInfo.InvariantCulture,
                    "FlatContentLog cannot be null.");

                errors = new string[] { message };
                connectionFailed = false;

                return false;
            }

            IFlatContentLogDataTableFactory dataTableFactory = new FlatContentLogDataTableFactory();
            DataTable dataTable = null;
            string[] dataTableErrors = null;
            // The single-log overload builds a one-log table; if the conversion fails, this log
            // fails without opening a connection.
            if (!dataTableFactory.TryGetDataTable(flatContentLog, out dataTable, out dataTableErrors))
            {
                errors = new string[] { "Failed to get data table from flat content logs." }.Concat(dataTableErrors).ToArray();
                connectionFailed = false;

                return false;
            }

            SqlTransaction transaction = null;
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(this.GetConnectionString());
                try
                {
                    connection.Open();
                    // Raised inside the inner try, so an exception thrown by a subscriber is
                    // counted and reported as a connection failure.
                    this.OnEstablishConnectionSucceeded();

                    //+++++++performance counters+++++++
                    LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.NumberOfSuccessfulConnectionsToMSSQLServer, 1);
                }
                catch (Exception ex)
                {
                    //+++++++performance counters+++++++
                    LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.NumberOfFailedConnectionsToMSSQLServer, 1);

                    this.OnEstablishConnectionFailed(ex);
                    // Connection failures report the exception's full ToString text, while other
                    // failures below report only its Message.
                    errors = new string[] { ex.ToString() };
                    connectionFailed = true;

                    return false;
                }

                transaction = connection.BeginTransaction();
                // The bulk copy is enlisted in this log's transaction, so the log's rows are
                // committed together or not at all.
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection, SqlBulkCopyOptions.Default, transaction))
                {
                    foreach (DataColumn column in dataTable.Columns)
                        bulkCopy.ColumnMappings.Add(column.ColumnName, column.ColumnName);

                    bulkCopy.DestinationTableName = "FlatLog";
                    bulkCopy.WriteToServer(dataTable);
                }
                transaction.Commit();

                errors = null;
                connectionFailed = false;

                return true;
            }
            catch (Exception ex)
            {
                if (transaction != null)
                {
                    try
                    {
                        // A failure of the rollback itself is ignored so that the original
                        // exception is the one reported.
                        transaction.Rollback();
                    }
                    catch (Exception)
                    {
                        // The transaction may already be gone; keep the original error.
                    }
                }

                // Out-of-memory propagates out of the whole batch loop; any other exception fails
                // only this log, with connectionFailed false.
                if (ex is OutOfMemoryException)
                    throw;

                errors = new string[] { ex.Message };
                connectionFailed = false;

                return false;
            }
            finally
            {
                // The transaction and connection are disposed on every path, including the early
                // connection-failure return.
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

        #endregion Methods
    }
}
