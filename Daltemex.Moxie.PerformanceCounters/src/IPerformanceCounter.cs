/*
 * Declares the contracts for a tree of counters: a manager exposes named categories, each category
 * exposes named counters, and each counter keeps a running value, a sample count and first and
 * last sample times. Both collections can be reached by position or by name, and can create or
 * remove members by name. Counters and the manager each produce read-only snapshots of their
 * state.
 */
using System;
using System.Collections.Generic;

namespace Daltemex.Moxie.PerformanceCounters
{
    public interface IPerformanceCounter
    {
        string Name { get; }

        long Value { get; }
        long Samples { get; }

        /// <summary>
        /// Nullable here, unlike the non-nullable sample times on a counter snapshot.
        /// </summary>
        DateTime? FirstSample { get; }
        DateTime? LastSample { get; }
        long Increment();
        long IncrementBy(long value);
        long Decrement();

        Snapshotting.IPerformanceCounterSnapshot GetSnapshot();
    }

    public interface IPerformanceCounterCategory
    {
        string Name { get; }

        IPerformanceCounterCollection Counters { get; }
    }

    public interface IPerformanceCounterCategoryCollection : ICollection<IPerformanceCounterCategory>
    {
        IPerformanceCounterCategory this[int index] { get; }
        IPerformanceCounterCategory this[string name] { get; }

        IPerformanceCounterCategory Add(string name);
        bool Remove(string name);

        IPerformanceCounterCategory Find(string name);
    }

    public interface IPerformanceCounterCollection : ICollection<IPerformanceCounter>
    {
        IPerformanceCounter this[int index] { get; }
        IPerformanceCounter this[string name] { get; }

        IPerformanceCounter Add(string name);
        bool Remove(string name);

        IPerformanceCounter Find(string name);
    }

    /// <summary>
    /// Provides performance management support for performance counters, categories, and snapshots.
    /// </summary>
    public interface IPerformanceManager
    {
        IPerformanceCounterCategoryCollection Categories { get; }
        Snapshotting.IPerformanceSnapshot GetSnapshot();
    }
}
