/*
 * Stores and reads status rows for content logs, corrupt container files and requested logs in a
 * SQL Server database. Each call opens a new SqlConnection from a connection string that is built
 * from the configuration validated in the constructor. Every public data method throws
 * InvalidOperationException until StartService sets the started flag. Batch writes are sent as
 * table-valued parameters inside one transaction. When SQL Server reports deadlock error 1205, the
 * private On... worker rolls back and calls itself again with the attempt number raised, up to
 * _DeadlockRetries attempts. A one-shot timer started by the constructor purges the status archive
 * every cycle and re-arms itself until StopService tears it down.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Timers;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.Configuration.SqlClient;
using Daltemex.Moxie.ContentLogging.Configuration.Validation;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Daltemex.Moxie.LogServer.Status.Properties;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Daltemex.Moxie.LogServer.Status.Database.SqlClient
{
    /// <summary>
    /// Content logging repository that inserts and removes log file statuses to and from a SQL Server database.
    /// </summary>
    [SuppressMessage( "Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable" )]
    public partial class LogServerStatusRepository : ILogServerStatusRepository
    {
        /// <summary>
        /// SqlException.Number that SQL Server raises when it picks this session as the deadlock
        /// victim. Only this number starts the retry paths; every other SqlException is rethrown
        /// after the rollback.
        /// </summary>
        private const int SQLSERVER_DEADLOCK_NUMBER = 1205;
        /// <summary>
        /// Validated in the constructor before it is stored. It is read on every
        /// GetConnectionString call and never replaced, since the field is readonly.
        /// </summary>
        private readonly ILogServerDatabaseConfiguration _Configuration;
        /// <summary>
        /// Age in days passed to every timer-driven purge. It is read once from app settings in the
        /// constructor, so a changed setting only affects a new instance.
        /// </summary>
        private readonly int _daysOld;
        /// <summary>
        /// Gate for all public data methods: each one checks it first and throws
        /// InvalidOperationException while it is false. Only StartService and StopService change
        /// it, and they do so under _StartStopLock.
        /// </summary>
        private bool _IsStarted;
        /// <summary>
        /// One-shot timer that drives the periodic archive purge. StopService sets it to null.
        /// </summary>
        private Timer _PurgeCheckTimer;

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="configuration">Configuration for Content Logging server status database.</param>
        /// <exception cref="System.ArgumentNullException">configuration is <c>null</c>.</exception>
        public LogServerStatusRepository( ILogServerDatabaseConfiguration configuration )
        {
            // These fields are set before the argument check, so they hold values even when a null
            // or invalid configuration throws below. With _DeadlockRetries at 5, a worker executes
            // at most five times: deadlocks on attempts 1 to 4 each lead to a retry, and a
            // deadlock on attempt 5 is rethrown.
            _DeadlockRetries = 5;
            _StartStopLock = new Object();
            _OperationLock = new Object();
            _ConnectionStringFactory = new SqlClientConnectionStringFactory();
            // Four separate trace sources let listeners route four kinds of events independently
            // by source name: general events, missing files, corrupt logs and corrupt containers.
            _TraceSource = new System.Diagnostics.TraceSource( "Daltemex Moxie Log Server Status Repository" );
            _TraceSourceFileNotFound = new System.Diagnostics.TraceSource( "Daltemex Moxie Log Server Status File Not Found" );
            _TraceSourceLogFileCorrupt = new System.Diagnostics.TraceSource( "Daltemex Moxie Log Server Status Repository Log File Corrupt" );
            _TraceSourceContainerFileCorrupt = new System.Diagnostics.TraceSource( "Daltemex Moxie Log Server Status Repository Container File Corrupt" );
            // Starting with no recorded success makes the first CanConnect call open a real
            // connection.
            _LastSuccessfulConnection = null;

            // Null is rejected before validation, so the validator never receives null.
            if ( configuration == null ) throw new ArgumentNullException( "configuration" );

            // Validation collects every error message. On failure the messages are joined with
            // CRLF under a fixed heading and thrown as ArgumentException, so an invalid
            // configuration never reaches _Configuration.
            ILogServerStatusDatabaseConfigurationValidator validator = new LogServerStatusDatabaseConfigurationValidator();
            string[] validationErrors = null;
            if ( !validator.IsValid( configuration, out validationErrors ) )
            {
                // Invariant culture makes the message text identical on every machine.
                string message = String.Format( CultureInfo.InvariantCulture, "Logging Server status database configuration is invalid.\r\n{0}", String.Join( "\r\n", validationErrors ) );
                throw new ArgumentException( message, "configuration" );
            }

            _Configuration = configuration;

            // Traced only after validation has passed, so this event marks an instance that can
            // build connection strings.
            _TraceSource.TraceEvent( System.Diagnostics.TraceEventType.Information, 0, "Log Server Status Repository created" );

            // The default archive purge date.
            _daysOld = GetStatusPurgeDaysConfiguration();

            // Create and setup the timer.

            // For now, set the time to 30 seconds.
            var interval = 30000; // 30 seconds.
            // The interval is 30000 ms. Because AutoReset is false, the timer fires once per
            // Start, and the Elapsed handler calls Start again after its purge finishes. Purges
            // therefore never overlap: if a purge takes 10 seconds, the next one begins about 40
            // seconds after the previous one began.
            _PurgeCheckTimer = new Timer( interval );
            _PurgeCheckTimer.AutoReset = false; // We must manually control when the timer is triggered again.
            _PurgeCheckTimer.Elapsed += _PurgeCheckTimer_Elapsed; // Register the event handler.
            // The timer runs from construction onward, independently of StartService. With no
            // SynchronizingObject set, System.Timers.Timer raises Elapsed on a thread-pool thread.
            _PurgeCheckTimer.Start(); // Start timing.
        }

        /// <summary>
        /// Event handler of the PurgeCheckTimer.
        /// </summary>
        /// <param name="sender">System object.</param>
        /// <param name="e">Event arguments.</param>
        private void _PurgeCheckTimer_Elapsed( Object sender, ElapsedEventArgs e )
        {
            // Uses the day count captured at construction. Any exception from the purge is caught
            // here, formatted into the StatusArchievPurgeFailed resource text and sent to the
            // monitor, so it never escapes onto the timer thread.
            try
            {
                PurgeContentLogStatusArchive( _daysOld );                
            }
            catch ( Exception ex )
            {
                    // The resource string is a format string; only ex.Message is inserted into it,
                    // not the exception type or stack trace.
                    string message = String.Format( CultureInfo.InvariantCulture, Resources.StatusArchievPurgeFailed, ex.Message );
                    LogServerPerformanceCounter.SendMessageToMonitor( 0, message );
            }

            // Re-arms the timer after every run, successful or not. Because AutoReset is false,
            // skipping this line would stop all later purges.
            _PurgeCheckTimer.Start();
        }

        /// <summary>
        /// Method to retrieve the audit archive purge time from the log service configuration file.
        /// </summary>
        /// <returns>Integer value of OlderThanDays config value.</returns>
        private int GetStatusPurgeDaysConfiguration()
        {
            // Reads in two steps: the opened exe configuration is used only to check that the key
            // exists, and the value itself comes from ConfigurationManager.AppSettings. Any text
            // that parses as an int is returned as is, including zero or a negative number. A
            // missing key, text that does not parse, or any exception gives the default. Example:
            // "14" returns 14; "2w" returns 3.
            try
            {
                System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration( ConfigurationUserLevel.None );
                if ( configuration != null )
                {
                    KeyValueConfigurationCollection settings = configuration.AppSettings.Settings;
                    if ( settings != null && settings.AllKeys.Contains( "PurgeContentLogStatusArchiveRecordsAfterDays" ) )
                    {
                        string configString = ConfigurationManager.AppSettings["PurgeContentLogStatusArchiveRecordsAfterDays"];
                        int olderThanDays;
                        if ( int.TryParse( configString, out olderThanDays ) )
                        {
                            return olderThanDays;
                        }
                    }
                }
            }
            catch
            {
            }
            // Default age in days when the setting is absent, does not parse, or cannot be read.
            return 3;
        }

        /// <summary>
        /// Asks the factory for a fresh connection string with the catalog on every call instead of
        /// caching it, so every method connects to the same target configured in _Configuration.
        /// </summary>
        private string GetConnectionString()
        {
            return _ConnectionStringFactory.GetAConnectionStringWithCatalog( _Configuration );
        }

        /// <summary>
        /// Whether the repository can connect to the database.
        /// </summary>
        /// <returns><c>True</c> if it can connect.  <c>False</c> if it cannot.</returns>
        public Boolean CanConnect()
        {
            // Opens a connection and closes it at once through the using block, subject to the
            // check on the last recorded success. A successful open stores the current UTC time.
            // This check works without StartService and does not touch the performance counters.
            try {
                if ( !_LastSuccessfulConnection.HasValue || _LastSuccessfulConnection.Value < DateTime.UtcNow.AddSeconds( 5 ) ) {
                    using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                        connection.Open();
                    }

                    _LastSuccessfulConnection = DateTime.UtcNow;
                }
                return true;
            }
            catch ( OutOfMemoryException ) {
                // OutOfMemoryException is rethrown untouched rather than turned into a false
                // result.
                throw;
            }
            catch {
                // Any other failure counts as "cannot connect", including a malformed connection
                // string rejected by the SqlConnection constructor. The stored time is cleared so
                // the next call tries again.
                _LastSuccessfulConnection = null;
                return false;
            }
        }

        private void OnConnectionSuccessful() {
            // Called right after each successful Open in the data methods; adds one to the
            // connect-succeeded counter.
            LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseConnectSucceeded, 1 );
        }

        private void OnConnectionFailed() {
            // Clears the recorded success so CanConnect does not rely on it, and adds one to the
            // connect-failed counter. Callers rethrow afterwards, except DeleteComputer, which
            // returns false instead.
            _LastSuccessfulConnection = null;
            LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseConnectFailed, 1 );
        }

        /// <summary>
        /// Validates the arguments, traces corrupt logs, and then hands off to the retrying worker
        /// with attempt 1. containerId, forest and domain may be null; each null is sent as a DB
        /// null.
        /// </summary>
        [SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
        public void AddContentLogStatus( Guid logId, Guid? containerId, String logFilePath, ContentLogStatus status, String forest, String domain, String computerName )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            // logFilePath must be non-null and contain at least one non-whitespace character.
            if ( logFilePath == null )
                throw new ArgumentNullException( "logFilePath" );
            if ( String.IsNullOrWhiteSpace( logFilePath ) )
                throw new ArgumentException( "Empty or whitespace", "logFilePath" );
            if ( computerName == null )
                throw new ArgumentNullException( "computerName" );
            if ( String.IsNullOrWhiteSpace( "computerName" ) )
                throw new ArgumentException( "Empty or whitespace", "computerName" );

            // The corrupt trace is written before the insert, so it appears even when the insert
            // later fails. Retries do not repeat it, because they re-enter the worker and not this
            // method.
            if ( status == ContentLogStatus.LogFileCorrupt ) {
                _TraceSourceLogFileCorrupt.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Log '{0}' Container '{1}' corrupt.", logId, containerId );
            }

            OnAddContentLogStatus( logId, containerId, logFilePath, status, forest, domain, computerName, 1 );
        }


        /// <summary>
        /// Inserts one status through p_AddContentLogStatus, using its own connection and
        /// transaction. attempt counts executions starting at 1. On attempts 1 to 4 a deadlock adds
        /// one to the deadlock and retry counters and recurses; on attempt 5 it adds to the failure
        /// counter and rethrows. The outer connection stays open while a nested attempt runs, so a
        /// full retry chain holds up to five connections at once.
        /// </summary>
        private void OnAddContentLogStatus( Guid logId, Guid? containerId, String logFilePath, ContentLogStatus status, String forest, String domain, String computerName, Int32 attempt )
        {
            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                // A failed Open is counted and rethrown unchanged. No transaction exists yet, so
                // there is nothing to roll back.
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }

                using ( SqlCommand command = connection.CreateCommand() ) {
                    // The transaction must be assigned to the command before it executes:
                    // SqlCommand refuses to run on a connection that has a pending local
                    // transaction unless its Transaction property is set.
                    using ( SqlTransaction transaction = connection.BeginTransaction() ) {
                        command.Transaction = transaction;
                        command.CommandText = "p_AddContentLogStatus";
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.Add( new SqlParameter( "@logId", logId ) );
                        // A null containerId is sent as a typed UniqueIdentifier parameter holding
                        // DBNull, so the parameter still carries its SQL type.
                        if ( !containerId.HasValue )
                            command.Parameters.Add( new SqlParameter( "@containerId", SqlDbType.UniqueIdentifier ) { Value = DBNull.Value } );
                        else command.Parameters.Add( new SqlParameter( "@containerId", containerId ) );
                        command.Parameters.Add( new SqlParameter( "@logFilePath", logFilePath ) );
                        // The status is sent as the integer that GetHashCode returns for the enum
                        // value. AddContentLogStatuses compares ContentLogStatusType.Status
                        // against this same numeric form.
                        command.Parameters.Add( new SqlParameter( "@status", status.GetHashCode() ) );
                        if ( forest == null )
                            command.Parameters.Add( new SqlParameter( "@forest", DBNull.Value ) );
                        else command.Parameters.Add( new SqlParameter( "@forest", forest ) );
                        if ( domain == null )
                            command.Parameters.Add( new SqlParameter( "@domain", DBNull.Value ) );
                        else command.Parameters.Add( new SqlParameter( "@domain", domain ) );
                        command.Parameters.Add( new SqlParameter( "@computerName", computerName ) );
                        // @id is declared as a bigint output parameter of the procedure.
                        command.Parameters.Add( new SqlParameter( "@id", SqlDbType.BigInt ) );
                        command.Parameters[ "@id" ].Direction = ParameterDirection.Output;

                        // Commit runs only after the procedure has returned without error. A
                        // failure in either step falls into the handlers below.
                        try {
                            command.ExecuteNonQuery();
                            transaction.Commit();
                        }
                        catch ( OutOfMemoryException ) {
                            // OutOfMemoryException skips the rollback and reaches the caller as it
                            // was raised.
                            throw;
                        }
                        catch ( SqlException ex ) {
                            // Rolls back first, then decides whether to retry. An exception
                            // rethrown from this handler is not caught by the general catch below,
                            // because sibling catch clauses never handle each other's exceptions,
                            // so the rollback runs once per attempt.
                            transaction.Rollback();

                            if ( ex.Number == SQLSERVER_DEADLOCK_NUMBER ) {
                                _TraceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "SQL Server deadlock on AddContentLogStatus on attempt {0}", attempt );
                                LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlock, 1 );
                                if ( attempt >= _DeadlockRetries ) {
                                    LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlockFailure, 1 );
                                    throw;
                                }

                                LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlockRetry, 1 );
                                // The retry runs while this attempt's connection, command and
                                // transaction are still in scope. They are disposed when the
                                // nested call returns or throws.
                                OnAddContentLogStatus( logId, containerId, logFilePath, status, forest, domain, computerName, attempt + 1 );
                            }
                            else {
                                throw;
                            }
                        }
                        catch {
                            // Any other exception is rolled back and rethrown with no retry.
                            transaction.Rollback();
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Batch insert of status records that share one forest, domain and computer name. A null
        /// array throws. An empty array returns at once, before the computerName checks, so an
        /// empty batch with a null computerName is accepted without error.
        /// </summary>
        public void AddContentLogStatuses( ContentLogStatusType[] contentLogRecords, String forest, String domain, String computerName )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            if ( contentLogRecords == null )
                throw new ArgumentNullException( "contentLogRecords" );
            if ( contentLogRecords.Length == 0 )
                return;
            if ( computerName == null )
                throw new ArgumentNullException( "computerName" );
            if ( String.IsNullOrWhiteSpace( "computerName" ) )
                throw new ArgumentException( "Empty or whitespace", "computerName" );

            // Every record with the corrupt status is traced before any database work. The
            // record's Status is already numeric, so it is compared with the GetHashCode form of
            // the enum value.
            foreach ( ContentLogStatusType log in contentLogRecords ) {
                if ( log.Status == ContentLogStatus.LogFileCorrupt.GetHashCode() ) {
                    _TraceSourceLogFileCorrupt.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Log '{0}' Container '{1}' corrupt.", log.LogId, log.ContainerId );
                }
            }

            // One transaction covers the whole batch; the worker retries it as a unit on deadlock.
            OnAddContentLogStatuses( contentLogRecords, forest, domain, computerName, 1 );
        }


        /// <summary>
        /// Builds a table-valued parameter and sends it to p_AddContentLogStatuses inside one
        /// transaction, so either every row is added or none is. SQL Server matches table-valued
        /// parameter columns by position, so the column order LogId, ContainerId, LogFilePath,
        /// Status must stay aligned with the database table type. On a deadlock the nested call
        /// rebuilds the whole table from contentLogRecords.
        /// </summary>
        private void OnAddContentLogStatuses( ContentLogStatusType[] contentLogRecords, String forest, String domain, String computerName, Int32 attempt )
        {
            using ( DataTable table = new DataTable( "contentLogStatuses" ) ) {
                // The invariant locale keeps the DataTable's culture-sensitive string handling
                // independent of the server's current culture.
                table.Locale = System.Globalization.CultureInfo.InvariantCulture;
                table.Columns.Add( "LogId", typeof( Guid ) );
                table.Columns.Add( "ContainerId", typeof( Guid ) );
                table.Columns.Add( "LogFilePath", typeof( string ) );
                table.Columns.Add( "Status", typeof( Int32 ) );

                foreach ( ContentLogStatusType content in contentLogRecords ) {
                    DataRow row = table.NewRow();
                    row[ "LogId" ] = content.LogId;
                    // DataColumn allows DBNull by default, so a missing container id is stored as
                    // DBNull rather than as an empty Guid.
                    if ( !content.ContainerId.HasValue ) {
                        row[ "ContainerId" ] = DBNull.Value;
                    }
                    else {
                        row[ "ContainerId" ] = content.ContainerId.Value;
                    }
                    row[ "LogFilePath" ] = content.LogFilePath;
                    // Copies the numeric status the record already carries, with no conversion.
                    row[ "Status" ] = content.Status;
                    table.Rows.Add( row );
                }
                // The table is complete before the connection opens, so building a large batch
                // does not hold a connection.
                using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                    try {
                        connection.Open();
                        OnConnectionSuccessful();
                    }
                    catch {
                        OnConnectionFailed();
                        throw;
                    }
                    using ( SqlCommand command = connection.CreateCommand() ) {
                        using ( SqlTransaction transaction = connection.BeginTransaction() ) {
                            command.Transaction = transaction;
                            command.CommandText = "p_AddContentLogStatuses";
                            command.CommandType = CommandType.StoredProcedure;
                            // Setting SqlDbType to Structured makes SqlClient send the DataTable
                            // as a table-valued parameter rather than as a scalar value.
                            SqlParameter parameter = command.Parameters.AddWithValue( "@contentLogStatuses", table );
                            parameter.SqlDbType = SqlDbType.Structured;
                            if ( forest == null )
                                command.Parameters.Add( new SqlParameter( "@forest", DBNull.Value ) );
                            else command.Parameters.Add( new SqlParameter( "@forest", forest ) );
                            if ( domain == null )
                                command.Parameters.Add( new SqlParameter( "@domain", DBNull.Value ) );
                            else command.Parameters.Add( new SqlParameter( "@domain", domain ) );
                            command.Parameters.Add( new SqlParameter( "@computerName", computerName ) );

                            try {
                                command.ExecuteNonQuery();
                                transaction.Commit();
                            }
                            catch ( OutOfMemoryException ) {
                                throw;
                            }
                            catch ( SqlException ex ) {
                                transaction.Rollback();

                                if ( ex.Number == SQLSERVER_DEADLOCK_NUMBER ) {
                                    _TraceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "SQL Server deadlock on AddContentLogStatuses on attempt {0}", attempt );
                                    LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlock, 1 );
                                    if ( attempt >= _DeadlockRetries ) {
                                        LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlockFailure, 1 );
                                        throw;
                                    }

                                    LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlockRetry, 1 );

                                    // The retry rebuilds its own DataTable in the nested call.
                                    // This call's table is disposed only when the recursion
                                    // unwinds.
                                    OnAddContentLogStatuses( contentLogRecords, forest, domain, computerName, attempt + 1 );
                                }
                                else {
                                    throw;
                                }
                            }
                            catch {
                                transaction.Rollback();
                                throw;
                            }
                        }
                    }
                }
            }
        }

        public Boolean ContentLogStatusExists( Guid logId )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }
                using ( SqlCommand command = connection.CreateCommand() ) {
                    const String commandText = "SELECT COUNT(*) AS NumberOfRecords WHERE EXISTS(SELECT [Id] FROM [ContentLogStatus] WHERE [LogId] = @lodId)";
                    command.CommandText = commandText;
                    command.CommandType = CommandType.Text;
                    command.Parameters.Add( new SqlParameter( "@lodId", logId ) );

                    Object result = command.ExecuteScalar();

                    // A null scalar, which ExecuteScalar returns when there is no result row,
                    // counts as not found. Otherwise the count is converted through Int64, so an
                    // int or a bigint result both work.
                    if ( result == null )
                        return false;

                    return Convert.ToInt64( result, CultureInfo.InvariantCulture ) > 0;
                }
            }
        }

        /// <summary>
        /// Changes one log's status through p_UpdateContentLogStatus with no transaction and no
        /// deadlock retry, so any SqlException, a deadlock included, reaches the caller.
        /// </summary>
        public void UpdateContentLogStatus( Guid logId, ContentLogStatus status )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            // The corrupt trace is written before the update runs and remains even if the update
            // fails.
            if ( status == ContentLogStatus.LogFileCorrupt ) {
                _TraceSourceLogFileCorrupt.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Log '{0}' corrupt.", logId );
            }

            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }
                using ( SqlCommand command = connection.CreateCommand() ) {
                    command.CommandText = "p_UpdateContentLogStatus";
                    command.CommandType = CommandType.StoredProcedure;
                    // Stored procedure parameters are matched by name, so adding @status before
                    // @logId has no effect on the call.
                    command.Parameters.Add( new SqlParameter( "@status", status.GetHashCode() ) );
                    command.Parameters.Add( new SqlParameter( "@logId", logId ) );
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Sets the same status on every listed log in one transaction. A null array throws; an
        /// empty one returns without tracing or touching the database.
        /// </summary>
        public void UpdateContentLogStatuses( Guid[] logIds, ContentLogStatus status )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            if ( logIds == null )
                throw new ArgumentNullException( "logIds" );
            if ( logIds.Length == 0 )
                return;
            // Writes one trace line per id when the new status is corrupt, before the update is
            // attempted.
            if ( status == ContentLogStatus.LogFileCorrupt ) {
                foreach ( Guid logId in logIds ) {
                    _TraceSourceLogFileCorrupt.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Log '{0}' corrupt.", logId );
                }
            }

            OnUpdateContentLogStatuses( logIds, status, 1 );
        }


        /// <summary>
        /// The table-valued parameter has two columns, LogId then Status, in the order the database
        /// type expects, and every row repeats the same status. Deadlocks follow the bounded retry
        /// used by the other batch workers: each attempt gets a fresh table, connection and
        /// transaction.
        /// </summary>
        private void OnUpdateContentLogStatuses( Guid[] logIds, ContentLogStatus status, Int32 attempt )
        {
            using ( DataTable table = new DataTable( "contentLogStatuses" ) ) {
                table.Locale = System.Globalization.CultureInfo.InvariantCulture;
                table.Columns.Add( "LogId", typeof( Guid ) );
                table.Columns.Add( "Status", typeof( Int32 ) );

                foreach ( Guid logId in logIds ) {
                    DataRow row = table.NewRow();
                    row[ "LogId" ] = logId;
                    // The enum is cast to Int32 to match the typed column. Duplicate ids in logIds
                    // produce duplicate rows, which the procedure receives as given.
                    row[ "Status" ] = (Int32)status;
                    table.Rows.Add( row );
                }

                // Rows are built before the connection opens, so the connection is held only for
                // the procedure call.
                using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                    try {
                        connection.Open();
                        OnConnectionSuccessful();
                    }
                    catch {
                        OnConnectionFailed();
                        throw;
                    }
                    using ( SqlCommand command = connection.CreateCommand() ) {
                        using ( SqlTransaction transaction = connection.BeginTransaction() ) {
                            command.Transaction = transaction;
                            command.CommandText = "p_UpdateContentLogStatuses";
                            command.CommandType = CommandType.StoredProcedure;
                            SqlParameter parameter = command.Parameters.AddWithValue( "@contentLogStatuses", table );
                            parameter.SqlDbType = SqlDbType.Structured;

                            try {
                                command.ExecuteNonQuery();
                                transaction.Commit();
                            }
                            catch ( OutOfMemoryException ) {
                                throw;
                            }
                            catch ( SqlException ex ) {
                                transaction.Rollback();

                                if ( ex.Number == SQLSERVER_DEADLOCK_NUMBER ) {
                                    _TraceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "SQL Server deadlock on UpdateContentLogStatuses on attempt {0}", attempt );
                                    LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlock, 1 );
                                    if ( attempt >= _DeadlockRetries ) {
                                        LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlockFailure, 1 );
                                        throw;
                                    }

                                    LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlockRetry, 1 );

                                    OnUpdateContentLogStatuses( logIds, status, attempt + 1 );
                                }
                                else {
                                    throw;
                                }
                            }
                            catch {
                                transaction.Rollback();
                                throw;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes one log status through p_DeleteContentLogStatus, with no transaction or retry.
        /// The method returns nothing, so a caller cannot tell whether a row existed.
        /// </summary>
        public void DeleteContentLogStatus( Guid logId )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }
                using ( SqlCommand command = connection.CreateCommand() ) {
                    command.CommandText = "p_DeleteContentLogStatus";
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add( new SqlParameter( "@logId", logId ) );
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deletes many log statuses in one transaction, sending a single-column table of LogId
        /// values. A null array throws; an empty one returns without opening a connection.
        /// </summary>
        public void DeleteContentLogStatuses( Guid[] logIds )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            if ( logIds == null )
                throw new ArgumentNullException( "logIds" );
            if ( logIds.Length == 0 )
                return;

            OnDeleteContentLogStatuses( logIds, 1 );
        }


        private void OnDeleteContentLogStatuses( Guid[] logIds, Int32 attempt )
        {
            using ( DataTable table = new DataTable( "contentLogStatuses" ) ) {
                table.Locale = System.Globalization.CultureInfo.InvariantCulture;
                table.Columns.Add( "LogId", typeof( Guid ) );

                foreach ( Guid logId in logIds ) {
                    DataRow row = table.NewRow();
                    row[ "LogId" ] = logId;
                    table.Rows.Add( row );
                }

                using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                    try {
                        connection.Open();
                        OnConnectionSuccessful();
                    }
                    catch {
                        OnConnectionFailed();
                        throw;
                    }
                    using ( SqlCommand command = connection.CreateCommand() ) {
                        using ( SqlTransaction transaction = connection.BeginTransaction() ) {
                            command.Transaction = transaction;
                            command.CommandText = "p_DeleteContentLogStatuses";
                            command.CommandType = CommandType.StoredProcedure;
                            SqlParameter parameter = command.Parameters.AddWithValue( "@contentLogStatuses", table );
                            parameter.SqlDbType = SqlDbType.Structured;

                            try {
                                // The procedure and the commit share one try block, so a failure
                                // in either one rolls back the whole batch.
                                command.ExecuteNonQuery();
                                transaction.Commit();
                            }
                            catch ( OutOfMemoryException ) {
                                throw;
                            }
                            catch ( SqlException ex ) {
                                transaction.Rollback();

                                if ( ex.Number == SQLSERVER_DEADLOCK_NUMBER ) {
                                    _TraceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "SQL Server deadlock on DeleteContentLogStatuses on attempt {0}", attempt );
                                    LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlock, 1 );
                                    if ( attempt >= _DeadlockRetries ) {
                                        LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlockFailure, 1 );
                                        throw;
                                    }

                                    LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlockRetry, 1 );
                                    OnDeleteContentLogStatuses( logIds, attempt + 1 );
                                }
                                else {
                                    throw;
                                }
                            }
                            catch {
                                transaction.Rollback();
                                throw;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns up to maximumCount status records for one computer, identified by forest, domain
        /// and name, through p_GetContentLogStatusForComputer. computerName must not be blank and
        /// maximumCount must be positive; a null forest or domain is sent as DB null. The filled
        /// table is turned into records by ContentLogStatusRecordFactory before the table is
        /// disposed.
        /// </summary>
        public IContentLogStatusRecord[] GetContentLogStatusesForComputer( String forest, String domain, String computerName, Int32 maximumCount )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            if ( computerName == null )
                throw new ArgumentNullException( "computerName" );
            if ( String.IsNullOrWhiteSpace( computerName ) )
                throw new ArgumentException( "Empty or whitespace", "computerName" );
            // Zero or negative counts are rejected before any connection opens. Int32.MaxValue is
            // accepted, and RemoveAnyContainerComputerIds passes it.
            if ( maximumCount <= 0 )
                throw new ArgumentOutOfRangeException( "maximumCount", "Must be greater than zero." );

            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }

                using ( SqlCommand command = connection.CreateCommand() ) {
                    command.CommandText = "p_GetContentLogStatusForComputer";
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add( new SqlParameter( "@computerName", computerName ) );
                    command.Parameters.Add( new SqlParameter( "@maximumRecordCount", maximumCount ) );
                    if ( forest == null )
                        command.Parameters.Add( new SqlParameter( "@forest", DBNull.Value ) );
                    else command.Parameters.Add( new SqlParameter( "@forest", forest ) );
                    if ( domain == null )
                        command.Parameters.Add( new SqlParameter( "@domain", DBNull.Value ) );
                    else command.Parameters.Add( new SqlParameter( "@domain", domain ) );

                    // The adapter executes the command when Fill is called. Because the connection
                    // is already open, Fill uses it and leaves it open afterwards.
                    using ( SqlDataAdapter adapter = new SqlDataAdapter( command ) ) {
                        using ( DataTable table = new DataTable() ) {
                            table.Locale = System.Globalization.CultureInfo.InvariantCulture;
                            adapter.Fill( table );
                            ContentLogStatusRecordFactory factory = new ContentLogStatusRecordFactory();
                            // The records are produced while the table is still alive; the return
                            // then leaves each using block in turn, disposing table, adapter,
                            // command and connection.
                            return factory.GetRecords( table );
                        } // using table
                    } // using adapter
                } // using command
            }
        }

        /// <summary>
        /// Reads the first count rows with the given status, in ascending Id order, using a text
        /// query against the ContentLogStatus table. count must be positive, and LogFileNotFound is
        /// refused with ArgumentException. Example: with rows of the requested status at Ids 4, 7
        /// and 9 and count 2, Ids 4 and 7 are returned.
        /// </summary>
        public IContentLogStatusRecord[] GetContentLogStatuses( Int32 count, ContentLogStatus status )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            if ( count <= 0 ) throw new ArgumentOutOfRangeException( "count", "Count cannot be zero or less." );
            if ( status == ContentLogStatus.LogFileNotFound ) throw new ArgumentException( "Cannot be 'LogFileNotFound'.", "status" );

            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }

                using ( SqlCommand command = connection.CreateCommand() ) {
                    // TOP takes the limit as a parameter, so it is never concatenated into the SQL
                    // text. ORDER BY [Id] makes the rows returned deterministic: the lowest Ids
                    // come first.
                    const String commandText = "SELECT TOP(@top)  [Id],[ClientLoggingAgentComputerId],[LogId],[ContainerId],[LogFilePath],[Status],[AddedDateTimeUtc],[UpdatedDateTimeUtc] FROM [ContentLogStatus] WHERE [Status] = @status ORDER BY [Id]";
                    command.CommandType = CommandType.Text;
                    command.CommandText = commandText;
                    command.Parameters.Add( new SqlParameter( "@top", count ) );
                    command.Parameters.Add( new SqlParameter( "@status", status.GetHashCode() ) );

                    using ( SqlDataAdapter adapter = new SqlDataAdapter( command ) ) {
                        using ( DataTable table = new DataTable() ) {
                            table.Locale = System.Globalization.CultureInfo.InvariantCulture;
                            adapter.Fill( table );
                            ContentLogStatusRecordFactory factory = new ContentLogStatusRecordFactory();
                            return factory.GetRecords( table );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The same read as the two-argument overload, but limited to Ids at or above minimumId, so
        /// the bound is inclusive. To page, a caller passes the last Id it received plus one;
        /// passing the last Id itself returns that row again. Example: Ids 4, 7, 9 and 12, count 2,
        /// minimumId 8 returns 9 and 12.
        /// </summary>
        public IContentLogStatusRecord[] GetContentLogStatuses( Int32 count, ContentLogStatus status, Int64 minimumId )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            if ( count <= 0 ) throw new ArgumentOutOfRangeException( "count", "Count cannot be zero or less." );
            if ( status == ContentLogStatus.LogFileNotFound ) throw new ArgumentException( "Cannot be 'LogFileNotFound'.", "status" );

            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }

                using ( SqlCommand command = connection.CreateCommand() ) {
                    const String commandText = "SELECT TOP(@top)  [Id],[ClientLoggingAgentComputerId],[LogId],[ContainerId],[LogFilePath],[Status],[AddedDateTimeUtc],[UpdatedDateTimeUtc] FROM [ContentLogStatus] WHERE [Status] = @status AND [Id] >= @minimumId ORDER BY [Id]";
                    command.CommandType = CommandType.Text;
                    command.CommandText = commandText;
                    command.Parameters.Add( new SqlParameter( "@top", count ) );
                    command.Parameters.Add( new SqlParameter( "@status", status.GetHashCode() ) );
                    // minimumId is sent as a 64-bit value, matching the Int64 range of the Id
                    // values.
                    command.Parameters.Add( new SqlParameter( "@minimumId", minimumId ) );

                    using ( SqlDataAdapter adapter = new SqlDataAdapter( command ) ) {
                        using ( DataTable table = new DataTable() ) {
                            table.Locale = System.Globalization.CultureInfo.InvariantCulture;
                            adapter.Fill( table );
                            ContentLogStatusRecordFactory factory = new ContentLogStatusRecordFactory();
                            return factory.GetRecords( table );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs p_ResetContentLogStatusSentToClient for one log and reports whether any row
        /// changed. ExecuteNonQuery returns -1 when the procedure switches row counts off, which
        /// this method reports as false, so the result depends on the procedure reporting its
        /// counts.
        /// </summary>
        public Boolean ResetContentLogStatusSentToClient( Guid logId )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }
                using ( SqlCommand command = connection.CreateCommand() ) {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "p_ResetContentLogStatusSentToClient";
                    command.Parameters.Add( new SqlParameter( "@logId", logId ) );
                    Int32 recordsAffected = command.ExecuteNonQuery();
                    return recordsAffected > 0;
                }
            }
        }

        /// <summary>
        /// Runs the procedure with no arguments and returns ExecuteNonQuery's row count unchanged.
        /// The count is -1 if the procedure switches row counts off.
        /// </summary>
        public Int32 ResetSentContentLogStatusWrittenToPermanentStorage()
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }
                using ( SqlCommand command = connection.CreateCommand() ) {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "p_ResetSentContentLogStatusWrittenToPermanentStorage";
                    Int32 recordsAffected = command.ExecuteNonQuery();
                    return recordsAffected;
                }
            }
        }

        /// <summary>
        /// Deletes through p_DeleteSentContentLogStatusWrittenToPermanentStorage in a single call,
        /// with no transaction or deadlock retry, and returns the reported row count.
        /// </summary>
        public Int32 DeleteSentContentLogStatusWrittenToPermanentStorage()
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }
                using ( SqlCommand command = connection.CreateCommand() ) {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "p_DeleteSentContentLogStatusWrittenToPermanentStorage";
                    Int32 recordsAffected = command.ExecuteNonQuery();
                    return recordsAffected;
                }
            }
        }

        /// <summary>
        /// Takes no arguments; the procedure chooses the rows it resets. The returned count is
        /// whatever ExecuteNonQuery reports for it.
        /// </summary>
        public Int32 ResetSentContentLogStatusLogFileCorrupt()
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }
                using ( SqlCommand command = connection.CreateCommand() ) {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "p_ResetSentContentLogStatusLogFileCorrupt";
                    Int32 recordsAffected = command.ExecuteNonQuery();
                    return recordsAffected;
                }
            }
        }

        /// <summary>
        /// Deletes through p_DeleteSentContentLogStatusLogFileCorrupt, with no retry, so a deadlock
        /// here reaches the caller as a SqlException.
        /// </summary>
        public Int32 DeleteSentContentLogStatusLogFileCorrupt()
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }
                using ( SqlCommand command = connection.CreateCommand() ) {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "p_DeleteSentContentLogStatusLogFileCorrupt";
                    Int32 recordsAffected = command.ExecuteNonQuery();
                    return recordsAffected;
                }
            }
        }



        /// <summary>
        /// Records one corrupt container file for a computer. containerFilePath must not be blank
        /// and computerName must not be null. The corrupt trace is always written before the
        /// insert, which then goes through the retrying worker with attempt 1.
        /// </summary>
        public void AddCorruptContainerStatus( Guid containerId, String containerFilePath, String forest, String domain, String computerName )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            if ( containerFilePath == null )
                throw new ArgumentNullException( "containerFilePath" );
            if ( String.IsNullOrWhiteSpace( containerFilePath ) )
                throw new ArgumentException( "Empty or whitespace", "containerFilePath" );
            if ( computerName == null )
                throw new ArgumentNullException( "computerName" );
            if ( String.IsNullOrWhiteSpace( "computerName" ) )
                throw new ArgumentException( "Empty or whitespace", "computerName" );

            _TraceSourceContainerFileCorrupt.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Container '{0}' File '{1}' corrupt.", containerId, containerFilePath );

            OnAddCorruptContainerStatus( containerId, containerFilePath, forest, domain, computerName, 1 );
        }


        private void OnAddCorruptContainerStatus( Guid containerId, String containerFilePath, String forest, String domain, String computerName, Int32 attempt )
        {
            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }
                using ( SqlCommand command = connection.CreateCommand() ) {
                    using ( SqlTransaction transaction = connection.BeginTransaction() ) {
                        command.Transaction = transaction;
                        command.CommandText = "p_AddContainerStatus";
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.Add( new SqlParameter( "@containerId", containerId ) );
                        command.Parameters.Add( new SqlParameter( "@containerFilePath", containerFilePath ) );
                        // The status is not a parameter of the public method. Every row added here
                        // carries ContainerFileCorrupt in its GetHashCode numeric form.
                        command.Parameters.Add( new SqlParameter( "@status", ContentLogStatus.ContainerFileCorrupt.GetHashCode() ) );
                        if ( forest == null )
                            command.Parameters.Add( new SqlParameter( "@forest", DBNull.Value ) );
                        else command.Parameters.Add( new SqlParameter( "@forest", forest ) );
                        if ( domain == null )
                            command.Parameters.Add( new SqlParameter( "@domain", DBNull.Value ) );
                        else command.Parameters.Add( new SqlParameter( "@domain", domain ) );
                        command.Parameters.Add( new SqlParameter( "@computerName", computerName ) );
                        command.Parameters.Add( new SqlParameter( "@id", SqlDbType.BigInt ) );
                        command.Parameters[ "@id" ].Direction = ParameterDirection.Output;

                        try {
                            command.ExecuteNonQuery();
                            transaction.Commit();
                        }
                        catch ( OutOfMemoryException ) {
                            throw;
                        }
                        catch ( SqlException ex ) {
                            transaction.Rollback();

                            if ( ex.Number == SQLSERVER_DEADLOCK_NUMBER ) {
                                _TraceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "SQL Server deadlock on AddCorruptContainerStatus on attempt {0}", attempt );
                                LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlock, 1 );
                                if ( attempt >= _DeadlockRetries ) {
                                    LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlockFailure, 1 );
                                    throw;
                                }

                                LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlockRetry, 1 );

                                OnAddCorruptContainerStatus( containerId, containerFilePath, forest, domain, computerName, attempt + 1 );
                            }
                            else {
                                throw;
                            }
                        }
                        catch {
                            transaction.Rollback();
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes one container status through p_DeleteContainerStatus, with no transaction or
        /// retry. The whole call, including opening the connection, runs under _OperationLock, so
        /// concurrent calls to this method on one instance run one after another.
        /// </summary>
        public void DeleteContainerStatus( Guid containerId )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            lock ( _OperationLock ) {
                using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                    try {
                        connection.Open();
                        OnConnectionSuccessful();
                    }
                    catch {
                        OnConnectionFailed();
                        throw;
                    }

                    using ( SqlCommand command = connection.CreateCommand() ) {
                        String commandText = "p_DeleteContainerStatus";
                        command.CommandText = commandText;
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.Add( new SqlParameter( "@containerId", containerId ) );
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Batch delete of container statuses. A null array throws; an empty one returns without
        /// opening a connection.
        /// </summary>
        public void DeleteContainerStatuses( Guid[] containerIds )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            if ( containerIds == null )
                throw new ArgumentNullException( "containerIds" );
            if ( containerIds.Length == 0 )
                return;

            OnDeleteContainerStatuses( containerIds, 1 );
        }


        private void OnDeleteContainerStatuses( Guid[] containerIds, Int32 attempt )
        {
            using ( DataTable table = new DataTable( "containerStatuses" ) ) {
                table.Locale = System.Globalization.CultureInfo.InvariantCulture;
                table.Columns.Add( "ContainerId", typeof( Guid ) );

                foreach ( Guid containerId in containerIds ) {
                    DataRow row = table.NewRow();
                    row[ "ContainerId" ] = containerId;
                    table.Rows.Add( row );
                }

                using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                    try {
                        connection.Open();
                        OnConnectionSuccessful();
                    }
                    catch {
                        OnConnectionFailed();
                        throw;
                    }
                    using ( SqlCommand command = connection.CreateCommand() ) {
                        using ( SqlTransaction transaction = connection.BeginTransaction() ) {
                            command.Transaction = transaction;
                            command.CommandText = "p_DeleteContainerStatuses";
                            command.CommandType = CommandType.StoredProcedure;
                            SqlParameter parameter = command.Parameters.AddWithValue( "@containerStatuses", table );
                            parameter.SqlDbType = SqlDbType.Structured;

                            try {
                                command.ExecuteNonQuery();
                                transaction.Commit();
                            }
                            catch ( OutOfMemoryException ) {
                                throw;
                            }
                            catch ( SqlException ex ) {
                                transaction.Rollback();

                                if ( ex.Number == SQLSERVER_DEADLOCK_NUMBER ) {
                                    _TraceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "SQL Server deadlock on DeleteContainerStatuses on attempt {0}", attempt );
                                    LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlock, 1 );
                                    if ( attempt >= _DeadlockRetries ) {
                                        LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlockFailure, 1 );
                                        throw;
                                    }

                                    LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlockRetry, 1 );
                                    OnDeleteContainerStatuses( containerIds, attempt + 1 );
                                }
                                else {
                                    throw;
                                }
                            }
                            catch {
                                transaction.Rollback();
                                throw;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same lookup pattern as GetContentLogStatusesForComputer, but builds
        /// ContainerStatusRecord objects row by row instead of using a factory. Each column is cast
        /// directly, so a DB null in Id, ClientLoggingAgentComputerId, ContainerId,
        /// ContainerFilePath or either date column throws InvalidCastException, which reaches the
        /// caller.
        /// </summary>
        public IContainerStatusRecord[] GetContainerStatusesForComputer( String forest, String domain, String computerName, Int32 maximumCount )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            if ( computerName == null )
                throw new ArgumentNullException( "computerName" );
            if ( String.IsNullOrWhiteSpace( computerName ) )
                throw new ArgumentException( "Empty or whitespace", "computerName" );
            if ( maximumCount <= 0 )
                throw new ArgumentOutOfRangeException( "maximumCount", "Must be greater than zero." );

            // Records are collected here while the rows are read, and the list becomes an array
            // only after every using block has closed.
            List<IContainerStatusRecord> list = new List<IContainerStatusRecord>();
            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }

                using ( SqlCommand command = connection.CreateCommand() ) {
                    command.CommandText = "p_GetContainerStatusForComputer";
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add( new SqlParameter( "@computerName", computerName ) );
                    command.Parameters.Add( new SqlParameter( "@maximumRecordCount", maximumCount ) );
                    if ( forest == null )
                        command.Parameters.Add( new SqlParameter( "@forest", DBNull.Value ) );
                    else command.Parameters.Add( new SqlParameter( "@forest", forest ) );
                    if ( domain == null )
                        command.Parameters.Add( new SqlParameter( "@domain", DBNull.Value ) );
                    else command.Parameters.Add( new SqlParameter( "@domain", domain ) );

                    using ( SqlDataAdapter adapter = new SqlDataAdapter( command ) ) {
                        using ( DataTable table = new DataTable() ) {
                            table.Locale = System.Globalization.CultureInfo.InvariantCulture;
                            adapter.Fill( table );
                            for ( Int32 index = 0; index < table.Rows.Count; index++ ) {
                                DataRow row = table.Rows[ index ];
                                ContentLogStatus status = ContentLogStatus.LogFileNotFound;
                                // The status is parsed from the column's text. Enum.TryParse
                                // accepts digits as well as a member name, so a numeric column
                                // value maps straight to the enum.
                                Enum.TryParse( row[ "Status" ].ToString(), out status );
                                ContainerStatusRecord record = new ContainerStatusRecord {
                                    Id = (Int64)row[ "Id" ],
                                    ClientLoggingAgentComputerId = (Int64)row[ "ClientLoggingAgentComputerId" ],
                                    ContainerId = (Guid)row[ "ContainerId" ],
                                    ContainerFilePath = (String)row[ "ContainerFilePath" ],
                                    Status = status,
                                    AddedDateTimeUtc = (DateTime)row[ "AddedDateTimeUtc" ],
                                    UpdatedDateTimeUtc = (DateTime)row[ "UpdatedDateTimeUtc" ]
                                };
                                list.Add( record );
                            }
                        } // using table
                    } // using adapter
                } // using command
            }
            // An empty result gives an empty array, never null.
            return list.ToArray();
        }

        /// <summary>
        /// Resets sent container statuses through a single procedure call and returns the reported
        /// row count, which is -1 if the procedure switches row counts off.
        /// </summary>
        public Int32 ResetSentContainerStatus()
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }
                using ( SqlCommand command = connection.CreateCommand() ) {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "p_ResetSentContainerStatus";
                    Int32 recordsAffected = command.ExecuteNonQuery();
                    return recordsAffected;
                }
            }
        }

        /// <summary>
        /// Deletes sent container statuses with one procedure call and no transaction. The caller
        /// receives the row count as ExecuteNonQuery reports it.
        /// </summary>
        public Int32 DeleteSentContainerStatus()
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }
                using ( SqlCommand command = connection.CreateCommand() ) {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "p_DeleteSentContainerStatus";
                    Int32 recordsAffected = command.ExecuteNonQuery();
                    return recordsAffected;
                }
            }
        }



        /// <summary>
        /// Records a status for a requested log, keyed by logId and an optional containerId, with
        /// no file path. A null forest or domain becomes DB null. LogFileNotFound is accepted here,
        /// unlike in GetContentLogStatuses, and is traced at Information level to the
        /// file-not-found source before the insert.
        /// </summary>
        public void AddRequestedContentLogStatus( Guid logId, Guid? containerId, ContentLogStatus status, String forest, String domain, String computerName )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            if ( computerName == null )
                throw new ArgumentNullException( "computerName" );
            if ( String.IsNullOrWhiteSpace( "computerName" ) )
                throw new ArgumentException( "Empty or whitespace", "computerName" );

            if ( status == ContentLogStatus.LogFileNotFound ) {
                _TraceSourceFileNotFound.TraceEvent( System.Diagnostics.TraceEventType.Information, 0, "Log '{0}' Container '{1}' not found.", logId, containerId );
            }

            OnAddRequestedContentLogStatus( logId, containerId, status, forest, domain, computerName, 1 );
        }


        private void OnAddRequestedContentLogStatus( Guid logId, Guid? containerId, ContentLogStatus status, String forest, String domain, String computerName, Int32 attempt )
        {
            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }
                using ( SqlCommand command = connection.CreateCommand() ) {
                    using ( SqlTransaction transaction = connection.BeginTransaction() ) {
                        command.Transaction = transaction;
                        command.CommandText = "p_AddRequestedContentLogStatus";
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.Add( new SqlParameter( "@logId", logId ) );
                        if ( !containerId.HasValue )
                            command.Parameters.Add( new SqlParameter( "@containerId", SqlDbType.UniqueIdentifier ) { Value = DBNull.Value } );
                        else command.Parameters.Add( new SqlParameter( "@containerId", containerId ) );
                        command.Parameters.Add( new SqlParameter( "@status", status.GetHashCode() ) );
                        if ( forest == null )
                            command.Parameters.Add( new SqlParameter( "@forest", DBNull.Value ) );
                        else command.Parameters.Add( new SqlParameter( "@forest", forest ) );
                        if ( domain == null )
                            command.Parameters.Add( new SqlParameter( "@domain", DBNull.Value ) );
                        else command.Parameters.Add( new SqlParameter( "@domain", domain ) );
                        command.Parameters.Add( new SqlParameter( "@computerName", computerName ) );
                        command.Parameters.Add( new SqlParameter( "@id", SqlDbType.BigInt ) );
                        command.Parameters[ "@id" ].Direction = ParameterDirection.Output;

                        try {
                            command.ExecuteNonQuery();
                            transaction.Commit();
                        }
                        catch ( OutOfMemoryException ) {
                            throw;
                        }
                        catch ( SqlException ex ) {
                            transaction.Rollback();

                            if ( ex.Number == SQLSERVER_DEADLOCK_NUMBER ) {
                                _TraceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "SQL Server deadlock on AddRequestedContentLogStatus on attempt {0}", attempt );
                                LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlock, 1 );
                                if ( attempt >= _DeadlockRetries ) {
                                    LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlockFailure, 1 );
                                    throw;
                                }

                                LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlockRetry, 1 );
                                OnAddRequestedContentLogStatus( logId, containerId, status, forest, domain, computerName, attempt + 1 );
                            }
                            else {
                                throw;
                            }
                        }
                        catch {
                            transaction.Rollback();
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes one requested status by logId with a single procedure call and no transaction or
        /// retry.
        /// </summary>
        public void DeleteRequestedContentLogStatus( Guid logId )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }
                using ( SqlCommand command = connection.CreateCommand() ) {
                    command.CommandText = "p_DeleteRequestedContentLogStatus";
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add( new SqlParameter( "@logId", logId ) );
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Batch delete of requested statuses. A null array throws; an empty one returns without
        /// opening a connection.
        /// </summary>
        public void DeleteRequestedContentLogStatuses( Guid[] logIds )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            if ( logIds == null )
                throw new ArgumentNullException( "logIds" );
            if ( logIds.Length == 0 )
                return;

            OnDeleteRequestedContentLogStatuses( logIds, 1 );
        }


        /// <summary>
        /// Sends the ids as a one-column LogId table to p_DeleteRequestedContentLogStatuses in one
        /// transaction, retrying on deadlock up to _DeadlockRetries attempts.
        /// </summary>
        private void OnDeleteRequestedContentLogStatuses( Guid[] logIds, Int32 attempt )
        {
            using ( DataTable table = new DataTable( "contentLogStatuses" ) ) {
                table.Locale = System.Globalization.CultureInfo.InvariantCulture;
                table.Columns.Add( "LogId", typeof( Guid ) );

                foreach ( Guid logId in logIds ) {
                    DataRow row = table.NewRow();
                    row[ "LogId" ] = logId;
                    table.Rows.Add( row );
                }

                using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                    try {
                        connection.Open();
                        OnConnectionSuccessful();
                    }
                    catch {
                        OnConnectionFailed();
                        throw;
                    }
                    using ( SqlCommand command = connection.CreateCommand() ) {
                        using ( SqlTransaction transaction = connection.BeginTransaction() ) {
                            command.Transaction = transaction;
                            command.CommandText = "p_DeleteRequestedContentLogStatuses";
                            command.CommandType = CommandType.StoredProcedure;
                            SqlParameter parameter = command.Parameters.AddWithValue( "@contentLogStatuses", table );
                            parameter.SqlDbType = SqlDbType.Structured;

                            try {
                                command.ExecuteNonQuery();
                                transaction.Commit();
                            }
                            catch ( OutOfMemoryException ) {
                                throw;
                            }
                            catch ( SqlException ex ) {
                                transaction.Rollback();

                                if ( ex.Number == SQLSERVER_DEADLOCK_NUMBER ) {
                                    _TraceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "SQL Server deadlock on DeleteRequestedContentLogStatuses on attempt {0}", attempt );
                                    LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlock, 1 );
                                    if ( attempt >= _DeadlockRetries ) {
                                        LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlockFailure, 1 );
                                        throw;
                                    }

                                    LogServerPerformanceCounter.IncreasePerformanceCounter( PerfCounterName.SendStatusDatabaseDeadlockRetry, 1 );
                                    OnDeleteRequestedContentLogStatuses( logIds, attempt + 1 );
                                }
                                else {
                                    throw;
                                }
                            }
                            catch {
                                transaction.Rollback();
                                throw;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Per-computer read of requested statuses, capped by maximumCount and converted by
        /// RequestedContentLogStatusRecordFactory while the table is alive. The argument rules
        /// match the other per-computer reads: computerName must not be blank and the count must be
        /// positive.
        /// </summary>
        public IRequestedContentLogStatusRecord[] GetRequestedContentLogStatusesForComputer( String forest, String domain, String computerName, Int32 maximumCount )
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            if ( computerName == null )
                throw new ArgumentNullException( "computerName" );
            if ( String.IsNullOrWhiteSpace( computerName ) )
                throw new ArgumentException( "Empty or whitespace", "computerName" );
            if ( maximumCount <= 0 )
                throw new ArgumentOutOfRangeException( "maximumCount", "Must be greater than zero." );

            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }
                using ( SqlCommand command = connection.CreateCommand() ) {
                    command.CommandText = "p_GetRequestedContentLogStatusForComputer";
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add( new SqlParameter( "@computerName", computerName ) );
                    command.Parameters.Add( new SqlParameter( "@maximumRecordCount", maximumCount ) );
                    if ( forest == null )
                        command.Parameters.Add( new SqlParameter( "@forest", DBNull.Value ) );
                    else command.Parameters.Add( new SqlParameter( "@forest", forest ) );
                    if ( domain == null )
                        command.Parameters.Add( new SqlParameter( "@domain", DBNull.Value ) );
                    else command.Parameters.Add( new SqlParameter( "@domain", domain ) );

                    using ( SqlDataAdapter adapter = new SqlDataAdapter( command ) ) {
                        using ( DataTable table = new DataTable() ) {
                            table.Locale = System.Globalization.CultureInfo.InvariantCulture;
                            adapter.Fill( table );
                            RequestedContentLogStatusRecordFactory factory = new RequestedContentLogStatusRecordFactory();
                            return factory.GetRecords( table );
                        } // using table
                    } // using adapter
                } // using command
            }
        }

        /// <summary>
        /// Resets sent requested statuses with one procedure call and returns the reported row
        /// count unchanged.
        /// </summary>
        public Int32 ResetSentRequestedContentLogStatus()
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }
                using ( SqlCommand command = connection.CreateCommand() ) {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "p_ResetSentRequestedContentLogStatus";
                    Int32 recordsAffected = command.ExecuteNonQuery();
                    return recordsAffected;
                }
            }
        }

        /// <summary>
        /// Finds every agent computer whose Forest equals "Containers", ignoring case, deletes all
        /// of its content log statuses, and then deletes the computer rows. Any exception at any
        /// point is swallowed and reported as false. Work done before the failure stays done:
        /// statuses already deleted are not restored. True only means no exception was raised.
        /// </summary>
        [SuppressMessage( "Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "Daltemex.Moxie.LogServer.PerformanceCounters.LogServerPerformanceCounter.SendMessageToMonitor(System.Int32,System.String)" )]
        public Boolean RemoveAnyContainerComputerIds()
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );
            try {

                // GetComputers also checks the started flag and returns the computers ordered by
                // name.
                IClientLoggingAgentComputerRecord[] computers = GetComputers();
                List<IClientLoggingAgentComputerRecord> containerComputers = new List<IClientLoggingAgentComputerRecord>();

                foreach ( IClientLoggingAgentComputerRecord computer in computers ) {
                    if ( String.Equals( computer.Forest, "Containers", StringComparison.OrdinalIgnoreCase ) ) {
                        containerComputers.Add( computer );
                        String message = String.Format( CultureInfo.InvariantCulture, "Found a CLA Named Container {0}", computer.Id );
                        // Each matching computer is announced to the monitor with its Id before
                        // its statuses are read.
                        LogServerPerformanceCounter.SendMessageToMonitor( 0, message );

                        // Int32.MaxValue asks the procedure for every status row of this computer
                        // in one read.
                        IContentLogStatusRecord[] statuses = this.GetContentLogStatusesForComputer( computer.Forest, computer.Domain, computer.ComputerName, Int32.MaxValue );
                        if ( statuses.Count() > 0 ) {
                            List<Guid> ids = new List<Guid>();
                            foreach ( IContentLogStatusRecord status in statuses ) {
                                // Records without a LogId are skipped, and the rest go to one
                                // batch delete. If every record lacks a LogId, the empty array
                                // makes that delete return at once.
                                if ( status.LogId != null ) {
                                    ids.Add( status.LogId.Value );
                                }
                            }
                            this.DeleteContentLogStatuses( ids.ToArray() );
                        }
                    }

                }
                // Computers are removed in a second pass, only after the statuses of every
                // container computer have been deleted in the first pass.
                foreach ( IClientLoggingAgentComputerRecord computer in containerComputers ) {
                    if ( computer.Id != null ) {
                        this.DeleteComputer( computer.Id.Value );
                    }
                }

            } catch (Exception) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes one ClientLoggingAgentComputer row by Id with a text command and no transaction.
        /// A failed Open is counted and returns false instead of throwing, but errors from the
        /// command itself still throw.
        /// </summary>
        private Boolean DeleteComputer( long id )
        {
            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    return false;
                }

                String command = "DELETE FROM [dbo].[ClientLoggingAgentComputer] WHERE [Id] = @id";
                SqlCommand com = connection.CreateCommand();
                com.CommandText = command;
                com.Parameters.Add( new SqlParameter( "@id", id ) );
                object result = com.ExecuteScalar();

                // The result is true only when ExecuteScalar yields an Int32 above zero; null or
                // any other type gives false.
                if ( result == null ) {
                    return false;
                }
                // A boxed value unboxes only to its exact type, hence the type test before the
                // cast.
                if ( result is Int32 ) {
                    return (Int32)result > 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Deletes sent requested statuses through a single procedure call and returns the row
        /// count reported by ExecuteNonQuery.
        /// </summary>
        public Int32 DeleteSentRequestedContentLogStatus()
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ) {
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }
                using ( SqlCommand command = connection.CreateCommand() ) {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "p_DeleteSentRequestedContentLogStatus";
                    Int32 recordsAffected = command.ExecuteNonQuery();
                    return recordsAffected;
                }
            }
        }

        public ContentLogStatus GetContentLogStatusFromArchive(Guid logId)
        {
            if (!_IsStarted)
                throw new InvalidOperationException("Service is not started. Call StartService() before performing this operation.");

            using (SqlConnection connection = new SqlConnection(GetConnectionString()))
            {
                try
                {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch
                {
                    OnConnectionFailed();
                    throw;
                }
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "p_GetContentLogStatusFromArchive";
                    command.Parameters.Add(new SqlParameter("@logId", logId));

                    // The output parameter is typed Int, and its Value can only be read after
                    // ExecuteNonQuery has returned.
                    var status = new SqlParameter()
                    {
                        ParameterName = "@status",
                        SqlDbType = SqlDbType.Int,
                        Direction = ParameterDirection.Output
                    };
                    command.Parameters.Add(status);

                    command.ExecuteNonQuery();

                    // Log was not found in the archive
                    if (status.Value == DBNull.Value)
                        return ContentLogStatus.LogFileNotFound;

                    // Enum.Parse accepts the numeric text. A number that has no named member still
                    // parses into the enum without an error.
                    return (ContentLogStatus) Enum.Parse( typeof(ContentLogStatus), status.Value.ToString() );
                }
            }
        }

        /// <summary>
        /// Runs p_Purge10000ContentLogStatusArchive with an age in days. The timer calls it every
        /// cycle with _daysOld, and it can also be called directly. The command timeout is raised
        /// from SqlCommand's default of 30 seconds so a long purge is not cut off early.
        /// </summary>
        public void PurgeContentLogStatusArchive(Int32 olderThanDays)
        {
            if (!_IsStarted)
                throw new InvalidOperationException("Service is not started. Call StartService() before performing this operation.");

            using (SqlConnection connection = new SqlConnection(GetConnectionString()))
            {
                try
                {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch
                {
                    OnConnectionFailed();
                    throw;
                }
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandTimeout = 60; // 1 minute.
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "p_Purge10000ContentLogStatusArchive";
                    command.Parameters.Add(new SqlParameter("@olderThanDays", olderThanDays));
                    command.ExecuteNonQuery();
                }
            }
        }
        
        /// <summary>
        /// Reads every agent computer row, ordered by ComputerName, with a plain text query;
        /// CommandType stays at its Text default. An empty table gives an empty array.
        /// </summary>
        public IClientLoggingAgentComputerRecord[] GetComputers()
        {
            if ( !_IsStarted )
                throw new InvalidOperationException( "Service is not started. Call StartService() before performing this operation." );

            List<IClientLoggingAgentComputerRecord> computers = new List<IClientLoggingAgentComputerRecord>();
            using ( SqlConnection connection = new SqlConnection( GetConnectionString() ) ){
                try {
                    connection.Open();
                    OnConnectionSuccessful();
                }
                catch {
                    OnConnectionFailed();
                    throw;
                }

                using ( SqlCommand command = connection.CreateCommand() ) {
                    command.CommandText = "SELECT [Id], [Forest], [Domain], [ComputerName], [AddedDateTime] FROM [ClientLoggingAgentComputer] ORDER BY [ComputerName]";

                    using ( SqlDataAdapter adapter = new SqlDataAdapter( command ) ) {
                        using ( DataTable table = new DataTable() ) {
                            table.Locale = System.Globalization.CultureInfo.InvariantCulture;
                            adapter.Fill( table );
                            for ( Int32 index = 0; index < table.Rows.Count; index++ ) {
                                DataRow row = table.Rows[ index ];
                                // Take row entries into variables.
                                Int64 id = 0;
                                String forest = null;
                                String domain = null;
                                String computerName = null;
                                DateTime addedDateTime = new DateTime();

                                // Id must be bigint and non-null for this unboxing; any other
                                // stored type throws InvalidCastException.
                                id = (Int64)row[ "Id" ];
                                // Forest and Domain may be DB null, and they become null strings
                                // in the record. ComputerName and AddedDateTime below are cast
                                // directly and must be present.
                                if ( !row.IsNull( "Forest" ) ) {
                                    forest = (String)row[ "Forest" ];
                                }
                                if ( !row.IsNull( "Domain" ) ) {
                                    domain = (String)row[ "Domain" ];
                                }
                                computerName = (String)row[ "ComputerName" ];
                                addedDateTime = (DateTime)row[ "AddedDateTime" ];


                                // Create new computer record
                                IClientLoggingAgentComputerRecord computer = new ClientLoggingAgentComputerRecord( id, forest, domain, computerName, addedDateTime );
                                computers.Add( computer );
                            }
                        } // using table
                    } // using adapter
                } // using command
            }
            return computers.ToArray();
        }
        

        /// <summary>
        /// Double-checked start: the unlocked test fails fast, and the repeat inside _StartStopLock
        /// settles the case where two threads race, so exactly one of them succeeds and the other
        /// throws. Starting neither creates nor restarts the purge timer; only the constructor does
        /// that.
        /// </summary>
        public void StartService()
        {
            if ( _IsStarted ) {
                throw new InvalidOperationException( "Service is already started." );
            }

            lock ( _StartStopLock ) {
                if ( _IsStarted ) {
                    throw new InvalidOperationException( "Service is already started." );
                }

                _IsStarted = true;
            }
        }

        /// <summary>
        /// Mirrors StartService: a second stop throws. Besides clearing the flag, it stops the
        /// purge timer, unhooks the handler and drops the reference. A later StartService makes the
        /// data methods usable again, but no further timed purges run for this instance.
        /// </summary>
        public void StopService()
        {
            if ( !_IsStarted ) {
                throw new InvalidOperationException( "Service is already stopped." );
            }

            lock ( _StartStopLock ) {

                if ( !_IsStarted ) {
                    throw new InvalidOperationException( "Service is already stopped." );
                }
                _IsStarted = false;

                // After the first stop the reference is null, so a later start and stop pair skips
                // this block instead of touching a timer that no longer exists.
                if ( _PurgeCheckTimer != null  ) {
                    _PurgeCheckTimer.Stop();
                    // Deregister the event handler.
                    _PurgeCheckTimer.Elapsed -= _PurgeCheckTimer_Elapsed;
                    _PurgeCheckTimer = null;
                }

            }

        }
    }
}
