/*
 * Runs the log server as a Windows service whose startup is deferred. OnStart only arms a one-shot
 * timer, and the broker is started from the timer's Elapsed handler about half a second later.
 * Stop and system shutdown share one path that disposes the timer, stops the broker once and
 * writes a stop entry to the event log. Three flags shared by these paths turn repeated start or
 * stop calls into traced no-ops, and keep the broker from starting when a stop arrives before the
 * timer fires.
 */
using Daltemex.Common.Diagnostics;
using System;
using System.Diagnostics;
using System.Globalization;
using System.ServiceProcess;
using Daltemex.Moxie.LogServer.Service.Properties;
using System.Timers;
using System.ComponentModel;

namespace Daltemex.Moxie.LogServer.Service
{
    public partial class LogServerService : ServiceBase
    {
        /// <summary>
        /// Delay in milliseconds between OnStart and the broker start, used as the timer Interval.
        /// </summary>
        private const int INITIALIZATION_DELAY = 500;
        private readonly LogServerBroker _LogServerBroker;
        /// <summary>
        /// Set by the timer handler once the broker has started, so a second Elapsed run does not
        /// start it again.
        /// </summary>
        private bool _BrokerStartWasCalled;
        private bool _ServiceStartWasCalled;
        /// <summary>
        /// Set on the first stop and read by the timer handler, so a stop that comes before the
        /// delay expires keeps the broker from ever starting.
        /// </summary>
        private bool _ServiceStopWasCalled;
        private Timer _StartupTimer;
        private IContainer components;
        private EventLogWriter eventLog = new EventLogWriter();
        private const string APPLICATION_NAME = "Log Server";
        private const string APPLICATION_FULLNAME = "Daltemex Moxie Log Server";

        public LogServerService()
        {
            ServiceName = APPLICATION_FULLNAME;
            // With AutoLog off, ServiceBase writes no automatic start or stop entries; those
            // entries are written through eventLog instead.
            AutoLog = false;
            InitializeComponent();
            try
            {
                _LogServerBroker = new LogServerBroker(APPLICATION_NAME);
                _StartupTimer = new Timer();

                LogServerBroker.EnsureIReportingHandling(ServiceName);
                EnsureCoreObjectsInitialState();
            }
            catch (Exception e)
            {
                // Out-of-memory is rethrown at once, without formatting or tracing. Any other
                // exception is traced with its message and stack and then rethrown, so
                // construction of the service fails.
                if (e is OutOfMemoryException)
                {
                    throw;
                }

                string errorMessage = string.Format(CultureInfo.InvariantCulture, Resources.ExceptionOnLogServerCreation, e.Message, e.StackTrace);
                LogServerTraces.WindowsServiceTrace.TraceEvent(TraceEventType.Error, 0, errorMessage);
                throw;
            }
        }

