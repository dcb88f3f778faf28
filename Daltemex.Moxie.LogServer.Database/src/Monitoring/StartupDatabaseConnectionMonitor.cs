using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Daltemex.Common.Diagnostics;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.Configuration.SqlClient;
using Daltemex.Moxie.LogServer.Database.Properties;

namespace Daltemex.Moxie.LogServer.Database.Monitoring
{
    /// <summary>
    ///     Startup database monitoring service
    /// </summary>
    public class StartupDatabaseConnectionMonitor : IDatabaseConnectionMonitor, IDisposable
    {
        private const string SourceNameForEventWriter = "Daltemex Moxie Log Server";
        private static readonly TimeSpan DatabaseConnectionRetryDelay = TimeSpan.FromMinutes(2);
        private readonly ILogServerDatabaseConfiguration _StagingDatabaseConfig;
        private readonly ILogServerDatabaseConfiguration _StatusDatabaseConfig;
        private readonly IEventLogWriter _EventLogWriter;
        private readonly ManualResetEventSlim _ManualResetEvent = new ManualResetEventSlim();
        private CancellationTokenSource _CancellationTokenSource;
        private readonly object _ProcessQueueLockObject;
        private Task _ProcessingTask;
        private bool _StatusDatabaseDiscovered;
        private bool _Stage1DatabaseDiscovered;

        private TraceSource _TraceSource =
            new TraceSource("Daltemex Moxie Log Server Startup Database Connection Monitor");

        private StartupDatabaseConnectionMonitor()
        {
        }

        #region Constructor

        /// <summary>
        ///     Initializes a new instance of <see cref="StartupDatabaseConnectionMonitor" />.
        /// </summary>
        /// <param name="stagingDbConfig">The staging database configuration.</param>
        /// <param name="statusDatabaseConfig">The status database configuration.</param>
        /// <param name="eventLogWriter">The event log writer.</param>
        public StartupDatabaseConnectionMonitor(
            ILogServerDatabaseConfiguration stagingDbConfig,
            ILogServerDatabaseConfiguration statusDatabaseConfig,
            IEventLogWriter eventLogWriter)
        {
            if (stagingDbConfig == null)
            {
                throw new ArgumentNullException(nameof(stagingDbConfig));
            }

            if (statusDatabaseConfig == null)
            {
                throw new ArgumentNullException(nameof(statusDatabaseConfig));
            }

            if (eventLogWriter == null)
            {
                throw new ArgumentNullException(nameof(eventLogWriter));
            }

            _StagingDatabaseConfig = stagingDbConfig;
            _StatusDatabaseConfig = statusDatabaseConfig;
            _EventLogWriter = eventLogWriter;
            _ProcessQueueLockObject = new object();


            _CancellationTokenSource = new CancellationTokenSource();
        }

        #endregion

        #region Events

        /// <summary>
        ///     Occurs when the database connection monitoring has an error.
        /// </summary>
        public event EventHandler Faulted;

        /// <summary>
        ///     Occurs when the last attempt to write log entries to Content Logging succeeded or failed.
        /// </summary>
        public event EventHandler LastWriteSucceededChanged;

        #endregion

        #region Properties

        /// <summary>
        ///     Gets a value indicating if the last attempt to write log entries to Content Logging succeeded or failed.
        /// </summary>
        /// <returns><code>true</code> if successfull; otherwise, <code>false</code>.</returns>
        public bool LastWriteSucceeded => _LastWriteSucceeded;

        /// <summary>
        ///     Gets if the service has been started.
        /// </summary>
        public bool IsStarted => _IsStarted;

        #endregion

        #region Public methods

        /// <summary>
        ///     Starts the service.
        /// </summary>
        public void StartService()
        {
            StartServiceInternal();
        }

        /// <summary>
        ///     Stops the service.
        /// </summary>
        public void StopService()
        {
            StopServiceInternal();
        }

        #endregion

        #region Internal methods

        /// <summary>
        ///     Sets up the processing task.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        private void SetupProcessorTask(
            CancellationToken cancellationToken)
        {
            // A cheap check outside the lock; the check inside the lock settles the race when two
            // callers start at once.
            if (_IsStarted)
            {
                return;
            }

            lock (_ProcessQueueLockObject)
            {
                if (!_IsStarted)
                {
                    // The task is created unstarted so the fault continuation can be attached
                    // before it runs; LongRunning gives it its own thread because it may block for
                    // many minutes.
                    _ProcessingTask =

                        new Task(
                            () =>
                            {
                                ProcessingLoop(cancellationToken);
                            },
                            cancellationToken,
                            TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning);
                    // NotOnRanToCompletion makes this run only for a faulted or cancelled task; a
                    // cancelled task has no Exception, so OnProcessingTaskException raises Faulted
                    // only for real faults.
                    _ProcessingTask.ContinueWith(
                        t => { OnProcessingTaskException(t); },
                        TaskContinuationOptions.NotOnRanToCompletion);
                    _ProcessingTask.Start();
                    // Set only after Start succeeds, so a throw while building the task leaves the
                    // service restartable.
                    _IsStarted = true;
                }
            }
        }

