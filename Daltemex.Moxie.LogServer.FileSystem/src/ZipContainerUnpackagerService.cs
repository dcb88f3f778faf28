using Daltemex.Common.Diagnostics;
using Daltemex.Common.Diagnostics.Exceptions;
using Daltemex.Common.IO.Watching;
using Daltemex.Moxie.ContentLogging.Packaging;
using Daltemex.Moxie.ContentLogging.Serialization;
using Daltemex.Moxie.ContentLogging.Status;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Daltemex.Moxie.LogServer.Status.Database;
using Daltemex.Moxie.LogServer.Status.Database.Monitoring;
using Daltemex.Moxie.LogServer.Status.Messages;
using Daltemex.Moxie.Serialization;
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using T = System.Threading.Tasks;
using Daltemex.Moxie.LogServer.Status.Reconciliation;
using ContentLogStatus = Daltemex.Moxie.ContentLogging.Status.ContentLogStatus;


namespace Daltemex.Moxie.LogServer.FileSystem
{
    /// <summary>
    /// Handles the task of updating the Log Server Status database with the most recent events by unpacking container.
    /// </summary>
    public class ZipContainerUnpackagerService : IStatusRepositoryConnectionMonitorable, IDisposable
    {
        /// <summary>
        /// Upper bound on containers fetched per pass; it may be replaced from app settings in
        /// TryGetContainerFilesConfiguration, and any integer that parses is accepted, including
        /// zero or negative values.
        /// </summary>
        private int _ContainerRequestBatchSize = 40;

        /// <summary>
        /// Occurs when the logging status repository connection has transitioned from a failed to a connect state and queued container are available for processing.
        /// </summary>
        public event EventHandler StatusRepositoryConnectionSucceeded;
        /// <summary>
        /// Occurs when the logging status repository connection has transitioned from a connected to a failed state and queued container are not being processed.
        /// </summary>
        public event EventHandler StatusRepositoryConnectionFailed;
        /// <summary>
        /// Occurs when the Service has encountered a critical failure and needs to be restarted.
        /// </summary>
        public event EventHandler Faulted;

        /// <summary>
        /// Raise the <see cref="StatusRepositoryConnectionSucceeded"/> event.
        /// </summary>
        private void OnStatusRepositoryConnectionSucceeded()
        {
            // Handlers are read and invoked on the background polling thread, not the thread that
            // called StartService.
            if (StatusRepositoryConnectionSucceeded != null)
                StatusRepositoryConnectionSucceeded(this, new EventArgs());
        }
        /// <summary>
        /// Raise the <see cref="StatusRepositoryConnectionFailed"/> event.
        /// </summary>
        private void OnStatusRepositoryConnectionFailed()
        {
            if (StatusRepositoryConnectionFailed != null)
                StatusRepositoryConnectionFailed(this, new EventArgs());
        }
        /// <summary>
        /// Raise the <see cref="Faulted"/> event.
        /// </summary>
        private void OnFaulted()
        {
            if (Faulted != null)
                Faulted(this, new EventArgs());
        }

        /// <summary>
        /// Indicates this service has encountered a critical failure and 
        /// any tasks being executed have been abandoned.  The service 
        /// must be restarted.
        /// </summary>
        public bool IsFaulted { get; private set; }

        /// <summary>
        /// Container monitoring service path.
        /// </summary>
        private readonly string _RootPath;
        /// <summary>
        /// Container unpackager service configuration.
        /// </summary>
        private readonly ZipContainerUnpackagerConfiguration _Configuration;
        /// <summary>
        /// Object used to synchronize access to the <see cref="StartService"/> and 
        /// <see cref="StopService"/> methods to ensure only one of those methods 
        /// is executed at a time.
        /// </summary>
        private readonly object _StartStopLock = new object();