        /// <summary>
        /// Disposes the designer container and the broker only when disposing is true; a finalizer
        /// call just reaches the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (_LogServerBroker != null)
                {
                    _LogServerBroker.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        // From http://msdn.microsoft.com/en-us/library/system.serviceprocess.servicebase.onshutdown.aspx:
        // "The ServiceBase.OnShutdown method helps to ensure that your Windows service performs certain cleanup operations even when the system or the SCM shuts down.
        // If OnShutdown is not overridden, the system shuts down as it normally does.
        // On servers that take a while to shut down, such as database servers, the operating system can shut down extra quickly.
        // However, the operating system can provide a grace period if a custom OnShutdown implementation requires more time to shut down the service."
        protected override void OnShutdown()
        {
            LogServerTraces.WindowsServiceTrace.TraceInformation("Stop command has been called");
            // Shutdown takes the same path as OnStop; the SCM only delivers it because
            // InitializeComponent sets CanShutdown.
            OnStopInteral();
        }

        protected override void OnStart(string[] args)
        {
            LogServerTraces.WindowsServiceTrace.TraceInformation("On Start has been called");
            OnStartInternal();
        }

        protected override void OnStop()
        {
            OnStopInteral();
        }

        private void EnsureCoreObjectsInitialState()
        {
            _ServiceStartWasCalled = false;
            _ServiceStopWasCalled = false;
            _BrokerStartWasCalled = false;
            // Keeps the timer from firing until OnStartInternal arms it.
            _StartupTimer.Enabled = false;
        }

        private void EnsureStartupDelayTimerIsDisposed(Timer timer)
        {
            if (timer != null)
            {
                LogServerTraces.WindowsServiceTrace.TraceInformation("Startup delayed time is being disposed.");
                timer.Enabled = false;
                timer.Elapsed -= _StartupTimer_Elapsed;
                timer.Dispose();
            }
        }

        /// <summary>
        /// Arms the one-shot timer on the first call only. Later calls are traced and ignored, so
        /// the Elapsed handler is attached just once.
        /// </summary>
        private void OnStartInternal()
        {
            if (_ServiceStartWasCalled)
            {
                LogServerTraces.WindowsServiceTrace.TraceInformation("On Start has already been called, this call is ignored");
                return;
            }

            _ServiceStartWasCalled = true;

            // Necessary delay to reduce start up race conditions.
            _StartupTimer.Interval = INITIALIZATION_DELAY;
            // With AutoReset false, Elapsed fires a single time, 500 ms after Enabled is set.
            _StartupTimer.AutoReset = false;
            _StartupTimer.Elapsed += _StartupTimer_Elapsed;
            _StartupTimer.Enabled = true;
            _ServiceStartWasCalled = true;
            LogServerTraces.WindowsServiceTrace.TraceInformation("On Start was called, init delay timer has been setup.");
        }

        private void OnStopInteral()
        {
            // Asks the SCM for 3000 ms extra so the broker stop can finish before the service is
            // treated as unresponsive. Outside a pending state (system shutdown) no extra time can
            // be requested, so the stop continues without it.
            try
            {
                RequestAdditionalTime(3000);
            }
            catch (InvalidOperationException)
            {
            }
            // Disposing the timer here cancels a pending delayed start. If Elapsed has already
            // run, the field is already null and nothing is disposed.
            EnsureStartupDelayTimerIsDisposed(_StartupTimer);
            _StartupTimer = null;
            // A second stop, such as OnStop after OnShutdown, skips the broker but still writes
            // the stop event entry below.
            if (_ServiceStopWasCalled)
            {
                LogServerTraces.WindowsServiceTrace.TraceInformation("Stop command has been called more than once.");
            }
            else
            {
                _ServiceStopWasCalled = true;
                LogServerTraces.WindowsServiceTrace.TraceInformation("Logging broker stop method is about to be called.");
                _LogServerBroker.Stop();
                LogServerTraces.WindowsServiceTrace.TraceInformation("Logging broker stop method has finished.");
            }

            this.eventLog.Write(APPLICATION_FULLNAME, Resources.ServiceStop, EventLogEntryType.Information, EventLogArea.LogServerStop);
        }

        /// <summary>
        /// Runs on a thread-pool thread when the delay expires. It disposes its own timer first,
        /// then starts the broker only if no stop has been recorded.
        /// </summary>
        private void _StartupTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            EnsureStartupDelayTimerIsDisposed(_StartupTimer);
            _StartupTimer = null;

            if (_BrokerStartWasCalled)
            {
                LogServerTraces.WindowsServiceTrace.TraceInformation("Delayed startup was called more than once.");
            }
            else if (!_ServiceStopWasCalled && !_BrokerStartWasCalled)
            {
                // The start entry is written before Start is called, so it is logged even if the
                // broker start throws.
                this.eventLog.Write(APPLICATION_FULLNAME, Resources.ServiceStart, EventLogEntryType.Information, EventLogArea.LogServerStart);
                _LogServerBroker.Start();
                _BrokerStartWasCalled = true;
                LogServerTraces.WindowsServiceTrace.TraceInformation("Logging broker has been started.");
            }
            else
            {
                LogServerTraces.WindowsServiceTrace.TraceInformation("Logging broker is not started because stop command was already called.");
            }
        }

        /// <summary>
        /// CanShutdown true makes the SCM deliver the system shutdown notification to OnShutdown.
        /// </summary>
        private void InitializeComponent()
        {
            CanShutdown = true;
            ServiceName = APPLICATION_FULLNAME;
        }
    }
}
