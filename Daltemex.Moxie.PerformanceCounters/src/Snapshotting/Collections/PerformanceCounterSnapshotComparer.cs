using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting.Collections
{
    /// <summary>
    /// A class to test for equality between two IPerformanceCounterSnapshot objects.
    /// </summary>
    /// <seealso cref="IComparer{IPerformanceCounterSnapshot}" />
    public class PerformanceCounterSnapshotComparer : IComparer<IPerformanceCounterSnapshot>
    {
        /// <summary>
        /// Compares the two specified x.
        /// </summary>
        /// <param name="x">The IPerformanceCounterSnapshot x.</param>
        /// <param name="y">The IPerformanceCounterSnapshot y.</param>
        /// <returns>A value indicating if the two object are equal or not.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public int Compare(IPerformanceCounterSnapshot x, IPerformanceCounterSnapshot y)
        {
            // Check for nulls
            if (x == null && y != null)
            {
                // Null sorts before any non-null counter snapshot.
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
            result = string.Compare(x.Name, y.Name, StringComparison.Ordinal);

            if (result != 0)
            {
                return result;
            }

            var samples = x.Samples;

            // With equal names, the snapshot taken after fewer sets sorts first, for example 3
            // samples before 5.
            result = samples.CompareTo(y.Samples);

            if (result != 0)
            {
                return result;
            }

            result = x.Value.CompareTo(y.Value);

            if (result != 0)
            {
                return result;
            }

            var firstSample = x.FirstSample;
            // These times are compared as stored. A counter never set yields default(DateTime) in
            // its snapshot, so it sorts before any counter that was set.
            result = firstSample.CompareTo(y.FirstSample);

            if (result != 0)
            {
                return result;
            }

            result = x.LastSample.CompareTo(y.LastSample);
            if (result != 0)
            {
                return result;
            }

            return 0;
        }
    }
}
