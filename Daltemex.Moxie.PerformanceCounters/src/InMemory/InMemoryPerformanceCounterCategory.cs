using System;

namespace Daltemex.Moxie.PerformanceCounters.InMemory
{
    /// <summary>
    /// A class implementing IPerformanceCounterCategory.
    /// </summary>
    /// <seealso cref="IPerformanceCounterCategory" />
    public class InMemoryPerformanceCounterCategory : IPerformanceCounterCategory
    {
        #region Private Fields

        /// <summary>
        /// The _performance counters.
        /// </summary>
        private readonly InMemoryPerformanceCounterCollection _PerformanceCounters = new InMemoryPerformanceCounterCollection();

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InMemoryPerformanceCounterCategory"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <exception cref="System.ArgumentNullException">name</exception>
        /// <exception cref="System.ArgumentException">Empty or whitespace. - name</exception>
        public InMemoryPerformanceCounterCategory(string name)
        {
            // The null check comes before the whitespace check so a null name raises
            // ArgumentNullException rather than the more general ArgumentException.
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            // A name such as "   " is rejected here, so every category always has a name with at
            // least one visible character once constructed.
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("Empty or whitespace.", nameof(name));
            }

            this.Name = name;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the performance counters.
        /// </summary>
        /// <value>
        /// The performance counters.
        /// </value>
        public InMemoryPerformanceCounterCollection Counters
        {
            // The same collection instance is returned on every call, so counters added through
            // this property are the ones the category owns and snapshots.
            get
            {
                return this._PerformanceCounters;
            }
        }

        /// <summary>
        /// Gets the performance counters.
        /// </summary>
        /// <value>
        /// The performance counters.
        /// </value>
        IPerformanceCounterCollection IPerformanceCounterCategory.Counters
        {
            // The explicit interface member hands out the same instance as the public Counters
            // property, so both views always see identical contents.
            get
            {
                return this._PerformanceCounters;
            }
        }

        #endregion
    }
}
