/*
 * Contract for a disposable file system watcher that StartService and StopService start and stop,
 * reporting created, changed and deleted files as FileSystemEventArgs and errors through
 * ExceptionOccurred.
 */
using System;
using System.IO;


namespace Daltemex.Common.IO.Watching
{
    public interface IFileSystemWatcherService : IDisposable
    {
        event EventHandler<FileSystemEventArgs> Created;
        event EventHandler<FileSystemEventArgs> Changed;
        event EventHandler<FileSystemEventArgs> Deleted;

        event EventHandler<ExceptionEventArgs> ExceptionOccurred;

        bool IsDisposed { get; }

        bool IsStarted { get; }

        void StartService();

        void StopService();
    }
}
