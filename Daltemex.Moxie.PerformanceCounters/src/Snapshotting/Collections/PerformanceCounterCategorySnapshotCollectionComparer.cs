using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting.Collections
{
    /// <summary>
    /// A class to test for equality between two IPerformanceCounterCategorySnapshotCollection collections.
    /// </summary>
    /// <seealso cref="IComparer{IPerformanceCounterCategorySnapshotCollection}" />
    public class PerformanceCounterCategorySnapshotCollectionComparer : IComparer<IPerformanceCounterCategorySnapshotCollection>
    {
        /// <summary>
        /// Compares the two specified x.
        /// </summary>
        /// <param name="x">The IPerformanceCounterCategorySnapshotCollection x.</param>
        /// <param name="y">The IPerformanceCounterCategorySnapshotCollection y.</param>
        /// <returns>A value indicating if the two object are equal or not.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public int Compare(IPerformanceCounterCategorySnapshotCollection x, IPerformanceCounterCategorySnapshotCollection y)
        {
            // Check for nulls
            if (x == null && y != null)
            {
                // Null sorts before any non-null collection.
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

            var comparer = new PerformanceCounterCategorySnapshotComparer();
            // Elements are compared by position, so the same categories in a different order
            // compare unequal.
            for (var i = 0; i < x.Count; i++)
            {
                var xCategory = x[i];
                var yCategory = y[i];

                result = comparer.Compare(xCategory, yCategory);

                if (result != 0)
                {
                    return result;
                }
            }

            return result;
        }
    }
}
