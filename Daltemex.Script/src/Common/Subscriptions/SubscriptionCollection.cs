/*
 * An observable list of Subscription items; LoadSubscriptions returns one and SaveSubscriptions
 * accepts one.
 */
using System.Collections.ObjectModel;

namespace Daltemex.Script.Common.Subscriptions {
    public class SubscriptionCollection : ObservableCollection<Subscription> {
        public SubscriptionCollection() {
        }
    }
}
