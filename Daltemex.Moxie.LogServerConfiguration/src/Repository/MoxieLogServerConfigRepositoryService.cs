/*
 * Keeps a named-pipe link to the log server service and reports its progress as
 * RepositoryServiceStateChanged events carrying state names. Open creates the pipe client. When
 * the client reports Connected, the class marks itself connected and, after a short pause, asks
 * for the configuration; the first connection also asks the service to shut down log processing.
 * Replies fill RawLogServerConfiguration, and the reply to an update request tears the pipe down.
 * A lost connection raises a lost state at once and, if the link is still down ten seconds later,
 * a waiting state.
 */
using System;
using System.Threading;
using System.Timers;
using Daltemex.Moxie.ContentLogging.Configuration.Enums;
using Daltemex.Moxie.ContentLogging.Configuration.Model;
using Daltemex.Moxie.NamedPipes;
using System.Diagnostics;

namespace Daltemex.Moxie.ContentLogging.Configuration.Repository
{
    [SwitchAttribute("Log Server Config Repository Connector Switch", typeof(TraceSwitch))]
    internal class MoxieLogServerConfigRepositoryService : ILogServerConfigRepositoryService
    {
        #region members

        /// <summary>
        /// One static trace source shared by all instances. Each step below writes an Information
        /// event to it.
        /// </summary>
        public static readonly TraceSource RepositoryTraceSource = new TraceSource("Log Server Config Repository Connector");

        #endregion

        #region Constructors

        public MoxieLogServerConfigRepositoryService()
        {
        }

        #endregion

        #region ILogServerConfigRepositoryService Members

        /// <summary>
        /// Explicit accessors over the private event, so OnRepositoryServiceStateChanged can check
        /// it for null and invoke it directly.
        /// </summary>
        public event EventHandler<LogServerConfigRepositoryEventArgs> RepositoryServiceStateChanged
        {
            add
            {
                _RepositoryServiceStateChanged += value;
            }
            remove
            {
                _RepositoryServiceStateChanged -= value;
            }
        }

        private event EventHandler<LogServerConfigRepositoryEventArgs> _RepositoryServiceStateChanged;

        /// <summary>
        /// Set only from a server reply that is not the waiting marker, and null until then.
        /// </summary>
        private string _RawLogServerConfiguration;
        public string RawLogServerConfiguration
        {
            get { return _RawLogServerConfiguration; }
        }

        /// <summary>
        /// Set true on a Connected notification and false on any other connection state. Both
        /// request methods check it before sending.
        /// </summary>
        private bool _WeAreConnectedToLogServer;
        public bool WeAreConnectedToLogServer
        {
            get { return _WeAreConnectedToLogServer; }
        }

        /// <summary>
        /// Raises RetrieveCurrentLogServerConfiguration, then sends a request with an empty
        /// payload. The key is GetLogServerStateAndShutdownLogProcessing when shutDownLogProcessing
        /// is true, otherwise RetrieveCurrentLogServerConfiguration. The reply arrives later
        /// through the message handler; when not connected, the call is skipped without any event.
        /// </summary>
        public void BeginRetrieveLogServerConfiguration(bool shutDownLogProcessing)
        {
            RepositoryTraceSource.TraceEvent(global::System.Diagnostics.TraceEventType.Information, 0, "BeginRetrieveLogServerConfiguration");
            if (WeAreConnectedToLogServer && _ConnectionToLogServerService != null)
            {
                OnRepositoryServiceStateChanged(LogServerRepositoryState.RetrieveCurrentLogServerConfiguration);
                if (shutDownLogProcessing)
                {
                    _ConnectionToLogServerService.RequestInformationFromServer((int)LogServerRepositoryState.GetLogServerStateAndShutdownLogProcessing, string.Empty);
                }
                else
                {
                    _ConnectionToLogServerService.RequestInformationFromServer((int)LogServerRepositoryState.RetrieveCurrentLogServerConfiguration, string.Empty);
                }
                RepositoryTraceSource.TraceEvent(global::System.Diagnostics.TraceEventType.Information, 0, "BeginRetrieveLogServerConfiguration configuration has been requested");
            }
        }

