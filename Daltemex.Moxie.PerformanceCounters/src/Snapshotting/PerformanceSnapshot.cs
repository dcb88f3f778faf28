using System;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting
{
    /// <summary>
    /// Holds the time the snapshot was taken and a category collection that is created with the
    /// object and never replaced.
    /// </summary>
    public class PerformanceSnapshot : IPerformanceSnapshot
    {
        private readonly PerformanceCounterCategorySnapshotCollection _Categories = new PerformanceCounterCategorySnapshotCollection();

        /// <summary>
        /// Creates a new <see cref="PerformanceSnapshot"/> instance.
        /// </summary>
        public PerformanceSnapshot()
            : this(DateTime.Now)
        {
        }

        /// <summary>
        /// Creates a new <see cref="PerformanceSnapshot"/> instance.
        /// </summary>
        /// <param name="dateTime">The date/time of the snapshot.</param>
        public PerformanceSnapshot(DateTime dateTime)
        {
            DateTime = dateTime;
        }

        /// <summary>
        /// The date and time the snapshot was taken.
        /// </summary>
        public DateTime DateTime { get; private set; }

        /// <summary>
        /// Gets the Categories of the <see cref="IPerformanceSnapshot"/>.
        /// </summary>
        public PerformanceCounterCategorySnapshotCollection Categories
        {
            get { return _Categories; }
        }

        IPerformanceCounterCategorySnapshotCollection IPerformanceSnapshot.Categories { get { return _Categories; } }
    }
}
