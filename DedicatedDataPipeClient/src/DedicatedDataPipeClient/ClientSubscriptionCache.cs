/*
 * Holds one static list of active subscriptions, shared by every caller. Entries are matched by
 * ItemLocator with a case-insensitive ordinal comparison when requests are added or removed, and
 * by Guid when removing by sheet guids. Each public method forwards to a private Core overload,
 * and each add and remove method reports whether the list changed.
 */
namespace DedicatedDataPipeClient
{
    using System.Collections.Generic;
    using Daltemex.BackboneShared.TransportContainer;

    public static class ClientSubscriptionCache
    {
        /// <summary>
        /// The property hands out this live list rather than a copy, so changes callers make
        /// through it alter the cache directly.
        /// </summary>
        private static readonly List<IDedicatedSubscribeRequest> _currentDataPipeSubscriptions = new List<IDedicatedSubscribeRequest>();

        public static List<IDedicatedSubscribeRequest> CurrentDataPipeSubscriptions
        {
            get
            {
                return _currentDataPipeSubscriptions;
            }
        }

        public static bool AddToClientSubscriptions(IDedicatedSubscribeRequest subscription)
        {
            return AddClientSubscriptionCore(subscription);
        }

        public static bool AddToClientSubscriptions(List<IDedicatedSubscribeRequest> subscriptions)
        {
            return AddClientSubscriptionCore(subscriptions);
        }

        public static bool RemoveFromClientSubscriptions(IDedicatedSubscribeRequest subscription)
        {
            return RemoveClientSubscriptionCore(subscription);
        }

        public static bool RemoveFromClientSubscriptions(List<IDedicatedSubscribeRequest> subscriptions)
        {
            return RemoveClientSubscriptionCore(subscriptions);
        }

        public static bool RemoveClientSubscription(string[] sheetGuids)
        {
            return RemoveClientSubscriptionCore(sheetGuids);
        }

        private static bool AddClientSubscriptionCore(IDedicatedSubscribeRequest subscription)
        {
            // Duplicates are rejected by locator: with "Sheet1!A1" stored, adding "sheet1!a1"
            // returns false and leaves the list unchanged.
            var foundReq = _currentDataPipeSubscriptions.Find(s => string.Compare(s.ItemLocator, subscription.ItemLocator, System.StringComparison.OrdinalIgnoreCase) == 0);
            if (foundReq == null)
            {
                _currentDataPipeSubscriptions.Add(subscription);
                return true;
            }
            else
            {
                return false;
            }
        }

        private static bool AddClientSubscriptionCore(List<IDedicatedSubscribeRequest> subscriptions)
        {
            // Returns true when at least one request was new; adding A and B while A is stored
            // adds only B and returns true. A null list throws at the foreach.
            var returnValue = false;
            foreach (var subscription in subscriptions)
            {
                if (AddToClientSubscriptions(subscription))
                {
                    returnValue = true;
                }
            }

            return returnValue;
        }

        private static bool RemoveClientSubscriptionCore(IDedicatedSubscribeRequest subscription)
        {
            // Only the first entry with a matching locator is removed.
            var foundReq = _currentDataPipeSubscriptions.Find(s => string.Compare(s.ItemLocator, subscription.ItemLocator, System.StringComparison.OrdinalIgnoreCase) == 0);
            if (foundReq != null)
            {
                _currentDataPipeSubscriptions.Remove(foundReq);
                return true;
            }
            else
            {
                return false;
            }
        }

        private static bool RemoveClientSubscriptionCore(List<IDedicatedSubscribeRequest> subscriptions)
        {
            var returnValue = false;
            // Could use linq here but for now do explicit loop.
            foreach (var sub in subscriptions)
            {
                // Because of the break, at most one entry is removed per request, so duplicates of
                // the same locator in the cache need one request each.
                for (var idx = 0; idx < _currentDataPipeSubscriptions.Count; idx++)
                {
                    if (string.Compare(_currentDataPipeSubscriptions[idx].ItemLocator, sub.ItemLocator, System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        _currentDataPipeSubscriptions.RemoveAt(idx);
                        returnValue = true;
                        break;
                    }
                }
            }

            return returnValue;
        }

        private static bool RemoveClientSubscriptionCore(string[] sheetGuids)
        {
            var returnValue = false;
            // Could use linq here but for now do explicit loop.
            foreach (var guid in sheetGuids)
            {
                // Guids with no matching entry are skipped, and each guid removes at most one
                // entry. The result is true if any guid removed an entry.
                for (var idx = 0; idx < _currentDataPipeSubscriptions.Count; idx++)
                {
                    if (string.Compare(_currentDataPipeSubscriptions[idx].Guid, guid, System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        _currentDataPipeSubscriptions.RemoveAt(idx);
                        returnValue = true;
                        break;
                    }
                }
            }

            return returnValue;
        }
    }
}
