/*
 * Posts client requests to a remote data pipe service without blocking the caller. Each request is
 * handed to its own thread-pool task, which checks the channel with the supplied verifier and then
 * calls the encrypted or plain post method with the stream's bytes. Requests run independently, so
 * their delivery order is not guaranteed, and failures are only traced under the sender's name.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading.Tasks;

using DedicatedDataPipeCommunication;

namespace DedicatedDataPipeCommon
{
    public class NonBlockingCommandSender<TProxyToService> where TProxyToService: IDedicatedDataPipeService
    {
        private readonly string _Name;
        private readonly Func<object, bool> _ChannelVerifier;

        public NonBlockingCommandSender(string name, Func<object, bool> channelVerifier)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (channelVerifier == null)
            {
                throw new ArgumentNullException("channelVerifier");
            }

            _Name = name;
            _ChannelVerifier = channelVerifier;
        }

        /// <summary>
        /// A null request is dropped without error.
        /// </summary>
        public void Enqueue(DataPipeClientRequest<TProxyToService> sendData)
        {
            if (sendData != null)
            {
                EnqueueInternal(sendData);
            }
        }

        private void EnqueueInternal(DataPipeClientRequest<TProxyToService> sendData)
        {
            var data = sendData;
            Task.Factory.StartNew(() => InitiateTransportWork(data));
        }

        private void InitiateTransportWork(DataPipeClientRequest<TProxyToService> sendData)
        {
            if (sendData == null || sendData.RemoteService == null)
            {
                return;
            }
            
            var service = sendData.RemoteService;
            var memoryStream = sendData.Data;
            var encrypted = sendData.Encrypted;

            // A request whose channel fails the verifier is dropped silently, with no trace entry.
            if (!_ChannelVerifier(service))
            {
                return;
            }

            try
            {
                // ToArray copies the stream's whole contents regardless of Position. A null Data
                // stream throws here and is traced like any other send failure.
                if (encrypted)
                {
                    service.PostCommandEncrypted(memoryStream.ToArray());
                }
                else
                {
                    service.PostCommand(memoryStream.ToArray());
                }
            }
            catch (Exception exception)
            {
                // OutOfMemoryException is rethrown inside the task, so it faults that task rather
                // than reaching the caller of Enqueue.
                if (exception is OutOfMemoryException)
                {
                    throw;
                }
                HandleError(service, exception);
            }
        }

        private void HandleError(IDedicatedDataPipeService communicationCallbackInterface, Exception ex)
        {
            Trace.TraceError("NonBlockingTransportSender {0} {1} Ex:{2}", _Name, communicationCallbackInterface, ex);
        }
    }
}
