/*
 * Shows a small progress window that stops the log server Windows service, starts it again, and
 * closes itself once the restarted service has sent back its configuration over a named pipe. When
 * the window loads, a one-second DispatcherTimer fires. Its first tick stops the service through
 * SC.exe, opens the pipe client and starts the service again, updating ProgressStatus along the
 * way for the bound status text. When the pipe reports Connected, the window asks for the current
 * configuration, and any reply other than the waiting marker is stored and restarts the timer. The
 * second tick, with _FirstRun now false, waits two seconds and closes the window.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows;
using Daltemex.Moxie.ContentLogging.Configuration.Repository;
using Daltemex.Moxie.NamedPipes;

namespace Daltemex.Moxie.ContentLogging.Configuration
{
    /// <summary>
    /// Interaction logic for LogServerServiceRestarter.xaml
    /// </summary>
    public partial class LogServerServiceRestarter : Window , INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Backing delegate for PropertyChanged. The add and remove accessors swap it atomically,
        /// and OnPropertyChanged invokes it.
        /// </summary>
        private PropertyChangedEventHandler _PropertyChangedHandler;
        /// <summary>
        /// Set by the first Dispose(true) call, so the clean-up of the pipe and timer runs at most
        /// once.
        /// </summary>
        private bool IsDisposing;
        /// <summary>
        /// Passed to SC.exe as the service name, and also compared, ignoring case, with running
        /// process names to tell whether the service is up.
        /// </summary>
        private string LogServerServiceName;
        /// <summary>
        /// Created only during the first timer tick and null until then, which is why clean-up
        /// checks it for null.
        /// </summary>
        private NamedPipesClient _ConnectionToLogServerService;
        /// <summary>
        /// True until the first timer tick runs the stop-and-restart sequence. After that, a tick
        /// closes the window instead.
        /// </summary>
        private bool _FirstRun;
        private string _ProgressStatus;
        /// <summary>
        /// Configuration text from the service's reply, stored once a reply other than the waiting
        /// marker arrives.
        /// </summary>
        private string _RawLogServerConfiguration;
        /// <summary>
        /// Created in the Loaded handler, so it is null before the window loads. It drives both the
        /// restart tick and the closing tick.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _StartupTimer;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler propertyChangedEventHandler = this._PropertyChangedHandler;
                PropertyChangedEventHandler propertyChangedEventHandler2;
                // Lock-free add: combine the new handler with a snapshot, then publish the result
                // only if the field still holds that snapshot. If another thread changed the field
                // meanwhile, CompareExchange returns the newer value and the loop retries with it.
                do
                {
                    propertyChangedEventHandler2 = propertyChangedEventHandler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
                    propertyChangedEventHandler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._PropertyChangedHandler, value2, propertyChangedEventHandler2);
                }
                while (propertyChangedEventHandler != propertyChangedEventHandler2);
            }
            remove
            {
                PropertyChangedEventHandler propertyChangedEventHandler = this._PropertyChangedHandler;
                PropertyChangedEventHandler propertyChangedEventHandler2;
                // Same compare-and-retry loop as add, using Delegate.Remove so that a concurrent
                // add or remove is not lost.
                do
                {
                    propertyChangedEventHandler2 = propertyChangedEventHandler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
                    propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._PropertyChangedHandler, value2, propertyChangedEventHandler2);
                }
                while (propertyChangedEventHandler != propertyChangedEventHandler2);
            }
        }
        /// <summary>
        /// Bound from XAML through DataContext. Every set raises PropertyChanged, even when the
        /// text is unchanged.
        /// </summary>
        public string ProgressStatus
        {
            get { return _ProgressStatus; }
            set
            {
                _ProgressStatus = value;
                OnPropertyChanged("ProgressStatus");
            }
        }
        /// <summary>
        /// Owner ties this window to the caller's window. The restart work does not start here but
        /// in the Loaded handler.
        /// </summary>
        public LogServerServiceRestarter(String serviceName, Window owner)
        {
            LogServerServiceName = serviceName;

            InitializeComponent();

            // Makes the window its own binding source, so ProgressStatus bindings resolve against
            // it.
            DataContext = this;
            _FirstRun = true;
            Owner = owner;
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Scans all processes and returns true on the first whose name equals appName, ignoring
        /// case, skipping processes with empty names. The service counts as running exactly when
        /// such a process exists.
        /// </summary>
        public static bool IsProcessRunning(string appName)
        {
            foreach (var process in Process.GetProcesses())
            {
                if (!String.IsNullOrEmpty(process.ProcessName))
                {
                    if (String.Compare(process.ProcessName, appName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// Restart Log Server service.
        /// </summary>
        /// <param name="wait">Wait for Log Server service.</param>
        public void RestartService(bool wait)
        {
            // Counts one-second polls. While no process with the service name exists, a start
            // command goes out on poll 0 and on every tenth poll after that, so a slow service
            // gets start requests at about 0, 10 and 20 seconds. If the process already runs,
            // nothing is sent.
            int time = 0;
            while (!IsProcessRunning(LogServerServiceName))
            {
                if (time == 0 || time % 10 == 0)
                {
                    var proc = new ProcessStartInfo
                    {
                        FileName = "SC.exe",
                        Arguments = string.Format(CultureInfo.InvariantCulture, "start \"{0}\"", LogServerServiceName)
                    };
                    proc.UseShellExecute = false;
                    proc.CreateNoWindow = true;
                    // SC.exe is not waited on here. The loop's process check decides when starting
                    // is done.
                    Process.Start(proc);
                }
                Thread.Sleep(1000);
                time++;

                // With wait false, the loop ends after a single start request and one second of
                // sleep, whether or not the process has appeared.
                if (wait == false)
                { break; }
            }
        }

        /// <summary>
        /// Stop Log Server service.
        /// </summary>
        /// <param name="wait">Wait Log Server service.</param>
        public void StopService(bool wait)
        {
            // Mirror of RestartService: while a process with the service name exists, it sends a
            // stop command on polls 0, 10, 20 and so on, sleeping one second between checks. Here
            // wait does not end the loop early; it only makes each stop call wait for SC.exe to
            // exit.
            int time = 0;

            while (IsProcessRunning(LogServerServiceName))
            {
                if (time == 0 || time % 10 == 0)
                {
                    using (Process proc = new Process())
                    {
                        ProcessStartInfo info = new ProcessStartInfo
                        {
                            FileName = "SC.exe",
                            Arguments = string.Format(CultureInfo.InvariantCulture, "stop \"{0}\"", LogServerServiceName)
                        };
                        proc.StartInfo = info;
                        // info is the same object just assigned to StartInfo, so these flags still
                        // apply when Start runs.
                        info.UseShellExecute = false;
                        info.CreateNoWindow = true;
                        proc.Start();
                        if (wait) { proc.WaitForExit(); }
                    }
                }
                Thread.Sleep(1000);
                time++;
            }
        }
        #region INotifyPropertyChanged implementation

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Does nothing when there are no subscribers.
            if (this._PropertyChangedHandler != null)
            {
                this._PropertyChangedHandler.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Dispose Pattern Implementation

        //The bulk of the clean-up code is implemented in Dispose(bool)
        private void Dispose(bool disposing)
        {
            // remember that this method can be called many times

            if (disposing && !IsDisposing)
            {
                // This code executes if we requested a dispose
                IsDisposing = true;

                // Unhooks, stops and disposes the pipe client if one was created.
                ShutDownNamedPipesConnection();
                if (this._StartupTimer != null) {_StartupTimer = null;};
            }
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Both handlers are attached before Start, so they are in place for any event the client
        /// raises once started.
        /// </summary>
        private void InitializeNamedPipesConnection()
        {
            _ConnectionToLogServerService = new NamedPipesClient();
            _ConnectionToLogServerService.ServerMessageReceived += _ConnectionToLogServerService_ServerMessageReceived;
            _ConnectionToLogServerService.ConnectionChanged += _ConnectionToLogServerService_ConnectionChanged;
            _ConnectionToLogServerService.Start();
        }

        /// <summary>
        /// Pipe events may arrive off the UI thread, so this method re-queues itself on the
        /// dispatcher when needed before touching the timer and the bound status. Restarting the
        /// timer schedules the second tick, which closes the window.
        /// </summary>
        private void RestartComplete()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(RestartComplete), System.Windows.Threading.DispatcherPriority.Normal);
                return;
            }
            ProgressStatus = Moxie.ContentLogging.Configuration.Properties.Resources.ServiceRestartComplete;
            _StartupTimer.Start();
        }

        /// <summary>
        /// Runs when the window loads. It sets the label text and starts a one-second timer, so the
        /// stop-and-restart sequence begins from the first tick rather than during loading.
        /// </summary>
        private void ServiceRestarter_Loaded_1(object sender, RoutedEventArgs e)
        {
            _CurrentStatus.Content = Moxie.ContentLogging.Configuration.Properties.Resources.CurrentStatus;
            ProgressStatus = Moxie.ContentLogging.Configuration.Properties.Resources.ServiceStop;
            _StartupTimer = new System.Windows.Threading.DispatcherTimer();
            _StartupTimer.Interval = new TimeSpan(0, 0, 1);
            _StartupTimer.Tick += StartupTimer_Tick;
            _StartupTimer.Start();
        }

        private void ShutDownNamedPipesConnection()
        {
            if (_ConnectionToLogServerService != null)
            {
                _ConnectionToLogServerService.ServerMessageReceived -= _ConnectionToLogServerService_ServerMessageReceived;
                _ConnectionToLogServerService.ConnectionChanged -= _ConnectionToLogServerService_ConnectionChanged;
                _ConnectionToLogServerService.Stop();
                _ConnectionToLogServerService.Dispose();
            }
        }

        private void StartupTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first, so each Start call yields exactly one tick.
            _StartupTimer.Stop();
            if (_FirstRun)
            {
                // First pass: show the stopping text, pause 3 s, stop the service and wait for
                // SC.exe, then pause 2 s. The pipe client is opened before the service is started,
                // so its handlers are already in place; then the service is started and polled
                // until its process exists.
                _FirstRun = false;
                ProgressStatus = Moxie.ContentLogging.Configuration.Properties.Resources.ServiceStop;
                Thread.Sleep(3000);
                StopService(true);
                Thread.Sleep(2000);
                InitializeNamedPipesConnection();
                ProgressStatus = Moxie.ContentLogging.Configuration.Properties.Resources.ServiceRestart;
                Thread.Sleep(1000);
                ProgressStatus = Moxie.ContentLogging.Configuration.Properties.Resources.ServiceWait;
                RestartService(true);
            }
            else
            {
                // Second pass, scheduled by RestartComplete: leaves the completion text visible
                // for 2 s, then closes the window.
                Thread.Sleep(2000);
                Close();
            }
        }

        private void _ConnectionToLogServerService_ConnectionChanged(object sender, EventArgs<ServerConnectionState> e)
        {
            // Only the Connected state is acted on. After a 500 ms pause, it requests the current
            // configuration, and the reply comes back through ServerMessageReceived.
            if (e.Data == ServerConnectionState.Connected)
            {
                ProgressStatus = Moxie.ContentLogging.Configuration.Properties.Resources.LogServerRepositoryState_LogServerConnectionEstablished;
                Thread.Sleep(500);
                _ConnectionToLogServerService.RequestInformationFromServer((int)LogServerRepositoryState.RetrieveCurrentLogServerConfiguration, string.Empty);
            }

        }

        private void _ConnectionToLogServerService_ServerMessageReceived(object sender, EventArgs<IPCMessageData> e)
        {
            // The message key is cast to LogServerRepositoryState. Only
            // RetrieveCurrentLogServerConfiguration is handled; other keys are ignored.
            LogServerRepositoryState state = (LogServerRepositoryState)e.Data.Key;

            switch (state)
            {
                case LogServerRepositoryState.RetrieveCurrentLogServerConfiguration:
                    // A value of WaitingForConfig, compared ignoring case, means the service has
                    // no configuration yet. In that case only the status text changes and the
                    // window keeps waiting for a later reply; any other value is stored and
                    // completes the restart.
                    if (string.Compare(e.Data.Value, "WaitingForConfig", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        _RawLogServerConfiguration = e.Data.Value;
                        LogServerConfigGlobalTraces.LogServerConfigApplicationTrace.TraceData(
                            global::System.Diagnostics.TraceEventType.Information, 0, "Log server configuration received");
                        RestartComplete();
                    }
                    else
                    {
                        ProgressStatus = Moxie.ContentLogging.Configuration.Properties.Resources.ServiceLogServerRunnning;
                    }
                    break;
            }
        }
        #endregion

    }
}
