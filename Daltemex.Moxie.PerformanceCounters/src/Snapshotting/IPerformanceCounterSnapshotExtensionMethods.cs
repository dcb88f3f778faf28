/*
 * Adds an average-per-sample helper for counter snapshots.
 */
using System;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting
{
    public static class IPerformanceCounterSnapshotExtensionMethods
    {
        public static decimal GetAverageValue(this IPerformanceCounterSnapshot counter)
        {
            if (counter == null)
                throw new ArgumentNullException("counter");

            // Returns 0 when there are no samples, which avoids a division by zero; otherwise, for
            // example, a Value of 10 over 4 Samples gives 2.5.
            if (counter.Samples == 0 || counter.Value == 0)
                return 0;

            return Convert.ToDecimal(counter.Value) / Convert.ToDecimal(counter.Samples);
        }
    }
}
