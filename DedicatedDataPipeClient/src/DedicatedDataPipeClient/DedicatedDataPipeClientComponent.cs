namespace DedicatedDataPipeClient
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using DedicatedDataPipeCommon;
    using DedicatedDataPipeCommunication.Client;
    using Daltemex.BackboneShared;
    using Daltemex.BackboneShared.TransportContainer;

    /// <summary>
    /// The dedicated data pipe client component.
    /// </summary>
    internal class DedicatedDataPipeClientComponent : IDedicatedDataPipeClientComponent
    {
        /// <summary>
        /// The component owns this client, channel manager and router and ties them together.
        /// </summary>
        private readonly ClientChannelManager _channelManager;
        private readonly DedicatedDataPipeCommClient _client;
        private readonly ClientMessageRouter _clientMessageRouter;

        // These are the 'type' of transports
        private readonly IDedicatedTransportFormatters _formatters;

        // These are the 'instance specific' transports
        private TransportClientResponseHandler _clientTransportResponseHandler;
        /// <summary>
        /// Created in Start; request methods called before Start fail on a worker task, where the
        /// exception is swallowed.
        /// </summary>
        private TransportClientRequestHandler _clientTransportRequestHandler;
        private bool _isConnected;

       /// <summary>
       /// Initializes a new instance of the <see cref="DedicatedDataPipeClientComponent"/> class.
       /// </summary>
       /// <param name="client">The client.</param>
       /// <param name="formatters">The formatters.</param>
        internal DedicatedDataPipeClientComponent(DedicatedDataPipeCommClient client, IDedicatedTransportFormatters formatters)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            if (formatters == null)
            {
                throw new ArgumentNullException("formatters");
            }

            _formatters = formatters;
            _client = client;

            _channelManager = new ClientChannelManager(_client);
            _channelManager.ChannelNeedsReconnect += ChannelManagerOnChannelNeedsReconnect;
            _clientMessageRouter = new ClientMessageRouter();
        }

       /// <summary>
       /// Occurs when dedicated data pipe component state is changed.
       /// </summary>
        public event EventHandler<EventArgs> DedicatedDataPipeClientComponentStateChanges;

        /// <summary>
        /// Gets a value indicating whether the component IsConnected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return _isConnected;
            }

            // Raises the state event on every assignment, even when the value does not change, so
            // listeners see false at the start of each connect attempt.
            private set
            {
                _isConnected = value;
                OnIsConnectedChanged();
            }
        }

        /// <summary>
        /// Gets or sets the LocalMachineName
        /// </summary>
        public string LocalMachineName { get; set; }

        /// <summary>
        /// Gets or sets the associated RegistrationId.
        /// </summary>
        public string RegistrationId { get; set; }

        /// <summary>
        /// Gets the ResponseDataProcessor.
        /// </summary>
        public IReceivedDataProcessor ResponseDataProcessor { get; private set; }

        /// <summary>
        /// Gets the Router.
        /// </summary>
        public ClientMessageRouter Router
        {
            get { return _clientMessageRouter; }
        }

        public void Close()
        {
            try
            {
                if (_channelManager != null)
                {
                    _channelManager.Stop();
                    _channelManager.Dispose();
                }

                if (IsConnected)
                {
                    _client.Disconnect();
                }
            }
            catch (Exception)
            {
                //Ignore;
            }

            // Runs outside the try block, so calling Close before Start throws a
            // NullReferenceException because the handler is still null.
            _clientTransportResponseHandler.StopHandler();
        }

        /// <summary>
        /// Requests the batch subscribe.
        /// </summary>
        /// <param name="subscribeArgs">The subscribe args.</param>
        public void RequestBatchSubscribe(List<IDedicatedSubscribeRequest> subscribeArgs)
        {
            // The cache is updated before the send, so a request that fails to send is still
            // re-sent on the next reconnect.
            ClientSubscriptionCache.AddToClientSubscriptions(subscribeArgs);
            // Sends on a worker task, and send failures are discarded; callers learn nothing of
            // the outcome.
            Task.Factory.StartNew(() => { RequestBatchSubscribeInternal(subscribeArgs); });
        }

        /// <summary>
        /// Requests the batch subscribe internal.
        /// </summary>
        /// <param name="subscribeArgs">The subscribe args.</param>
        private void RequestBatchSubscribeInternal(List<IDedicatedSubscribeRequest> subscribeArgs)
        {
            try
            {
                _clientTransportRequestHandler.SendBatchSubscribe(_client, subscribeArgs);
            }
            catch (Exception)
            {
                //// Ignore to avoid the app from inadvertently crashing.
            }
        }

        /// <summary>
        /// Requests the batch sheet/range cells' unsubscribe.
        /// </summary>
        /// <param name="sheetGuids">The sheet guids.</param>
        public void RequestBatchUnsubscribe(string[] sheetGuids)
        {
            // The cache is updated before the send, so a failed unsubscribe is still not
            // re-subscribed after a reconnect.
            ClientSubscriptionCache.RemoveClientSubscription(sheetGuids);
            Task.Factory.StartNew(() => { RequestBatchUnsubscribeInternal(sheetGuids); });
        }

        /// <summary>
        /// Requests the batch sheet/range cells' unsubscribe.
        /// </summary>
        /// <param name="sheetGuids">The sheet guids.</param>
        private void RequestBatchUnsubscribeInternal(string[] sheetGuids)
        {
            try
            {
                _clientTransportRequestHandler.SendBatchUnsubscribe(_client, sheetGuids);
            }
            catch (Exception)
            {
                //// Ignore to avoid the app from inadvertently crashing.
            }
        }

        /// <summary>
        /// targetMachine and targetQueue are not passed to the send.
        /// </summary>
        public void RequestPostSheetUpdates(string targetMachine, string targetQueue, List<TelvidorCellItem> cells, string guid, bool isRange, string range)
        {
            Task.Factory.StartNew(() => { RequestPostSheetUpdateInternal(cells, guid, isRange, range); });
        }

        private void RequestPostSheetUpdateInternal(List<TelvidorCellItem> cells, string guid, bool isRange, string range)
        {
            try
            {
                _clientTransportRequestHandler.SendCellUpdates(_client, cells, guid, isRange, range);
            }
            catch (Exception)
            {
                //// Ignore to avoid the app from inadvertently crashing.
            }
        }

        /// <summary>
        /// Requests the resolution of a DataPipe locator to a specific sheet.
        /// </summary>
        /// <param name="locator">The locator.</param>
        public void RequestResolveDataPipeLocator(string locator)
        {
            RequestResolveDataPipeBatch(new List<string>() { locator });
        }

        /// <summary>
        /// Requests the resolution of a batch of DataPipe locator to their individual sheet mappings batch.
        /// </summary>
        /// <param name="locators">The locators.</param>
        /// <remarks> This is batching call to try resolving all locators in a single posting.
        /// This is critical to do because (in the case of the locators being part of an Excel spreadsheet or range), the
        /// spreadsheet took may be marked (internally) as 'calculate' dependent state. And then individual calls
        /// to the resolution services WILL NOT CHANGE the flag (it will stay dirty) and thus any further formulas
        /// that use the GetPublisherData will not update properly upon the arrival of the resolution responses.
        /// If they are batched then the resolution response arrival WILL call the processing point, and update the
        /// calculate dependency which in turns will resolve the GetPublisherData calls.
        /// </remarks>
        public void RequestResolveDataPipeBatch(List<string> locators)
        {
            // A null or empty list sends nothing. A single locator still goes out as a batch of
            // one.
            if (locators == null || locators.Count == 0)
            {
                return;
            }

            var subscribeArgs = new List<IDedicatedSubscribeRequest>();

            foreach (var locator in locators)
            {
                subscribeArgs.Add(BuildASubscribeRequest(locator));
            }

            if (subscribeArgs.Count > 0)
            {
                // Resolve requests are cached as subscriptions, so each reconnect re-sends them as
                // plain subscribes.
                ClientSubscriptionCache.AddToClientSubscriptions(subscribeArgs);
                Task.Factory.StartNew(() => { SendBatchResolveInternal(subscribeArgs); });
            }
        }

        /// <summary>
        /// Sends the batch resolve internal.
        /// </summary>
        /// <param name="subscribeArgs">The subscribe args.</param>
        /// <remarks>Do not brek this off into single resolve vs batch.
        /// Always send it as a batch so the SubscribeResolve message looks the same
        /// no matter how it gets sent (and the containing command goes or not).
        /// </remarks>
        private void SendBatchResolveInternal(List<IDedicatedSubscribeRequest> subscribeArgs)
        {
            try
            {
                _clientTransportRequestHandler.SendBatchResolve(_client, subscribeArgs);
            }
            catch (Exception)
            {
                //// Ignore to avoid the app from inadvertently crashing.
            }
        }

        /// <summary>
        /// Builds the subscribe request.
        /// </summary>
        /// <param name="locator">The data locator.</param>
        /// <returns>
        /// An IDedicatedSubscribeRequest.
        /// </returns>
        private IDedicatedSubscribeRequest BuildASubscribeRequest(string locator)
        {
            return new DedicatedSubscribeRequest()
                       {
                           ItemLocator = locator,
                           CrcValues = new CrcValuesHolder(0, 0, 0, 0, 0, 0),
                           RequestRid = RegistrationId
                       };
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public void Start()
        {
            // The handlers must exist before WireTransport, and the router must be passed in here
            // so incoming messages reach it.
            _clientTransportRequestHandler = new TransportClientRequestHandler(_formatters.Compressor, _formatters.Encryptor, RegistrationId, string.Empty);
            _clientTransportResponseHandler = new TransportClientResponseHandler(_formatters.Decompressor, _formatters.Decryptor, _clientMessageRouter);

            WireTransport();
            if (_channelManager != null)
            {
                _channelManager.Start();
            }

            // The connect runs on a worker task, so Start returns before the client is connected.
            DoClientConnect();
        }

        /// <summary>
        /// Updates the communication setting.
        /// </summary>
        /// <param name="serverListeningAddress">The server listening address.</param>
        /// <param name="port">The port.</param>
        /// <param name="keepAliveFreqInMinutes">The keep alive freq in minutes.</param>
        public void UpdateCommunicationSetting(string serverListeningAddress, int port, int keepAliveFreqInMinutes)
        {
            if (_channelManager != null)
            {
                try
                {
                    // UpdateConfiguration calls Stop again; that second call does nothing because
                    // the manager has already stopped.
                    _channelManager.Stop();

                    if (IsConnected)
                    {
                        _client.Disconnect();
                    }
                }
                catch (Exception)
                {
                    //// Ignore to avoid the app from inadvertently crashing.
                }

                _channelManager.UpdateConfiguration(serverListeningAddress, port, keepAliveFreqInMinutes);
            }

            if (_client != null)
            {
                // This connects even when UpdateConfiguration logged a failure, so the connect
                // uses whatever state the client was left in.
                DoClientConnect();
            }
        }

        /// <summary>
        /// Updates the processor.
        /// </summary>
        /// <param name="d">The processing delegate.</param>
        public void UpdateProcessor(Action<string, List<TelvidorCellItem>> d)
        {
            _clientMessageRouter.SetSheetUpdateProcessor(d);
        }

        private void ChannelManagerOnChannelNeedsReconnect(object sender, EventArgs eventArgs)
        {
            DoClientConnect();
        }

        /// <summary>
        /// Every attempt sets IsConnected to false first and sets it to true only after Connect
        /// succeeds. A failure is swallowed, so the only sign of it is that IsConnected stays
        /// false.
        /// </summary>
        private void DoClientConnect()
        {
            Task.Factory.StartNew(() =>
            {
                IsConnected = false;
                if (_client != null)
                {
                    try
                    {
                        _client.Open();
                        var registrationId = _formatters.StringEncrypt(RegistrationId);
                        _client.Connect(registrationId);
                        IsConnected = true;

                        // If there are subscriptions, then re-subscribe before letting anyone know that connection is established
                        // in the case of a reconnect event where the connection went iffy for whatever reason.
                        if (_clientTransportRequestHandler != null)
                        {
                            if (ClientSubscriptionCache.CurrentDataPipeSubscriptions.Count > 0)
                            {
                                // Re-sends the cache itself; RequestBatchSubscribe then adds each
                                // item to the same cache it is enumerating, which is a no-op
                                // because every item is already present, followed by a send on a
                                // separate worker task.
                                RequestBatchSubscribe(ClientSubscriptionCache.CurrentDataPipeSubscriptions);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //// Ignore to avoid the app from inadvertently crashing.
                    }
                }
            });
        }

        private void WireTransport()
        {
            _clientTransportResponseHandler.UpdateMessageSource(_client);
            _clientTransportResponseHandler.StartHandler();
        }

        /// <summary>
        /// Raises the <see cref="DedicatedDataPipeClientComponentStateChanges"/> event.
        /// </summary>
        private void OnIsConnectedChanged()
        {
            EventHandler<EventArgs> handler = DedicatedDataPipeClientComponentStateChanges;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