        /// <summary>
        /// True only until the first Connected event, whose request asks for state and shutdown.
        /// Later reconnections, such as after the service restarts, do a plain retrieve.
        /// </summary>
        private bool _StopLogServerProcessing = true;


        /// <summary>
        /// Stops the client and clears the field, so the request methods do nothing until Open runs
        /// again.
        /// </summary>
        public void Close()
        {
            RepositoryTraceSource.TraceEvent(global::System.Diagnostics.TraceEventType.Information, 0, "Close called");
            CloseInternal();
        }

        public void Open()
        {
            RepositoryTraceSource.TraceEvent(global::System.Diagnostics.TraceEventType.Information, 0, "Open called");
            InitializeLoop();
        }

        /// <summary>
        /// Raises UpdateConfigurationToLogServer, then sends newConfiguration as the payload under
        /// that key. When the service answers with UpdateConfigurationComplete, the message handler
        /// closes the pipe.
        /// </summary>
        public void UpdateLogServerConfiguration(string newConfiguration)
        {
            RepositoryTraceSource.TraceEvent(global::System.Diagnostics.TraceEventType.Information, 0, "Update Log server config called");
            if (_ConnectionToLogServerService != null && WeAreConnectedToLogServer)
            {
                OnRepositoryServiceStateChanged(LogServerRepositoryState.UpdateConfigurationToLogServer);
                _ConnectionToLogServerService.RequestInformationFromServer((int)LogServerRepositoryState.UpdateConfigurationToLogServer, newConfiguration);
                RepositoryTraceSource.TraceEvent(global::System.Diagnostics.TraceEventType.Information, 0, "Update Log server config sent update request for new config");
            }
        }

        #endregion

        #region Private Methods

        private void CloseInternal()
        {
            RepositoryTraceSource.TraceEvent(global::System.Diagnostics.TraceEventType.Information, 0, "Close begin");
            ConnectionServiceCleanUp();
            RepositoryTraceSource.TraceEvent(global::System.Diagnostics.TraceEventType.Information, 0, "Close end");

        }

        private void ConnectionServiceCleanUp()
        {
            if (_ConnectionToLogServerService != null)
            {
                _ConnectionToLogServerService.Stop();
                _ConnectionToLogServerService = null;
            }
        }

        NamedPipesClient _ConnectionToLogServerService;

        /// <summary>
        /// Each Open call builds a fresh client and attaches both handlers before Start.
        /// </summary>
        private void InitializeLoop()
        {
            RepositoryTraceSource.TraceEvent(global::System.Diagnostics.TraceEventType.Information, 0, "Create new name pipe communications client");
            _ConnectionToLogServerService = new NamedPipesClient();
            _ConnectionToLogServerService.ServerMessageReceived += _ConnectionToLogServerService_ServerMessageReceived;
            _ConnectionToLogServerService.ConnectionChanged += _ConnectionToLogServerService_ConnectionChanged;
            _ConnectionToLogServerService.Start();
        }

        /// <summary>
        /// Subscribers receive the enum member's name as a string, not the enum value.
        /// </summary>
        private void OnRepositoryServiceStateChanged(LogServerRepositoryState state)
        {
            RepositoryTraceSource.TraceEvent(global::System.Diagnostics.TraceEventType.Information, 0, "Repository state changed to: {0}", state);
            if (_RepositoryServiceStateChanged != null)
            {
                var data = new LogServerConfigRepositoryEventArgs()
                {
                    State = state.ToString()
                };
                _RepositoryServiceStateChanged(this, data);
            }
        }