        /// <summary>
        /// Serialization service.
        /// </summary>
        private readonly ISerializerService _SerializerService = new SerializerService(new ISerializer[] {
            new ContentLogSerializer(),
        });
        /// <summary>
        /// Data service for the status database.
        /// </summary>
        private readonly ILogServerStatusRepository _StatusRepository;
        /// <summary>
        /// <see cref="ILogServerContainerRepositoryService"/>.
        /// </summary>
        private readonly ILogServerContainerRepositoryService _ContainerRepositoryService;
        /// <summary>
        /// <see cref="IStorageSpaceWatcherService"/>.
        /// </summary>
        private readonly IStorageSpaceWatcherService _StorageSpaceWatcher;
        /// <summary>
        /// Exception string generator <see cref="ExceptionStringGenerator"/>.
        /// </summary>
        private readonly ExceptionStringGenerator _ExceptionStringGenerator = new ExceptionStringGenerator(new ExceptionStringGeneratorConfiguration() { InnerExceptions = true, StackTrace = false });
        /// <summary>
        /// The <see cref="IEventLogWriter>"/> instance used to write to the event log.
        /// </summary>
        private readonly IEventLogWriter _EventLogWriter = new EventLogWriter(true);
        /// <summary>
        /// <see cref="ZipContainerUnpackagerUtility" />.
        /// </summary>
        private readonly ZipContainerUnpackagerUtility _ZipContainerUnpackagerUtility;
        /// <summary>
        /// Task that checks for and processes containers.
        /// </summary>
        private T.Task _Task;
        /// <summary>
        /// The <see cref="CancellationTokenSource"/> used to signal any tasks
        /// to stop executing.
        /// </summary>
        private CancellationTokenSource _CancellationTokenSource;
        /// <summary>
        /// The <see cref="CancellationToken"/> used for passing to tasks to determine
        /// when to stop executing.
        /// </summary>
        private CancellationToken _CancellationToken;
        /// <summary>
        /// Indicates this object has been disposed.
        /// </summary>
        private bool _IsDisposed;

        /// <summary>
        /// Indicates the service has been started and is currently running.
        /// </summary>
        public bool IsStarted { get; private set; }

        /// <summary>
        /// Constructor for <see cref="ZipContainerUnpackagerService" />.
        /// </summary>
        public ZipContainerUnpackagerService(string rootPath, ILogServerContainerRepositoryService containerRepositoryService, ILogServerStatusRepository statusRepository, IStorageSpaceWatcherService storageSpaceWatcher) : this(rootPath, new ZipContainerUnpackagerConfiguration(), containerRepositoryService, statusRepository, storageSpaceWatcher)
        {

        }

