using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DedicatedDataPipeCommunication.Common;
using DedicatedDataPipeCommon;
using DedicatedDataPipeCommunication;
using DedicatedDataPipeCommunication.ComShared;

namespace DedicatedDataPipeServer
{
    internal class TaskMessageSender : IMessageSender
    {
        private readonly Func<object, bool> _subscriberChannelVerifier;

        public event EventHandler<MessageSendOperationResultEventArgs> MessageSendOperationCompleted;

        public TaskMessageSender(Func<object, bool> subscriberChannelVerifier)
        {
            if (subscriberChannelVerifier == null)
            {
                throw new ArgumentNullException("subscriberChannelVerifier");
            }

            this._subscriberChannelVerifier = subscriberChannelVerifier;
        }

        public void PostResponseDataToSubscribers(DedicatedClientDescriptor[] subscribers, MemoryStream memoryStream, bool isEncrypted, uint priority)
        {
            if (subscribers == null || memoryStream == null)
            {
                return;
            }

            var rawData = memoryStream.ToArray();

            var distributionList = subscribers;

            this.SendDataInternal(distributionList, rawData, isEncrypted);
        }

        public DedicatedClientDescriptor[] PostResponseDataToSubscribers(DedicatedClientDescriptor[] subscribers, byte[] data, bool isEncrypted, uint priority)
        {
            if (subscribers == null)
            {
                return null;
            }

            var csListWithInvalidClients = this.SendDataInternal(subscribers, data, isEncrypted);

            return csListWithInvalidClients != null ? csListWithInvalidClients.ToArray() : null;
        }

        public void InvalidateSubscribers(object[] subscribers)
        {
            //not implemented for task sending
        }

        public void ActivateSending()
        {
            // not implemented for task sending
        }

        public void DeactivateSending()
        {
            // not implemented for task sending
        }

        private List<DedicatedClientDescriptor> SendDataInternal(IEnumerable<DedicatedClientDescriptor> distributionList, byte[] rawData, bool isEncrypted)
        {
            List<DedicatedClientDescriptor> csListWithInvalidClients = null;

            foreach (var client in distributionList)
            {
                if (client != null)
                {
                    if (!this._subscriberChannelVerifier(client.ClientCommunication))
                    {
                        if (csListWithInvalidClients == null)
                            csListWithInvalidClients = new List<DedicatedClientDescriptor>();
                        csListWithInvalidClients.Add(client);
                    }
                    else
                    {
                        UpdateCountersOnBeginSend();
                        var data = rawData;
                        if (isEncrypted)
                        {
                            this.SendEncrypted(data, client);
                        }
                        else
                        {
                            this.SendClear(data, client);
                        }
                    }
                }
            }

            return csListWithInvalidClients;
        }

        private void SendClear(byte[] rawData, DedicatedClientDescriptor clientDescriptor)
        {
            Action action = () =>
                            {
                                var capturedClientDescriptor = clientDescriptor;

                                var client = capturedClientDescriptor.ClientCommunication as IDedicatedDataPipeClientCallback;
                                var data = rawData;
                                if (client != null)
                                {
                                    if (this._subscriberChannelVerifier(client))
                                    {
                                        client.PostResponseCommand(data);
                                        this.OnMessageSent(true, data.Length, capturedClientDescriptor);
                                    }
                                    else
                                    {
                                        this.OnMessageSent(false, data.Length, capturedClientDescriptor);
                                    }
                                }
                            };

            var sendResult = Task.Factory.StartNew(action);

            sendResult.ContinueWith(t =>
                                    {
                                        var capturedClientDescriptor = clientDescriptor;

                                        this.HandleSendError(t, capturedClientDescriptor);
                                    }, TaskContinuationOptions.NotOnRanToCompletion);
        }

        private void SendEncrypted(byte[] rawData, DedicatedClientDescriptor clientDescriptor)
        {
            Action action = () =>
            {
                var capturedClientDescriptor = clientDescriptor;

                var client = capturedClientDescriptor.ClientCommunication as IDedicatedDataPipeClientCallback;
                var data = rawData;
                if (client != null)
                {
                    if (this._subscriberChannelVerifier(client))
                    {
                        client.PostResponseCommandEncrypted(data);
                        this.OnMessageSent(true, data.Length, capturedClientDescriptor);
                    }
                    else
                    {
                        this.OnMessageSent(false, data.Length, capturedClientDescriptor);
                    }
                }
            };

            var sendResult = Task.Factory.StartNew(action);

            sendResult.ContinueWith(t =>
            {
                var capturedClientDescriptor = clientDescriptor;

                this.HandleSendError(t, capturedClientDescriptor);
            }, TaskContinuationOptions.NotOnRanToCompletion);
        }

        private static void UpdateCountersOnBeginSend()
        {
            try
            {
                if (DedicatedPerformanceCounters.SendMessageQueueCount != null)
                {
                    DedicatedPerformanceCounters.SendMessageQueueCount.Increment();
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
                System.Diagnostics.Trace.TraceWarning("UpdateCountersOnBeginSend : {0}", exception);
            }
        }
        private static void UpdateCountersOnEndSend(bool sendSuccess, long byteCount)
        {

            try
            {
                if (DedicatedPerformanceCounters.SendMessageQueueCount != null)
                {
                    DedicatedPerformanceCounters.SendMessageQueueCount.Decrement();
                }

                if (sendSuccess)
                {
                    if (DedicatedPerformanceCounters.SendSuccessCount != null)
                    {
                        DedicatedPerformanceCounters.SendSuccessCount.Increment();
                    }
                    if (DedicatedPerformanceCounters.SentBytes != null)
                    {
                        DedicatedPerformanceCounters.SentBytes.IncrementBy(byteCount);
                    }
                    if (DedicatedPerformanceCounters.SendSuccessPerSec != null)
                    {
                        DedicatedPerformanceCounters.SendSuccessPerSec.Increment();
                    }
                    if (DedicatedPerformanceCounters.SentBytesPerSec != null)
                    {
                        DedicatedPerformanceCounters.SentBytesPerSec.IncrementBy(byteCount);
                    }
                }
                else
                {
                    if (DedicatedPerformanceCounters.SendFailureCount != null)
                    {
                        DedicatedPerformanceCounters.SendFailureCount.Increment();
                    }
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
                System.Diagnostics.Trace.TraceWarning("UpdateCountersOnEndSend : {0}", exception);
            }
        }

        private void HandleSendError(Task t, DedicatedClientDescriptor clientDescriptor)
        {
            this.OnMessageSendFailure(clientDescriptor);
            System.Diagnostics.Trace.TraceError("error {0}", t.Exception);
        }

        private void OnMessageSendFailure(DedicatedClientDescriptor clientDescriptor)
        {

            this.OnMessageSent(false, 0, clientDescriptor);
        }

        private void OnMessageSent(bool success, long byteCount, DedicatedClientDescriptor clientDescriptor)
        {
            var localEvhndlr = this.MessageSendOperationCompleted;
            if (localEvhndlr != null)
            {
                var args = new MessageSendOperationResultEventArgs()
                {
                    ByteCount = byteCount,
                    Rid = clientDescriptor.ClientRid,
                    SendSuccess = success,
                    ClientDescriptor = clientDescriptor
                };

                localEvhndlr(this, args);
            }

            UpdateCountersOnEndSend(success, byteCount);
        }
    }
}
