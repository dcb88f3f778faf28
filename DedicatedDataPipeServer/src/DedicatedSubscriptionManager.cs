/*
 * Tracks which client connections subscribe to which sheet guids, using a two-level concurrent map
 * from guid to a map keyed by each client's ClientCommunication object. Subscriptions are added
 * one guid at a time and looked up to find the recipients for a sheet. They are removed either for
 * a list of guids or, on disconnect, across every guid known at that moment. Guid entries stay in
 * the outer map even after their last subscriber is removed.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using Daltemex.BackboneShared;

namespace DedicatedDataPipeServer
{
    public class DedicatedSubscriptionManager
    {
       /// <summary>
       /// The inner key is the client's ClientCommunication, so each connection appears at most
       /// once per guid.
       /// </summary>
       private readonly ConcurrentDictionary<string, ConcurrentDictionary<object, DedicatedClientDescriptor>> _Subscribers = new ConcurrentDictionary<string, ConcurrentDictionary<object, DedicatedClientDescriptor>>();

       /// <summary>
       /// Returns null when the guid has no entry, and an array, possibly empty, otherwise. With
       /// ignore set, null descriptors and those sharing the ignored client's ClientCommunication
       /// are left out; without it, all descriptors are returned.
       /// </summary>
       public DedicatedClientDescriptor[] GetSubscribersToSheetGuid(DedicatedClientDescriptor ignore, string guid)
        {
            ConcurrentDictionary<object, DedicatedClientDescriptor> subscribers = null;

            // A null guid makes TryGetValue throw ArgumentNullException.
            if (_Subscribers.TryGetValue(guid, out subscribers) && subscribers != null)
            {
                if (ignore != null)
                {
                    return subscribers.Values.Where(d => d != null && d.ClientCommunication != ignore.ClientCommunication).ToArray();
                }
                else
                {
                    return subscribers.Values.ToArray();
                }
                
            }
            return null;
        }

        public void AddSubscriberToSheetGuid(DedicatedClientDescriptor subscriberDescriptor, string guid)
        {
            if (subscriberDescriptor == null || guid == null) return;

            ConcurrentDictionary<object, DedicatedClientDescriptor> subscribers = null;

            // If two threads add the same guid at once, GetOrAdd returns whichever inner map was
            // stored first, so both subscribers end up in one map.
            if (!_Subscribers.TryGetValue(guid, out subscribers))
            {
                subscribers = _Subscribers.GetOrAdd(guid, new ConcurrentDictionary<object, DedicatedClientDescriptor>());
            }

            // TryAdd keeps the first descriptor for a connection; a repeated subscribe with the
            // same ClientCommunication changes nothing.
            subscribers.TryAdd(subscriberDescriptor.ClientCommunication, subscriberDescriptor);
        }

        public void RemoveSubscriberFromSheetGuids(DedicatedClientDescriptor clientDescriptor, string[] guids)
        {
            if (guids == null || clientDescriptor == null) return;

            // Remove connected subscriber for each guid in collection
            foreach(string guid in guids)
            {
                try
                {
                    // Each guid is handled separately, so one failure is traced and the remaining
                    // guids are still processed; OutOfMemoryException is rethrown.
                    RemoveSubscriberFromSheetGuid(clientDescriptor.ClientCommunication, guid);
                }
                catch (System.Exception e)
                {
                    if(e is System.OutOfMemoryException) { throw; }
                    Trace.TraceError("SubscriptionManager : {0}", e);
                }
            }
        }

        public void RemoveSubscriber(DedicatedClientDescriptor clientDescriptor)
        {
            if (clientDescriptor == null || clientDescriptor.ClientCommunication == null) return;
            
            //Remove this subscriber from every sheet guid
            string[] guids = _Subscribers.Keys.ToArray();
            // The keys are snapshotted first, so guids added concurrently after that point are not
            // scanned.
            RemoveSubscriberFromSheetGuids(clientDescriptor, guids);
        }

        private void RemoveSubscriberFromSheetGuid(object subscriberCommunication, string guid)
        {
            if (guid == null || subscriberCommunication == null) return;

            ConcurrentDictionary<object, DedicatedClientDescriptor> subscribers = null;

            if (_Subscribers.TryGetValue(guid, out subscribers) && subscribers != null)
            { 
                DedicatedClientDescriptor clientDescriptor = null;
                // The removed descriptor is discarded; removing a connection that was not
                // subscribed does nothing.
                subscribers.TryRemove(subscriberCommunication, out clientDescriptor);
            }
        }

        /// <summary>
        /// Traces one line per guid listing the ClientRid of each subscriber, clearing the builder
        /// after each line. Exceptions other than OutOfMemoryException are swallowed, so a failed
        /// dump never reaches the caller.
        /// </summary>
        internal void DumpSubscriberData()
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(2000);
                Trace.TraceInformation("SubscriberData @:{0}", System.DateTime.Now);

                foreach(var subscriber in _Subscribers)
                {
                    sb.Append("sheet guid: ");
                    sb.Append(subscriber.Key).Append("<=has rid subscribers =>");

                    foreach(var entry in subscriber.Value)
                    {
                        sb.Append(entry.Value.ClientRid).Append(" ");
                    }

                    Trace.TraceInformation("{0}", sb.ToString());

                    sb.Clear();

                }

            }
            catch(System.Exception ex)
            {
                if(ex is System.OutOfMemoryException)
                {
                    throw;
                }
            }            

        }
    }
}
