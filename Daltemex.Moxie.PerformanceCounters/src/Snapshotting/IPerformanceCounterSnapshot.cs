/*
 * Describes a frozen view of one counter: its name, value, sample count and first and last sample
 * times, plus a collection that returns such snapshots by position or by name.
 */
using System;
using System.Collections.Generic;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting
{
    public interface IPerformanceCounterSnapshot
    {
        string Name { get; }

        DateTime FirstSample { get; }
        DateTime LastSample { get; }

        long Samples { get; }
        long Value { get; }
    }

    public interface IPerformanceCounterSnapshotCollection : System.Collections.Generic.IEnumerable<IPerformanceCounterSnapshot>
    {
        int Count { get; }
        IPerformanceCounterSnapshot this[int index] { get; }
        IPerformanceCounterSnapshot this[string name] { get; }

    }
}
