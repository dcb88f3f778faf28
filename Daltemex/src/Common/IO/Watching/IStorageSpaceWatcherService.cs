/*
 * Contract for a disposable free-disk-space monitor with a minimum percentage threshold, reporting
 * availability changes and faults through events between Startup and Shutdown.
 */
using System;

namespace Daltemex.Common.IO.Watching
{
    public interface IStorageSpaceWatcherService : IDisposable
    {
        event EventHandler IsSpaceAvailableChanged;

        event EventHandler Faulted;

        bool IsStarted { get; }

        bool IsSpaceAvailable { get; }

        int MinimumPercentAvailableFreeSpace { get; set; }

        int PercentAvailableFreeSpace { get; }

        void Shutdown();

        void Startup();
    }
}
