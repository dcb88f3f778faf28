using System;
using System.IO;
using System.ServiceModel;
using DedicatedDataPipeCommunication.Common;

namespace DedicatedDataPipeCommunication.Client
{
    /// <summary>
    /// The client end of the Dedicated Data Pipe: holds the current proxy to the service (a new
    /// one is handed in by UpdateRequester after a fault), sends through it, and raises the
    /// server's callbacks as ReceivedData.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class DedicatedDataPipeCommClient : IClientReceivedMessage, IDedicatedDataPipeClientCallback
    {
        private readonly object _sync = new object();
        private IDedicatedDataPipeService _requester;
        private string _rid;

        public DedicatedDataPipeCommClient(string serverAddress, int port, int keepAliveFreqInMinutes)
        {
            AssignedServerAddress = serverAddress;
            AssignedPort = port;
            KeepAliveFreqInMinutes = keepAliveFreqInMinutes;
        }

        public event EventHandler<ClientReceivedDataEventArgs> ReceivedData;

        /// <summary>
        /// Raised when the current proxy's channel faults.
        /// </summary>
        public event EventHandler Faulted;

        public string AssignedServerAddress { get; private set; }
        public int AssignedPort { get; private set; }
        public int KeepAliveFreqInMinutes { get; private set; }

        /// <summary>
        /// Takes a new proxy and aborts the one it replaces.
        /// </summary>
        public void UpdateRequester(IDedicatedDataPipeService requester)
        {
            IDedicatedDataPipeService old;
            lock (_sync)
            {
                old = _requester;
                _requester = requester;
            }

            if (old != null && !ReferenceEquals(old, requester))
            {
                ((ICommunicationObject)old).Faulted -= Channel_Faulted;
                ((ICommunicationObject)old).Abort();
            }

            if (requester != null)
            {
                ((ICommunicationObject)requester).Faulted += Channel_Faulted;
            }
        }

        public void Open()
        {
            var channel = (ICommunicationObject)Requester;
            if (channel.State == CommunicationState.Created)
            {
                channel.Open();
            }
        }

        public void Connect(string rid)
        {
            _rid = rid;
            Requester.Connect(rid);
        }

        /// <summary>
        /// Tells the server the session ends, then closes the channel.
        /// </summary>
        public void Disconnect()
        {
            EndSession();
        }

        public void KeepAlive()
        {
            try
            {
                Requester.KeepAlive();
            }
            catch (Exception exception)
            {
                // A dead channel faults; the Faulted event starts the reconnect.
                System.Diagnostics.Trace.TraceWarning("DedicatedDataPipeCommClient KeepAlive {0}", exception);
            }
        }

        /// <summary>
        /// Same as Disconnect: a session still open is ended at the server before the channel
        /// closes; calling either again does nothing.
        /// </summary>
        public void Close()
        {
            EndSession();
        }

        public void PostCommandEncrypted(MemoryStream data)
        {
            Requester.PostCommandEncrypted(data.ToArray());
        }

        void IDedicatedDataPipeClientCallback.PostResponseCommand(byte[] data)
        {
            OnReceivedData(new ClientReceivedDataEventArgs(data, false));
        }

        void IDedicatedDataPipeClientCallback.PostResponseCommandEncrypted(byte[] data)
        {
            OnReceivedData(new ClientReceivedDataEventArgs(data, true));
        }

        private void EndSession()
        {
            var requester = Requester;
            var channel = (ICommunicationObject)requester;
            if (channel == null || channel.State != CommunicationState.Opened)
            {
                return;
            }

            try
            {
                if (_rid != null)
                {
                    requester.Disconnect(_rid);
                    _rid = null;
                }

                // The server ends the session itself: the channel is dropped without the closing
                // handshake (which Mono's net.tcp duplex channel only ends at its close timeout).
                channel.Abort();
            }
            catch (Exception)
            {
                channel.Abort();
                throw;
            }
        }

        private IDedicatedDataPipeService Requester
        {
            get { lock (_sync) { return _requester; } }
        }

        private void OnReceivedData(ClientReceivedDataEventArgs args)
        {
            var handler = ReceivedData;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void Channel_Faulted(object sender, EventArgs e)
        {
            var handler = Faulted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
