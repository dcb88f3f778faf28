namespace Daltemex.Moxie.ContentLogging.Watchdog.FileSystem
{
    using System;

    /// <summary>
    /// Represents a watchdog that monitors changes in a directory.
    /// </summary>
    public interface IDirectoryWatchdog : IDisposable
    {
        /// <summary>
        /// Event triggered when files are added to the directory.
        /// </summary>
        event EventHandler<FileChangeEventArgs> FilesAdded;

        /// <summary>
        /// Start watching the directory for file changes.
        /// </summary>
        void StartWatching();

        /// <summary>
        /// Stop watching the directory for file changes.
        /// </summary>
        void StopWatching();
    }
}
