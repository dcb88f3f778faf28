using System;

namespace Daltemex.Moxie.LogServer.FileSystem
{ 
    /// <summary>
    /// Zip Container Unpackager service configuration
    /// </summary>
    public class ZipContainerUnpackagerConfiguration
    {
        /// <summary>
        /// Default frequency the container unpackager service looks for unpackaged containers
        /// </summary>
        public const int FrequencyMilliseconds = 100;

        /// <summary>
        /// The unpackager sleeps this long between passes, and the sleep wakes early on
        /// cancellation, so a short period keeps the loop responsive without delaying shutdown.
        /// </summary>
        private TimeSpan _Frequency = TimeSpan.FromMilliseconds(FrequencyMilliseconds); //do it very fast with the cancel token sleep stuff...therefore we need this to be very fast..
        /// <summary>
        /// Frequency the container unpackager service looks for unpackaged containers
        /// </summary>
        public TimeSpan Frequency 
        { 
            get { return _Frequency;}
            set 
            {
                // Zero or negative spans are refused so the polling loop can never spin without
                // waiting.
                if (value.Ticks <= 0)
                    throw new ArgumentOutOfRangeException("value", "Must be greater than zero.");
                _Frequency = value;
            }
        
        }
    }
}
