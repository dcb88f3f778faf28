namespace Daltemex.Moxie.NamedPipes
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.ServiceModel;
    using System.ServiceModel.Configuration;
    using System.Threading;
    using System.Timers;

    #endregion

    #region Internal Members

    #region Enums

    /// <summary>
    ///     The state of the connection.
    /// </summary>
    public enum ServerConnectionState
    {
        /// <summary>
        /// Starting value until the first Opened or Faulted event; OnConnectionChanged compares
        /// against it, so the first real state always raises ConnectionChanged.
        /// </summary>
        Unknown,

        Disconnected,

        Connected
    }

    #endregion

    #region Nested Types

    /// <summary>
    ///     IPCMessageData object
    /// </summary>
    public class IPCMessageData
    {
        /// <summary>
        ///     Key for the message- can be zero is not required
        /// </summary>
        public int Key { get; set; }

        /// <summary>
        ///     Message
        /// </summary>
        public string Value { get; set; }
    }

    #endregion

    #region Delegates

    /// <summary>
    ///     Event arguments.
    /// </summary>
    /// <typeparam name="T">Type of the data</typeparam>
    public class EventArgs<T> : EventArgs
    {
        #region Constructors

        /// <summary>
        ///     Instantiate an instance.
        /// </summary>
        /// <param name="t">The data.</param>
        public EventArgs(T t)
        {
            Data = t;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets or sets the data.
        /// </summary>
        public T Data { get; private set; }

        #endregion
    }

    #endregion

    #region Private Members

    #region Nested Types

    /// <summary>
    /// Carries a client's callback channel and message from the service thread to the
    /// BackgroundWorker and back, so the reply goes to the client that asked.
    /// </summary>
    internal class ArgumentObject
    {
        #region Properties

        internal IIPCMessageServiceCallback Callback { get; set; }

        internal IPCMessageData Message { get; set; }

        internal int MessageId { get; set; }

        #endregion
    }

    #endregion

    #endregion

    #endregion

    #region Named Pipe Client

    /// <summary>
    /// Reentrant lets server callbacks reach this client while one of its own calls to the server
    /// is still in progress.
    /// </summary>
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant, InstanceContextMode = InstanceContextMode.Single)]
    public class NamedPipesClient : IIPCMessageServiceCallback, IDisposable
    {
        #region Events

        /// <summary>
        ///     Event fired when the connection state changes.
        /// </summary>
        public event EventHandler<EventArgs<ServerConnectionState>> ConnectionChanged;

        /// <summary>
        ///     Event fired when the server sends a message.
        /// </summary>
        public event EventHandler<EventArgs<IPCMessageData>> ServerMessageReceived;

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="NamedPipesClient" /> class.
        /// </summary>
        public NamedPipesClient()
        {
            _CurrentConnectionState = ServerConnectionState.Unknown;
            // Captured on the constructing thread, so the client must be created on the thread
            // whose context should raise its events; with no context, events fire on the timer or
            // WCF thread.
            _SyncContext = SynchronizationContext.Current;
        }

        #endregion

        #region Methods

        #region Public

        /// <summary>
        ///     Dispose the NamedPipesClient
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            //tell the GC not to finalize this object
            GC.SuppressFinalize(this);
        }

        void IIPCMessageServiceCallback.ClientRequestCallback(IPCMessageData message)
        {
            OnServerMessage(message);
        }


        void IIPCMessageServiceCallback.ServerToClientMessage(IPCMessageData message)
        {
            OnServerMessage(message);
        }

        /// <summary>
        ///     Request a certain piece of information from the server
        /// </summary>
        /// <param name="id"></param>
        /// <param name="data"></param>
        public void RequestInformationFromServer(int id, string data)
        {
            // Only the factory state is checked; the channel itself may already be faulted, which
            // the catch below turns into a Key 99 error message.
            if (_PipeFactory != null && _PipeProxy != null && (_PipeFactory.State == CommunicationState.Opened))
                try
                {
                    _PipeProxy.RequestInformationFromHost(new IPCMessageData { Key = id, Value = data });
                }
                catch (Exception ex)
                {
                    //This can happen if the service shutsdown in the middle of a communication
                    OnServerMessage(new IPCMessageData { Key = 99, Value = "Error: Failed to send rquest to the Server" });
                }
        }


        /// <summary>
        ///     Sends a piece of data to the server along with a message key for the server to interpret
        /// </summary>
        /// <param name="id"></param>
        /// <param name="data"></param>
        public void SendMessageToServer(int id, string data)
        {
            // Serializes sends from several caller threads over the single proxy.
            lock (_SendLock)
            {
                // Null or empty data is silently not sent, as is anything sent while not
                // connected.
                if (!string.IsNullOrEmpty(data)
                      && (_PipeFactory != null)
                      && (_PipeProxy != null)
                      && (_PipeFactory.State == CommunicationState.Opened))
                {
                    IPCMessageData message = new IPCMessageData { Value = data, Key = id };
                    try
                    {
                        _PipeProxy.PostMessageToServer(message);
                    }
                    catch (Exception ex)
                    {
                        OnServerMessage(new IPCMessageData { Key = 99, Value = "Error: Failed to send message to the Server" });
                    }
                }
            }
        }

        /// <summary>
        ///     Start trying to connect to the server.
        /// </summary>
        public void Start()
        {
            // The first connection attempt comes after 500 ms; later checks use the 10 second
            // interval set in CheckConnectionTimerElapsed.
            _ConnectionTimer = new System.Timers.Timer(500);
            _ConnectionTimer.Elapsed += CheckConnectionTimerElapsed;
            // AutoReset is off so a slow Connect cannot overlap the next tick; the finally block
            // re-enables the timer by hand.
            _ConnectionTimer.AutoReset = false;
            _ConnectionTimer.Start();
        }

        /// <summary>
        ///     Stop the client.
        /// </summary>
        public void Stop()
        {
            if (_ConnectionTimer != null)
            {
                _ConnectionTimer.Stop();
                _ConnectionTimer.Elapsed -= CheckConnectionTimerElapsed;
            }

            try
            {
                if (_PipeFactory != null)
                {
                    // Close can throw on a faulted factory; the exception is dropped so Stop
                    // always finishes.
                    _PipeFactory.Close();
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region Private

        /// <summary>
        ///     Periodically check to see the state of the connection.
        /// </summary>
        /// <param name="sender">The object that raised this event.</param>
        /// <param name="e">Event arguments</param>
        private void CheckConnectionTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                _ConnectionTimer.Enabled = false;

                // A channel that is Opening is left alone so a pending open is not replaced by a
                // second connection.
                if ((_PipeProxy == null)
                    || ((((IClientChannel)_PipeProxy).State != CommunicationState.Opened)
                        && (((IClientChannel)_PipeProxy).State != CommunicationState.Opening)))
                {
                    Connect();
                }
                //we need to send a periodic heartbeat message to the server so it can detect a dropped client
                // this gets around the previous version of this code which would cause a premature timeout
                else if (_PipeProxy != null)
                {
                    _HeartbeatCount++;
                    // With HEARTBEAT_INTERVAL at 1, a heartbeat goes out on every 10 second tick
                    // while connected.
                    if (_HeartbeatCount >= HEARTBEAT_INTERVAL)
                    {
                        CommunicationState state = ((IClientChannel)_PipeProxy).State;
                        if (state == CommunicationState.Opened)
                        {
                            DoHeartBeat();
                        }

                        //reset the timer no matter what so it tries to reconnect no matter what
                        _HeartbeatCount = 0;
                    }
                }
            }
            finally
            {
                // Runs even if Connect throws, so reconnect attempts continue every 10 seconds.
                _ConnectionTimer.Interval = 10000;
                _ConnectionTimer.Enabled = true;
            }

        }



        private void DoHeartBeat()
        {
            if ((_PipeProxy != null) || (((IClientChannel)_PipeProxy).State == CommunicationState.Opened))
                try
                {
                    _PipeProxy.SendHeartBeatToServer();
                }
                catch (Exception ex)
                {
                    OnServerMessage(new IPCMessageData { Key = 99, Value = "Error: Heartbeat to Server Failed" });
                }
        }

        /// <summary>
        ///     Connect to the server.
        /// </summary>
        private void Connect()
        {
            //get the configuration file being used to pick the right server endpoint  from the list of endpoints
            ServiceModelSectionGroup sectionGroup = ServiceModelSectionGroup.GetSectionGroup(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None));

            if (sectionGroup != null)
            {
                //look at the list of endpoints and find the one with the IIPCMessageService interface -
                //that should be the one that handle this communication
                string endpointName = sectionGroup.Client.Endpoints[0].Name;
                // The last endpoint whose contract name contains IIPCMessageService wins; if none
                // matches, the first endpoint is used, and an empty endpoint list throws.
                foreach (ChannelEndpointElement endpointElement in sectionGroup.Client.Endpoints)
                {
                    if (endpointElement.Contract.Contains("IIPCMessageService"))
                    {
                        endpointName = endpointElement.Name;
                    }
                }
                //try to create the connection to the server
                _PipeFactory = new DuplexChannelFactory<IIPCMessageService>(this, endpointName);
                // A new factory and channel are made on each attempt; handlers are hooked before
                // Open so the Opened event is not missed.
                _PipeProxy = _PipeFactory.CreateChannel();
                ((IClientChannel)_PipeProxy).Faulted += PipeProxyFaulted;
                ((IClientChannel)_PipeProxy).Opened += PipeProxyOpened;

                //try to establish a connection with the server - if the server doesn't exist or
                // and error occurs then an exception will be thrown and the client and retry to connect again.
                try
                {
                    ((IClientChannel)_PipeProxy).Open();
                    // Registration must follow Open; a channel that opens but fails to register
                    // stays Opened, so the timer will not reconnect it.
                    _PipeProxy.RegisterForServerMessages();
                }
                catch
                {
                    // do nothing here. an exception could be thrown when the CheckConnection
                    //timer fires and tries to connect again
                }
            }
        }

        private void ConnectionHasChanged(object state)
        {
            EventHandler<EventArgs<ServerConnectionState>> handler = this.ConnectionChanged;

            if (handler != null)
            {
                handler(this, new EventArgs<ServerConnectionState>((ServerConnectionState)state));
            }
        }

        /// <summary>
        ///     Dispose the NamedPipesClient
        ///
        ///     As stated in http://support.microsoft.com/?id=831409 Proxies are IDisposable standard secure pattern should
        ///     implemented
        /// </summary>
        /// <param name="disposing">True if calling from <see cref="NamedPipesClient.Dispose()" /></param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag is set only after a disposing call, so a call with disposing false can
            // still lead to cleanup later.
            if (!_IsDisposing)
            {
                if (disposing)
                {
                    // Get rid of managed resources
                    Stop();
                    if (_PipeFactory != null)
                    {
                        try
                        {
                            _PipeFactory.Close();
                            _PipeFactory = null;
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    if (_PipeProxy != null)
                    {
                        _PipeProxy = null;
                    }
                    _IsDisposing = true;
                }
            }
        }

        /// <summary>
        ///     The connection state has changed
        /// </summary>
        /// <param name="state">The state.</param>
         void OnConnectionChanged(ServerConnectionState state)
        {
            // Duplicate states are dropped, so repeated faults raise Disconnected once.
            if (state == _CurrentConnectionState)
            {
                return;
            }

            _CurrentConnectionState = state;

            if (_SyncContext != null)
            {
                // Post is asynchronous; handlers run later on the captured context and may observe
                // a newer state than the one passed.
                _SyncContext.Post(ConnectionHasChanged, state);
            }
            else
            {
                try
                {
                    ConnectionHasChanged(state);
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        ///     Called when the server sent us a message
        /// </summary>
        /// <param name="message">The message.</param>
        private void OnServerMessage(IPCMessageData message)
        {
            if (_SyncContext != null)
            {
                _SyncContext.Post(ReceivedServerMessage, message);
            }
            else
            {
                try
                {
                    ReceivedServerMessage(message);
                }
                catch (Exception ex)
                {
                }
            }
        }

        private void PipeProxyFaulted(object sender, EventArgs e)
        {
            IClientChannel channel = sender as IClientChannel;
            if (channel != null)
            {
                // Unhooking keeps the dead channel from calling back; clearing _PipeFactory makes
                // the send methods do nothing until the timer reconnects.
                channel.Faulted -= PipeProxyFaulted;
                channel.Opened -= PipeProxyOpened;
                channel = null;
            }
            _PipeFactory = null;
            OnConnectionChanged(ServerConnectionState.Disconnected);
        }

        private void PipeProxyOpened(object sender, EventArgs e)
        {
            OnConnectionChanged(ServerConnectionState.Connected);
        }

        private void ReceivedServerMessage(object message)
        {
            EventHandler<EventArgs<IPCMessageData>> handler = this.ServerMessageReceived;

            if (handler != null)
            {
                handler(this, new EventArgs<IPCMessageData>((IPCMessageData) message));
            }
        }

        #endregion

        #region Private Variables

        
        // fields
        private const int HEARTBEAT_INTERVAL = 1;
        private ChannelFactory<IIPCMessageService> _PipeFactory;
        private IIPCMessageService _PipeProxy;
        private ServerConnectionState _CurrentConnectionState;
        private SynchronizationContext _SyncContext;
        private System.Timers.Timer _ConnectionTimer;
        private bool _IsDisposing;
        private object _SendLock = new object();

        private int _HeartbeatCount;
       
        #endregion

        #endregion
    }

    #endregion

    #region Named Pipe Server

    /// <summary>
    ///     Server implementation.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class NamedPipesServer : IIPCMessageService, IDisposable
    {
        #region Events

        public event EventHandler<EventArgs<IPCMessageData>> ClientMessageReceived;

        #endregion

        #region Properties

        /// <summary>
        ///     Gets whether any client has registered for server messages.
        /// </summary>
        public bool HasConnectedClients
        {
            get
            {
                if (_ClientRequestCallbackList != null && _ClientRequestCallbackList.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="NamedPipesServer" /> class.
        /// </summary>
        /// <param name="hostApplication">Host application.</param>
        /// <param name="syncContext">Synchronous Context.</param>
        public NamedPipesServer(INamedPipesServerHost hostApplication, SynchronizationContext syncContext)
        {
            // RegisterForServerMessages and SendMessageToClient both lock _SendLock while adding,
            // reading and removing entries.
            _ClientRequestCallbackList = new List<IIPCMessageServiceCallback>();
            _HostApplication = hostApplication;
            _SyncContext = syncContext;

            //start the host in a separate thread
            Thread serverHostThread = new Thread(StartHost);
            // Opening happens on this thread, so the constructor returns before the host is
            // listening, and a failed open is swallowed there.
            serverHostThread.Start();
        }

        #endregion

        #region Methods

        #region Internal

        /// <summary>
        ///     Dispose the NamedPipesServer
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // tell the GC not to finalize this object
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Message sent from the Client to the Server
        /// </summary>
        /// <param name="message">The message to post.</param>
        public void PostMessageToServer(IPCMessageData message)
        {
            if (_SyncContext != null)
            {
                _SyncContext.Post(OnClientMessageReceived, message);
            }
            else
            {
                try
                {
                    OnClientMessageReceived(message);
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        ///     Register a callback so the server can message the client
        /// </summary>
        public void RegisterForServerMessages()
        {
            // This must run inside a WCF operation; OperationContext.Current is null elsewhere.
            IIPCMessageServiceCallback aCallback = OperationContext.Current.GetCallbackChannel<IIPCMessageServiceCallback>();
            if (aCallback != null)
            {
                // A client that registers twice is added twice and receives each broadcast twice.
                lock (_SendLock)
                {
                    _ClientRequestCallbackList.Add(aCallback);
                }
            }
        }

        /// <summary>
        ///     Client is requesting a specific piece of information from the host - we run this on a background thread
        /// </summary>
        /// <param name="message">The message.</param>
        public void RequestInformationFromHost(IPCMessageData message)
        {
            if (_HostApplication == null)
            {
                return;
            }

            IIPCMessageServiceCallback aCallback = OperationContext.Current.GetCallbackChannel<IIPCMessageServiceCallback>();

            if (aCallback != null)
            {
                // The host's ProcessClientRequest runs off the WCF thread; the reply is sent in
                // RunWorkerCompleted, on the context that was current when RunWorkerAsync was
                // called.
                BackgroundWorker aHostCallbackWorker = new BackgroundWorker();
                aHostCallbackWorker.DoWork += BackgroundWorkerDoWork;
                aHostCallbackWorker.RunWorkerCompleted += BackgroundWorkerRunWorkerCompleted;
                aHostCallbackWorker.RunWorkerAsync(new ArgumentObject { Callback = aCallback, Message = message });
            }
        }

        /// <summary>
        ///     Send a notification to all of the clients
        /// </summary>
        /// <param name="message">The message.</param>
        public void SendMessageToClient(IPCMessageData message)
        {
            lock (_SendLock)
            {
                if (_ClientRequestCallbackList.Count > 0)
                {
                    // Index advances only on success because RemoveAt shifts the next client into
                    // the current slot; for example, if client 1 of 3 fails, the old client 2 is
                    // sent to next at index 1.
                    for (int index = 0; index < _ClientRequestCallbackList.Count;)
                    {
                        try
                        {
                            _ClientRequestCallbackList[index].ServerToClientMessage(message);
                        }
                        catch (Exception ex)
                        {
                            // the operation is irrecoverable if we want to broadcast to other clients. 
                            // so remove remove the client from the list.
                            _ClientRequestCallbackList.RemoveAt(index);
                            continue;
                        }
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Empty on purpose: the call alone refreshes the session's receive timeout, which is 90
        /// seconds and longer than the 10 second client tick.
        /// </summary>
        public void SendHeartBeatToServer()
        {
        }

        #endregion

        #region Private

        private void BackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            ArgumentObject aArgumentObject = e.Argument as ArgumentObject;
            if (aArgumentObject != null)
            {
                // The host's answer replaces the request message, so the same object carries the
                // reply back to the client.
                aArgumentObject.Message = _HostApplication.ProcessClientRequest(aArgumentObject.Message);
            }
            e.Result = aArgumentObject;
        }


        private void BackgroundWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ArgumentObject aArgumentObject = e.Error == null ? e.Result as ArgumentObject : null;
            if (aArgumentObject != null
                && _HostApplication != null)
            {
                try
                {
                    // Faults on a closed client callback are ignored; the reply is lost.
                    aArgumentObject.Callback.ClientRequestCallback(aArgumentObject.Message);
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        ///     Dispose
        ///
        ///     As stated in http://support.microsoft.com/?id=831409 Proxies are IDisposable standard secure pattern should
        ///     implemented
        /// </summary>
        /// <param name="disposing">True if Dispose() was called</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!_IsDisposing)
            {
                if (disposing)
                {
                    if (_PipeServerHost != null)
                    {
                        try
                        {
                            _PipeServerHost.Close();
                            _PipeServerHost = null;
                            _ClientRequestCallbackList.Clear();
                        }
                        catch (Exception ex)
                        {
                        }
                        // Set only when a host exists, so Dispose before the host thread has
                        // started does nothing and can run again later.
                        _IsDisposing = true;
                    }
                }
            }
        }
        /// <summary>
        ///     Message from the client to the Server
        /// </summary>
        /// <param name="message">The message</param>
        private void OnClientMessageReceived(object message)
        {
            EventHandler<EventArgs<IPCMessageData>> handler = this.ClientMessageReceived;

            if (handler != null)
            {
                handler(this, new EventArgs<IPCMessageData>((IPCMessageData) message));
            }
        }
        private void StartHost()
        {
            //get the config file being used
            ServiceModelSectionGroup sectionGroup = ServiceModelSectionGroup.GetSectionGroup(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None));

            if (sectionGroup != null && sectionGroup.Services.Services.Count > 0)
            {
                //NOTE - assumme the the first service in config file is a NamedPipeService
                ServiceElement serviceElement = sectionGroup.Services.Services[0];

                //Use this endpoint (what is passed in to PipeServerHost) it a fixed value so configs need to match this url.
                string endPointUrl = serviceElement.Endpoints[0].Address.AbsoluteUri;

                //create a server host that passes the data to the callback interface (this (in this case)
                _PipeServerHost = new ServiceHost(this, new Uri(endPointUrl));

                _PipeServerHost.AddServiceEndpoint(typeof(IIPCMessageService), new NetNamedPipeBinding() { ReceiveTimeout = new TimeSpan(0, 1, 30), SendTimeout = new TimeSpan(0, 1, 30) }, serviceElement.Endpoints[0].Address.AbsolutePath);


                //create the host service endpoint and open the connection
                try
                {
                    _PipeServerHost.Open();
                }
                catch (OutOfMemoryException e)
                {
                    // Only OutOfMemoryException propagates; any other open failure leaves the
                    // server silently not listening.
                    throw;
                }
                catch (CommunicationObjectFaultedException ex)
                {
                }
                catch (TimeoutException ex)
                {
                }
                catch (Exception ex)
                {
                }
            }
        }

        #endregion

        #region Private Variables

        // fields
        private bool _IsDisposing;
        private readonly IList<IIPCMessageServiceCallback> _ClientRequestCallbackList;
        private readonly INamedPipesServerHost _HostApplication;
        private SynchronizationContext _SyncContext;
        private ServiceHost _PipeServerHost;
        private object _SendLock = new object();

        #endregion

        #endregion
    }

    #endregion
}