        /// <summary>
        ///     Processes queue exceptions.
        /// </summary>
        /// <param name="t">The task that raised the exception.</param>
        private void OnProcessingTaskException(Task t)
        {
            if (t != null)
            {
                if (t.Exception != null)
                {
                    var fe = t.Exception.Flatten();
                    _TraceSource.TraceEvent(TraceEventType.Error, 0, $"StartUpDatabaseConnectionMonitor  error {fe.Message} {fe.StackTrace}");
                    OnFaulted();
                }
            }
        }

        /// <summary>
        ///     Starts the service (and directly calls our startup logic).
        /// </summary>
        private void StartServiceInternal()
        {
            _TraceSource.TraceEvent(TraceEventType.Information, 0, "StartServiceInternal was called");

            try
            {
                SetupProcessorTask(_CancellationTokenSource.Token);
                // This blocks the caller until both databases are found or the loop ends, so
                // StartService does not return while the databases are missing.
                _ProcessingTask.Wait();
            }
            catch (Exception e)
            {
                // Out-of-memory is rethrown here and in the other catch blocks; every other
                // exception is only traced.
                if (e is OutOfMemoryException)
                {
                    throw;
                }

                _TraceSource.TraceEvent(TraceEventType.Error, 0, $"StartServiceInternal {e.Message} {e.StackTrace}");

            }
        }

        /// <summary>
        ///     Stop the service (and directly calls our stop logic).
        /// </summary>
        private void StopServiceInternal()
        {
            _TraceSource.TraceEvent(TraceEventType.Information, 0, "StopServiceInternal was called");
            try
            {
                // Cancel processing
                _CancellationTokenSource.Cancel();
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException)
                {
                    throw;
                }

                _TraceSource.TraceEvent(TraceEventType.Error, 0, $"StopServiceInternal error {e.Message} {e.StackTrace}");
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        ///     The main processing loop.  Inside of the loop it will sleep for 2 minutes.  Only the first time through the loop will
        ///     it continue below the if statement (immediately performing a check).  Continuing would attempt to connect to each
        ///     database, and we don't want to just try once.  We want to then attempt a check every 2 mins after the first time.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        private void ProcessingLoop(CancellationToken cancellationToken)
        {
            // The loop runs under the same lock SetupProcessorTask takes, so a second start cannot
            // run setup while a check is running.
            lock (_ProcessQueueLockObject)
            {
                var cancel = false;

                // The counter starts equal to the full delay in seconds (120 for two minutes) so
                // the first pass connects at once instead of waiting.
                var counter = DatabaseConnectionRetryDelay.TotalSeconds;

                while (!cancel && !cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        // the first time round the counter will trigger an immediate run of the logic
                        if (counter == DatabaseConnectionRetryDelay.TotalSeconds)
                        {
                            // Try and connect
                            if (AttemptConnectionToDatabases())
                            {
                                // Raised only once both databases are found; the loop then ends
                                // and no later check is made.
                                _LastWriteSucceeded = true;
                                OnLastWriteSucceededChanged();
                                break;
                            }

                            counter = 0;
                        }

                        // The event is never set, so this only acts as a one-second sleep that
                        // wakes early when the token is cancelled; cancellation throws
                        // OperationCanceledException, which the catch below turns into leaving the
                        // loop.
                        _ManualResetEvent.Wait(new TimeSpan(0, 0, 1), cancellationToken);
                        counter++;
                    }
                    catch (Exception e)
                    {
                        if (e is OutOfMemoryException)
                        {
                            throw;
                        }

                        // Any other exception stops the loop for good rather than retrying.
                        _TraceSource.TraceEvent(TraceEventType.Error, 0, $"{e.Message} {e.StackTrace}");
                        cancel = true;
                    }
                }
            }
        }

        /// <summary>
        ///     Check staging and status dbs separately and let user know about encountees of either dbs
        ///     Each database gets an event log added, just like the old log server, just before it would start processing.
        /// </summary>
        /// <returns>True if both dbs have been discovered</returns>
        private bool AttemptConnectionToDatabases()
        {
            var result = false;
            
            try
            {
                // ********** CHECK STAGING DB ***************
                var stagingFound = ConnectToDb(_StagingDatabaseConfig);
                // The previous result is passed in before the field is overwritten, so the "found"
                // entry is written only on the change from missing to found.
                EnsureEventLogUpdates(_StagingDatabaseConfig.DatabaseName, stagingFound, _Stage1DatabaseDiscovered);
                _Stage1DatabaseDiscovered = stagingFound;

                // ********** CHECK STATUS DB ***************
                var statusFound = ConnectToDb(_StatusDatabaseConfig);
                // The status database is checked even when staging was not found, so each attempt
                // logs the state of both.
                EnsureEventLogUpdates(_StatusDatabaseConfig.DatabaseName, statusFound, _StatusDatabaseDiscovered);
                _StatusDatabaseDiscovered = statusFound;

                result = stagingFound && statusFound;
                
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException)
                {
                    throw;
                }

                result = false;
                _TraceSource.TraceEvent(TraceEventType.Error, 0, $"StartUpDatabaseConnectionMonitor exception {e.Message} {e.StackTrace}");
            }

