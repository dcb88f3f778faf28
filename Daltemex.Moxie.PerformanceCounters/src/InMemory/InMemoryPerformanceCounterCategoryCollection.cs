using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Daltemex.Moxie.PerformanceCounters.InMemory
{
    /// <summary>
    /// A collection class that implements <see cref="System.Collections.ObjectModel.ObservableCollection{IPerformanceCounterCategory}"/>, <see cref="Daltemex.Moxie.PerformanceCounters.IPerformanceCounterCategoryCollection"/>.
    /// </summary>
    public class InMemoryPerformanceCounterCategoryCollection : ObservableCollection<IPerformanceCounterCategory>, IPerformanceCounterCategoryCollection
    {
        #region Private Fields

        /// <summary>
        /// The _value lock object
        /// </summary>
        private readonly object _ValueLockObject = new object();

        #endregion

        #region Public Indexers

        /// <summary>
        /// Gets the category IPerformanceCounterCategory.
        /// </summary>
        /// <value>
        /// The <see cref="IPerformanceCounterCategory" />.
        /// </value>
        /// <param name="name">The name that identifies the category IPerformanceCounterCategory.</param>
        /// <returns>A IPerformanceCounterCategory object.</returns>
        /// <exception cref="System.ArgumentException">Item with name '<paramref name="name" />' not found.</exception>
        public IPerformanceCounterCategory this[string name]
        {
            get
            {
                // Lookup is by exact, case-sensitive string equality through Find, and the first
                // match wins.
                var result = Find(name);
                // Unlike Find, the indexer never returns null; a missing name is reported as an
                // exception.
                if (result == null)
                {
                    var message = string.Format(CultureInfo.InvariantCulture, "Item with name '{0}' not found.", name);
                    throw new ArgumentException(message);
                }

                return result;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Finds the category IPerformanceCounterCategory.
        /// </summary>
        /// <param name="name">The name that identifies the category IPerformanceCounterCategory.</param>
        /// <returns>A IPerformanceCounterCategory object or null if the target was not found.</returns>
        public IPerformanceCounterCategory Find(string name)
        {
            // This read takes no lock, so it can run while Add or Remove on another thread changes
            // the collection.
            return this.FirstOrDefault(item => item.Name == name);
        }

        #endregion

        /// <summary>
        /// Adds the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>IPerformanceCounterCategory.</returns>
        /// <exception cref="System.ArgumentException">Item with name '{0}' already exists.</exception>
        public IPerformanceCounterCategory Add(string name)
        {
            // The lock makes the duplicate check and the insert one step for callers of this
            // method, so two threads adding the same name cannot both pass the check. Inserts made
            // through the inherited Add(IPerformanceCounterCategory) bypass the lock and the
            // duplicate check.
            lock (this._ValueLockObject)
            {
                if (Find(name) != null)
                {
                    var message = string.Format(CultureInfo.InvariantCulture, "Item with name '{0}' already exists.", name);
                    throw new ArgumentException(message);
                }

                // The constructor throws for a null, empty or whitespace name, and in that case
                // nothing is added.
                var result = new InMemoryPerformanceCounterCategory(name);
                this.Add(result);

                return result;
            }
        }

        /// <summary>
        /// Removes the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns><c>true</c> if successful; otherwise <c>false</c>.</returns>
        public bool Remove(string name)
        {
            // Find and Remove are done under one lock so the category found is still the one
            // removed.
            lock (this._ValueLockObject)
            {
                var category = Find(name);
                if (category == null)
                {
                    // An unknown name returns false rather than throwing, unlike the indexer.
                    return false;
                }

                return this.Remove(category);
            }
        }
    }
}
