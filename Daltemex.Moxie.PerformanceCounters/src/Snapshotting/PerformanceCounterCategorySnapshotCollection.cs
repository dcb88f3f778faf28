using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting
{
     /// <summary>
    /// A collection of <see cref="IPerformanceCounterCategorySnapshot"/> objects.
    /// </summary>
    public class PerformanceCounterCategorySnapshotCollection : ObservableCollection<IPerformanceCounterCategorySnapshot>, IPerformanceCounterCategorySnapshotCollection
    {
        /// <summary>
        /// Gets the <see cref="IPerformanceCounterCategorySnapshot"/> with the specified name.
        /// </summary>
        /// <param name="name">The name of the performance counter category snapshot to return.</param>
        /// <returns>
        /// Returns the <see cref="IPerformanceCounterCategorySnapshot"/>; throws an <see cref="ArgumentException"/> if no item with that name exists.
        /// </returns>
        public IPerformanceCounterCategorySnapshot this[string name]
        {
            // Unlike Find, the indexer throws when no item matches, so use Find when absence is
            // expected.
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
        /// Returns the first <see cref="IPerformanceCounterCategorySnapshot"/> matching the specified name.
        /// </summary>
        /// <param name="name">The name of the performance counter category snapshot to return.</param>
        public IPerformanceCounterCategorySnapshot Find(string name)
        {
            // Matching is ordinal and case-sensitive; duplicate names are allowed and only the
            // first is returned. A null name matches only items whose Name is null.
            return this.FirstOrDefault(item => item.Name == name);
        }
    }
}
