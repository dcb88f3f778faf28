using System.Linq;

using Daltemex.Moxie.PerformanceCounters.Snapshotting;

namespace Daltemex.Moxie.PerformanceCounters.InMemory
{
    /// <summary>
    /// A class that implements <see cref="Daltemex.Moxie.PerformanceCounters.IPerformanceManager"/>.
    /// </summary>
    public class InMemoryPerformanceManager : IPerformanceManager
    {
        /// <summary>
        /// The performance counter categories.
        /// </summary>
        private readonly InMemoryPerformanceCounterCategoryCollection _Categories = new InMemoryPerformanceCounterCategoryCollection();

        #region Public Properties

        /// <summary>
        /// Gets the performance counter category collection.
        /// </summary>
        /// <value>
        /// The categories.
        /// </value>
        public InMemoryPerformanceCounterCategoryCollection Categories
        {
            get
            {
                return this._Categories;
            }
        }

        /// <summary>
        /// Gets the performance counter category collection.
        /// </summary>
        /// <value>
        /// The categories.
        /// </value>
        IPerformanceCounterCategoryCollection IPerformanceManager.Categories
        {
            get
            {
                return this._Categories;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Gets a snapshot of all performance counters.
        /// </summary>
        /// <returns>A snapshot of all performance counters.</returns>
        public IPerformanceSnapshot GetSnapshot()
        {
            // The snapshot includes every category, even one with no counters, which then appears
            // with an empty counter list.
            var snapshot = new PerformanceSnapshot();

            foreach (var category in this.Categories)
            {
                var categorySnapshot = new PerformanceCounterCategorySnapshot(category.Name);
                snapshot.Categories.Add(categorySnapshot);

                foreach (var counter in category.Counters)
                {
                    // Each counter is read separately, so counters set while this loop runs can be
                    // captured at different moments.
                    categorySnapshot.Counters.Add(counter.GetSnapshot());
                }
            }

            return snapshot;
        }

        /// <summary>
        /// Gets a snapshot of the requested performance counters.
        /// </summary>
        /// <param name="counters">The counters.</param>
        /// <returns>A snapshot of the requested performance counters.</returns>
        public IPerformanceSnapshot GetSnapshot(string[] counters)
        {
            // A null filter means "everything" and falls back to the full snapshot, whereas an
            // empty array yields a snapshot with no categories.
            if (counters == null)
            {
                return GetSnapshot();
            }

            var snapshot = new PerformanceSnapshot();

            foreach (var category in this.Categories)
            {
                var categorySnapshot = new PerformanceCounterCategorySnapshot(category.Name);

                // A category is added only once its first matching counter is found, so categories
                // with no requested counter are left out entirely.
                var categoryAdded = false;
                foreach (var counter in category.Counters)
                {
                    // Matching is by counter name alone, so a requested name picks up counters
                    // with that name in every category.
                    if (counters.Contains(counter.Name))
                    {
                        if (!categoryAdded)
                        {
                            snapshot.Categories.Add(categorySnapshot);
                            categoryAdded = true;
                        }

                        categorySnapshot.Counters.Add(counter.GetSnapshot());
                    }
                }
            }

            return snapshot;
        }

        #endregion
    }
}