        /// <summary>
        /// Constructor for <see cref="ZipContainerUnpackagerService" />.
        /// </summary>
        /// <param name="rootPath">
        /// Container root directory path where container files are placed and sorted before unpackaged and deleted.
        /// </param>
        /// <param name="configuration">
        /// <see cref="ZipContainerUnpackagerService"/> configuration.
        /// </param>
        /// <param name="containerRepositoryService">
        /// <see cref="ILogServerContainerRepositoryService"/> Object to read and update the persistent container
        /// information to.
        /// </param>
        /// <param name="statusRepository">
        /// <see cref="ILogServerStatusRepository"/> object to read and update the persistent content log information to.
        /// </param>
        /// <param name="storageSpaceWatcher"><see cref="IStorageSpaceWatcherService" />.</param>
        /// <exception cref="ArgumentNullException">
        /// Throws if configuration is null.
        /// </exception>
        public ZipContainerUnpackagerService(string rootPath, ZipContainerUnpackagerConfiguration configuration, ILogServerContainerRepositoryService containerRepositoryService, ILogServerStatusRepository statusRepository, IStorageSpaceWatcherService storageSpaceWatcher)
        {
            //validate root path
            if (rootPath == null)
                throw new ArgumentNullException("rootPath");
            //validate empty paths 
            if (string.IsNullOrEmpty(rootPath) || string.IsNullOrWhiteSpace(rootPath))
                throw new ArgumentException("is empty or white spaces", "rootPath");

            // Every dependency is checked before any field is assigned, so a failed construction
            // leaves nothing half set.
            if (configuration == null)
                throw new ArgumentNullException("configuration");
            if (containerRepositoryService == null)
                throw new ArgumentNullException("containerRepositoryService");
            if (statusRepository == null)
                throw new ArgumentNullException("statusRepository");
            if (storageSpaceWatcher == null)
                throw new ArgumentNullException("storageSpaceWatcher");
   
            _RootPath = rootPath;
            _Configuration = configuration;
            _ContainerRepositoryService = containerRepositoryService;
            _StatusRepository = statusRepository;
            _StorageSpaceWatcher = storageSpaceWatcher;

            // The utility is given the same root path and status repository that reconciliation
            // uses, so both work against the same files and records.
            _ZipContainerUnpackagerUtility = new ZipContainerUnpackagerUtility(rootPath, statusRepository);
            // Must run after the fields are set; any failure is swallowed there and the default
            // batch size of 40 stays.
            TryGetContainerFilesConfiguration();
        }
        /// <summary>
        /// Starts the service, reconciles and begins processing unpackaged containers into SQL <see cref="ContentLogStatus"/> updates.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// Throws if the service has already been started.
        /// </exception>
        public void StartService()
        {
            LogServerFileSystemTraces.LogServerFileSystemTrace.TraceInformation("Container Processor Startup");
            // Checked once without the lock as a quick exit, then again under the lock because
            // another thread may have started the service in between.
            if (IsStarted)
                throw new InvalidOperationException("ZipContainerUnpackagerService already started.");

            //make sure only one thread is allowed to start at any given time.
            bool lockAquired = false;
            try
            {
                // The Enter overload with a ref flag lets the finally block release the lock only
                // if it was actually taken.
                Monitor.Enter(_StartStopLock, ref lockAquired);

                if (IsStarted)
                    throw new InvalidOperationException("ZipContainerUnpackagerService already started.");

                //Reset any fault information
                IsFaulted = false;

                // IsStarted is set only after OnStartService returns, so a startup exception
                // leaves the service marked as stopped and StartService can be called again.
                OnStartService();

                IsStarted = true;
            }
            finally
            {
                if (lockAquired)
                    Monitor.Exit(_StartStopLock);
            }
        }
        /// <summary>
        /// Stop the service, stops reconciling and unpacking zip containers into SQL <see cref="ContentLogStatus"/> messages
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Throws if the service has already been stopped.
        /// </exception>
        public void StopService()
        {
            LogServerFileSystemTraces.LogServerFileSystemTrace.TraceInformation("Container Processor Shutdown");

            // Same double check as StartService: the unlocked test avoids taking the lock when
            // already stopped, and the locked test covers a race with another caller.
            if (!IsStarted)
                throw new InvalidOperationException("ZipContainerUnpackagerService already stopped.");

            //make sure only one thread is allowed to start/stop at any given time.
            bool lockAquired = false;
            try
            {
                Monitor.Enter(_StartStopLock, ref lockAquired);

                if (!IsStarted)
                    throw new InvalidOperationException("ZipContainerUnpackagerService already stopped.");

                // Cleared before shutdown runs, so if OnStopService throws the service is still
                // treated as stopped and a second StopService will throw rather than retry.
                IsStarted = false;

                OnStopService();
            }
            finally
            {
                if (lockAquired)
                    Monitor.Exit(_StartStopLock);
            }
        }

