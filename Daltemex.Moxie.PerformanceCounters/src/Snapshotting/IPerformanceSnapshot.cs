/*
 * Describes a whole-manager snapshot: when it was taken and the category snapshots it holds.
 */
using System;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting
{
    public interface IPerformanceSnapshot
    {
        DateTime DateTime { get; }
        IPerformanceCounterCategorySnapshotCollection Categories { get; }
    }
}
