using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting.Collections
{
    /// <summary>
    /// A class to test for equality between two IPerformanceCounterCategorySnapshot objects.
    /// </summary>
    /// <seealso cref="IComparer{IPerformanceCounterCategorySnapshot}" />
    public class PerformanceCounterCategorySnapshotComparer : IComparer<IPerformanceCounterCategorySnapshot>
    {
        /// <summary>
        /// Compares the two specified x.
        /// </summary>
        /// <param name="x">The IPerformanceCounterCategorySnapshot x.</param>
        /// <param name="y">The IPerformanceCounterCategorySnapshot y.</param>
        /// <returns>A value indicating if the two object are equal or not.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public int Compare(IPerformanceCounterCategorySnapshot x, IPerformanceCounterCategorySnapshot y)
        {
            // Check for nulls
            if (x == null && y != null)
            {
                // Null sorts before any non-null category snapshot.
                return -1;
            }

            if (y == null && x != null)
            {
                return 1;
            }

            if (x == null && y == null)
            {
                return 0;
            }

            var result = 0;

            // Check name
            result = string.CompareOrdinal(x.Name, y.Name);

            if (result != 0)
            {
                return result;
            }

            // Check counters
            var counterResult = new PerformanceCounterSnapshotCollectionComparer();
            // Counter lists are only compared when the names are equal.
            result = counterResult.Compare(x.Counters, y.Counters);
            if (result != 0)
            {
                return result;
            }

            return result;
        }
    }
}
