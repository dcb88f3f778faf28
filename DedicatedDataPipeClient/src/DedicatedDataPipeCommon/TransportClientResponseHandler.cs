/*
 * Receives server data from a message source and processes it away from the thread that raised the
 * event. Each ReceivedData event only enqueues a closure at Low priority onto a MessageHandler.
 * The pump, subscribed in IniReceivedMsgPumps, invokes each closure. The closure decrypts the data
 * if it is flagged as encrypted, decompresses it and routes it through the shared
 * ClientMessageRouter. StartHandler must run before any data arrives, because the queue is created
 * there and stays null until then. UpdateMessageSource can swap sources at any time, and
 * StopHandler stops the pump and disposes its subscription.
 */
#define CODE_ANALYSIS

using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reactive.Linq;
using DedicatedDataPipeClient;
using DedicatedDataPipeCommon;
using DedicatedDataPipeCommunication.Client;

namespace DedicatedDataPipeCommon
{
    /// <summary>
    /// SuppressMessage is conditional on CODE_ANALYSIS, hence the define at the top. The owned pump
    /// and subscription are released through StopHandler rather than through IDisposable.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    internal class TransportClientResponseHandler
    {
        private MessageHandler<Action> _dataPipeMessageHandler;
        private IDisposable _dataPipeMessagePumpSubscription;
        private readonly Func<MemoryStream, MemoryStream> _decompressor;
        private readonly Func<MemoryStream, MemoryStream> _decryptor;

        private IClientReceivedMessage _messageSource;
        private readonly ClientMessageRouter _clientMessageR;
        /// <summary>
        /// MessageQueue and DataPipeMessagePump expose the same handler object, one for its enqueue
        /// side and the other for its pump side.
        /// </summary>
        private IPrioritizedMessageQueue<Action> MessageQueue
        {
            get
            {
                return _dataPipeMessageHandler;
            }
        }
        private IMessagePump<Action> DataPipeMessagePump
        {
            get
            {
                return _dataPipeMessageHandler;
            }
        }

        public TransportClientResponseHandler(Func<MemoryStream, MemoryStream> decompressor,
                                                Func<MemoryStream, MemoryStream> decryptor,
                                                ClientMessageRouter clientMessageR)
        {
            _decompressor = decompressor;
            _decryptor = decryptor;
            _clientMessageR = clientMessageR;
        }

        /// <summary>
        /// The old source is detached before the new one is attached, so one source never delivers
        /// twice. Passing null simply detaches.
        /// </summary>
        public void UpdateMessageSource(IClientReceivedMessage messageSource)
        {
            if (_messageSource != null)
            {
                _messageSource.ReceivedData -= _messageSource_ReceivedData;
            }

            _messageSource = messageSource;

            if (_messageSource != null)
            {
                _messageSource.ReceivedData += _messageSource_ReceivedData;
            }
        }

        public void StartHandler()
        {
            IniReceivedMsgPumps();
        }

        public void StopHandler()
        {
            ShutdownMessagePumps();
        }

        /// <summary>
        /// This runs on the communication thread and does no decoding there. It only captures the
        /// event args for later processing on the pump.
        /// </summary>
        private void _messageSource_ReceivedData(object sender, ClientReceivedDataEventArgs e)
        {
            Action receivedMsgHandler = () =>
            {
                var data = e;
                HandleMessageOnNonCommThread(data);
            };

            // Received data is queued at Low priority.
            MessageQueue.Enqueue(MessagePriority.Low, receivedMsgHandler);
        }

        /// <summary>
        /// Data takes precedence over BData when both are present. A null message is ignored, and a
        /// null result from the decompressor is dropped without being routed.
        /// </summary>
        private void HandleMessageOnNonCommThread(ClientReceivedDataEventArgs message)
        {
            MemoryStream receivedStreamData = null;
            try
            {
                MemoryStream decryptedData = null;

                if (message != null)
                {
                    if (message.Data != null)
                    {
                        // Data is copied into a new stream, so later decryption works on that
                        // copy.
                        receivedStreamData = new MemoryStream(message.Data.ToArray());
                    }
                    else
                    {
                        receivedStreamData = new MemoryStream(message.BData);
                    }

                    if (message.IsEncrypted)
                    {
                        decryptedData = _decryptor(receivedStreamData);
                    }
                    else
                    {
                        decryptedData = receivedStreamData;
                    }

                    MemoryStream decompressed = _decompressor(decryptedData);

                    if (decompressed != null)
                    {
                        // The stream is rewound to the start so the router reads it from the
                        // beginning.
                        decompressed.Position = 0;
                        _clientMessageR.Route(decompressed);
                    }

                    receivedStreamData.Close();
                    // Setting the variable to null stops the finally block from closing the stream
                    // a second time. The finally block therefore closes it only when an exception
                    // was thrown.
                    receivedStreamData = null;
                }
            }
            finally
            {
                if (receivedStreamData != null)
                    receivedStreamData.Close();
            }
        }

        private void IniReceivedMsgPumps()
        {
            // A new handler is built on each start, so starting again after StopHandler gets a
            // fresh pump.
            _dataPipeMessageHandler = new MessageHandler<Action>();

            // Each dequeued action is simply invoked, which is where HandleMessageOnNonCommThread
            // actually runs.
            _dataPipeMessagePumpSubscription = DataPipeMessagePump.MessageReceived.Subscribe(a => a());

            DataPipeMessagePump.Start();
        }

        private void ShutdownMessagePumps()
        {
            // The null check covers StopHandler being called before StartHandler ever created the
            // pump.
            if (DataPipeMessagePump != null)
            {
                DataPipeMessagePump.Stop();
            }

            if (_dataPipeMessagePumpSubscription != null)
            {
                _dataPipeMessagePumpSubscription.Dispose();
            }
        }
    }
}
