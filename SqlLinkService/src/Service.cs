/*
 * Hosts the link component as a Windows service. OnStart only arms a 100 ms timer and returns; the
 * component is built later on the timer's thread. OnContinue builds it directly, and OnStop closes
 * the logger and then disconnects the host. If construction fails, the messages are written to the
 * event log and the process exits. Every step is traced through a static source shared with
 * Program.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;
using System.Text;

namespace SqlLinkService
{
    [SwitchAttribute("Daltemex SQLLink Service Application", typeof(SourceSwitch))]
    public class Service : ServiceBase
    {
        /// <summary>
        /// Off unless configuration raises the level through the switch named in the attribute
        /// above.
        /// </summary>
        internal static readonly TraceSource _TraceSource = new TraceSource("Daltemex SQLLink Service Application", SourceLevels.Off);
        System.Threading.Thread _DispatcherThread = null;
        private System.ComponentModel.IContainer components = null;

        public Service()
        {
            _TraceSource.TraceData(TraceEventType.Information, 0, "SQLLink Service Initializing");

            InitializeComponent();

            // Armed by OnStart and disarmed on its first elapse, so each start builds the
            // component once.
            _StartupTimer = new System.Timers.Timer();
            _StartupTimer.Interval = 100.0;
            _StartupTimer.Elapsed += (s, e) => OnStartupTimerElapsed(s, e);
        }

        private void OnStartupTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers.Timer repeats by default, so without this the component would be
            // rebuilt every 100 ms.
            _StartupTimer.Enabled = false;
            _TraceSource.TraceData(TraceEventType.Information, 0, "SQLLink Service Starting");

            InitializeServiceComponent();

            _TraceSource.TraceData(TraceEventType.Information, 0, "SQLLink Service Started");
        }

        /// <summary>
        /// Lets the interactive form start the service without the Service Control Manager, passing
        /// no arguments.
        /// </summary>
        internal void Start()
        {
            OnStart(null);
        }

        protected override void OnStart(string[] args)
        {
            // Returning at once keeps OnStart inside the manager's start timeout; construction
            // follows about 100 ms later.
            _StartupTimer.Enabled = true;
        }

        protected override void OnContinue()
        {
            _TraceSource.TraceData(TraceEventType.Information, 0, "SQLLink Service Continuing");
            base.OnContinue();
            // Builds a new component, and the assignment replaces whatever instance _Service held.
            InitializeServiceComponent();
            _TraceSource.TraceData(TraceEventType.Information, 0, "SQLLink Service Continued");
        }

        protected override void OnStop()
        {
            _TraceSource.TraceData(TraceEventType.Information, 0, "SQLLink Service Stopping");
            _TraceSource.TraceData(TraceEventType.Information, 0, "Closing Logger");
            // The logger is closed before the host is disconnected.
            Daltemex.SQLLink.Logger.Instance.Close();
            _TraceSource.TraceData(TraceEventType.Information, 0, "Logger Closed");
            // Still null if the stop arrives before the startup timer has elapsed.
            if (_Service != null)
            {
                _TraceSource.TraceData(TraceEventType.Information, 0, "Disconnecting Host");
                _Service.DisconnectHost();
                _TraceSource.TraceData(TraceEventType.Information, 0, "Host Disconnected");
            }
            _TraceSource.TraceData(TraceEventType.Information, 0, "SQLLink Service Stopped");
        }

        private void InitializeServiceComponent()
        {
            // Names whichever thread runs this: the timer's thread after OnStart, or the caller's
            // thread for OnContinue.
            System.Threading.Thread.CurrentThread.Name = "Main Thread";

            try
            {
                _TraceSource.TraceData(TraceEventType.Information, 0, "Initializing Service Component");
                _Service = new Daltemex.SQLLinkService.SQLLinkService();
                _TraceSource.TraceData(TraceEventType.Information, 0, "Service Component Initialized");
            }
            catch (Exception ex)
            {
                _TraceSource.TraceData(TraceEventType.Critical, 0, "An error occurred while Service Component.", ex.Message);
                WriteOutStartupExceptionToEventLog(ex);
                // The process ends here, so no caller sees the failure.
                System.Environment.Exit(0);
            }
        }

        /// <summary>
        /// Walks the InnerException chain and writes messages only. For example, an outer exception
        /// wrapping one inner gives: header, outer message, blank line, marker, blank line, inner
        /// message.
        /// </summary>
        private void WriteOutStartupExceptionToEventLog(Exception ex)
        {
            // Failures while writing the entry are swallowed, since the caller exits regardless.
            try
            {
                var sb = new StringBuilder();

                sb.Append("Daltemex SQLLink Service Startup Failure");
                sb.AppendLine();

                Exception inner = ex;

                if (inner == null)
                {
                    sb.AppendLine("Exception is NULL");
                }

                while (inner != null)
                {
                    sb.AppendLine(inner.Message);
                    inner = inner.InnerException;

                    if (inner != null)
                    {
                        sb.AppendLine();
                        sb.AppendLine("----- INNER EXCEPTION -----");
                        sb.AppendLine();
                    }
                }

                System.Diagnostics.EventLog.WriteEntry("Daltemex SQLLink Service Startup Failure", sb.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            catch { }
        }

        private void _Timer_Tick(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Timer _Timer;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._Timer = new System.Windows.Forms.Timer(this.components);
            // 
            // _Timer
            // 
            this._Timer.Interval = 50000;
            this._Timer.Tick += new System.EventHandler(this._Timer_Tick);
            // 
            // Service
            // 
            this.ServiceName = "Daltemex SQLLink 4 Service";
        }

        /// <summary>
        /// Created in the constructor.
        /// </summary>
        System.Timers.Timer _StartupTimer;
        /// <summary>
        /// Null until the first startup elapse or continue builds it.
        /// </summary>
        Daltemex.SQLLinkService.SQLLinkService _Service;
    }
}
