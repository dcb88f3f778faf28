/*
 * Describes a frozen view of one category: its name plus a read-only collection of counter
 * snapshots that can be counted, enumerated, or looked up by position or by name.
 */
using System.Collections.Generic;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting
{
    public interface IPerformanceCounterCategorySnapshot
    {
        string Name { get; }

        IPerformanceCounterSnapshotCollection Counters { get; }
    }

    public interface IPerformanceCounterCategorySnapshotCollection : System.Collections.Generic.IEnumerable<IPerformanceCounterCategorySnapshot>
    {
        int Count { get; }
        IPerformanceCounterCategorySnapshot this[int index] { get; }
        IPerformanceCounterCategorySnapshot this[string name] { get; }
    }
}
