using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using DedicatedDataPipeCommon;
using DedicatedDataPipeCommunication.ComShared;
using DedicatedDataPipeCommunication.Server;
using Daltemex.BackboneShared;

namespace DedicatedDataPipeServer
{
    public sealed class DedicatedDataPipeServerComponent : IDisposable
    {
        private ServiceHost _wcfServiceHost;
        private IServerReceivedMessage _wcfServiceInstance;

        private ServerConfigurationOptions _options;
        private readonly IServerRequestHandler _serverRequestHandler;
        private readonly IMessageSender _clientNotifier;
        private readonly DataServerTransportResponseBuilder _transportBuilder;
        private readonly DedicatedDataPipeClients _clients;

        public DedicatedSubscriptionManager SubscriptionManager { get; private set; }
        public IMessageSender Sender { get { return this._clientNotifier; } }

        internal DedicatedDataPipeServerComponent(ServerConfigurationOptions options, 
            DedicatedSubscriptionManager subscriptionManager,
            DataServerTransportResponseBuilder transportBuilder,
            IServerRequestHandler serverRequestHandler,
            IMessageSender clientNotifier)
        {
            if (serverRequestHandler == null)
            {
                throw new ArgumentNullException("serverRequestHandler");
            }

            if (subscriptionManager == null)
            {
                throw new ArgumentNullException("subscriptionManager");
            }

            if (clientNotifier == null)
            {
                throw new ArgumentNullException("clientNotifier");
            }

            if (transportBuilder == null)
            {
                throw new ArgumentNullException("transportBuilder");
            }

            this._serverRequestHandler = serverRequestHandler;
            this._clientNotifier = clientNotifier;
            this._options = options;
            this.SubscriptionManager = subscriptionManager;
            this._transportBuilder = transportBuilder;
            this._clients = new DedicatedDataPipeClients(subscriptionManager);
        }

        public void SetCommunicationLayer(ServiceHost wcfServiceHost, IServerReceivedMessage wcfServiceInstance)
        {
            this._wcfServiceHost = wcfServiceHost;
            if (this._wcfServiceInstance != null)
            {
                this._wcfServiceInstance.ReceivedData -= this.wcfServiceInstance_ReceivedData;
            }

            this._wcfServiceInstance = wcfServiceInstance;
            if (this._wcfServiceInstance != null)
            {
                wcfServiceInstance.ReceivedData += this.wcfServiceInstance_ReceivedData;
            }
        }

        public void Dispose()
        {
            if (this._clients != null)
            {
                this._clients.Dispose();
            }
        }

        public void AddConnectedClient(DedicatedClientDescriptor cd)
        {
            this._clients.AddClient(cd);
        }

        public void RemoveConnectedClient(DedicatedClientDescriptor cd)
        {
            if (cd != null)
            {
                DedicatedDataPipeCommShared.AbortCommunicationChannel(cd.ClientCommunication);
            }

            this._clients.RemoveClient(cd);
        }

        public void UpdatePeriodicTracingOfSubscription(bool isEnabled)
        {
            if (this._clients != null)
            {
                this._clients.TraceSubscriptionDataOnCleanUp = isEnabled;
            }
        }


        public void SendBatchResponseToRequester(List<ItemPayload> response, DedicatedClientDescriptor clientDescriptor)
        {
            try
            {

                this.SendBatchResponseToRequesterInternal(response, clientDescriptor);

            }
            catch (Exception exception)
            {
                if (exception is OutOfMemoryException)
                {
                    throw;
                }
#if DEBUG
                System.Diagnostics.Debugger.Break();
#endif
                System.Diagnostics.Trace.TraceError("SendBatchResponseToRequester {0}", exception);
            }
        }

        public void SendSheetDataItemChanges(List<ItemPayload> response, string guid)
        {
            try
            {
                var clients = this.SubscriptionManager.GetSubscribersToSheetGuid(null/*send to all clients*/ , guid);
                if (clients != null && clients.Length > 0)
                {
                    this.SendSheetDataItemUpdatesToAllClients(response, clients);
                }
           }
            catch (Exception exception)
            {
                if (exception is OutOfMemoryException)
                {
                    throw;
                }
#if DEBUG
                System.Diagnostics.Debugger.Break();
#endif
                System.Diagnostics.Trace.TraceError("SendSheetDataItemChanges {0}", exception);
            }
        }

