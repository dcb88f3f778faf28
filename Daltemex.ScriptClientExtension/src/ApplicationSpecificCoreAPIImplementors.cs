using System;

using Daltemex.Data;

namespace Daltemex.ScriptClientExtension
{
    /// <summary>
    /// Holds the application specific implementations of the core script API operations.
    /// </summary>
    public sealed class ApplicationSpecificCoreAPIImplementors : IDisposable
    {
        private bool _isDiposed;

        public Func<MetaDataDictionary> GetApplicationMetadata { get; set; }

        /// <summary>
        /// Retrieves the player and monitor associations
        /// </summary>
        public Func<string, IDataItem> GetPlayerSheetOffsets { get; set; }

        /// <summary>
        /// Restarts the application
        /// </summary>
        public Action RestartApplication { get; set; }

        /// <summary>
        /// Reboots the computer hosting the application
        /// </summary>
        public Action RebootHostComputer { get; set; }

        /// <summary>
        /// Dispose only drops the delegate references; it can run more than once and only the first
        /// call has any effect.
        /// </summary>
        public void Dispose()
        {
            // After disposal every delegate property is null, so callers must check before
            // invoking.
            if (!_isDiposed)
            {
                _isDiposed = true;
                GetPlayerSheetOffsets = null;
                RestartApplication = null;
                RebootHostComputer = null;
                GetApplicationMetadata = null;
            }
        }
    }
}