        /// <summary>
        /// Called by <see cref="StartService"/> to perform service startup tasks.
        /// </summary>
        private void OnStartService()
        {
            try
            {
                //Immediately write to the event log so we always have a record of the service being
                //attempted to start, and then starting.  The only errors that should appear after this
                //point should be a startup error or a shutdown error.  We should never see a muliple
                //starts with no corresponding shutdown event log writes.
                _EventLogWriter.ZipContainerUnpackagerServiceStarting();

                // A fresh source is created on every start because the previous one is disposed
                // and nulled on stop.
                _CancellationTokenSource = new CancellationTokenSource();
                _CancellationToken = _CancellationTokenSource.Token;

                // LongRunning asks the scheduler for a dedicated thread, since CheckForContainers
                // loops until cancelled rather than returning quickly.
                _Task = new System.Threading.Tasks.Task(() => CheckForContainers(_CancellationToken), TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning);
                //set up our continuations for our exceptions...
                _Task.ContinueWith((t) => OnContinueWith(t), TaskContinuationOptions.NotOnRanToCompletion);
                // The continuation is attached before Start so a task that faults immediately
                // still reaches OnContinueWith.
                _Task.Start();
                
                _EventLogWriter.ZipContainerUnpackagerServiceStarted();
            }
            catch (OutOfMemoryException)
            {
                // Rethrown without an event log write, since logging may itself need memory.
                throw;
            }
            catch (Exception ex)
            {
                // Records the start failure and rethrows so StartService leaves IsStarted false.
                _EventLogWriter.ZipContainerUnpackagerServiceStartError(ex.GetType().Name, ex.Message);

                throw;
            }
        }
        /// <summary>
        /// Called by <see cref="StopService"/> to perform service shutdown tasks.
        /// </summary>
        private void OnStopService()
        {
            try
            {
                //Immediately write to the event log so we always have a record of the service being
                //attempted to stop, and then stopping.  The only errors that should appear after this
                //point should be a startup error or a shutdown error.  We should never see a multiple
                //starts with no corresponding shutdown event log writes.
                _EventLogWriter.ZipContainerUnpackagerServiceStopping();

                //Abort the current operation in progress.
                _CancellationTokenSource.Cancel();
                //Wait up to 2 minutes for the operation to complete, if it can'tm, log an event...
                if (!_Task.Wait(TimeSpan.FromMinutes(2)))
                    _EventLogWriter.ZipContainerUnpackagerServiceStopTaskWaitTimeout();

                // Cancel has already been signalled and the wait has passed, so the source can be
                // released even if the task is still running after the timeout.
                _CancellationTokenSource.Dispose();
                _CancellationTokenSource = null;
                // Resetting the struct to None keeps nothing from the disposed source reachable.
                _CancellationToken = CancellationToken.None; //remove the cancelation token struct since the we're no longer going to be using the cancellation token as it could potentially have a struct that hold the cancellation context that we dont want to keep.

                //Reclaim resources held by the task
                _Task.Dispose();
                // Dispose happens after the wait; on a timed-out wait the task may still be
                // running, and disposing a task that has not completed throws, which goes to the
                // stop-error path below.
                _Task = null;
                
                _EventLogWriter.ZipContainerUnpackagerServiceStopped();
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _EventLogWriter.ZipContainerUnpackagerServiceStopError(ex.GetType().Name, ex.Message);

                throw;
            }
        }
        /// <summary>
        /// Continue with method called when a task encounters an exception during execution.
        /// </summary>
        /// <param name="t">
        /// The task that encountered an exception during execution.
        /// </param>
        private void OnContinueWith(T.Task t)
        {
            try
            {
                // The continuation runs only when the task did not run to completion, which
                // includes cancellation, where Exception is null; in that case nothing is logged
                // and IsFaulted is left unchanged.
                if (t != null && t.Exception != null)
                {
                    // Set before logging so the flag holds even if a later write throws and the
                    // catch below swallows it.
                    IsFaulted = true;
                    //Build a string with all the information in order to log a single event

                    string exceptionString = _ExceptionStringGenerator.GetExceptionString(t.Exception);
                    string message = string.Format(CultureInfo.InvariantCulture, Properties.Resources.ZipContainerUnpackagingCriticalError, exceptionString);

                    //It is necessary to catch all exceptions since this method can be called on a background thread and errors
                    //need to be logged, and there is never a time when we want this thing to fail so something as trivial as logging
                    //the failure we want to continue, since this is a critical error at this point that we hvae lost the statuses
                    _EventLogWriter.Write(Properties.Resources.ApplicationName, message, EventLogEntryType.Error, EventLogArea.ZipContainerUnpackaging);

                    // The AggregateException message is traced first, then each inner exception,
                    // so the trace carries the causes the outer message hides.
                    LogServerFileSystemTraces.LogServerFileSystemTrace.TraceEvent(TraceEventType.Error, 0, "ZipContainerUnpackager Exception {0}", t.Exception.Message);

                    var ex = t.Exception;
                    foreach (var iex in ex.InnerExceptions)
                    {
                        LogServerFileSystemTraces.LogServerFileSystemTrace.TraceEvent(TraceEventType.Error, 0, "{0} {1}", ex.Message, iex.Message);
                    }

                    //raise the event for the service monitor...
                    OnFaulted();
                }
            }
            catch
            {
                //just kick out of this since we do not know what was actually raised.
            }
        }
        /// <summary>
        /// Get the maximum number of next containers to request in <see cref="ProcessContainers"/>
        /// </summary>
        /// <remarks>
        /// Reads app config setting "ContainerRequestBatchSize", if none is present uses the default value <see cref="_ContainerRequestBatchSize"/> which is 40
        /// </remarks>
        private void TryGetContainerFilesConfiguration()
        {
            // Configuration read failures must not stop the service from being built; the default
            // stays in place.
            try
            {
                var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                if (config != null)
                {
                    var settings = config.AppSettings.Settings;
                    if (settings != null)
                    {
                        // Settings are looked up in the opened exe configuration, but the value is
                        // read through ConfigurationManager.AppSettings; a value that fails to
                        // parse leaves the default.
                        if (settings.AllKeys.Contains("ContainerRequestBatchSize"))
                        {
                            var conversionStringValue = ConfigurationManager.AppSettings["ContainerRequestBatchSize"];
                            int conversionVal;
                            if (int.TryParse(conversionStringValue, out conversionVal))
                            {
                                _ContainerRequestBatchSize = conversionVal;
                            }
                        }
                    }
                }
            }
            catch
            {
                //We need to catch errors and continue processing, since we can't have a blocking operation 
                //catastrophically cause things like the container files to not be picked up.  We need to be resilient against this turning into a 
                //single point of failure.
            }
        }

