/*
 * Runs a background loop that repeatedly asks a status repository for a batch of content-log
 * records in one configured status. It reads each referenced file under a root folder, uploads the
 * readable ones through a SQL logging service, then marks them processed or failed and deletes
 * files as needed. Startup creates a cancellation source and a task running Work, with a
 * continuation that reports a faulted task; Shutdown cancels that task and waits up to two minutes
 * for it. Start, stop and dispose share _StartStopLock and the _IsStarted and _IsDisposed flags,
 * so Startup must come before Shutdown, and each throws when called out of turn. Each cycle first
 * checks both connections, raising events and retrying after 15 seconds on failure.
 */
using Daltemex.Common;
using Daltemex.Common.Diagnostics;
using Daltemex.Common.Diagnostics.Exceptions;
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.LogServer.Database;
using Daltemex.Moxie.LogServer.FileSystem;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Daltemex.Moxie.LogServer.Properties;
using Daltemex.Moxie.LogServer.Status.Database;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Daltemex.Moxie.LogServer.LogProcessing
{
    /// <summary>
    /// The status passed in chooses which records are fetched and which performance counters move,
    /// and changeFailedStatusTo decides what happens to logs the logging service rejects, so two
    /// instances can serve different status types side by side.
    /// </summary>
    public sealed class LogDatabaseUploader : ILogDatabaseUploader
    {
        #region Members

        /// <summary>
        /// Supplies BatchSize for each repository query, and the Frequency and NoLoadFrequency
        /// sleep lengths used between cycles.
        /// </summary>
        private readonly LogDatabaseUploaderConfiguration _Configuration;
        /// <summary>
        /// Record paths are relative and are combined with this folder before any read or delete.
        /// </summary>
        private readonly String _RootFolder;
        /// <summary>
        /// The status queried on every cycle; it also selects the normal or Retry counter set, and
        /// any value other than OkToStore or ErrorWritingToPermanentStorage moves none of the
        /// counters.
        /// </summary>
        private readonly ContentLogStatus _StatusType;
        /// <summary>
        /// The constructor limits this to ErrorWritingToPermanentStorage or LogFileCorrupt; only
        /// LogFileCorrupt also deletes the rejected files.
        /// </summary>
        private readonly ContentLogStatus _ChangeFailedStatusTo;
        private readonly ILogServerStatusRepository _StatusRepository;
        private readonly ISqlContentLoggingService _LoggingService;
        /// <summary>
        /// Created here rather than passed in, so every instance reads files with its own reader of
        /// the same type.
        /// </summary>
        private readonly IContentLogFileReader _ContentLogFileReader = new ContentLogFileReader();
        /// <summary>
        /// Created in OnStartup and disposed and nulled in OnShutdown, so it is non-null only while
        /// the uploader is started.
        /// </summary>
        private CancellationTokenSource _CancellationTokenSource;
        /// <summary>
        /// The task running Work; OnShutdown waits on it, disposes it and sets the field back to
        /// null.
        /// </summary>
        private Task _Task;
        /// <summary>
        /// Serialises start, stop and dispose so that _IsStarted, _Task and the token source are
        /// changed by one of them at a time.
        /// </summary>
        private readonly Object _StartStopLock = new Object();
        /// <summary>
        /// A default token cannot be cancelled; it is replaced with the source's token in OnStartup
        /// and reset to a default in OnShutdown, and Work reads this field on each check.
        /// </summary>
        private CancellationToken _CancellationToken = new CancellationToken();
        /// <summary>
        /// Informational entries are written too, so start and stop messages reach the event log
        /// along with errors.
        /// </summary>
        private readonly IEventLogWriter _EventLogWriter = new EventLogWriter(logInformational: true);
        /// <summary>
        /// Builds the fault text used by OnFaulted, with inner exceptions included and stack traces
        /// left out.
        /// </summary>
        private readonly ExceptionStringGenerator _ExceptionStringGenerator = new ExceptionStringGenerator(new ExceptionStringGeneratorConfiguration()
        {
            InnerExceptions = true,
            StackTrace = false
        });

        #endregion

        #region Events

        /// <summary>
        /// Raised from Work on the background task's thread on each cycle where the status
        /// repository answers CanConnect with true, so handlers run off the caller's thread.
        /// </summary>
        private event EventHandler _StatusRepositoryConnectionSucceeded;

        /// <inheritdoc />
        public event EventHandler StatusRepositoryConnectionSucceeded
        {
            add { _StatusRepositoryConnectionSucceeded += value; }
            remove { _StatusRepositoryConnectionSucceeded -= value; }
        }

        private void OnStatusRepositoryConnectionSucceeded()
        {
            // Invoked inside Work's try block, so an exception from a handler lands in Work's
            // general catch and ends the current cycle.
            _StatusRepositoryConnectionSucceeded?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Raised on each cycle where the status repository cannot be reached, before a 15-second
        /// wait and a new attempt.
        /// </summary>
        private event EventHandler _StatusRepositoryConnectionFailed;

        /// <inheritdoc />
        public event EventHandler StatusRepositoryConnectionFailed
        {
            add { _StatusRepositoryConnectionFailed += value; }
            remove { _StatusRepositoryConnectionFailed -= value; }
        }

        private void OnStatusRepositoryConnectionFailed()
        {
            _StatusRepositoryConnectionFailed?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Raised once the logging service connection check succeeds, just before a batch is
        /// fetched.
        /// </summary>
        private event EventHandler _EstablishConnectionSucceeded;

        /// <inheritdoc />
        public event EventHandler EstablishConnectionSucceeded
        {
            add { _EstablishConnectionSucceeded += value; }
            remove { _EstablishConnectionSucceeded -= value; }
        }

        private void OnEstablishConnectionSucceeded()
        {
            _EstablishConnectionSucceeded?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Carries the exception reported by the logging service's connection check; that value may
        /// be null when the service reports failure without one.
        /// </summary>
        private event EventHandler<ExceptionEventArgs> _EstablishConnectionFailed;

        /// <inheritdoc />
        public event EventHandler<ExceptionEventArgs> EstablishConnectionFailed
        {
            add { _EstablishConnectionFailed += value; }
            remove { _EstablishConnectionFailed -= value; }
        }

        private void OnEstablishConnectionFailed(Exception exception)
        {
            _EstablishConnectionFailed?.Invoke(this, new ExceptionEventArgs(exception));
        }

        /// <summary>
        /// Raised only from OnFaulted(AggregateException), after the task running Work has ended
        /// with an exception.
        /// </summary>
        private event EventHandler _Faulted;

        /// <inheritdoc />
        public event EventHandler Faulted
        {
            add { _Faulted += value; }
            remove { _Faulted -= value; }
        }

        private void OnFaulted()
        {
            _Faulted?.Invoke(this, new EventArgs());
        }

        #endregion

        /// <inheritdoc />
        public bool IsStarted => _IsStarted;
        /// <summary>
        /// Set only after OnStartup completes and cleared only after OnShutdown completes, both
        /// under _StartStopLock; an exception from either leaves the flag unchanged.
        /// </summary>
        private bool _IsStarted = false;

        /// <summary>
        /// Set once by Dispose(bool); Startup checks it, while Shutdown does not.
        /// </summary>
        private bool _IsDisposed = false;

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        private LogDatabaseUploader()
        {
        }

        /// <summary>
        /// Only validates and stores the dependencies; no task is created and no connection is
        /// tried until Startup is called.
        /// </summary>
        public LogDatabaseUploader(String rootFolder, LogDatabaseUploaderConfiguration configuration, ContentLogStatus statusType, ContentLogStatus changeFailedStatusTo, ILogServerStatusRepository statusRepository, ISqlContentLoggingService loggingService)
        {
            #region Check Arguments

            if (rootFolder == null) { throw new ArgumentNullException("rootFolder"); }
            if (String.IsNullOrWhiteSpace(rootFolder)) { throw new ArgumentException("Empty or whitespace.", "rootFolder"); }
            if (configuration == null) { throw new ArgumentNullException("configuration"); }
            // statusType may be any value other than LogFileNotFound, although only OkToStore and
            // ErrorWritingToPermanentStorage move performance counters.
            if (statusType == ContentLogStatus.LogFileNotFound) { throw new ArgumentException("Cannot be 'LogFileNotFound'.", "statusType"); }
            if (changeFailedStatusTo == ContentLogStatus.LogFileNotFound) { throw new ArgumentException("Cannot be 'LogFileNotFound'.", "changeFailedStatusTo"); }
            // With these two values a rejected log is either moved to a retry status, keeping its
            // file, or marked corrupt with its file deleted.
            if (changeFailedStatusTo != ContentLogStatus.ErrorWritingToPermanentStorage && changeFailedStatusTo != ContentLogStatus.LogFileCorrupt) { throw new ArgumentException("Must be 'ErrorWritingToPermanentStorage' or 'LogFileCorrupt'.", "changeFailedStatusTo"); }
            if (statusRepository == null) { throw new ArgumentNullException("statusRepository"); }
            if (loggingService == null) { throw new ArgumentNullException("loggingService"); }

            #endregion

            _RootFolder = rootFolder;
            _Configuration = configuration;
            _StatusType = statusType;
            _ChangeFailedStatusTo = changeFailedStatusTo;
            _StatusRepository = statusRepository;
            _LoggingService = loggingService;
        }

        #endregion

        #region Start/Stop Methods


        /// <summary>
        /// The first check fails fast without taking the lock; the second, inside the lock, catches
        /// another thread that started or disposed the uploader between the two checks.
        /// </summary>
        public void Startup()
        {
            if (IsStarted) { throw new InvalidOperationException("Already started."); }

            if (_IsDisposed) { throw new ObjectDisposedException("LogDatabaseUploader"); }

            lock (_StartStopLock)
            {
                if (IsStarted) { throw new InvalidOperationException("Already started."); }

                if (_IsDisposed) { throw new ObjectDisposedException("LogDatabaseUploader"); }

                // If OnStartup throws, the flag below is never set and _IsStarted stays false.
                OnStartup();
                _IsStarted = true;
            }
        }


        /// <summary>
        /// Uses the same double check as Startup: the early test fails fast, and the test under the
        /// lock catches a concurrent shutdown.
        /// </summary>
        public void Shutdown()
        {
            if (!IsStarted) { throw new InvalidOperationException("Already shutdown."); }

            lock (_StartStopLock)
            {
                if (!IsStarted) { throw new InvalidOperationException("Already shutdown."); }

                OnShutdown();
                // Reached only if OnShutdown returns; when it throws, the uploader still reports
                // itself as started.
                _IsStarted = false;
            }
        }


        /// <summary>
        /// Monitor messages are sent only while a monitor is connected, and the event log records
        /// both the start request and its outcome.
        /// </summary>
        private void OnStartup()
        {
            try
            {
                if (LogServerPerformanceCounter.MonitorIsConnected())
                {
                    LogServerPerformanceCounter.SendMessageToMonitor(0, Resources.LogDatabaseUploaderStarting);
                }

                _EventLogWriter.LogDatabaseUploaderStarting();

                // A new source is made on each start because a cancelled source cannot be reset;
                // Work checks the field copy of its token.
                _CancellationTokenSource = new CancellationTokenSource();
                _CancellationToken = _CancellationTokenSource.Token;

                // The task is created unstarted so that the fault continuation is attached before
                // any work runs.
                _Task = new Task(Work);

                // The continuation runs whenever Work ends, but acts only when the task faulted,
                // which happens when an exception escapes Work's loop, such as a rethrown
                // OutOfMemoryException.
                _Task.ContinueWith(t =>
                {
                    if (t != null && t.Exception != null) { OnFaulted(t.Exception); }
                });

                _Task.Start();

                if (LogServerPerformanceCounter.MonitorIsConnected())
                {
                    LogServerPerformanceCounter.SendMessageToMonitor(0, Resources.LogDatabaseUploaderStartSucceeded);
                }

                _EventLogWriter.LogDatabaseUploaderStarted();
            }
            catch (Exception exception)
            {
                if (LogServerPerformanceCounter.MonitorIsConnected())
                {
                    LogServerPerformanceCounter.SendMessageToMonitor(0, String.Format(CultureInfo.InvariantCulture, Resources.LogDatabaseUploaderStartFailed, exception.Message));
                }

                _EventLogWriter.LogDatabaseUploaderStartError(exception.GetType().Name, exception.Message);
                // Rethrowing keeps the original exception for the caller and leaves _IsStarted
                // false in Startup.
                throw;
            }
        }


        /// <summary>
        /// Three separate try blocks let the monitor message, the event log entry and the Faulted
        /// event each run even if an earlier step throws; only OutOfMemoryException is allowed
        /// through.
        /// </summary>
        private void OnFaulted(AggregateException exception)
        {
            try
            {
                // Send the exceptions to the monitor.
                if (LogServerPerformanceCounter.MonitorIsConnected())
                {
                    LogServerPerformanceCounter.SendMessageToMonitor(0, Resources.LogDatabaseUploaderCriticalErrorMonitor);
                    // Flatten unwraps nested AggregateExceptions so that each underlying message
                    // is sent to the monitor on its own line.
                    foreach (Exception innerException in exception.Flatten().InnerExceptions)
                    {
                        LogServerPerformanceCounter.SendMessageToMonitor(0, innerException.Message);
                    }
                }
            }
            catch (OutOfMemoryException) { throw; }
            catch { }

            try
            {
                // Get the exception string and append any application specific information.
                var exceptionMessage = _ExceptionStringGenerator.GetExceptionString(exception);
                var message = String.Format(CultureInfo.InvariantCulture, Resources.LogDatabaseUploaderCriticalErrorEventLog, exceptionMessage);

                // Write the exception to the event log.
                _EventLogWriter.Write("Daltemex Moxie Log Server", message, EventLogEntryType.Error, EventLogArea.MoxieLogServerDatabaseUploaderDatabaseUpload);
            }
            catch (OutOfMemoryException) { throw; }
            catch { }
            
            try
            {
                // Raise the Faulted event.
                OnFaulted();
            }
            catch (OutOfMemoryException) { throw; }
            catch { }
        }


        /// <summary>
        /// Order matters: cancel first so Work sees the request, wait for it to end, dispose the
        /// task and source, and finally restore a default token.
        /// </summary>
        private void OnShutdown()
        {
            if (LogServerPerformanceCounter.MonitorIsConnected())
            {
                LogServerPerformanceCounter.SendMessageToMonitor(0, Resources.LogDatabaseUploaderStopping);
            }

            _EventLogWriter.LogDatabaseUploaderStopping();

            try
            {
                // Cancelling wakes any Sleep in Work with an OperationCanceledException and makes
                // the loop's next check fail, so Work returns.
                _CancellationTokenSource.Cancel();

                // Waits up to two minutes; a timeout is reported to the monitor and the event log,
                // but the cleanup below still runs.
                if (!_Task.Wait(TimeSpan.FromMinutes(2)))
                {
                    // Report failed shutdown!
                    var message = String.Format(CultureInfo.InvariantCulture, Resources.LogDatabaseUploaderTaskWaitFailed, TimeSpan.FromMinutes(2));
                    LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                    _EventLogWriter.Write(Resources.ApplicationName, message, EventLogEntryType.Error, EventLogArea.MoxieLogServerDatabaseUploaderShutdownTaskWait);
                }

                // Task.Dispose needs a completed task; if the wait ran out while Work is still
                // running, this throws, and the catch below reports the error and rethrows.
                _Task.Dispose();
                _Task = null;

                _CancellationTokenSource.Dispose();
                _CancellationTokenSource = null;

                // Work reads this field, so a default token here leaves nothing referring to the
                // disposed source.
                _CancellationToken = new CancellationToken();

                if (LogServerPerformanceCounter.MonitorIsConnected())
                {
                    LogServerPerformanceCounter.SendMessageToMonitor(0, Resources.LogDatabaseUploaderStopSucceeded);
                }

                _EventLogWriter.LogDatabaseUploaderStopped();
            }
            catch (Exception exception)
            {
                _EventLogWriter.LogDatabaseUploaderStopError(exception.GetType().Name, exception.Message);

                var message = String.Format(CultureInfo.InvariantCulture, Resources.LogDatabaseUploaderStopFailed, exception.Message);
                LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                _EventLogWriter.Write(Resources.ApplicationName, message, EventLogEntryType.Error, EventLogArea.MoxieLogServerDatabaseUploaderShutdown);
                // Rethrown so that Shutdown does not clear _IsStarted.
                throw;
            }
        }

        #endregion

        #region Work Methods

        /// <summary>
        /// Each pass is one cycle: check both connections, fetch a batch, read the files, upload,
        /// update statuses and delete files, then sleep. The loop ends when cancellation is
        /// requested, noticed at the while check, inside the record loop, or through Sleep throwing
        /// OperationCanceledException.
        /// </summary>
        private void Work()
        {
            while (!_CancellationToken.IsCancellationRequested)
            {
                try
                {
                    // The status repository is checked first; while it is down, the logging
                    // service is not contacted at all.
                    if (_StatusRepository.CanConnect())
                    {
                        OnStatusRepositoryConnectionSucceeded();
                    }
                    else
                    {
                        OnStatusRepositoryConnectionFailed();
                        // Throws OperationCanceledException if shutdown starts during the wait;
                        // the catch below turns that into a break.
                        Sleep(TimeSpan.FromSeconds(15), _CancellationToken);
                        continue;
                    }

                    Exception connectionException = null;

                    // connectionException is used only for the monitor message and the event
                    // argument, and may be null.
                    if (_LoggingService.CanConnect(out connectionException))
                    {
                        OnEstablishConnectionSucceeded();
                    }
                    else
                    {
                        if (connectionException != null && LogServerPerformanceCounter.MonitorIsConnected())
                        {
                            LogServerPerformanceCounter.SendMessageToMonitor(0, connectionException.Message);
                        }

                        OnEstablishConnectionFailed(connectionException);
                        Sleep(TimeSpan.FromSeconds(15), _CancellationToken);
                        continue;
                    }

                    // Increase the performance counter.
                    UpdateDatabaseProcessingCycles();

                    // Ask the status repository for records with the specified status.
                    var stopwatch = new Stopwatch();
                    stopwatch.Start();
                    // Asks for up to BatchSize records in _StatusType; a null result is treated
                    // the same as an empty one below.
                    var statusRecords = _StatusRepository.GetContentLogStatuses(_Configuration.BatchSize, _StatusType);
                    stopwatch.Stop();
                    var databaseTime = stopwatch.Elapsed;
                    // Stopwatch.Elapsed.Ticks are 100-nanosecond units; for example, a 250 ms
                    // query adds 2,500,000 to the counter.
                    LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.LogProcessingGetStatusRecordsTime, databaseTime.Ticks);
                    stopwatch = null;

                    // Increase the database processing records counter.
                    UpdateDatabaseRecordsToProcess(statusRecords);

                    // No records to write to the database?
                    if (statusRecords == null || statusRecords.Length == 0)
                    {
                        // An idle cycle sleeps for NoLoadFrequency instead of Frequency.
                        Sleep(_Configuration.NoLoadFrequency, _CancellationToken);
                    }
                    else
                    {
                        // Start a stopwatch to track the amount of time spent processing.
                        var processingStopwatch = new Stopwatch();
                        processingStopwatch.Start();

                        // Filter the status records with data integrity issues right away.
                        var contentLogList = new List<IContentLog>();

                        foreach (var statusRecord in statusRecords)
                        {
                            // Returning here ends Work directly and skips the upload for records
                            // already read in this batch; their statuses are not changed.
                            if (_CancellationToken.IsCancellationRequested)
                            {
                                return;
                            }

                            // LogFilePath is relative to _RootFolder; Path.Combine returns the
                            // second part unchanged if it is already rooted.
                            var filePath = Path.Combine(_RootFolder, statusRecord.LogFilePath);
                            IContentLog contentLogFile = null;
                            String[] errorsRead = null;

                            // An unreadable file is dealt with at once and never reaches the
                            // logging service: it is traced, deleted and marked LogFileCorrupt.
                            if (!_ContentLogFileReader.TryReadContentLogFile(filePath, out contentLogFile, out errorsRead))
                            {
                                TraceCorruptLog(filePath, errorsRead);

                                // The corrupt counter moves only when LogCorruptLogAndDelete
                                // returns true; otherwise only an error trace is written.
                                if (!LogCorruptLogAndDelete(statusRecord))
                                {
                                    var message = String.Format(CultureInfo.InvariantCulture, "Failed to DELETE Corrupt content log file {0}", filePath);
                                    LogServerTraces.DatabaseUploadProcessorTrace.TraceEvent(TraceEventType.Error, 0, message);
                                }
                                else
                                {
                                    IncrementLogCorrupt();
                                }
                            }
                            else
                            {
                                // Only readable logs are uploaded; for example, 3 fetched records
                                // with 1 unreadable file send 2 logs to TryWriteLogs.
                                contentLogList.Add(contentLogFile);
                            }
                        }

                        IContentLog[] successfulLogs = null;
                        IContentLog[] failedLogs = null;
                        String[] errors = null;

                        // Start a stopwatch to track the amount of time spent processing.
                        var writeLogsStopwatch = new Stopwatch();
                        writeLogsStopwatch.Start();

                        // Called even when every file in the batch was unreadable, in which case
                        // the array passed is empty.
                        var result = _LoggingService.TryWriteLogs(contentLogList.ToArray(), out successfulLogs, out failedLogs, out errors);
                        writeLogsStopwatch.Stop();
                        LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.LogProcessingWriteLogsTime, writeLogsStopwatch.Elapsed.Ticks);

                        // Start a stopwatch.
                        var cleanupStopwatch = new Stopwatch();
                        cleanupStopwatch.Start();

                        // On Failed, only the successful logs are updated and deleted; failedLogs
                        // is not passed, so the records of the failed logs are not changed here,
                        // and the error strings go to the monitor.
                        if (result == WriteLogResut.Failed)
                        {
                            UpdateStatusesAndDeleteFiles(statusRecords, successfulLogs, null);

                            if (LogServerPerformanceCounter.MonitorIsConnected())
                            {
                                LogServerPerformanceCounter.SendMessageToMonitor(0, Resources.LogDatabaseUploaderConnectionError);
                                if (errors != null)
                                {
                                    foreach (var error in errors)
                                    {
                                        LogServerPerformanceCounter.SendMessageToMonitor(0, error);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any other result handles both lists: successful logs become
                            // LogFileProcessed and lose their files, while failed ones get
                            // _ChangeFailedStatusTo.
                            UpdateStatusesAndDeleteFiles(statusRecords, successfulLogs, failedLogs);
                        }
                        cleanupStopwatch.Stop();
                        LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.LogProcessingCleanupTime, cleanupStopwatch.Elapsed.Ticks);

                        processingStopwatch.Stop();
                        // The counters take the output arrays directly, so a null or empty array
                        // adds nothing.
                        UpdateDatabaseLogsSuccessful(successfulLogs);
                        UpdateDatabaseLogsFailed(failedLogs);
                        UpdateDatabaseProcessingTime(processingStopwatch.Elapsed.Ticks);

                        // A cycle that had records sleeps for Frequency before the next fetch.
                        Sleep(_Configuration.Frequency, _CancellationToken);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Thrown by Sleep when the token is cancelled; breaking ends Work normally, so
                    // the task completes without faulting.
                    break;
                }
                catch (OutOfMemoryException) { throw; }
                catch (Exception ex)
                {
                    // Any other error ends only the current cycle: it is reported to the monitor
                    // and the trace, then the loop pauses and tries again.
                    if (LogServerPerformanceCounter.MonitorIsConnected())
                    {
                        LogServerPerformanceCounter.SendMessageToMonitor(0, Resources.LogDatabaseUploaderWorkCycleError);
                        LogServerPerformanceCounter.SendMessageToMonitor(0, ex.Message);
                    }

                    LogServerTraces.DatabaseUploadProcessorTrace.TraceEvent(TraceEventType.Error, 0, "Error in database upload work cycle. {0}", ex.Message);
                    // Waiting on the token's handle lets a shutdown cut the one-second pause short
                    // without throwing; the while check then ends the loop.
                    _CancellationToken.WaitHandle.WaitOne(TimeSpan.FromSeconds(1));
                }
            }
        }


        /// <summary>
        /// Joins the reader's errors with "; " into one trace line; for example, errors A and B
        /// give "A; B", and no errors leave the suffix empty. Its own failures are swallowed so
        /// that a trace problem cannot stop the batch.
        /// </summary>
        private static void TraceCorruptLog(String logFileName, String[] readErrors)
        {
            try
            {
                var errors = String.Empty;

                if (readErrors != null && readErrors.Length > 0)
                {
                    errors = String.Join("; ", readErrors);
                }

                var message = String.Format(CultureInfo.InvariantCulture, "Failed to read content log file '{0}'. {1}", logFileName, errors);
                LogServerTraces.DatabaseUploadProcessorTrace.TraceEvent(TraceEventType.Error, 0, message);
            }
            catch (OutOfMemoryException) { throw; }
            catch { }
        }


        /// <summary>
        /// A more asynchronous way of sleeping.
        /// </summary>
        /// <param name="duration">The length of time to wait.</param>
        /// <param name="token">Just so we can be properly canceled.</param>
        private void Sleep(TimeSpan duration, CancellationToken token)
        {
            // The event is never set, so Wait returns after the full duration, or throws
            // OperationCanceledException as soon as the token is cancelled.
            using (var waiter = new ManualResetEventSlim())
            {
                // Sleep
                waiter.Wait(duration, token);
            }
        }

        #endregion

        #region Performance Counter Methods

        /// <summary>
        /// A cycle is counted whenever both connections succeeded, before the batch is fetched,
        /// even if that batch turns out to be empty.
        /// </summary>
        private void UpdateDatabaseProcessingCycles()
        {
            // Increase the performance counter.
            switch (_StatusType)
            {
                case ContentLogStatus.OkToStore:
                    LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.DatabaseProcessingCycles, 1);
                    break;
                case ContentLogStatus.ErrorWritingToPermanentStorage:
                    LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.DatabaseProcessingCyclesRetry, 1);
                    break;
            }
        }


        /// <summary>
        /// Adds the number of fetched records, including ones later found corrupt; for example, 7
        /// records add 7.
        /// </summary>
        private void UpdateDatabaseRecordsToProcess(IContentLogStatusRecord[] statusRecords)
        {
            if (statusRecords == null || statusRecords.Length == 0) { return; }

            // Increase the performance counter.
            switch (_StatusType)
            {
                case ContentLogStatus.OkToStore:
                    LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.DatabaseRecordsToProcess, statusRecords.Length);
                    break;
                case ContentLogStatus.ErrorWritingToPermanentStorage:
                    LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.DatabaseRecordsToProcessRetry, statusRecords.Length);
                    break;
            }
        }


        private void IncrementLogCorrupt()
        {
            LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.LogCorrupt, 1);
        }


        /// <summary>
        /// Counts individual logs rather than batches, in the normal or Retry counter chosen by
        /// _StatusType.
        /// </summary>
        private void UpdateDatabaseLogsSuccessful(IContentLog[] successfulLogs)
        {
            if (successfulLogs == null || successfulLogs.Length == 0) { return; }

            // Increase the performance counter.
            switch (_StatusType)
            {
                case ContentLogStatus.OkToStore:
                    LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.DatabaseLogsSuccessful, successfulLogs.Length);
                    break;
                case ContentLogStatus.ErrorWritingToPermanentStorage:
                    LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.DatabaseLogsSuccessfulRetry, successfulLogs.Length);
                    break;
            }
        }


        private void UpdateDatabaseLogsFailed(IContentLog[] failedLogs)
        {
            if (failedLogs == null || failedLogs.Length == 0) { return; }

            // Increase the performance counter.
            switch (_StatusType)
            {
                case ContentLogStatus.OkToStore:
                    LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.DatabaseLogsFailed, failedLogs.Length);
                    break;
                case ContentLogStatus.ErrorWritingToPermanentStorage:
                    LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.DatabaseLogsFailedRetry, failedLogs.Length);
                    break;
            }
        }


        /// <summary>
        /// The ticks come from processingStopwatch, which covers reading, upload and cleanup; a
        /// zero or negative value is ignored.
        /// </summary>
        private void UpdateDatabaseProcessingTime(long ticks)
        {
            if (ticks <= 0) { return; }

            switch (_StatusType)
            {
                case ContentLogStatus.OkToStore:
                    LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.DatabaseProcessingTime, ticks);
                    break;
                case ContentLogStatus.ErrorWritingToPermanentStorage:
                    LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.DatabaseProcessingTimeRetry, ticks);
                    break;
            }
        }

        #endregion

        #region Status Update Methods

        /// <summary>
        /// Files of successful logs are deleted after their status update; files of failed logs are
        /// deleted only when _ChangeFailedStatusTo is LogFileCorrupt. Deletion runs even if the
        /// status update failed, because UpdateStatusDatabase catches its own errors.
        /// </summary>
        private void UpdateStatusesAndDeleteFiles(IContentLogStatusRecord[] statusRecords, IContentLog[] successfulLogs, IContentLog[] failedLogs)
        {
            if (successfulLogs != null && successfulLogs.Length > 0)
            {
                UpdateStatusDatabase(successfulLogs, ContentLogStatus.LogFileProcessed);

                DeleteContentLogFiles(statusRecords, successfulLogs);
            }

            if (failedLogs != null && failedLogs.Length > 0)
            {
                UpdateStatusDatabase(failedLogs, _ChangeFailedStatusTo);

                if (_ChangeFailedStatusTo == ContentLogStatus.LogFileCorrupt)
                {
                    DeleteContentLogFiles(statusRecords, failedLogs);
                    // Writes one trace line for each record in the batch passed in.
                    TraceCorruptLogs(statusRecords);
                }
            }
        }


        private void TraceCorruptLogs(IContentLogStatusRecord[] statusRecords)
        {
            foreach (var statusRecord in statusRecords)
            {
                try
                {
                    // Log to the trace.
                    var message = String.Format(CultureInfo.InvariantCulture, "Failed to insert content log '{0}' into the database. Log is now flagged as corrupt.", statusRecord.LogFilePath);
                    LogServerTraces.DatabaseUploadProcessorTrace.TraceEvent(TraceEventType.Error, 0, message);
                }
                catch (OutOfMemoryException) { throw; }
                catch { }
            }
        }


        /// <summary>
        /// All ids go to the repository in one call; a log with a null Id makes .Value throw, so
        /// none of the batch is updated, and only a trace and a monitor message result.
        /// </summary>
        private void UpdateStatusDatabase(IContentLog[] contentLogs, ContentLogStatus status)
        {
            try
            {
                var ids = contentLogs.Select(item => item.Id.Value).ToArray();

                // Ask the status repository to update the status of the statusRecords.
                _StatusRepository.UpdateContentLogStatuses(ids, status);
            }
            catch (OutOfMemoryException) { throw; }
            catch (Exception ex)
            {
                LogServerTraces.DatabaseUploadProcessorTrace.TraceEvent(TraceEventType.Error, 0, "Error updating status database for content logs with status '{0}'. {1}", status, ex.Message);

                if (LogServerPerformanceCounter.MonitorIsConnected())
                {
                    var message = String.Format(CultureInfo.InvariantCulture, Resources.LogDatabaseUploaderLogSuccessfulError, ex.GetType().Name, ex.Message);
                    LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                }
            }
        }

        #endregion

        #region File/Folder Methods

        /// <summary>
        /// Maps each log to its file by joining the log Id to the record's LogId; logs with no
        /// matching record are skipped, and a log matching two records yields two paths.
        /// </summary>
        private void DeleteContentLogFiles(IContentLogStatusRecord[] statusRecords, IContentLog[] contentLogs)
        {
            try
            {
                // Get an array of the file paths.
                var filePaths = contentLogs.Join(statusRecords, cl => cl.Id.Value, sr => sr.LogId.Value, (cl, sr) => sr.LogFilePath)
                                            .Select(fp => Path.Combine(_RootFolder, fp))
                                            .ToArray();

                foreach (var filePath in filePaths)
                {
                    // Each delete has its own try so that one failure does not stop the rest;
                    // File.Delete does not throw for a missing file, and other failures are only
                    // reported to a connected monitor.
                    try
                    {
                        // Delete the file.
                        System.IO.File.Delete(filePath);
                    }
                    catch (OutOfMemoryException) { throw; }
                    catch (Exception exception)
                    {
                        if (LogServerPerformanceCounter.MonitorIsConnected())
                        {
                            var message = String.Format(CultureInfo.InvariantCulture, Resources.LogDatabaseUploaderLogSuccessfulError, exception.GetType().Name, exception.Message);
                            LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                        }
                    }
                }
            }
            catch (OutOfMemoryException) { throw; }
            catch (Exception exception)
            {
                // Reached if building the path list fails, for example on a null Id; in that case
                // no file is deleted.
                var message = String.Format(CultureInfo.InvariantCulture, Resources.LogDatabaseUploaderLogSuccessfulError, exception.GetType().Name, exception.Message);
                LogServerPerformanceCounter.SendMessageToMonitor(0, message);
            }
        }


        /// <returns>True if the log was logged as corrupt; otherwise False.</returns>
        private Boolean LogCorruptLogAndDelete(IContentLogStatusRecord statusRecord)
        {
            // The file is deleted before the status update, so if deletion throws, the status is
            // left unchanged; if the update throws after deletion, false is returned with the file
            // already gone.
            try
            {
                var filePath = Path.Combine(_RootFolder, statusRecord.LogFilePath);

                // Try to delete the corrupt file.
                if (File.Exists(filePath))
                {
                    LogServerTraces.DatabaseUploadProcessorTrace.TraceEvent(TraceEventType.Warning, 0, "Deleting corrupt log '{0}' at path '{1}'.", statusRecord.LogId, filePath);
                    File.Delete(filePath);
                    LogServerTraces.DatabaseUploadProcessorTrace.TraceEvent(TraceEventType.Warning, 0, "Successfully deleted corrupt log '{0}' at path '{1}'.", statusRecord.LogId, filePath);
                }
                else
                {
                    LogServerTraces.DatabaseUploadProcessorTrace.TraceEvent(TraceEventType.Warning, 0, "Corrupt log '{0}' does not exist at path '{1}'.", statusRecord.LogId, filePath);
                }

                // Update Status Repository.
                LogServerTraces.DatabaseUploadProcessorTrace.TraceEvent(TraceEventType.Warning, 0, "Updating status repository for corrupt log '{0}'.", statusRecord.LogId);
                _StatusRepository.UpdateContentLogStatus(statusRecord.LogId.Value, ContentLogStatus.LogFileCorrupt);
                LogServerTraces.DatabaseUploadProcessorTrace.TraceEvent(TraceEventType.Warning, 0, "Successfully updated status repository for corrupt log '{0}'.", statusRecord.LogId);

                // Return
                return true;
            }
            catch (Exception exception)
            {
                LogServerTraces.DatabaseUploadProcessorTrace.TraceEvent(TraceEventType.Warning, 0, "Error deleting corrupt log '{0}'. {1}", statusRecord.LogId, exception.Message);

                if (LogServerPerformanceCounter.MonitorIsConnected())
                {
                    var message = String.Format(CultureInfo.InvariantCulture, Resources.LogDatabaseUploaderLogCorruptError, exception.GetType().Name, exception.Message);
                    LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                }

                return false;
            }
        }


        /// <summary>
        /// This method sets the status of the supplied record to Error Writing To Permanent Storage.
        /// </summary>
        private void LogFailed(IContentLogStatusRecord statusRecord)
        {
            // Changes only the status; the file is left in place.
            try
            {
                // Ask the status repository to update the status of this status record.
                _StatusRepository.UpdateContentLogStatus(statusRecord.LogId.Value, ContentLogStatus.ErrorWritingToPermanentStorage);
            }
            catch (Exception exception)
            {
                if (LogServerPerformanceCounter.MonitorIsConnected())
                {
                    var message = String.Format(CultureInfo.InvariantCulture, Resources.LogDatabaseUploaderLogFailedError, exception.GetType().Name, exception.Message);
                    LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                }
            }
        }


        /// <summary>
        /// This method sets the status of the supplied record to Log File Processed.
        /// </summary>
        private void LogSuccessful(IContentLogStatusRecord statusRecord)
        {
            // The status update comes first; if it throws, the file is not deleted and the monitor
            // is told.
            try
            {
                // Ask the status repository to update the status of this status record.
                _StatusRepository.UpdateContentLogStatus(statusRecord.LogId.Value, ContentLogStatus.LogFileProcessed);

                // Delete the content log file.
                var filePath = Path.Combine(_RootFolder, statusRecord.LogFilePath);
                File.Delete(filePath);
            }
            catch (Exception exception)
            {
                var message = String.Format(CultureInfo.InvariantCulture, Resources.LogDatabaseUploaderLogSuccessfulError, exception.GetType().Name, exception.Message);
                LogServerPerformanceCounter.SendMessageToMonitor(0, message);
            }
        }

        #endregion

        #region IDisposable Methods

        /// <inheritdoc />
        public void Dispose()
        {
            // Monitor locks are re-entrant, so Dispose(true) can take _StartStopLock again on the
            // same thread without blocking.
            lock (_StartStopLock)
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }


        /// <summary>
        /// _IsDisposed makes repeat calls do nothing; a running uploader is shut down first, and if
        /// that shutdown throws, _IsDisposed stays false.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            if (!_IsDisposed)
            {
                if (disposing)
                {
                    // Dispose of managed resources.
                    if (IsStarted)
                    {
                        lock (_StartStopLock)
                        {
                            if (IsStarted)
                            {
                                // Records that the stop was caused by Dispose, then runs the same
                                // steps as Shutdown.
                                _EventLogWriter.LogDatabaseUploaderStoppingDueToDispose();
                                OnShutdown();
                            }
                        }
                    }
                }

                _IsDisposed = true;
            }
        }

        #endregion
    }
}
