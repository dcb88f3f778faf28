using System;

namespace Daltemex.Moxie.PerformanceCounters.Snapshotting
{
    /// <summary>
    /// Immutable once built: all values come from the constructor and the setters are private.
    /// </summary>
    public class PerformanceCounterSnapshot : IPerformanceCounterSnapshot
    {
        /// <summary>
        /// Creates a new <see cref="PerformanceCounterSnapshot"/> instance.
        /// </summary>
        /// <param name="name">The name of the <see cref="IPerformanceCounterSnapshot"/>.</param>
        /// <param name="samples">The total number of samples made in the <see cref="IPerformanceCounterSnapshot"/>.</param>
        /// <param name="value">The total accumulated value made in the <see cref="IPerformanceCounterSnapshot"/>.</param>
        /// <param name="firstSample">The date/time the first sample data was collected.</param>
        /// <param name="lastSample">The date/time the last sample data was collected.</param>
        public PerformanceCounterSnapshot(string name, long samples, long value, DateTime firstSample, DateTime lastSample)
        {
            // Name must be non-empty; Samples and Value are not range-checked and FirstSample is
            // not required to precede LastSample.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("Empty or whitespace.", "name");
            }

            Name = name;
            Samples = samples;
            Value = value;
            FirstSample = firstSample;
            LastSample = lastSample;
        }

        /// <summary>
        /// The date/time that <see cref="IPerformanceCounterSnapshot"/> was first sampled.
        /// </summary>
        public DateTime FirstSample { get; private set; }

        /// <summary>
        /// The date/time that <see cref="IPerformanceCounterSnapshot"/> was last sampled.
        /// </summary>
        public DateTime LastSample { get; private set; }

        /// <summary>
        /// The name of the performance counter snapshot.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The total number of samples made in the <see cref="IPerformanceCounterSnapshot"/>.
        /// </summary>
        public long Samples { get; private set; }

        /// <summary>
        /// The total accumulated value made in the <see cref="IPerformanceCounterSnapshot"/>.
        /// </summary>
        public long Value { get; private set; }
    }
}