            return result;
        }

        /// <summary>
        ///     Ensure we are only adding log updates for succesfully found databases
        /// </summary>
        /// <param name="databaseName">The database name to connect to</param>
        /// <param name="lastCheck">Was the latest check of the dbs succesful</param>
        /// <param name="previousCheck">Was the previous check of the dbs succesful</param>
        private void EnsureEventLogUpdates(
            string databaseName, bool lastCheck, bool previousCheck)
        {
            _TraceSource.TraceEvent(
                TraceEventType.Information, 0, $"StartUpDatabaseConnectionMonitor database name: {databaseName} " +
                                               $"current db check: found={lastCheck}. " +
                                               $"Previous db check found={previousCheck} ");
            
            // A found entry is written once per change to found, while a not-found entry is
            // written on every failed check, every two minutes.
            if (lastCheck && !previousCheck)
            {
                var message = string.Format(
                    CultureInfo.InvariantCulture,
                    Resources.StartUpDatabaseMonitor_FoundDatabase,
                    databaseName);
                _EventLogWriter.Write(
                    SourceNameForEventWriter,
                    message,
                    EventLogEntryType.Information, EventLogArea.LogServerDatabaseFound);
            }

            if (!lastCheck)
            {
                var message = string.Format(
                    CultureInfo.InvariantCulture,
                    Resources.StartUpDatabaseMonitor_NotFoundDatabase,
                    databaseName);
                _EventLogWriter.Write(
                    SourceNameForEventWriter,
                    message,
                    EventLogEntryType.Error, EventLogArea.LogServerDatabaseNotFound);
            }
        }

        #endregion

        #region Event trigger methods

        private void OnFaulted()
        {
            var handler = Faulted;
            handler?.Invoke(this, new EventArgs());
        }
        
        private void OnLastWriteSucceededChanged()
        {
            var handler = LastWriteSucceededChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
        

        #endregion

        #region IDisposable Support

        private bool _LastWriteSucceeded;
        private bool _IsStarted;

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                _CancellationTokenSource?.Dispose();
                _ManualResetEvent?.Dispose();
                if (_ProcessingTask != null)
                {
                    // A task may only be disposed once it has finished, so a task still running is
                    // left alone.
                    if (_ProcessingTask.IsFaulted || _ProcessingTask.IsCanceled || _ProcessingTask.IsCompleted)
                    {
                        _ProcessingTask.Dispose();
                    }
                }
            }
        }

        /// <summary>
        ///     Performs application-defined tasks associated with freeing, releasing,
        ///     or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Checks that the database exists
        /// </summary>
        /// <param name="databaseName"> The database name</param>
        /// <param name="connectionString">The connection string</param>
        /// <returns>True if a connection to the database could be opened, false otherwise</returns>
        private bool DatabaseExistsInternal(string databaseName, string connectionString)
        {
            var result = false;
            SqlConnection connection = null;
            try
            {
                // The configured database name is forced onto the catalog-free connection string,
                // so opening succeeds only if that database can be reached.
                var connectionToUse =
                    new SqlClientConnectionStringFactory().EnsureDatabaseNameOnConnectionString(databaseName, connectionString);

                connection = new SqlConnection(connectionToUse);

                connection.Open();
                result = true;
                // Set to null after a clean close so the finally block closes only a connection
                // left open by an exception.
                connection.Close();
                connection = null;
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException)
                {
                    throw;
                }

                _TraceSource.TraceData(TraceEventType.Error, 0, new object[] {e.Message, e.StackTrace});
                result = false;
            }
            finally
            {
                connection?.Close();
            }

            return result;
        }

        // Builds a connection string without a catalog; the database name is forced onto it when connecting.
        private bool ConnectToDb(ILogServerDatabaseConfiguration dbConfig)
        {
            // The string carries no catalog; DatabaseExistsInternal adds the database name before
            // connecting.
            var connectionString =
                new SqlClientConnectionStringFactory().GetAConnectionStringNoCatalog(dbConfig);
        
            return DatabaseExistsInternal(dbConfig.DatabaseName, connectionString);
        }


        #endregion
    }
}
