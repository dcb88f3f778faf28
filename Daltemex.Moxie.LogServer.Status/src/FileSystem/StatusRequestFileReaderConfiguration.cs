using System;

namespace Daltemex.Moxie.LogServer.Status.FileSystem
{
    public class StatusRequestFileReaderConfiguration
    {
        public const int DefaultStatusRequestProcessingFrequencySeconds = 60;
        public const int DefaultPurgeArchiveRecordsOlderThanDays = 3;

        /// <summary>
        /// Gets or sets the frequency in seconds to process status requests from the Web site.
        /// </summary>
        public int StatusRequestProcessingFrequencySeconds
        {
            get { return _StatusRequestProcessingFrequencySeconds; }
            set
            {
                // A value of zero or less is rejected with an exception, and the current frequency
                // is kept.
                if (value <= 0) throw new ArgumentOutOfRangeException("value", "Must be greater than zero.");
                _StatusRequestProcessingFrequencySeconds = value;
            }
        }
        private int _StatusRequestProcessingFrequencySeconds = DefaultStatusRequestProcessingFrequencySeconds;

        /// <summary>
        /// Gets or sets the service purge archive records of older than this number of days.
        /// The default is 3 days.
        /// </summary>
        public int PurgeArchiveRecordsOlderThanDays
        {
            get { return _PurgeArchiveRecordsOlderThanDays; }
            set
            {
                // Unlike the frequency setting, a value of zero or less is not rejected; it is
                // quietly replaced with the 3-day default.
                if (value <= 0) value = DefaultPurgeArchiveRecordsOlderThanDays;
                _PurgeArchiveRecordsOlderThanDays = value;
            }
        }
        private int _PurgeArchiveRecordsOlderThanDays = DefaultPurgeArchiveRecordsOlderThanDays;

    }
}
