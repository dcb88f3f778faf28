using Daltemex.Data;

namespace Daltemex.Script.Common.Subscriptions {
    /// <summary>
    /// Manage the list of shared file subscriptions. Use <see cref="SubscriptionProcessor"/> to load/save the list of subscriptions.
    /// </summary>
    public static class SubscriptionManager {

        /// <summary>
        /// Currently does nothing with the path.
        /// </summary>
        public static void Add(string fullPath) {

        }

        public static void Remove(string fullPath) {

        }

        /// <summary>
        /// Currently does nothing; loading happens through SubscriptionProcessor.
        /// </summary>
        public static void Load() {

        }

        public static void CleanUp() {
        }

    }
}