        /// <summary>
        /// Check for containers
        /// <param name="cancelToken">Cancellation token to abort unpackaging</param>
        /// </summary>
        private void CheckForContainers(CancellationToken cancelToken)
        {
            // Runs on the long-running task until the token is cancelled; each pass sleeps, checks
            // the connection, reconciles if needed, then processes one batch.
            LogServerFileSystemTraces.LogServerFileSystemTrace.TraceInformation("Container Processor CheckForContainers {0} {1}", Thread.CurrentThread.ManagedThreadId, DateTime.Now);

            // These flags carry state between passes: a longer back-off after an error, a pending
            // reconcile after an outage or permission error, and whether a permission error has
            // already been logged.
            bool sqlException = false;
            bool reconcile = false;
            bool permissionError = false;


            while (!cancelToken.IsCancellationRequested)
            {
                try
                {
                    // After any error the next pass waits 15 seconds instead of the configured
                    // frequency, so repeated failures do not flood the event log.
                    if (sqlException)
                    {
                        //If we had a SQL error don't do anything fast.
                        sqlException = false;
                        // Sleep throws OperationCanceledException on cancellation, which leaves
                        // the loop through the catch below.
                        Sleep(TimeSpan.FromSeconds(15), cancelToken);
                    }
                    else
                    {
                        //sleep depending on the configuration
                        Sleep(_Configuration.Frequency, cancelToken);
                    }

                    //Query the database for connectivity
                    if (this._StatusRepository.CanConnect())
                    {
                        //We need to report this success, since this service has been fixed.
                        OnStatusRepositoryConnectionSucceeded();
                    }
                    else
                    {
                        // Any lost connection schedules a reconcile for the first pass where the
                        // connection is back, restoring a known state before more containers are
                        // processed.
                        reconcile = true;
                        OnStatusRepositoryConnectionFailed();
                        //return to the top of the loop to perform another sleep.
                        continue;
                    }

                    //Execute reconciliation before starting to process the containers if reconcile is true.
                    if (reconcile)
                    {
                        // Cleared before Reconcile runs, so a failure in Reconcile is not retried
                        // on the next pass; a permission error, SQL error 229, sets it again in
                        // the catch below.
                        reconcile = false;
                        Reconcile(cancelToken);
                    }

                    //Only provide state information when something has changed, not when we check the status over and over again...
                    int containersProcessed = 0;
                    // The count is the number of containers fetched, not the number converted
                    // successfully.
                    ProcessContainers(cancelToken, out containersProcessed);

                    //if we're doing work, change the state back to running (if necessary).
                    if (containersProcessed > 0)
                    {
                        // The permission-corrected warning is written once, and only after a pass
                        // that actually got containers following a logged permission error.
                        if (permissionError)
                        {
                            permissionError = false;
                            var message = string.Format(CultureInfo.InvariantCulture, Properties.Resources.ZipContainerUnpackagingSqlPermissionCorrected);
                            _EventLogWriter.Write(Properties.Resources.ApplicationName, message, EventLogEntryType.Warning, EventLogArea.ZipContainerUnpackagingSqlPermissionCorrected);

                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    //Do nothing since we shut the service down
                    break;
                }
                catch (OutOfMemoryException)
                {
                    //We can't really do anything at this point so just rethrow it...since that is the safe thing to do
                    throw;
                }
                catch (SqlException expection)
                {
                    //Set the flag to True so the next pass waits before retrying.
                    sqlException = true;

                    //if we got a permission error (IS_MEMBER in procedures) we can take care of that condition 
                    if (expection.Number == 229)
                    {
                        // A permission error also forces a reconcile, and the error event is
                        // written only once until a later pass processes containers and clears the
                        // flag.
                        reconcile = true;
                        if (!permissionError)
                        {
                            permissionError = true;

                            var message = string.Format(CultureInfo.InvariantCulture, Properties.Resources.ZipContainerUnpackagingSqlPermissionError, expection.Message);
                            _EventLogWriter.Write(Properties.Resources.ApplicationName, message, EventLogEntryType.Error, EventLogArea.ZipContainerUnagingSqlPermission);
                        }

                    }
                    else
                    {
                        // Other SQL errors are logged on every occurrence, with procedure and line
                        // to locate the failing statement.
                        var message = string.Format(CultureInfo.InvariantCulture, Properties.Resources.ZipContainerUnpackagingSqlError, expection.Number, expection.Procedure, expection.LineNumber, expection.ErrorCode, expection.Message);
                        _EventLogWriter.Write(Properties.Resources.ApplicationName, message, EventLogEntryType.Error, EventLogArea.ZipContainerUnpackagingSql);
                    }
                    // Monitor messages are sent only when a monitor is connected, so this costs
                    // nothing when no one is watching.
                    if (LogServerPerformanceCounter.MonitorIsConnected())
                    {
                        var monitorMessage = string.Format(CultureInfo.InvariantCulture, Properties.Resources.ZipContainerUnpackagingError, expection.GetType().Name, expection.Message);
                        LogServerPerformanceCounter.SendMessageToMonitor(LogServerMonitorMessageIds.GeneralMessage, monitorMessage);
                    }
                }
                catch (Exception expection)
                {
                    // Any other failure also triggers the 15-second back-off.
                    sqlException = true; //probably not a SQL exception but we want to pause things anyway...

                    var message = string.Format(CultureInfo.InvariantCulture, Properties.Resources.ZipContainerUnpackagingError, expection.GetType().Name, expection.Message);
                    _EventLogWriter.Write(Properties.Resources.ApplicationName, message, EventLogEntryType.Error, EventLogArea.ZipContainerUnpackingException);

                    if (LogServerPerformanceCounter.MonitorIsConnected())
                    {
                        LogServerPerformanceCounter.SendMessageToMonitor(LogServerMonitorMessageIds.GeneralMessage, message);
                    }
                }
            }
        }

        /// <summary>
        /// Performs necessary reliability tasks for files and containers with stable values.
        /// </summary>
        private void Reconcile(CancellationToken token)
        {
            try
            {
                //These should always succeed when the computer is up and running, since we're trying to 
                //recover from a bad state and we want to return to a known one.
                var databaseReconciler = new StatusDatabaseReconciler(_StatusRepository);
                // Order matters: the database statuses are reset first, then the container
                // repository, then the files on disk are checked against that reset state.
                databaseReconciler.ResetSentStatuses();

                _ContainerRepositoryService.Reset();
                //This may fail since some of the files may move on us, important to note that if a file moves from RootPath to Packaged, that's OK
                var fileReconciler = new LogFileReconciler(this._RootPath, this._StatusRepository);
                // The token lets a shutdown stop the file scan partway through.
                fileReconciler.ReconcileContentLogFilesOnFileSystem(token);
            }
            catch (OutOfMemoryException)
            {
                //There's nothing we can do at this point so just rethrow...
                throw;
            }
            catch (SqlException expection)
            {
                // A permission error, SQL error 229, is rethrown so the polling loop logs it and
                // schedules another reconcile; every other failure is swallowed here.
                if (expection.Number == 229)
                    throw;
                //Just eat the exception...as to not disrupt the system.
            }
            catch
            {
                //Just eat the exception...as to not disrupt the system.
            }
        }
        /// <summary>
        /// Pause for a set duration or until cancelled
        /// </summary>
        /// <param name="duration">Time to pause</param>
        /// <param name="cancelToken">Token that signals the loop to be terminated</param>
        private void Sleep(TimeSpan duration, CancellationToken cancelToken)
        {
            // Wait returns after the duration or throws OperationCanceledException when the token
            // is cancelled, so shutdown does not wait for the full duration.
            using (ManualResetEventSlim wait = new ManualResetEventSlim())
            {
                wait.Wait(duration, cancelToken);
            }
        }

        /// <summary>
        /// Process containers
        /// </summary>
        /// <param name="ct">cancel token, signale a cancel</param>
        /// <param name="containersProcessed">out param returning the number of containers processed.</param>
        private void ProcessContainers(CancellationToken ct, out int containersProcessed)
        {

            System.Diagnostics.Stopwatch generalStopWatch = new Stopwatch();
            containersProcessed = 0;

            // When the storage space watcher reports no space available, no containers are fetched
            // and the count stays zero, so the pass does nothing.
            if (!this._StorageSpaceWatcher.IsSpaceAvailable)
            {
                return;
            }

            //Get the next values...
            generalStopWatch.Reset();
            generalStopWatch.Start();
            ContainerFile[] containerFiles;
            string[] actions = null;
            
            // Asks for up to the batch size of containers in Packaged status; SuccessfulBatchUnpack is passed
            // as the second status, and actions are not used afterwards.
            bool success = _ContainerRepositoryService.TryGetNextContainers(_ContainerRequestBatchSize, ContentLogStatus.Packaged, ContentLogStatus.SuccessfulBatchUnpack, out containerFiles, out actions);
            generalStopWatch.Stop();

            // Timing is reported only when the fetch succeeded; the elapsed time is rounded to
            // whole milliseconds before it is shown.
            if (success && containerFiles != null)
            {
                //report the request time to the monitors that are connected...
                if (LogServerPerformanceCounter.MonitorIsConnected())
                {
                    string containerDetail = string.Format((IFormatProvider)CultureInfo.InvariantCulture, Properties.Resources.ContainerUnpackagingGetNextContainersTime, containerFiles.Length, TimeSpan.FromMilliseconds(generalStopWatch.ElapsedMilliseconds));
                    LogServerPerformanceCounter.SendMessageToMonitor(LogServerMonitorMessageIds.GeneralMessage, containerDetail);
                }
            }


            //check to see if we need to cancel processing.
            if (ct.IsCancellationRequested)
                return;
            
            //Return the number of containers we processed, if any.
            if(containerFiles != null)
                containersProcessed = containerFiles.Length;

            // Containers are processed one at a time in the order returned; a cancelled token
            // makes ProcessContainer throw, which ends the batch.
            if (success && containerFiles != null)
            {
                foreach (var container in containerFiles)
                {
                    ProcessContainer(container, ct);
                }
            }
            else
            {
                LogServerFileSystemTraces.LogServerFileSystemTrace.TraceInformation("Container Processor ProcessContainers: No Containers found");
            }


        }

        /// <summary>
        /// Process a container
        /// </summary>
        /// <param name="container">Container to process</param>
        /// <param name="ct">cancel token, signal the unpacker to abort processing</param>
        /// <returns>Container ContentLogStatus after processing overall operation(received, unpacked, etc...)</returns>
        private ContentLogStatus ProcessContainer(ContainerFile container, CancellationToken ct)
        {
            //kick out early if we're trying to cancel, to make sure we don't get caught
            if (ct.IsCancellationRequested)
            {
                LogServerFileSystemTraces.LogServerFileSystemTrace.TraceInformation("Container Processor ProcessContainers: early processing eding due to shutdown");
                // Throws OperationCanceledException, which the polling loop treats as shutdown.
                ct.ThrowIfCancellationRequested();
            }

            ContentLogStatus operationStatus = default(ContentLogStatus);
            ContentLogRecord[] logRecords = null;
            Stopwatch generalStopWatch = new Stopwatch(); //just used to track time...

            generalStopWatch.Start();
            // The unpack is passed the field token rather than ct; both come from the same source
            // in OnStartService.
            bool success = this._ZipContainerUnpackagerUtility.TryUnpackAndDeleteContainer(container, out logRecords, _CancellationToken);
            generalStopWatch.Stop();

            // The unpack duration in ticks is recorded whether or not the unpack succeeded.
            LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.ContainerUnpackageEvents, generalStopWatch.Elapsed.Ticks);

            if (success)
            {
                operationStatus = ContentLogStatus.SuccessfulBatchUnpack;
                //Update the stats counter for the unpacked containers
                try
                {
                    LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.ContainersConverted, 1);
                    if (logRecords != null)
                    {
                       LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.FilesConverted, logRecords.Length);
                    }

                    //convert ad format to user-friendly format...
                    var converter = new Daltemex.Moxie.ContentLogging.IO.ActiveDirectoryFileNameConverter();
                    // Takes the text after the last backslash; with no backslash, LastIndexOf
                    // returns -1 and the whole name is kept.
                    string containerFileNameDate = container.FileName.Substring(container.FileName.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase) + 1);
                    if (LogServerPerformanceCounter.MonitorIsConnected())
                    {
                        string forest, domainController, computer, user;
                        string[] properties;
                        // Names the converter can split are shown with forest, domain controller,
                        // computer and user; all other names are shown as the bare file name.
                        if (converter.TryDeconvert(containerFileNameDate, out forest, out domainController, out computer, out user, out properties))
                        {
                            //we had a name that could be converted into more user friendly formats
                            var containerDetail = string.Format((IFormatProvider)CultureInfo.InvariantCulture, Properties.Resources.ZipContainerUnpackagingContainerUnpackaged, logRecords.Length, forest, domainController, computer, user, generalStopWatch.Elapsed.ToString());
                            LogServerPerformanceCounter.SendMessageToMonitor(LogServerMonitorMessageIds.GeneralMessage, containerDetail);
                        }
                        else
                        {
                            //we ahve a standard GUID name, display this in the monit.
                            var containerDetail = string.Format((IFormatProvider)CultureInfo.InvariantCulture, Properties.Resources.ZipContainerUnpackagingContainerUnpackagedSimple, container.FileName.Substring(container.FileName.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase) + 1));
                            LogServerPerformanceCounter.SendMessageToMonitor(LogServerMonitorMessageIds.GeneralMessage, containerDetail);
                        }
                    }
                    LogServerFileSystemTraces.LogServerFileSystemTrace.TraceInformation("Container Processor ProcessContainers container unpacked successfully {0}", container.FileName);
                }
                catch (OutOfMemoryException)
                {
                    //If this occurs we're likely to be in a bad state, and not every recover from this
                    //reliably.  Simply throw and get the process the record was locked by to stop executing
                    //and let the service recovery handle it.
                    throw;
                }
                catch (Exception expection)
                {
                    //Something failed to talk to the performance counter-ignore
                }

            }//end success
            else
            {
                //unsuccessful
                operationStatus = ContentLogStatus.UnsuccessfulBatchUnpack;
                // On failure the container is marked permanently failed and an error event names
                // its file and provider details.
                container.Status = ContentLogStatus.UnsuccessfulBatchUnpack;
                if (LogServerPerformanceCounter.MonitorIsConnected())
                {
                    //Just send the container name its self...
                    string containerDetail = string.Format((IFormatProvider)CultureInfo.InvariantCulture, Properties.Resources.ZipContainerUnpackagingFailure, container.FileName.Substring(container.FileName.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase)));
                    LogServerPerformanceCounter.SendMessageToMonitor(LogServerMonitorMessageIds.GeneralMessage, containerDetail);
                }
                LogServerFileSystemTraces.LogServerFileSystemTrace.TraceInformation("Container Processor ProcessContainers container unpack FAILED {0}", container.FileName);
                var message = string.Format(CultureInfo.InvariantCulture, Properties.Resources.ZipContainerUnpackagingErrorUnpackagingContainerFile, container.FileName, container.Forest, container.Domain, container.ComputerName);
                _EventLogWriter.Write(Properties.Resources.ApplicationName, message, EventLogEntryType.Error, EventLogArea.ZipContainerUnpackagingFailures);
            }

            // SuccessfulBatchUnpack on success, UnsuccessfulBatchUnpack otherwise; ProcessContainers ignores this
            // value.
            return operationStatus;
        }


        /// <summary>
        /// Dispose of managed and unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Dispose of managed resources.
        /// </summary>
        /// <param name="disposing">
        /// Indicates whether managed resources and unmanaged resources are being disposed (true), or
        /// just unmanaged resources (false).
        /// </param>
        private void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing after the first.
            if (!_IsDisposed)
            {
                if (disposing)
                {
                    if (IsStarted)
                    {
                        bool lockAquired = false;
                        try
                        {
                            Monitor.Enter(_StartStopLock, ref lockAquired);

                            // Checked again under the lock because StopService may have run on
                            // another thread between the two checks.
                            if (IsStarted)
                            {
                                // Unlike StopService, IsStarted is cleared only after
                                // OnStopService returns, so an exception there leaves the service
                                // marked as started.
                                OnStopService();
                                IsStarted = false;
                            }
                        }
                        finally
                        {
                            if (lockAquired)
                                Monitor.Exit(_StartStopLock);
                        }
                    }
                }

                _IsDisposed = true;
            }
        }
    }
}
