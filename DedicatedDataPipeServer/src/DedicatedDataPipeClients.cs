using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DedicatedDataPipeCommon;
using DedicatedDataPipeCommunication.ComShared;
using Daltemex.BackboneShared;

namespace DedicatedDataPipeServer
{
    internal class DedicatedDataPipeClients : IDisposable
    {
        private const int PeriodicCleaupCycleInMilliseconds = 60000; // 1 minute

        private readonly Timer _autocleanUpTimer;
        private readonly ConcurrentDictionary<string, DedicatedClientDescriptor> _internalStore =
            new ConcurrentDictionary<string, DedicatedClientDescriptor>();
        private readonly DedicatedSubscriptionManager _subscriptionManager;

        internal bool TraceSubscriptionDataOnCleanUp { get; set; }

        public DedicatedDataPipeClients(DedicatedSubscriptionManager subscriptionManager)
        {
            if (subscriptionManager == null)
            {
                throw new ArgumentNullException("subscriptionManager");
            }

            this._autocleanUpTimer = new Timer(this.DoCleanUp);
            this._subscriptionManager = subscriptionManager;
        }

        public void AddClient(DedicatedClientDescriptor client)
        {
            this._internalStore.AddOrUpdate(client.ClientRid, client, (a, b) => client);
            this.UpdateConnectedCount();
        }

        public void RemoveClient(DedicatedClientDescriptor client)
        {
            try
            {
                if (client != null)
                {
                    this.RemoveClientInternalAndCleanupSubscriptionIfNecessary(client);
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
                System.Diagnostics.Trace.TraceError("Connected clients remove client : {0}", exception);
            }
        }

        public DedicatedClientDescriptor GetClientDescriptor(string rid)
        {
            DedicatedClientDescriptor clientDescriptor = null;
            if (!string.IsNullOrEmpty(rid))
            {
                this._internalStore.TryGetValue(rid, out clientDescriptor);
            }

            return clientDescriptor;
        }

        public void StartAutoCleanup()
        {
            this._autocleanUpTimer.Change(PeriodicCleaupCycleInMilliseconds, PeriodicCleaupCycleInMilliseconds);
        }

        public void StopAutoCleanup()
        {
            SetConnectedCount(0);
            this._autocleanUpTimer.Change(-1, -1);
        }

        public void Dispose()
        {
            this.StopAutoCleanup();
            if (this._autocleanUpTimer != null)
            {
                this._autocleanUpTimer.Dispose();
            }
        }

        private static void SetConnectedCount(long v)
        {
            try
            {
                if (DedicatedPerformanceCounters.ConnectedClientsCount != null)
                {
                    DedicatedPerformanceCounters.ConnectedClientsCount.RawValue = v;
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
                System.Diagnostics.Trace.TraceWarning("Connected clients SetConnectedCount : {0}", exception);
            }
        }

        private static void DecreaseConnectedCount()
        {
            try
            {
                if (DedicatedPerformanceCounters.ConnectedClientsCount != null)
                {
                    DedicatedPerformanceCounters.ConnectedClientsCount.Decrement();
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
                System.Diagnostics.Trace.TraceWarning("Connected clients decreaseConnectedCount : {0}", exception);
            }
        }

        private void UpdateConnectedCount()
        {
            try
            {
                if (DedicatedPerformanceCounters.ConnectedClientsCount != null)
                {
                    DedicatedPerformanceCounters.ConnectedClientsCount.RawValue = this._internalStore.Keys.Count;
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
                System.Diagnostics.Trace.TraceWarning("Connected clients updateConnectedCount : {0}", exception);
            }
        }

        private void RemoveClientInternalAndCleanupSubscriptionIfNecessary(DedicatedClientDescriptor client)
        {
            if (!DedicatedDataPipeCommunication.ComShared.DedicatedDataPipeCommShared.ChannelVerifier(client.ClientCommunication))
            {
                this._subscriptionManager.RemoveSubscriber(client);
            }

            // below is extra precaution cleanup... batch subscriber can be unreachable while other callbacks are 
            // connected (sharing same channel), so net time client is sending something, the batch callback is cleaned
            // up... nonetheless it is included here to wipe all when channel goes off. 
            var clientDescrptorToCleanup = this._internalStore.Values.FirstOrDefault(d => d != null && d.ClientCommunication == client.ClientCommunication);
            if (clientDescrptorToCleanup != null && clientDescrptorToCleanup.ClientRid != null)
            {
                DedicatedClientDescriptor outVal = null;
                if (this._internalStore.TryRemove(clientDescrptorToCleanup.ClientRid, out outVal))
                {
                    DecreaseConnectedCount();
                }
            }
        }

        private void RemoveFaultedClientsAndCleanupSubscriptions(DedicatedClientDescriptor clientDesctriptor)
        {
            try
            {
                if (!DedicatedDataPipeCommunication.ComShared.DedicatedDataPipeCommShared.ChannelVerifier(clientDesctriptor.ClientCommunication))
                {
                    this._subscriptionManager.RemoveSubscriber(clientDesctriptor);
                    DedicatedClientDescriptor removedClient;
                    this._internalStore.TryRemove(clientDesctriptor.ClientRid, out removedClient);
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
                System.Diagnostics.Trace.TraceWarning("Connected clients cleanup: {0}", exception);
            }
        }

        private void DoCleanUp(object state)
        {
            try
            {
                if (this.TraceSubscriptionDataOnCleanUp)
                {
                    Task.Factory.StartNew(this._subscriptionManager.DumpSubscriberData);
                }

                var clients = this._internalStore.Values.Where(s => s != null).ToArray();
                foreach (var dedicatedClientDescriptor in clients)
                {
                    this.RemoveFaultedClientsAndCleanupSubscriptions(dedicatedClientDescriptor);
                    this.UpdateConnectedCount();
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
                System.Diagnostics.Trace.TraceWarning("Connected clients cleanup: {0}", exception);
            }
        }

    }
}
