/*
 * Moves received server messages off the communication thread and prepares them for routing.
 * EnqueueMessage places each message on a message pump that StartHandler creates. The pump runs
 * the queued action, which decrypts the contact data, decrypts and decompresses the payload with
 * the shared formatter, and passes the result to the ServerMessageRouter. StartHandler must run
 * before any message is enqueued, and StopHandler stops the pump and drops its subscription.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using DedicatedDataPipeCommon;
using DedicatedDataPipeCommunication.Common;
using DedicatedDataPipeCommunication.Server;
using DedicatedDataPipeCommonExtension.Common;
using System.Diagnostics;

namespace DedicatedDataPipeServer
{
	internal sealed class TransportServerRequestHandler : IServerRequestHandler, IDisposable
	{
		private readonly IDedicatedTransportFormatters _formatter; 

        private readonly ServerMessageRouter _serverMessageRouter;

        #region Internal properties
        /// <summary>
        /// Both properties return the same MessageHandler, one as the queue and one as the pump;
        /// each is null until StartHandler runs.
        /// </summary>
        private IPrioritizedMessageQueue<Action> DataPipeMessageQueueP1
        {
            get { return _DataPipeMessageHandlerP1; }
        }

        private IMessagePump<Action> DataPipeMessagePumpP1
        {
            get { return _DataPipeMessageHandlerP1; }
        }

        private MessageHandler<Action> _DataPipeMessageHandlerP1;

        private IDisposable _DataPipeMessagePumpSubscriptionP1;
        #endregion

        public TransportServerRequestHandler(IDedicatedTransportFormatters formatter, ServerMessageRouter serverMessageRouter)
		{
            if (serverMessageRouter == null)
            {
                throw new ArgumentNullException("serverMessageRouter");
            } 

			if(formatter == null)
			{				
				throw new ArgumentNullException("formatter");
			}

            _formatter = formatter;

            _serverMessageRouter = serverMessageRouter;
		}        

        public void EnqueueMessage(ServerReceivedDataEventArgs rawDataArgs)
        {
           
            // The closure captures rawDataArgs and runs later on the pump thread at Normal
            // priority. Before StartHandler the queue is null and this call throws.
            DataPipeMessageQueueP1.Enqueue(MessagePriority.Normal,
             () =>
             {               
                 // This should be invoked on pump 1               
                 HandleMessageOnNonCommThread(rawDataArgs);                 
             });
        }

        public void StartHandler()
        {
            StartMessagePumps();
        }

        public void StopHandler()
        {
            ShutdownMessagePumps();
        }

        /// <summary>
        /// Releases the message handler only if StartHandler created one.
        /// </summary>
        public void Dispose()
        {
            if (_DataPipeMessageHandlerP1 != null)
            {
                _DataPipeMessageHandlerP1.Dispose();
            }
        }

        // Note, by default we are running async on pump thread 1
        private void HandleMessageOnNonCommThread(ServerReceivedDataEventArgs message)
        {
            if(message == null)
            {
                return;
            }

            MemoryStream ms = null;

            try
            {
                // The decrypted value is written back into message itself, so both the direct
                // route below and the rebuilt args carry the plain contact data.
                if (message.ContactData != null)                
                {
                    string encryptedContactData = message.ContactData;
                    string decryptedContactData = _formatter.StringDecrypt(encryptedContactData);
                    message.ContactData = decryptedContactData;
                }
                

                // Raw bytes are wrapped as they are, while a stream payload is copied with ToArray
                // so later work does not touch the sender's stream. Messages with neither are
                // session-control notices and are routed unchanged.
                if (message.StreamData == null && message.Data != null)
                {
                    ms = new MemoryStream(message.Data);
                }
                else if (message.StreamData != null)
                {
                    ms = new MemoryStream(message.StreamData.ToArray());                    
                }
                else
                {
                   _serverMessageRouter.Route(message);                  
                    return;
                }

                MemoryStream compressedStream = null;
                
                // Undoes the sender's format in reverse order: decrypts only when the message is
                // flagged as encrypted, then always decompresses.
                if (message.IsEncrypted)
                {
                    compressedStream = _formatter.Decryptor(ms);
                }
                else
                {
                    compressedStream = ms;
                }

                MemoryStream decompressedStream = _formatter.Decompressor(compressedStream);

                // A new args object carries the decompressed stream together with the original
                // client, the decrypted contact data and the contact type, so the router never
                // sees the compressed bytes.
                ServerReceivedDataEventArgs routedArgs = new ServerReceivedDataEventArgs(decompressedStream, false, message.Priority) { ClientCommunication = message.ClientCommunication, ContactData = message.ContactData, ContactType = message.ContactType };

               _serverMessageRouter.Route(routedArgs);

                ms.Close();
                ms = null;
            }
            catch(Exception ex)
            {
                // The working stream is closed on failure as well. OutOfMemoryException still
                // propagates, while other errors are treated as malformed data and traced.
                if (ms != null)
                {
                    ms.Close();
                }
                if (ex is OutOfMemoryException) { throw; }
                Trace.TraceError("Server transport handler malformed data : {0}", ex);
            }
        }
       
        private void StartMessagePumps()
        {
            _DataPipeMessageHandlerP1 = new MessageHandler<Action>();            
            // Every action the pump delivers is simply invoked, which is how queued closures run;
            // the subscription is in place before Start is called.
            _DataPipeMessagePumpSubscriptionP1 = DataPipeMessagePumpP1.MessageReceived.Subscribe(a => a());
            DataPipeMessagePumpP1.Start();

            StartSecondPump(); 
        }

        private void ShutdownMessagePumps()
        {
            // The pump is stopped before its subscription is disposed; if StartHandler never ran,
            // both are null and nothing happens here.
            if (DataPipeMessagePumpP1 != null)
            {
                DataPipeMessagePumpP1.Stop();
            }

            if (_DataPipeMessagePumpSubscriptionP1 != null)
            {
                _DataPipeMessagePumpSubscriptionP1.Dispose();
            }

            ShutDownSecondPump(); 
        }

        #region SecondPump
        private static void ShutDownSecondPump()
        {
            //placeholder
            return;
        }

        private static void StartSecondPump()
        {
            //placeholder
            return;
        }
        #endregion
    }
}
