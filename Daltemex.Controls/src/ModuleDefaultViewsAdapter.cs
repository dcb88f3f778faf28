/*
 * Builds an observable list of default-view items from one stored string of semicolon-separated
 * view paths, ranking each item by its position.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Daltemex.Controls
{
    public static class ModuleDefaultViewsAdapter
    {
        /// <summary>
        /// Gets the ObservableCollection containing all Module Default Views.
        /// </summary>
        public static ObservableCollection<ModuleDefaultViewItem> GetCollection(string storedValues)
        {
            return GetCollectionInternal(storedValues);
        }

        private static ObservableCollection<ModuleDefaultViewItem> GetCollectionInternal(string storedValues)
        {
            var collection = new ObservableCollection<ModuleDefaultViewItem>();

            var itemsFound = SplitStoredValues(storedValues);
            if (itemsFound != null)
            {
                foreach (var currentItem in itemsFound)
                {
                    // Rank is read before the add, so items are ranked 0, 1, 2 in stored order.
                    collection.Add(
                        new ModuleDefaultViewItem(currentItem)
                            {Rank = collection.Count});
                }
            }
            return collection;
        }

        private static IEnumerable<string> SplitStoredValues(string storedValues)
        {
            // Null or empty input returns null, which the caller turns into an empty collection.
            if (string.IsNullOrEmpty(storedValues))
            {
                return null;
            }

            // Empty pieces are dropped, so the trailing semicolon that the settings saver writes
            // after each entry, as in "a;b;", yields just two items.
            var valuesFound = storedValues.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);

            return valuesFound;
        }
    }
}
