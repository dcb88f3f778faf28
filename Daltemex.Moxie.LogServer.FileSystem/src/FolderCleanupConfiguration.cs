using System;

namespace Daltemex.Moxie.LogServer.FileSystem
{
    /// <summary>
    /// Confguration for the FolderCleanupService.
    /// </summary>
    public class FolderCleanupConfiguration
    {
        #region Constants
        /// <summary>
        /// Default frequency in seconds that the service checks for folders to clean = 10m.
        /// </summary>
        public const int DefaultFrequencySeconds = 600;
        #endregion Constants

        #region Public Properties
        /// <summary>
        /// The frequency at which the service checks for folders to clean.
        /// The default is DefaultFrequencySeconds.
        /// </summary>
        public TimeSpan Frequency
        {
            get
            {
                return _Frequency;
            }
            set
            {
                // Zero and negative spans are rejected because the service waits this long between
                // cleanups; the default is 600 seconds, ten minutes.
                if (value.Ticks <= 0)
                {
                    throw new ArgumentOutOfRangeException("value", "Must be greater than zero.");
                }
                _Frequency = value;
            }
        }
        #endregion Public Properties

        #region Private Members
        private TimeSpan _Frequency = TimeSpan.FromSeconds(DefaultFrequencySeconds);
        #endregion
    }
}
