using Daltemex.Moxie.PerformanceCounters;
using System;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting
{
    /// <summary>
    /// A no-op performance counter category snapshot that satsifies the <see cref="IPerformanceSnapshot"/>
    /// interface but does nothing.
    /// </summary>
    /// <remarks>
    /// Use this whenever you need a performance counter category snapshot that doesn't do anything,
    /// for example: use dependency injection to pass this in to a class to be
    /// disabled for an environment.  Or you are creating a <see cref="NullPerformanceManager"/>.
    /// </remarks>
    public class NullPerformanceSnapshot : IPerformanceSnapshot
    {
        /// <summary>
        /// Never assigned, so this stays DateTime's default value.
        /// </summary>
        public DateTime DateTime
        {
            get; private set;
        }

        public IPerformanceCounterCategorySnapshotCollection Categories
        {
            get { return this._Categories; }
        }
        /// <summary>
        /// Each snapshot holds its own empty category collection, which never changes.
        /// </summary>
        private readonly IPerformanceCounterCategorySnapshotCollection _Categories = new NullPerformanceCounterCategorySnapshotCollection();

        public NullPerformanceSnapshot()
        {
            // no-op
        }
    }
}
