using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting.Collections
{
    /// <summary>
    /// A class to test for equality between two IPerformanceSnapshot collections.
    /// </summary>
    /// <seealso cref="IComparer{IPerformanceSnapshot}" />
    public class PerformanceSnapshotComparer : IComparer<IPerformanceSnapshot>
    {
        /// <summary>
        /// Compares the specified x.
        /// </summary>
        /// <param name="x">The IPerformanceSnapshot x.</param>
        /// <param name="y">The IPerformanceSnapshot y.</param>
        /// <returns>A value indicating if the two object are equal or not.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public int Compare(IPerformanceSnapshot x, IPerformanceSnapshot y)
        {
            // Check for nulls
            if (x == null && y != null)
            {
                // Null sorts before any non-null snapshot.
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

            // Check DateTime
            result = x.DateTime.CompareTo(y.DateTime);

            if (result != 0)
            {
                return result;
            }

            // Check categories
            var categoryResult = new PerformanceCounterCategorySnapshotCollectionComparer();
            // Categories are compared only when the snapshot times are equal.
            result = categoryResult.Compare(x.Categories, y.Categories);
            if (result != 0)
            {
                return result;
            }

            return 0;
        }
    }
}
