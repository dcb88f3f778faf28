/*
 * Keeps an in-memory table of recent requesters and traces incoming service calls.
 * RequesterInfoDataRepository stores RequesterInfoData entries in a synchronized Hashtable keyed
 * by name plus address. Each add runs on a new task that takes the same lock, so callers return
 * before the insert happens and a read sees only inserts already done. The table is trimmed once
 * it holds more than 2000 entries. RequesterInfoProcessor records the time of the latest call and
 * writes one trace line with the remote endpoint and channel details.
 */
using static Daltemex.Moxie.ContentLogging.Communications.Common.CommunicationsTraces;
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Threading.Tasks;

namespace Daltemex.Moxie.ContentLogging.Communications.Server
{
    public class RequesterInfoData
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string Port { get; set; }
        public DateTime LastActionDateTime { get; set; }
        public string LastAction { get; set; }
    }

    public class RequesterInfoDataRepository
    {
        /// <summary>
        /// All access goes through the synchronized wrapper and its SyncRoot.
        /// </summary>
        private Hashtable _RawData = new Hashtable(100);
        private Hashtable _SyncedRawData;
        /// <summary>
        /// Holds only the most recently started add task.
        /// </summary>
        private Task _LastRunningTask;

        public RequesterInfoDataRepository()
        {
            _SyncedRawData = Hashtable.Synchronized(_RawData);
        }

        public void AddRequesterData(RequesterInfoData data)
        {
            // The started task takes this same lock, so its body cannot run until this method
            // releases it.
            lock (_SyncedRawData.SyncRoot)
            {
                Task task = null;
                try
                {
                    task = new Task(delegate
                    {
                        AddRequesterDataInternal(data);
                    });
                    task.Start();
                    _LastRunningTask = task;
                    task = null;
                }
                catch (Exception ex)
                {
                    // If Start throws, the unstarted task is disposed and the error is dropped
                    // unless it is out-of-memory, so that entry is never stored.
                    if (task != null)
                    {
                        task.Dispose();
                    }
                    if (ex is OutOfMemoryException)
                    {
                        throw;
                    }
                }
            }
        }

        public RequesterInfoData[] GetRequesterData()
        {
            return GetRequesterDataInternal();
        }

        public void Close()
        {
            // Only the last task is disposed, and only if it has finished; a pending task is left
            // alone.
            if (_LastRunningTask != null && _LastRunningTask.IsCompleted)
            {
                _LastRunningTask.Dispose();
            }
        }

        private void AddRequesterDataInternal(RequesterInfoData data)
        {
            lock (_SyncedRawData.SyncRoot)
            {
                // Trimming happens before insertion once the count exceeds 2000. The counter is
                // checked before it is incremented, so 102 keys are collected: the 102nd is added
                // when removedCount is 101. Hashtable enumeration order is unspecified, so which
                // entries go is arbitrary rather than oldest first.
                if (_SyncedRawData.Count > 2000)
                {
                    int removedCount = 0;
                    System.Collections.Generic.List<object> keysToRemove = new System.Collections.Generic.List<object>(100);
                    foreach (var existingKey in _SyncedRawData.Keys)
                    {
                        keysToRemove.Add(existingKey);
                        if (removedCount > 100)
                        {
                            break;
                        }
                        removedCount++;
                    }
                    // Keys are removed after enumeration ends, because changing the table while
                    // enumerating it throws.
                    foreach (var keyToRemove in keysToRemove)
                    {
                        _SyncedRawData.Remove(keyToRemove);
                    }
                }
                // A null entry still triggers the trim but inserts nothing.
                if (data != null)
                {
                    string key = string.Format(CultureInfo.InvariantCulture, "{0}{1}", data.Name, data.Address);
                    _SyncedRawData[key] = data;
                }
            }
        }

        private RequesterInfoData[] GetRequesterDataInternal()
        {
            lock (_SyncedRawData.SyncRoot)
            {
                RequesterInfoData[] requesters =  null;
                    // Returns a snapshot array taken under the lock, in hash order.
                    requesters = _SyncedRawData.Values.OfType<RequesterInfoData>().ToArray();
                return requesters;
            }
        }
    }

    public class RequesterInfoProcessor
    {
        /// <summary>
        /// Overwritten on each traced call and only read here to format the trace time.
        /// </summary>
        private DateTime _LastActivityDateTime = DateTime.MinValue;

        public RequesterInfoProcessor()
        {
        }

        public void ExtractInfoAboutRequester(OperationContext opContext, WebOperationContext webOpContext, string serviceOpName)
        {
            if (serviceOpName == null)
            {
                throw new ArgumentNullException("serviceOpName");
            }
            ExtractInfoAboutRequesterInternal(opContext, webOpContext, serviceOpName);
        }

        private void ExtractInfoAboutRequesterInternal(OperationContext opContext, WebOperationContext webOpContext, string serviceOpName)
        {
            // Without an operation context, nothing is recorded or traced.
            if (opContext != null)
            {
                IContextChannel channel = opContext.Channel;
                MessageProperties incomingMessageProperties = opContext.IncomingMessageProperties;
                RemoteEndpointMessageProperty remoteEndpointMessageProperty = incomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
                _LastActivityDateTime = DateTime.Now;
                // Uses the invariant culture's short date and time pattern, so the format does not
                // depend on the server's locale.
                string activityTime = _LastActivityDateTime.ToString("g", CultureInfo.InvariantCulture);
                // The time is placeholder {6} but appears first in the message.
                CommunicationTrace.TraceInformation("{6} Service: Request {0} logged from {1}:{2}. local address {3} Session {4} webopcontext{5}", serviceOpName, remoteEndpointMessageProperty.Address, remoteEndpointMessageProperty.Port, channel.LocalAddress, channel.SessionId, webOpContext, activityTime);
            }
        }
    }
}
