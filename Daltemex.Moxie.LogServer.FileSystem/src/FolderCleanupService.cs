using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Daltemex.Common.Diagnostics;
using Daltemex.Common.Diagnostics.Exceptions;
using Daltemex.Moxie.LogServer.FileSystem.Properties;

namespace Daltemex.Moxie.LogServer.FileSystem
{
    /// <summary>
    /// Service to periodically clean up the configured root folder.
    /// Control parameters are defined by the FolderCleanupConfiguration.
    /// Example:
    /// FolderCleanupConfiguration configuration = new FolderCleanupConfiguration()
    ///  {
    ///   Frequency = TimeSpan.FromMinutes(5),
    ///   }
    /// var folderCleanupService = new FolderCleanupService(  folder,  configuration); )
    /// 
    /// 
    /// Call StartService() to start it, Call StopService().
    /// 
    /// </summary>
    public class FolderCleanupService : IDisposable
    {
        #region Constructors
        /// <summary>
        /// Creates a new instance of the FolderCleanupService using the given configuration.
        /// </summary>
        /// <param name="rootFolder">The root folder to monitor.</param>
        /// <param name="configuration">The service configuration.</param>
        public FolderCleanupService(string rootFolder, FolderCleanupConfiguration configuration)
        {
            if (rootFolder == null)
            {
                throw new ArgumentNullException("rootFolder");
            }
            // Null is checked first so that it gets ArgumentNullException rather than
            // ArgumentException.
            if (String.IsNullOrWhiteSpace(rootFolder))
            {
                throw new ArgumentException("Empty or whitespace.", "rootFolder");
            }
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            _RootFolder = rootFolder;
            _Configuration = configuration;
        }
        #endregion Constructors

        #region Events
        /// <summary>
        /// An event triggered when the service faults.  This is triggered in the context of a
        /// service thread.  The service has already been stopped when it is raised.
        /// </summary>
        public event EventHandler Faulted
        {
            add
            {
                this._Faulted += value;
            }
            remove
            {
                this._Faulted -= value;
            }
        }
        private event EventHandler _Faulted;

        /// <summary>
        /// Triggers the Faulted event.
        /// </summary>
        private void OnFaulted()
        {
            // Handlers are raised on the continuation's thread pool thread, not on the caller's
            // thread.
            if (null != this._Faulted)
            {
                this._Faulted(this, new EventArgs());
            }
        }
        #endregion Events

        #region Public Properties
        /// <summary>
        /// True if folder cleanup service started.
        /// </summary>
        public bool IsStarted { get; private set; }

        /// <summary>
        /// True if service is in the faulted state.
        /// </summary>
        public bool IsFaulted { get; private set; }
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Starts the FolderCleanupService.
        /// </summary>
        public void StartService()
        {
            // The outer check lets a second start fail fast without the lock; the inner check
            // repeats it because another thread may have started in between.
            if (this.IsStarted)
            {
                throw new InvalidOperationException("FolderCleanupService already started.");
            }
            lock (_StartStopLock)
            {
                if (this.IsStarted)
                {
                    throw new InvalidOperationException("FolderCleanupService already started.");
                }
                this.IsFaulted = false;
                // IsStarted is only set after a successful start, so a failed start leaves the
                // service stopped and able to retry.
                this.OnStartService();  // May throw.
                this.IsStarted = true;
            }
        }

        /// <summary>
        /// Stops the FolderCleanupService.
        /// </summary>
        public void StopService()
        {
            // The messages for stop reuse the start text; only the condition differs.
            if (!this.IsStarted)
            {
                throw new InvalidOperationException("FolderCleanupService already started.");
            }
            lock (_StartStopLock)
            {
                if (!this.IsStarted)
                {
                    throw new InvalidOperationException("FolderCleanupService already started.");
                }
                this.OnStopService(); // May throw.
                this.IsStarted = false;
            }
        }
        #endregion Public Methods

        #region Private Members
        private ExceptionStringGenerator _ExceptionStringGenerator = new ExceptionStringGenerator(new ExceptionStringGeneratorConfiguration()
        {
            StackTrace = false,
            InnerExceptions = true
        });

        private readonly string _RootFolder;
        private readonly FolderCleanupConfiguration _Configuration;
        private readonly object _StartStopLock = new object();
        
        private Task _Task;
        private CancellationTokenSource _CancellationTokenSource;
        private CancellationToken _CancellationToken;
        private readonly FolderCleanupUtility _FolderCleanupUtility = new FolderCleanupUtility();
    
        private readonly IEventLogWriter _EventLogWriter = new EventLogWriter();

        /// <summary>
        /// Starts monitoring for folders to clean up.
        /// </summary>
        private void OnStartService()
        {
            try
            {
                this._EventLogWriter.FolderCleanupServiceStarting();

                this._CancellationTokenSource = new CancellationTokenSource();
                this._CancellationToken = _CancellationTokenSource.Token;

                this._Task = new Task(Work, TaskCreationOptions.LongRunning);
                // The continuation observes faults so the exception is logged and the service
                // stopped; Work rethrows only OutOfMemoryException, so that is the path that
                // reaches here.
                this._Task.ContinueWith(t =>
                {
                    // NOTE: This happens on a thread pool thread so it won't hold up anymore cleanup jobs.
                    if (t.IsFaulted)
                    {
                        this.OnFaulted(t.Exception);
                    }
                });
                _Task.Start();

                this._EventLogWriter.FolderCleanupServiceStarted();
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception e)
            {
                this._EventLogWriter.FolderCleanupServiceStartError(e.GetType().Name, e.Message);
                throw;
            }
        }

