/*
 * Holds two intervals and a batch size, each starting at its default constant and changed only
 * through a setter that rejects zero or negative values with ArgumentOutOfRangeException, leaving
 * the old value in place.
 */
using System;

namespace Daltemex.Moxie.LogServer.LogProcessing
{
    public class LogDatabaseUploaderConfiguration
    {
        public const int DefaultFrequencyMilliseconds = 100;
        public const int DefaultNoLoadFrequencyMilliseconds = 5000;
        public const int DefaultBatchSize = 2500;
        /// <summary>
        /// Fields start from the constants, so a new instance holds 100 ms, 5000 ms and 2500
        /// without any setter call.
        /// </summary>
        private TimeSpan _Frequency = TimeSpan.FromMilliseconds(DefaultFrequencyMilliseconds);
        private TimeSpan _NoLoadFrequency = TimeSpan.FromMilliseconds(DefaultNoLoadFrequencyMilliseconds);

        private int _BatchSize = DefaultBatchSize;

        public TimeSpan Frequency
        {
            get { return _Frequency; }
            set
            {
                // Checking Ticks rejects both TimeSpan.Zero and negative spans, such as
                // TimeSpan.FromMilliseconds(-1).
                if (value.Ticks <= 0)
                {
                    throw new ArgumentOutOfRangeException("value", "Must be greater than 0.");
                }
                _Frequency = value;
            }
        }

        public TimeSpan NoLoadFrequency
        {
            get { return _NoLoadFrequency; }
            set
            {
                if (value.Ticks <= 0)
                {
                    throw new ArgumentOutOfRangeException("value", "Must be greater than 0.");
                }
                _NoLoadFrequency = value;
            }
        }

        public int BatchSize
        {
            get { return _BatchSize; }
            set
            {
                // Zero is rejected as well as negatives, so the smallest accepted batch size is 1.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value", "Must be greater than 0.");
                }
                _BatchSize = value;
            }
        }
    }
}
