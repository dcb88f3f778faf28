/*
 * Hands each received stream and its encryption flag to a notifier on a thread-pool task, so the
 * receiving call returns at once.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;

namespace DedicatedDataPipeCommon
{
    public class NonBlockingWcfDataReceiver
    {
        private readonly Action<object> _Notifier;

        public NonBlockingWcfDataReceiver(Action<object> notifyAction)
        {
            _Notifier = notifyAction;
        }

        public void Enqueue(MemoryStream data,bool isEncrypted)
        {
            if (data != null)
            {
                // The notifier receives this Tuple as an object. Null streams never reach it, and
                // separate tasks give no ordering between deliveries.
                var receivedData = new Tuple<MemoryStream, bool>(data,isEncrypted);
                EnqueueInternal(receivedData);
            }
        }
        private void EnqueueInternal(Tuple<MemoryStream, bool> receivedData)
        {
            Task.Factory.StartNew(()=> _Notifier(receivedData));
        }

        public bool IsEncrypted { get; set; }
    }
}