        private void OnStopService()
        {
            try
            {
                this._EventLogWriter.FolderCleanupServiceStopping();

                this._CancellationTokenSource.Cancel();

                // Waits at most two minutes for the loop to see the cancellation; on timeout the
                // task is still disposed below, which can throw if it has not finished.
                if (!this._Task.Wait(TimeSpan.FromMinutes(2)))  // May throw.
                {
                    this._EventLogWriter.FolderClearnupServiceStopTaskWaitTimeout();
                }
                this._Task.Dispose();
                this._Task = null;
                // A default token replaces the cancelled one so nothing holds a token from the
                // disposed source.
                this._CancellationToken = new CancellationToken();

                this._CancellationTokenSource.Dispose();
                this._CancellationTokenSource = null;

                this._EventLogWriter.FolderCleanupServiceStopped();
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception e)
            {
                this._EventLogWriter.FolderCleanupServiceStopError(e.GetType().Name, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Service processing loop.  Nothing else to do here but sleep.
        /// </summary>
        void Work()
        {
            // The token is checked before every pass, so a cancel during cleanup ends the loop
            // after that pass.
            while (!this._CancellationToken.IsCancellationRequested)
            {
                try
                {
                    this._FolderCleanupUtility.CleanUpFolder(this._RootFolder, this._CancellationToken);
                    // A new event that is never set is used purely as a cancellable sleep;
                    // cancelling throws OperationCanceledException and exits the loop.
                    using (ManualResetEventSlim manualResetEventSlim = new ManualResetEventSlim())
                    {
                        manualResetEventSlim.Wait(this._Configuration.Frequency, this._CancellationToken);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Okay to exit now.
                    break;
                }
                catch (OutOfMemoryException)
                {
                    // Rethrowing faults the task, which triggers the continuation that stops the
                    // service.
                    throw;
                }
                catch (Exception e)
                {
                    // Log the exception and keep going.
                    string exceptionString = this._ExceptionStringGenerator.GetExceptionString(e);
                    string message = String.Format(CultureInfo.InvariantCulture, Resources.FolderCleanupError, exceptionString);
                    this._EventLogWriter.Write(Resources.ApplicationName, message, EventLogEntryType.Error, EventLogArea.Exceptions);
                }
            }
        }

        /// <summary>
        /// Handle the faulted state of the service: log the error, stop the service and raise
        /// the Faulted event.
        /// </summary>
        /// <param name="aggEx">If this method is called from a Task Continuation then this will contain
        /// the AggregateException from a faulted Task.</param>
        private void OnFaulted(AggregateException aggEx)
        {
            // This block is largely self-protection to ensure we don't try to log
            // on a disposed event log.
            try
            {
                if (aggEx != null)
                {
                    // The critical entry is written under the event log source name rather than
                    // the application name used elsewhere.
                    string exceptionString = this._ExceptionStringGenerator.GetExceptionString(aggEx);
                    string message = String.Format(CultureInfo.InvariantCulture, Resources.FolderCleanupCriticalError, exceptionString);
                    this._EventLogWriter.Write(Resources.LogServerEventLogSourceName, message, EventLogEntryType.Error, EventLogArea.Critical);
                }   
            }
            catch
            {
                // Time to go.
            }

            // Stop the service - we are faulted, time to go.
            try
            {
                // This call runs on the continuation thread without taking the start/stop lock,
                // and IsStarted is left unchanged here.
                this.OnStopService();
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch
            {
                // Whatever, we're faulting.
            }

            // IsFaulted is set before handlers run, so they see the faulted state; StartService
            // clears it on restart.
            this.IsFaulted = true;
            this.OnFaulted();
        }
        #endregion Private Members

        #region IDisposable Support
        /// <summary>
        /// True if the service is in the disposed state.
        /// </summary>
        public bool IsDisposed
        {
            get { return this._IsDisposed; }
        }
        
        /// <summary>
        /// True if the service has already been disposed.
        /// </summary>
        private bool _IsDisposed = false;

        /// <summary>
        /// Public Dispose method.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implemented IDisposable pattern.  Stops the service if it is still started.
        /// </summary>
        /// <param name="disposing">True if we should release managed objects resources.  False
        /// if we should release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._IsDisposed)
            {
                // Just get rid of what we manage.
                if (disposing && this.IsStarted)
                {
                    // Same double check as StartService, so a concurrent StopService cannot stop
                    // the task twice.
                    lock (_StartStopLock)
                    {
                        if (this.IsStarted)
                        {
                            this.OnStopService();
                            this.IsStarted = false;
                        } 
                    }
                }
                this._IsDisposed = true;
            }
        }
        #endregion IDisposable Support
    }
}
