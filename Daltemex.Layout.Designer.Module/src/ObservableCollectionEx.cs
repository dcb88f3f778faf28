/*
 * Adds batch add and remove to ObservableCollection by writing to the Items list directly, then
 * raising one Count, one Item[] and one CollectionChanged notification per call instead of one per
 * item; nothing is raised when no item changes.
 */
namespace Daltemex.Presentation.Design
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Collections.Specialized;

    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            // Throws if a CollectionChanged handler calls this while several handlers are
            // subscribed.
            CheckReentrancy();
            var array = items.ToArray();
            if (array.Length > 0)
            {
                // A List<T> backing store takes the whole array in one call; any other store gets
                // the items one at a time.
                var ItemsList = this.Items as List<T>;
                if (ItemsList != null)
                    ItemsList.AddRange(array);
                else
                {
                    foreach (var item in array)
                    {
                        this.Items.Add(item);
                    }
                }
                OnPropertyChanged("Count");
                OnPropertyChanged("Item[]");
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, array));
            }
        }

        /// <summary>
        /// Removes items without triggering an event for each individual item
        /// </summary>
        public void RemoveRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            var removed = new List<T>();
            foreach (var item in items)
            {
                // Only the first match is removed, so an item listed twice removes two
                // occurrences; missing items are skipped.
                if (Items.Remove(item)) removed.Add(item);
            }

            if (removed.Count > 0)
            {
                OnPropertyChanged("Count");
                OnPropertyChanged("Item[]");
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed.ToArray()));
            }
        }

        void OnPropertyChanged(string property)
        {
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(property));
        }
    }
}
