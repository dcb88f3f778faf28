using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Daltemex.Moxie.PerformanceCounters.InMemory
{
    /// <summary>
    /// A collection class that implements <see cref="System.Collections.ObjectModel.ObservableCollection{IPerformanceCounter}"/>, <see cref="Daltemex.Moxie.PerformanceCounters.IPerformanceCounterCollection"/>.
    /// </summary>
    public class InMemoryPerformanceCounterCollection : ObservableCollection<IPerformanceCounter>, IPerformanceCounterCollection
    {
        #region Public Indexers

        /// <summary>
        /// Gets the IPerformanceCounter with the specified name.
        /// </summary>
        /// <value>
        /// The <see cref="IPerformanceCounter" />.
        /// </value>
        /// <param name="name">The name that identifies the IPerformanceCounter.</param>
        /// <returns>A IPerformanceCounter object.</returns>
        /// <exception cref="System.ArgumentException">Item with name '<paramref name="name" />' not found.</exception>
        public IPerformanceCounter this[string name]
        {
            get
            {
                // Lookup is an exact, case-sensitive match; the first counter with that name is
                // returned.
                var result = Find(name);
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
        /// Finds the IPerformanceCounter with the specified name.
        /// </summary>
        /// <param name="name">The name that identifies the IPerformanceCounter.</param>
        /// <returns>A IPerformanceCounter object or null if the target was not found.</returns>
        public IPerformanceCounter Find(string name)
        {
            return this.FirstOrDefault(item => item.Name == name);
        }

        #endregion

        /// <summary>
        /// Adds the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>IPerformanceCounter.</returns>
        /// <exception cref="System.ArgumentException">Item with name '{0}' already exists.</exception>
        public IPerformanceCounter Add(string name)
        {
            // This collection has no lock, so the duplicate check and the insert are not atomic
            // when two threads add the same name at once.
            if (Find(name) != null)
            {
                var message = string.Format(CultureInfo.InvariantCulture, "Item with name '{0}' already exists.", name);
                throw new ArgumentException(message);
            }

            // Only InMemoryPerformanceCounter instances are created here; an invalid name throws
            // before anything is added.
            var result = new InMemoryPerformanceCounter(name);
            this.Add(result);

            return result;
        }

        /// <summary>
        /// Removes the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns><c>true</c> if successful; otherwise <c>false</c>.</returns>
        public bool Remove(string name)
        {
            // An unknown name returns false rather than throwing.
            var target = Find(name);
            if (target == null)
            {
                return false;
            }

            return this.Remove(target);
        }
    }
}
