using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting.Collections
{
    /// <summary>
    /// A class to test for equality between two IPerformanceCounterSnapshotCollection collections.
    /// </summary>
    /// <seealso cref="IComparer{IPerformanceCounterSnapshotCollection}" />
    public class PerformanceCounterSnapshotCollectionComparer : IComparer<IPerformanceCounterSnapshotCollection>
    {
        /// <summary>
        /// Compares the specified x.
        /// </summary>
        /// <param name="x">The IPerformanceCounterSnapshotCollection x.</param>
        /// <param name="y">The IPerformanceCounterSnapshotCollection y.</param>
        /// <returns>A value indicating if the two object are equal or not.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public int Compare(IPerformanceCounterSnapshotCollection x, IPerformanceCounterSnapshotCollection y)
        {
            // Check for nulls
            if (x == null && y != null)
            {
                // Null sorts before any non-null counter list.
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

            // Check count
            result = x.Count.CompareTo(y.Count);

            if (result != 0)
            {
                return result;
            }

            var comparer = new PerformanceCounterSnapshotComparer();
            // Counters are matched by position, so a list holding the same counters in a different
            // order compares unequal.
            for (var i = 0; i < x.Count; i++)
            {
                var xCounter = x[i];
                var yCounter = y[i];

                result = comparer.Compare(xCounter, yCounter);

                if (result != 0)
                {
                    return result;
                }
            }

            return result;
        }
    }
}
