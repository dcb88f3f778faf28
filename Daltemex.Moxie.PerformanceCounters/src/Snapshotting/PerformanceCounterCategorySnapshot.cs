/*
 * Holds one named category of counter snapshots. The constructor rejects a null, empty or
 * whitespace name, and a single counter collection, created with the object, is returned by both
 * the public property and the explicit interface property.
 */
using System;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting
{
    public class PerformanceCounterCategorySnapshot : IPerformanceCounterCategorySnapshot
    {
        // Ctor
        public PerformanceCounterCategorySnapshot(string name)
        {
            // Null is tested first so it raises ArgumentNullException rather than the general
            // ArgumentException below.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("Empty or whitespace.", "name");
            }

            Name = name;
        }

        private readonly PerformanceCounterSnapshotCollection _Counters = new PerformanceCounterSnapshotCollection();

        public string Name { get; private set;}

        public PerformanceCounterSnapshotCollection Counters
        {
            get { return _Counters;}
        }

        IPerformanceCounterSnapshotCollection IPerformanceCounterCategorySnapshot.Counters { get { return _Counters; } }
    }
}
