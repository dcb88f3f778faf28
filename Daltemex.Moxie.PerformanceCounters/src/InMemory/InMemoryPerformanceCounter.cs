using System;
using System.Threading;

using Daltemex.Moxie.PerformanceCounters.Snapshotting;

namespace Daltemex.Moxie.PerformanceCounters.InMemory
{
    /// <summary>
    /// A class implementing IPerformanceCounter.
    /// </summary>
    /// <seealso cref="IPerformanceCounter" />
    public class InMemoryPerformanceCounter : IPerformanceCounter
    {
        #region Private Fields

        /// <summary>
        /// The number of samples.
        /// </summary>
        private long _Samples;

        /// <summary>
        /// The value.
        /// </summary>
        private long _Value;

        /// <summary>
        /// An object to use as a lock.
        /// </summary>
        private readonly object _ValueLockObject = new object();

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InMemoryPerformanceCounter"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <exception cref="System.ArgumentNullException">name</exception>
        /// <exception cref="System.ArgumentException">Empty or whitespace. - name</exception>
        public InMemoryPerformanceCounter(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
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
        /// Gets the number of times that Value has been set.
        /// </summary>
        /// <value>
        /// The samples.
        /// </value>
        public long Samples
        {
            get
            {
                return this._Samples;
            }
        }

        /// <summary>
        /// Gets or sets the value of the performance counter.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public long Value
        {
            get
            {
                return this._Value;
            }
            set
            {
                lock (_ValueLockObject)
                {
                    // Local time is recorded, so times taken on either side of a daylight-saving
                    // change can go backwards.
                    var now = DateTime.Now;

                    // The first sample time is set only on the first set, while Samples is still
                    // zero, and never changes afterwards.
                    if (_Samples == 0)
                    {
                        this._FirstSample = now;
                    }

                    this._LastSample = now;

                    this._Value = value;
                    // Samples counts sets, not changes of value, so setting the same value twice
                    // still adds 2.
                    Interlocked.Increment(ref this._Samples);
                }
            }
        }

        /// <summary>
        /// The time of the first sample.
        /// </summary>
        /// <value>
        /// The first sample.
        /// </value>
        private DateTime? _FirstSample = null;

        /// <summary>
        /// The time of the first sample.
        /// </summary>
        /// <value>
        /// The first sample.
        /// </value>
        public DateTime? FirstSample
        {
            get
            {
                return this._FirstSample;
            }
        }

        /// <summary>
        /// The time of the most recent sample.
        /// </summary>
        /// <value>
        /// The last sample.
        /// </value>
        private DateTime? _LastSample = null;

        /// <summary>
        /// The time of the most recent sample.
        /// </summary>
        /// <value>
        /// The last sample.
        /// </value>
        public DateTime? LastSample
        {
            get
            {
                return this._LastSample;
            }
        }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Decrements the counter by 1.
        /// </summary>
        /// <returns>
        /// The counter's new value.
        /// </returns>
        public long Decrement()
        {
            // The read of Value and the write back are done under one lock, so two threads calling
            // this at once each apply their change.
            lock (_ValueLockObject)
            {
                this.Value = Value - 1;
                return this.Value;
            }
        }

        /// <summary>
        /// Increments the counter by one.
        /// </summary>
        /// <returns>
        /// The counter's new value.
        /// </returns>
        public long Increment()
        {
            // Atomic: the read and the write happen under one lock acquisition, so
            // concurrent increments are all applied.
            lock (_ValueLockObject)
            {
                this.Value = Value + 1;
                return this.Value;
            }
        }

        /// <summary>
        /// Increments the counter by the specified amount.
        /// </summary>
        /// <param name="value">The amount to increase the counter. This can be a negative number to decrement the counter.</param>
        /// <returns>
        /// The counter's new value.
        /// </returns>
        public long IncrementBy(long value)
        {
            // Overflow wraps silently in an unchecked context, for example long.MaxValue + 1
            // becomes long.MinValue.
            lock (_ValueLockObject)
            {
                this.Value = Value + value;
                return this.Value;
            }
        }

        /// <summary>
        /// Gets a snapshot of the counter.
        /// </summary>
        /// <returns>A snapshot of the counter.</returns>
        public IPerformanceCounterSnapshot GetSnapshot()
        {
            // The fields are read without the lock, so a concurrent set can leave the snapshot
            // with mixed values. Times that are null become default(DateTime).
            var snapshot = new PerformanceCounterSnapshot(this.Name, this.Samples, this.Value, this.FirstSample.GetValueOrDefault(), this.LastSample.GetValueOrDefault());

            return snapshot;
        }

        #endregion
    }
}
