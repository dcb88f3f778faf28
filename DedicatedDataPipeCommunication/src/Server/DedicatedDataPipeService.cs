/*
 * Maps each contract operation onto one of two kinds of ServerReceivedDataEventArgs. Connect and
 * Disconnect carry the registration id, and the two post operations carry the bytes with an
 * encryption flag. KeepAlive raises nothing. Handlers run synchronously on the WCF call thread.
 * Because the instance is single and ConcurrencyMode is Multiple, calls from different sessions
 * can run handlers at the same time.
 */
using System;
using System.ServiceModel;
using DedicatedDataPipeCommonExtension.Common;
using DedicatedDataPipeCommunication.Common;

namespace DedicatedDataPipeCommunication.Server
{
    /// <summary>
    /// The one service instance behind the host: every call of every client session becomes a
    /// ReceivedData event carrying that session's callback channel.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false, AddressFilterMode = AddressFilterMode.Any)]
    internal sealed class DedicatedDataPipeService : IDedicatedDataPipeService, IServerReceivedMessage
    {
        public event EventHandler<ServerReceivedDataEventArgs> ReceivedData;

        public void Connect(string rid)
        {
            Raise(new ServerReceivedDataEventArgs(SessionControlContactType.Connect, rid, CurrentCallback()));
        }

        public void Disconnect(string rid)
        {
            Raise(new ServerReceivedDataEventArgs(SessionControlContactType.Disconnect, rid, CurrentCallback()));
        }

        /// <summary>
        /// The empty body is enough, because the completed round trip alone shows the channel
        /// works.
        /// </summary>
        public void KeepAlive()
        {
        }

        public void PostCommand(byte[] data)
        {
            Raise(new ServerReceivedDataEventArgs(data, false, CurrentCallback()));
        }

        public void PostCommandEncrypted(byte[] data)
        {
            Raise(new ServerReceivedDataEventArgs(data, true, CurrentCallback()));
        }

        /// <summary>
        /// OperationContext.Current is set only on the thread of a running operation, so this must
        /// be read before any work is handed to another thread.
        /// </summary>
        private static IDedicatedDataPipeClientCallback CurrentCallback()
        {
            return OperationContext.Current.GetCallbackChannel<IDedicatedDataPipeClientCallback>();
        }

        private void Raise(ServerReceivedDataEventArgs args)
        {
            // Copying to a local keeps an unsubscription between the check and the call from
            // leaving a null delegate.
            var handler = ReceivedData;
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
