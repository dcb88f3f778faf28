/*
 * Supplies an always-empty category snapshot collection. Count is 0, enumeration yields nothing,
 * and both indexers throw: ArgumentOutOfRangeException for a position and ArgumentException for a
 * name.
 */
using System;
using System.Collections.Generic;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting
{
    public class NullPerformanceCounterCategorySnapshotCollection : IPerformanceCounterCategorySnapshotCollection
    {
        public IPerformanceCounterCategorySnapshot this[string name]
        {
            get { throw new ArgumentException("This feature is not implemented.", "name"); }
        }

        public int Count
        {
            get { return 0; }
        }

        public IPerformanceCounterCategorySnapshot this[int index]
        {
            get { throw new ArgumentOutOfRangeException("index"); }
        }

        /// <summary>
        /// Internal, so it cannot be constructed outside this assembly; NullPerformanceSnapshot
        /// creates one for its Categories.
        /// </summary>
        internal NullPerformanceCounterCategorySnapshotCollection()
        {
            // no-op
        }

        public IEnumerator<IPerformanceCounterCategorySnapshot> GetEnumerator()
        {
            yield break;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            yield break;
        }
    }
}
