using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting
{
     /// <summary>
    /// A collection of <see cref="IPerformanceCounterSnapshot"/> objects.
    /// </summary>
    public class PerformanceCounterSnapshotCollection : ObservableCollection<IPerformanceCounterSnapshot>, IPerformanceCounterSnapshotCollection
    {
        /// <summary>
        /// Gets the <see cref="IPerformanceCounterSnapshot"/> with the specified name.
        /// </summary>
        /// <param name="name">The name of the performance counter snapshot to return.</param>
        /// <returns>
        /// Returns the <see cref="IPerformanceCounterSnapshot"/>; throws an <see cref="ArgumentException"/> if no item with that name exists.
        /// </returns>
        public IPerformanceCounterSnapshot this[string name]
        {
            get
            {
                var result = Find(name);
                if (result == null)
                {
                    var message = string.Format(CultureInfo.InvariantCulture, "Object not found with name '{0}'.", name);
                    throw new ArgumentException(message, "name");
                }

                return result;
            }
        }

        /// <summary>
        /// Returns the first <see cref="IPerformanceCounterSnapshot"/> matching the specified name.
        /// </summary>
        /// <param name="name">The name of the performance counter snapshot to return.</param>
        public IPerformanceCounterSnapshot Find(string name)
        {
            // Matching is ordinal and case-sensitive; with duplicate names only the first added is
            // found.
            return this.FirstOrDefault(item => item.Name == name);
        }
    }
}
