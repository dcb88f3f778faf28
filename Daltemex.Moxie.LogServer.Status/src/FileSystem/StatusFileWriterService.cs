/*
 * Runs a background loop that, while started, keeps per-computer status files current from the
 * status repository. StartService creates a cancellation source and a task running Work.
 * StopService cancels that task and waits for it, and one lock serializes both calls and guards
 * the IsStarted flag. Each pass of Work checks the repository connection and raises the success or
 * failure event, then refreshes a cached, name-sorted computer list at most every 30 seconds. It
 * then hands each computer to a fresh StatusFileWriterLogic in parallel before pausing. An
 * exception that escapes the loop is reported to the monitor and the event log, and raises
 * Faulted.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Daltemex.Common.Diagnostics;
using Daltemex.Common.Diagnostics.Exceptions;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Daltemex.Moxie.LogServer.Status.Database;
using Daltemex.Moxie.LogServer.Status.Database.Monitoring;
using Daltemex.Moxie.LogServer.Status.Properties;

namespace Daltemex.Moxie.LogServer.Status.FileSystem
{
    /// <summary>
    /// This service monitors the databse and writes status files to the file system
    /// for daciliate for multi-tenancy.
    /// </summary>
    public sealed class StatusFileWriterService : IStatusFileWriterService, IStatusRepositoryConnectionMonitorable, IDisposable
    {
        /// <summary>
        /// Pause in milliseconds between passes of Work, taken once every computer has been
        /// processed.
        /// </summary>
        private const int _ExecutionTime = 1000;
        private readonly object _StartStopLock = new object();
        /// <summary>
        /// Used only in OnFaulted to turn the task's exception into event log text; stack traces
        /// are left out and inner exceptions are kept.
        /// </summary>
        private readonly ExceptionStringGenerator _ExceptionStringGenerator = new ExceptionStringGenerator(new ExceptionStringGeneratorConfiguration() { StackTrace = false, InnerExceptions = true });
        private readonly IEventLogWriter _EventLogWriter = new EventLogWriter();
        private CancellationTokenSource _CancellationTokenSource;
        private Task _Task;
        private readonly string _RootDirectory;
        private readonly StatusFileWriterConfiguration _Configuration;
        private readonly ILogServerStatusRepository _StatusRepository;
        private readonly StatusFileWriterLogic _StatusFileWriterLogic;
        private bool _IsDisposed;

        #region Events (in alphabetically order)

        /// <summary>
        /// Each public event forwards subscriptions to a private backing event, and the On methods
        /// below raise it only when a handler is attached. The connection events are raised from
        /// the worker task on every pass, not only when the state changes.
        /// </summary>
        private event EventHandler _StatusRepositoryConnectionSucceeded;
        public event EventHandler StatusRepositoryConnectionSucceeded { add { _StatusRepositoryConnectionSucceeded += value; } remove { _StatusRepositoryConnectionSucceeded -= value; } }
        private void OnStatusRepositoryConnectionSucceeded()
        {
            if (_StatusRepositoryConnectionSucceeded != null) _StatusRepositoryConnectionSucceeded(this, new EventArgs());
        }

        private event EventHandler _StatusRepositoryConnectionFailed;
        public event EventHandler StatusRepositoryConnectionFailed { add { _StatusRepositoryConnectionFailed += value; } remove { _StatusRepositoryConnectionFailed -= value; } }
        private void OnStatusRepositoryConnectionFailed()
        {
            if (_StatusRepositoryConnectionFailed != null) _StatusRepositoryConnectionFailed(this, new EventArgs());
        }

        private event EventHandler _Faulted;
        public event EventHandler Faulted { add { _Faulted += value; } remove { _Faulted -= value; } }
        private void OnFaulted()
        {
            if (_Faulted != null) _Faulted(this, new EventArgs());
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Set only inside the start/stop lock, and only after OnStartService or OnStopService has
        /// returned without throwing.
        /// </summary>
        public bool IsStarted { get; private set; }

        #endregion

        #region CTORs

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rootDirectory">The directory to read and write the status files.</param>
        /// <param name="statusRepository">The status repository.</param>
        public StatusFileWriterService(string rootDirectory, ILogServerStatusRepository statusRepository)
            : this(rootDirectory, new StatusFileWriterConfiguration(), statusRepository)
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rootDirectory">The directory to read and write the status files.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="statusRepository">The status repository.</param>
        public StatusFileWriterService(string rootDirectory, StatusFileWriterConfiguration configuration, ILogServerStatusRepository statusRepository)
        {
            // Null checks come before the whitespace check, so a whitespace root with a null
            // configuration is reported as a null configuration.
            if (rootDirectory == null) throw new ArgumentNullException("rootDirectory");
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (string.IsNullOrWhiteSpace(rootDirectory)) throw new ArgumentException("Empty or whitespace.", "rootDirectory");
            if (statusRepository == null) throw new ArgumentNullException("statusRepository");

            _StatusRepository = statusRepository;
            _StatusFileWriterLogic = new StatusFileWriterLogic(rootDirectory, statusRepository);

            _RootDirectory = rootDirectory;
            _Configuration = configuration;
        }

        #endregion

        #region Public Methods (in alphabetical order)

        /// <summary>
        /// Starts the service.
        /// </summary>
        public void StartService()
        {
            // The check before the lock fails fast. The repeat inside the lock catches a second
            // caller that passed the first check while another start was still in progress.
            if (IsStarted) throw new InvalidOperationException("StatusFileWriterService is already started.");
            lock (_StartStopLock)
            {
                if (IsStarted) throw new InvalidOperationException("StatusFileWriterService is already started.");
                OnStartService();
                IsStarted = true;
            }
        }

        /// <summary>
        /// Stops the service.
        /// </summary>
        public void StopService()
        {
            if (!IsStarted) throw new InvalidOperationException("StatusFileWriterService is already stopped.");
            lock (_StartStopLock)
            {
                if (!IsStarted) throw new InvalidOperationException("StatusFileWriterService is already stopped.");
                OnStopService();
                IsStarted = false;
            }
        }

        #endregion

        #region Private Methods (in alphabetical order)

        private void OnStartService()
        {
            try
            {
                _EventLogWriter.StatusFileWriterServiceStarting();
                _CancellationTokenSource = new CancellationTokenSource();
                // The task is created unstarted so the fault continuation can be attached before
                // it runs. It captures the token from the source assigned just above.
                _Task = new Task(() => { Work(_CancellationTokenSource.Token); });
                _Task.ContinueWith(t =>
                {
                    // Acts only when the task's Exception is set, that is, when an exception
                    // escaped Work; the normal return after cancellation reports nothing.
                    if (t != null && t.Exception != null) OnFaulted(t.Exception);
                });
                _Task.Start();
                _EventLogWriter.StatusFileWriterServiceStarted();
            }
            catch (OutOfMemoryException) { throw; }
            catch (Exception e)
            {
                // Logs the failure and then rethrows, so StartService leaves IsStarted false.
                _EventLogWriter.StatusFileWriterServiceStartError(e.GetType().Name, e.Message);
                throw;
            }
        }

        private void OnStopService()
        {
            try
            {
                _EventLogWriter.StatusFileWriterServiceStopping();
                // Cancelling ends Work at its next token check, which may be inside a Sleep,
                // inside Parallel.ForEach, or at the loop condition.
                _CancellationTokenSource.Cancel();
                // Waits at most two minutes. If that runs out, only an event log entry is written,
                // and the still running task and its token source are left undisposed.
                if (!_Task.Wait(TimeSpan.FromMinutes(2))) _EventLogWriter.StatusFileWriterServiceStopTaskWaitTimeout();
                else
                {
                    _Task.Dispose();
                    _CancellationTokenSource.Dispose();
                }
                // The fields are cleared in both outcomes, so a later start builds a new token
                // source and task.
                _Task = null;
                _CancellationTokenSource = null;
                _EventLogWriter.StatusFileWriterServiceStopped();
            }
            catch (OutOfMemoryException) { throw; }
            catch (Exception e)
            {
                // Rethrowing here leaves IsStarted true in both StopService and Dispose.
                _EventLogWriter.StatusFileWriterServiceStopError(e.GetType().Name, e.Message);
                throw;
            }
        }

        private void OnFaulted(AggregateException aggregateException)
        {
            // Each of the three steps has its own try, so a failure in monitor messaging or event
            // log writing still lets the later steps run. Every exception except
            // OutOfMemoryException is swallowed.
            try
            {
                if (LogServerPerformanceCounter.MonitorIsConnected()) LogServerPerformanceCounter.SendMessageToMonitor(0, Resources.StatusFileWriterServiceCriticalErrorMonitor);
            }
            catch (OutOfMemoryException) { throw; }
            catch { }
            try
            {
                var exceptionString = _ExceptionStringGenerator.GetExceptionString(aggregateException);
                var eventLogString = string.Format(CultureInfo.InvariantCulture, Resources.StatusFileWriterServiceCriticalErrorEventLog, exceptionString);
                _EventLogWriter.Write("Daltemex Moxie Log Server", eventLogString, EventLogEntryType.Error, EventLogArea.Status);
            }
            catch (OutOfMemoryException) { throw; }
            catch { }
            try { OnFaulted(); }
            catch (OutOfMemoryException) { throw; }
            catch { }
        }

        private void Work(CancellationToken cancelToken)
        {
            // MinValue together with a null list forces the computers to be loaded on the first
            // pass.
            var dateTimeRefreshComputers = DateTime.MinValue;
            IClientLoggingAgentComputerRecord[] computerRecords = null;
            while (!cancelToken.IsCancellationRequested)
            {
                try
                {
                    // If we can't connect to the database 
                    // then lets sleep this thread for 15 seconds
                    // and try again.
                    if (_StatusRepository.CanConnect()) OnStatusRepositoryConnectionSucceeded();
                    else
                    {
                        // When not connected, the pass skips the computers and waits 15 seconds. A
                        // cancellation during that wait throws and ends the loop through the
                        // OperationCanceledException catch.
                        OnStatusRepositoryConnectionFailed();
                        Sleep(TimeSpan.FromSeconds(15), cancelToken);
                        continue;
                    }

                    // Get computers every 30 seconds if we don't have any.
                    if (computerRecords == null || dateTimeRefreshComputers.AddSeconds(30) < DateTime.Now)
                    {
                        // The list is reloaded when none is cached or the last load is older than
                        // 30 seconds. For example, a list loaded at 10:00:00 is reused until a
                        // pass that starts after 10:00:30. It is sorted by computer name and kept
                        // between passes.
                        computerRecords = _StatusRepository.GetComputers().OrderBy(item => item.ComputerName).ToArray();

                        dateTimeRefreshComputers = DateTime.Now;

                        var monitorMessage = string.Format(CultureInfo.InvariantCulture, Resources.StatusFileWriterServiceRetrievedClaComputers, computerRecords.Length);
                        // Reports the number of computers loaded, once per reload.
                        LogServerPerformanceCounter.SendMessageToMonitor(0, monitorMessage);
                    }

                    Action<IClientLoggingAgentComputerRecord> work = (computerName) =>
                    {
                        // Once a stop is requested, each pending computer stops here instead of
                        // the whole list being finished.
                        cancelToken.ThrowIfCancellationRequested();

                        // Each thread must have it's own statusFileWriterLogic={performance concern}.
                        var statusFileWriterLogic = new StatusFileWriterLogic(_RootDirectory, _StatusRepository);

                        statusFileWriterLogic.EnsureStatusForCla(computerName);
                    };
                    // At most StatusProcessingMaximumThreads computers are processed at once.
                    // Parallel.ForEach collects exceptions thrown by EnsureStatusForCla into an
                    // AggregateException. The general catch below reports it to the monitor, and
                    // the loop continues with the next pass.
                    Parallel.ForEach(computerRecords, new ParallelOptions { CancellationToken = cancelToken, MaxDegreeOfParallelism = _Configuration.StatusProcessingMaximumThreads }, work);

                    // Pauses one second between passes; a cancellation during the pause ends the
                    // loop.
                    Sleep(_ExecutionTime, cancelToken);
                }
                catch (OperationCanceledException) { break; }
                catch (OutOfMemoryException) { throw; }
                catch (Exception ex)
                {
                    // Errors other than cancellation and OutOfMemoryException are reported only
                    // when a monitor is connected, otherwise dropped, and the loop keeps running.
                    // An OutOfMemoryException leaves Work and faults the task, which triggers
                    // OnFaulted.
                    if (LogServerPerformanceCounter.MonitorIsConnected())
                    {
                        var monitorMessage = string.Format(CultureInfo.InvariantCulture, Resources.StatusFileWriterServiceError, ex.Message);
                        LogServerPerformanceCounter.SendMessageToMonitor(0, monitorMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Sleeps.
        /// </summary>
        /// <param name="milliseconds">The number of milliseconds to sleep.</param>
        /// <param name="cancelToken">The cancellation token.</param>
        private void Sleep(Int32 milliseconds, CancellationToken cancelToken)
        {
            Sleep(TimeSpan.FromMilliseconds(milliseconds), cancelToken);
        }

        /// <summary>
        /// Sleeps.
        /// </summary>
        /// <param name="duration">The length of time to sleep.</param>
        /// <param name="cancelToken">The cancellation token.</param>
        private void Sleep(TimeSpan duration, CancellationToken cancelToken)
        {
            using (ManualResetEventSlim manualResetEvent = new ManualResetEventSlim())
            {
                // The event is never set, so this is only a delay. It either times out or throws
                // OperationCanceledException once the token is cancelled.
                manualResetEvent.Wait(duration, cancelToken);
            }
        }

        #endregion

        #region IDisposable Methods (in alphabetical order)

        public void Dispose()
        {
            if (!_IsDisposed)
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
        private void Dispose(bool disposing)
        {
            if (!_IsDisposed)
            {
                if (disposing)
                {
                    // Stopping uses the same lock and double check as StopService, but does not
                    // throw when the service is already stopped. The object is marked disposed
                    // only after the stop succeeds, so after a failed stop Dispose can be called
                    // again.
                    if (IsStarted)
                    {
                        lock (_StartStopLock)
                        {
                            if (IsStarted)
                            {
                                OnStopService();
                                IsStarted = false;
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
