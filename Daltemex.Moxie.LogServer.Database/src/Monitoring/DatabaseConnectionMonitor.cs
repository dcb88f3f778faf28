/*
 * Turns connection success and failure events from an IDatabaseConnectionMonitorable into event
 * log entries: one for the first record, then one only when availability changes. The two handlers
 * enqueue records, and ProcessQueue drains them in order, compares each with the last state and
 * writes the available or unavailable message, raising LastWriteSucceededChanged on each logged
 * change. In the default mode a long-running task drains the queue about once a second; with
 * processImmediately the handlers drain it on the raising thread. StartService subscribes and
 * starts the task, StopService unsubscribes, cancels and waits for it, and Dispose stops a running
 * monitor.
 */
using Daltemex.Common;
using Daltemex.Common.Diagnostics;
using Daltemex.Common.Diagnostics.Exceptions;
using Daltemex.Moxie.LogServer.Database.Properties;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Daltemex.Moxie.LogServer.Database.Monitoring
{
    /// <summary>
    /// Monitors database connection attempts and logs changes in connection availability.
    /// </summary>
    public class DatabaseConnectionMonitor : IDatabaseConnectionMonitor, IDisposable
    {
        /// <summary>
        /// Source of the connection events; handlers are attached in OnStartService and detached in
        /// StopServiceInternal.
        /// </summary>
        private readonly IDatabaseConnectionMonitorable _Monitorable;
        private readonly IEventLogWriter _EventLogWriter;
        /// <summary>
        /// Formats exceptions with inner exceptions and without stack traces, for both the
        /// unavailable entry and the critical-error entry.
        /// </summary>
        private readonly ExceptionStringGenerator _ExceptionStringGenerator = new ExceptionStringGenerator(new ExceptionStringGeneratorConfiguration() { InnerExceptions = true, StackTrace = false });
        private readonly TimeSpan _ProcessingInterval;
        private readonly string _ConnectionAvailableMessage;
        private readonly string _ConnectionUnavailableMessage;
        /// <summary>
        /// Serializes start and stop so the started flag, the subscriptions and the task change
        /// together.
        /// </summary>
        private readonly object _StartStopLock = new object();
        /// <summary>
        /// Held by ProcessingLoop for its whole run; StopServiceInternal takes it after cancelling,
        /// so the queue is nulled only once the loop has returned.
        /// </summary>
        private readonly object _ProcessQueueLockObject = new object();

        /// <summary>
        /// Created anew on each start and set to null on stop; filled by the two handlers and
        /// drained by ProcessQueue.
        /// </summary>
        private ConcurrentQueue<SuccessFailureRecord> _Queue;
        /// <summary>
        /// Replaced on start once a stop has cancelled it, so a restarted loop gets a fresh token.
        /// </summary>
        private CancellationTokenSource _CancellationTokenSource = new CancellationTokenSource();
        private CancellationToken _CancellationToken;

        private Task _Task;
        private bool _IsDisposing;
        private bool _IsDisposed;

        /// <summary>
        /// When true, no background task is created and each handler drains the queue itself.
        /// </summary>
        private readonly bool _ProcessImmediately;

        /// <summary>
        /// Occurs whenever the underlying transport fails, for example, if the database server becomes unavailable.
        /// </summary>
        public event EventHandler Faulted;

        /// <summary>
        /// Raised from OnProcessingTaskException when the processing task ends with an exception.
        /// </summary>
        private void OnFaulted()
        {
            if (Faulted != null)
            {
                Faulted(this, new EventArgs());
            }
        }


        /// <summary>
        /// Gets a value indicating whether the underlying transport is started.
        /// </summary>
        public bool IsStarted
        {
            get { return _IsStarted; }
        }
        /// <summary>
        /// Set only after a successful start and cleared only after a successful stop, both under
        /// _StartStopLock.
        /// </summary>
        private bool _IsStarted;

        /// <summary>
        /// Initializes a new instance of the DatabaseConnectionMonitor class.
        /// </summary>
        public DatabaseConnectionMonitor(IDatabaseConnectionMonitorable monitorable, string connectionAvailableMessage, string connectionUnavailableMessage)
            : this(monitorable, connectionAvailableMessage, connectionUnavailableMessage, new EventLogWriter(), TimeSpan.FromSeconds(5), false)
        {
        }

        /// <summary>
        /// Dependencies are injectable here; the public constructor passes a new EventLogWriter,
        /// five seconds and false.
        /// </summary>
        internal DatabaseConnectionMonitor(IDatabaseConnectionMonitorable monitorable, string connectionAvailableMessage, string connectionUnavailableMessage, IEventLogWriter eventLogWriter, TimeSpan processingInterval, bool processImmediately)
        {
            if (monitorable == null)
            {
                throw new ArgumentNullException("monitorable");
            }

            if (eventLogWriter == null)
            {
                throw new ArgumentNullException("eventLogWriter");
            }

            if (connectionAvailableMessage == null)
            {
                throw new ArgumentNullException("connectionAvailableMessage");
            }

            if (connectionUnavailableMessage == null)
            {
                throw new ArgumentNullException("connectionUnavailableMessage");
            }

            _Monitorable = monitorable;
            _EventLogWriter = eventLogWriter;
            _ProcessingInterval = processingInterval;
            _ProcessingInterval = default(TimeSpan);
            _ConnectionAvailableMessage = connectionAvailableMessage;
            _ConnectionUnavailableMessage = connectionUnavailableMessage;
            _ProcessImmediately = processImmediately;
        }

        #region Destructor

        // Summary:
        //     Finalizes the instance of this class.
        ~DatabaseConnectionMonitor()
        {
            // The finalizer path passes false, so it neither stops the service nor disposes the
            // token source.
            Dispose(false);
        }

        #endregion

        #region StartService

        /// <summary>
        /// Starts the monitor.
        /// </summary>
        public void StartService()
        {
            // Also rejects calls made while Dispose is still running.
            ThrowIfDisposed();

            // Thread-safe!

            if (_IsStarted)
            {
                throw new InvalidOperationException("Service is already started.");
            }

            // The unlocked check above fails fast; this recheck under the lock keeps two
            // concurrent callers from both starting.
            lock (_StartStopLock)
            {
                if (_IsStarted)
                {
                    throw new InvalidOperationException("Service is already started.");
                }

                // It is okay if this throws an exception, in fact, that way StopService() will not be called.
                // Leave it up to the user to retry the operation or finish the operation and dispose the instance.
                OnStartService();
                _IsStarted = true;
            }
        }

        private void OnStartService()
        {
            try
            {
                _EventLogWriter.DatabaseConnectionMonitorStarting();

                // The queue exists before the handlers are attached, so an event raised right
                // after subscription has somewhere to go.
                _Queue = new ConcurrentQueue<SuccessFailureRecord>();

                _Monitorable.EstablishConnectionSucceeded += Monitorable_EstablishConnectionSucceeded;
                _Monitorable.EstablishConnectionFailed += Monitorable_EstablishConnectionFailed;

                // On the first start the initial source is uncancelled and is reused; a cancelled
                // source cannot be reset, so it is replaced.
                if (_CancellationTokenSource.IsCancellationRequested)
                {
                    _CancellationTokenSource.Dispose();
                    _CancellationTokenSource = new CancellationTokenSource();
                }

                _CancellationToken = _CancellationTokenSource.Token;

                if (!_ProcessImmediately)
                {
                    // Passing the token to the Task cancels it if a stop comes before it runs;
                    // LongRunning fits a loop that occupies a thread for the whole started period.
                    _Task = new Task(() => ProcessingLoop(_CancellationToken), _CancellationToken, TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning);
                    // A normal return after cancellation counts as completion, so this
                    // continuation runs only for a faulted or cancelled task.
                    _Task.ContinueWith(t => OnProcessingTaskException(t), TaskContinuationOptions.NotOnRanToCompletion);
                    _Task.Start();
                }

                _EventLogWriter.DatabaseConnectionMonitorStarted();
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Logs the exception type name and message, then rethrows so the caller still sees
                // the failure and _IsStarted stays false.
                _EventLogWriter.DatabaseConnectionMonitorStartError(ex.GetType().Name, ex.Message);

                throw;
            }
        }
        #endregion StartService

        #region StopService

        /// <summary>
        /// Stops the monitor.
        /// </summary>
        public void StopService()
        {
            ThrowIfDisposed();
            // Passing true makes a public stop on a stopped monitor throw; Dispose passes false
            // instead.
            StopServiceInternal(true);
        }

        private void StopServiceInternal(bool throwIfStopped)
        {
            // Thread-safe!

            if (!_IsStarted)
            {
                if (throwIfStopped)
                {
                    throw new InvalidOperationException("Service is already stopped.");
                }

                return;
            }

            lock (_StartStopLock)
            {
                if (!_IsStarted)
                {
                    if (throwIfStopped)
                    {
                        throw new InvalidOperationException("Service is already stopped.");
                    }

                    return;
                }

                try
                {
                    _EventLogWriter.DatabaseConnectionMonitorStopping();

                    // Detaching the handlers keeps further events from reaching the queue that is
                    // discarded below.
                    _Monitorable.EstablishConnectionSucceeded -= Monitorable_EstablishConnectionSucceeded;
                    _Monitorable.EstablishConnectionFailed -= Monitorable_EstablishConnectionFailed;

                    // *** CRITICAL, new, false positive on static analysis ***
                    // ReSharper disable once MethodSupportsCancellation
                    _CancellationTokenSource.Cancel();

                    // The cancel above makes the loop's one-second wait throw, so the loop returns
                    // and releases this lock; only then is the queue dropped. In immediate mode no
                    // loop holds this lock.
                    lock (_ProcessQueueLockObject)
                    {
                        _Queue = null; // Eat the queue so it does not leak, new tasks will start only if one starts...
                    }

                    try
                    {
                        if (!_ProcessImmediately && _Task != null)
                        {
                            // Waits up to two minutes for the loop to finish; a timeout is logged
                            // as a warning and the stop carries on.
                            if (!_Task.Wait(TimeSpan.FromMinutes(2)))
                            {
                                _EventLogWriter.DatabaseConnectionMonitorStopTaskWaitTimeout();
                            }

                            // Task.Dispose throws InvalidOperationException for a task that has
                            // not completed, as after a timeout; the catch below swallows it and
                            // _Task stays set.
                            _Task.Dispose();
                            _Task = null;
                        }
                    }
                    catch (InvalidOperationException)
                    {
                    }

                    _EventLogWriter.DatabaseConnectionMonitorStopped();
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Logs and rethrows; _IsStarted stays true, so a later StopService can try
                    // again.
                    _EventLogWriter.DatabaseConnectionMonitorStopError(ex.GetType().Name, ex.Message);

                    throw;
                }

                // Reached only when every stop step succeeded.
                _IsStarted = false;
            }
        }
        #endregion StopService

        #region ProcessingLoop
        /// <summary>
        /// Each pass drains the queue and then pauses about a second, so a queued record is logged
        /// roughly within a second.
        /// </summary>
        private void ProcessingLoop(CancellationToken cancellationToken)
        {
            lock (_ProcessQueueLockObject)
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        ProcessQueue(cancellationToken);

                        using (ManualResetEventSlim mre = new ManualResetEventSlim())
                        {
                            // The event is never set, so this Wait is a one-second pause that ends
                            // early by throwing OperationCanceledException once the token is
                            // cancelled.
                            mre.Wait(TimeSpan.FromSeconds(1), cancellationToken);
                        }
                    }
                    catch (OutOfMemoryException)
                    {
                        throw;
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation is the normal exit: a note goes to the connected monitor,
                        // if any, and the return lets the task run to completion, so the
                        // faulted-task continuation is not triggered.
                        if (LogServerPerformanceCounter.MonitorIsConnected())
                        {
                            string message = string.Format(CultureInfo.InvariantCulture, Resources.DatabaseConnectionMonitorCancelled);
                            LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Other exceptions are reported to the monitor and the loop starts its
                        // next pass; OutOfMemoryException is rethrown above and faults the task.
                        if (LogServerPerformanceCounter.MonitorIsConnected())
                        {
                            string message = string.Format(CultureInfo.InvariantCulture, Resources.DatabaseConnectionMonitorError, ex.Message);
                            LogServerPerformanceCounter.SendMessageToMonitor(0, message);
                        }
                    }
                }
            }
        }
        #endregion ProcessingLoop

        #region ProcessQueue
        private void ProcessQueue(CancellationToken cancellationToken)
        {
            bool quit = false;

            // ReSharper disable once RedundantBoolCompare - Called from multiple places.
            while (_Queue.Count > 0 && quit == false)
            {
                // Checked before each record so a stop does not wait for a long backlog to drain.
                if (cancellationToken.IsCancellationRequested)
                    return;

                SuccessFailureRecord record = null;
                // If the queue was emptied between the Count check and here, quit ends the pass.
                if (_Queue.TryDequeue(out record))
                {
                    // Example: success, success, failure, failure, success gives three entries
                    // (available, unavailable, available); the repeats match _LastWriteSucceeded
                    // and are dropped. The state survives stop and restart, so after a restart a
                    // record equal to it is not logged again.
                    if (!_LastWriteSucceeded.HasValue || record.Success != _LastWriteSucceeded.Value || _FirstTimeProcessingQueue)
                    {
                        _FirstTimeProcessingQueue = false;

                        // The setter raises LastWriteSucceededChanged, so subscribers hear of each
                        // logged transition before its entry is written.
                        LastWriteSucceeded = record.Success;

                        try
                        {
                            if (LastWriteSucceeded)
                            {
                                _EventLogWriter.Write("Daltemex Moxie Log Server", _ConnectionAvailableMessage, System.Diagnostics.EventLogEntryType.Information, EventLogArea.DatabaseConnectionMonitoring);
                            }
                            else
                            {
                                string exceptionStringGenerator = string.Empty;
                                if (record.Exception != null)
                                {
                                    // The blank line separates the configured unavailable message
                                    // from the exception text; with no exception the entry is the
                                    // message alone.
                                    exceptionStringGenerator = "\r\n\r\n" + _ExceptionStringGenerator.GetExceptionString(record.Exception);
                                }

                                string details = string.Format(CultureInfo.InvariantCulture, "{0}{1}", _ConnectionUnavailableMessage, exceptionStringGenerator);

                                _EventLogWriter.Write("Daltemex Moxie Log Server", details, System.Diagnostics.EventLogEntryType.Error, EventLogArea.DatabaseConnectionMonitoringError);
                            }
                        }
                        catch (OutOfMemoryException)
                        {
                            throw;
                        }
                        catch
                        {
                            // If event logging a message fails, we can't do anything else really.
                        }
                    }
                }
                else
                {
                    quit = true;
                }
            }
        }
        #endregion ProcessQueue

        #region OnProcessingTaskException

        /// <summary>
        /// Acts only when the task carries an exception. It writes the critical-error entry and
        /// then raises Faulted, each in its own guard.
        /// </summary>
        private void OnProcessingTaskException(Task t)
        {
            if (t != null && t.Exception != null)
            {
                try
                {
                    string message = _ExceptionStringGenerator.GetExceptionString(t.Exception);
                    string details = string.Format(CultureInfo.InvariantCulture, Resources.DatabaseConnectionMonitorCriticalError, message);

                    _EventLogWriter.Write("Daltemex Moxie Log Server", details, System.Diagnostics.EventLogEntryType.Error, EventLogArea.DatabaseConnectionMonitoringError);
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch
                {
                    // Still gonna call OnFaulted even if the above fails.
                }

                try
                {
                    OnFaulted();
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch
                {
                    // Nothing more we can do.
                }
            }
        }
        #endregion OnTaskException

        #region LastWriteSucceeded
        /// <summary>
        /// Gets a value indicating whether the last log write operation to the database succeeded.
        /// </summary>
        public bool LastWriteSucceeded
        {
            get
            {
                // Before any record has been processed the state is unknown and reported as false.
                if (!_LastWriteSucceeded.HasValue)
                {
                    return false;
                }

                return _LastWriteSucceeded.Value;
            }
            private set
            {
                // Every assignment raises the event; ProcessQueue assigns only for the first
                // record or on a transition.
                _LastWriteSucceeded = value;
                OnLastWriteSucceededChanged();
            }
        }
        private bool? _LastWriteSucceeded;
        /// <summary>
        /// Makes the first dequeued record always logged; cleared on that record and never set
        /// again.
        /// </summary>
        private bool _FirstTimeProcessingQueue = true;


        /// <summary>
        /// Occurs when the value of the LastWriteSucceeded property of an instance of DatabaseConnectionMonitor changes.
        /// </summary>
        public event EventHandler LastWriteSucceededChanged;

        private void OnLastWriteSucceededChanged()
        {
            if (LastWriteSucceededChanged != null)
            {
                LastWriteSucceededChanged(this, new EventArgs());
            }
        }

        void Monitorable_EstablishConnectionSucceeded(object sender, EventArgs e)
        {
            // In immediate mode the drain and its event log writes happen here, on the thread that
            // raised the event.
            _Queue.Enqueue(new SuccessFailureRecord(true, null));

            if (_ProcessImmediately)
                ProcessQueue(_CancellationToken);
        }

        void Monitorable_EstablishConnectionFailed(object sender, ExceptionEventArgs e)
        {
            _Queue.Enqueue(new SuccessFailureRecord(false, e.Exception));

            if (_ProcessImmediately)
                ProcessQueue(_CancellationToken);

            // Incremented for every failure event, whether or not it changed the logged state.
            LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.DatabaseConnectionFailed, 1L);
        }
        #endregion LastWriteSucceeded

        #region Dispose
        /// <summary>
        /// Stops the monitor and releases its resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources used by the monitor.
        /// </summary>
        /// <param name="disposing">True when called from Dispose, false when called from the finalizer.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Set before the disposed check so ThrowIfDisposed rejects public calls that arrive
            // while teardown runs.
            _IsDisposing = true;

            if (_IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Passing false lets Dispose run on a monitor that was never started or is already
                // stopped without throwing.
                StopServiceInternal(false);
                _CancellationTokenSource.Dispose();
            }

            _IsDisposed = true;

            _IsDisposing = false;
        }
        #endregion Dispose

        #region ThrowIfDisposed
        /// <summary>
        /// Throws an ObjectDisposedException if the instance is disposing or disposed.
        /// </summary>
        protected void ThrowIfDisposed()
        {
            if (_IsDisposing || _IsDisposed)
            {
                throw new ObjectDisposedException("DatabaseWriteMonitor");
            }
        }
        #endregion ThrowIfDisposed

        #region SuccessFailureRecord
        /// <summary>
        /// Immutable record of one connection attempt; Exception is null for successes.
        /// </summary>
        private class SuccessFailureRecord
        {
            public bool Success { get; private set; }
            public Exception Exception { get; private set; }
            public SuccessFailureRecord(bool success, Exception exception)
            {
                Success = success;
                Exception = exception;
            }
        }
        #endregion SuccessFailureRecord
    }
}