        void _ConnectionToLogServerService_ConnectionChanged(object sender, Daltemex.Moxie.NamedPipes.EventArgs<ServerConnectionState> e)
        {
            RepositoryTraceSource.TraceEvent(global::System.Diagnostics.TraceEventType.Information, 0, "Repository connection state changed to: {0}", e.Data);
            // Any state other than Connected is treated as a loss of connection.
            if (e.Data == ServerConnectionState.Connected)
            {
                OnRepositoryServiceStateChanged(LogServerRepositoryState.LogServerConnectionEstablished);
                _WeAreConnectedToLogServer = true;

                // Half-second pause before sending the first request once the pipe reports
                // Connected.
                Thread.Sleep(500);

                BeginRetrieveLogServerConfiguration(_StopLogServerProcessing);
                _StopLogServerProcessing = false;
            }
            else
            {
                _WeAreConnectedToLogServer = false;
                OnRepositoryServiceStateChanged(LogServerRepositoryState.LogServerConnectionLost);
                // One-shot ten-second timer, since AutoReset is false. With no
                // SynchronizingObject, System.Timers raises Elapsed on a thread-pool thread, so
                // the waiting state is reported from that thread.
                System.Timers.Timer t = new System.Timers.Timer(10000);
                t.Elapsed += new ElapsedEventHandler(WaitingOnLogServerEvent);
                t.AutoReset = false;
                t.Start();
            }
        }

        /// <summary>
        /// Unhooks the timer that fired, then raises LogServerConnectionWaiting only if no
        /// reconnection happened meanwhile. For example, a loss at 0 s followed by a reconnect at 4
        /// s produces no waiting state, while no reconnect produces it at 10 s.
        /// </summary>
        private void WaitingOnLogServerEvent(object sender, ElapsedEventArgs e)
        {
            System.Timers.Timer timer = sender as System.Timers.Timer;
            if (timer != null)
            {
                timer.Stop();
                timer.Elapsed -= WaitingOnLogServerEvent;
                timer = null;
            }
            if (!_WeAreConnectedToLogServer)
            {
                OnRepositoryServiceStateChanged(LogServerRepositoryState.LogServerConnectionWaiting);
            }
        }

        void _ConnectionToLogServerService_ServerMessageReceived(object sender, EventArgs<IPCMessageData> e)
        {
            RepositoryTraceSource.TraceEvent(global::System.Diagnostics.TraceEventType.Information, 0, "Repository server message received. Key: {0}", e.Data.Key);
            // Only two keys are handled. Any other key is ignored after being traced.
            LogServerRepositoryState state = (LogServerRepositoryState)e.Data.Key;
            switch (state)
            {
                case LogServerRepositoryState.RetrieveCurrentLogServerConfiguration:
                    // WaitingForConfig, compared ignoring case, means the service has no
                    // configuration yet. The Retrieve state is raised again and the stored text is
                    // left as it was.
                    if (string.Compare(e.Data.Value, "WaitingForConfig", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        OnRepositoryServiceStateChanged(LogServerRepositoryState.LogServerConfigurationRetrievalComplete);
                        _RawLogServerConfiguration = e.Data.Value;
                    }
                    else
                    {
                        OnRepositoryServiceStateChanged(
                                    LogServerRepositoryState.RetrieveCurrentLogServerConfiguration);
                    }
                    break;
                case LogServerRepositoryState.UpdateConfigurationComplete:
                    // Closes the pipe before notifying, so subscribers handle completion with the
                    // connection already shut down.
                    ShutDownNamedPipesConnection();
                    OnRepositoryServiceStateChanged(LogServerRepositoryState.UpdateConfigurationComplete);
                    break;
            }
        }

        private void ShutDownNamedPipesConnection()
        {
            RepositoryTraceSource.TraceEvent(global::System.Diagnostics.TraceEventType.Information, 0, "Repository ShutDownNamedPipesConnection");
            // Unhooks both handlers so the client raises nothing more into this instance, then
            // stops and disposes the client.
            if (_ConnectionToLogServerService != null)
            {
                _ConnectionToLogServerService.ServerMessageReceived -= _ConnectionToLogServerService_ServerMessageReceived;
                _ConnectionToLogServerService.ConnectionChanged -= _ConnectionToLogServerService_ConnectionChanged;
                _ConnectionToLogServerService.Stop();
                _ConnectionToLogServerService.Dispose();
            }
        }

        #endregion
    }
}