        public void SendBatchResolveResponseToRequester(List<ItemPayload> response, DedicatedClientDescriptor clientDescriptor)
        {
            try
            {
               
                this.SendBatchResolveResponseToRequesterInternal(response, clientDescriptor);

            }
            catch (Exception exception)
            {
                if (exception is OutOfMemoryException)
                {
                    throw;
                }
#if DEBUG
                System.Diagnostics.Debugger.Break();
#endif
                System.Diagnostics.Trace.TraceError("SendBatchResolveResponseToRequester {0}", exception);
            }
        }

        public void SendSheetUpdatesToSubscribers(string ridOffAppThatOriginatedTheUpdates, List<TelvidorCellItem> cells, string guid)
        {
            try
            {
                this.SendSheetUpdatesToSubscribersInternal(ridOffAppThatOriginatedTheUpdates, cells, guid);
            }
            catch (Exception exception)
            {
                if (exception is OutOfMemoryException)
                {
                    throw;
                }
#if DEBUG
                System.Diagnostics.Debugger.Break();
#endif
                System.Diagnostics.Trace.TraceError("SendSheetUpdatesToSubscribers {0}", exception);
            }
        }

        public void Start()
        {
            this._wcfServiceHost.Open();
            this._clientNotifier.ActivateSending();
            this._serverRequestHandler.StartHandler();
            this._clients.StartAutoCleanup();
        }

        public void Stop()
        {
            if (this._wcfServiceHost != null)
            {
                this._wcfServiceHost.Close(); 
            }
            this._serverRequestHandler.StopHandler();
            this._clientNotifier.DeactivateSending();
            this._wcfServiceInstance = null;
            this._clients.StopAutoCleanup();
        }

        private void wcfServiceInstance_ReceivedData(object sender, ServerReceivedDataEventArgs e)
        {
            this._serverRequestHandler.EnqueueMessage(e);
        }

        private void SendSheetDataItemUpdatesToAllClients(List<ItemPayload> response, DedicatedClientDescriptor[] clients)
        {
            if (clients != null)
            {
                MemoryStream stream;
                bool encrypted;
                this._transportBuilder.GetTransportData(response, false, out stream, out encrypted);
                if (stream != null)
                {
                    var unreachablesClients = this._clientNotifier.PostResponseDataToSubscribers(clients, stream.ToArray(), encrypted, 0);
                    CleanupUnreachable(unreachablesClients);
                }
            }
        }

        private void SendBatchResponseToRequesterInternal(List<ItemPayload> response, DedicatedClientDescriptor clientDescriptor)
        {
            if (clientDescriptor != null)
            {
                MemoryStream stream;
                bool encrypted;
                this._transportBuilder.GetTransportData(response, true, out stream, out encrypted);
                if (stream != null)
                {
                    var unreachablesClients = this._clientNotifier.PostResponseDataToSubscribers(new[] { clientDescriptor }, stream.ToArray(), encrypted, 0);
                    CleanupUnreachable(unreachablesClients);
                }
            }
        }

        public void SendBatchResolveResponseToRequesterInternal(List<ItemPayload> response, DedicatedClientDescriptor clientDescriptor)
        {
            if (clientDescriptor != null)
            {
                MemoryStream stream;
                bool encrypted;
                this._transportBuilder.GetTransportData(response, true, out stream, out encrypted);
                if (stream != null)
                {
                    var unreachablesClients = this._clientNotifier.PostResponseDataToSubscribers(new[] { clientDescriptor }, stream.ToArray(), encrypted, 0);
                    CleanupUnreachable(unreachablesClients);
                }
            }
        }

        private void SendSheetUpdatesToSubscribersInternal(string ridOfAppThatOriginatedTheUpdates, List<TelvidorCellItem> cells, string guid)
        {
            var clientDescriptor = this._clients.GetClientDescriptor(ridOfAppThatOriginatedTheUpdates);
            var clients = this.SubscriptionManager.GetSubscribersToSheetGuid(clientDescriptor/*exclude originating client*/, guid);
            if (clients != null && clients.Length > 0)
            {
                MemoryStream stream;
                bool encrypted;
                this._transportBuilder.GetTransportData(cells, guid, out stream, out encrypted);
                if (stream != null)
                {
                    var unreachablesClients = this._clientNotifier.PostResponseDataToSubscribers(clients, stream.ToArray(), encrypted, 0);
                    CleanupUnreachable(unreachablesClients);
                }
            }
        }

        private void CleanupUnreachable(DedicatedClientDescriptor[] unreachables)
        {
            if (unreachables != null)
            {
                this._clientNotifier.InvalidateSubscribers(unreachables);
                foreach (var unreachable in unreachables)
                {
                    if (unreachable != null)
                    {
                        this.SubscriptionManager.RemoveSubscriber(unreachable);
                    }
                }
            }
        }
    }
}
