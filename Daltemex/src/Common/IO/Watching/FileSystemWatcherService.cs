/*
 * Polls one folder on a background task and reports file creations, changes and deletions by
 * comparing each pass against a dictionary of per-file snapshots. StartService creates a
 * cancellation source and a long-running task that runs Work. StopService cancels that task, waits
 * briefly and clears the snapshots, and Dispose does the same stop if the service is still
 * started. Each pass in Work first sleeps, then raises Deleted for snapshots whose file is gone,
 * then walks the folder's files to raise Changed or Created. A failure in a pass is reported
 * through ExceptionOccurred, and the next pass then waits the after-exception interval instead of
 * the normal frequency.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Daltemex.Common.IO.Watching
{
    /// <summary>
    /// Polls a folder and raises events when files are created, changed or deleted.
    /// </summary>
    /// <seealso cref="Daltemex.Common.IO.Watching.IFileSystemWatcherService" />
    public class FileSystemWatcherService : IFileSystemWatcherService
    {
        #region Private Fields

        private readonly string _FolderPath;
        private readonly TimeSpan _Frequency;

        private readonly TimeSpan _WaitTimeAfterException;

        /// <summary>
        /// Keyed by the lowercased file name, it holds the last snapshot seen for each file, which
        /// decides whether a pass reports Changed, Created or Deleted. OnStopService empties it, so
        /// a restarted service rebuilds it from scratch.
        /// </summary>
        private readonly Dictionary<string, FileInformation> _Dictionary =
            new Dictionary<string, FileInformation>();
        private Task _Task;
        private CancellationTokenSource _CancellationTokenSource;
        /// <summary>
        /// Copied from _CancellationTokenSource in OnStartService before the task starts. Work
        /// polls this field rather than taking a parameter, so it must be assigned before
        /// _Task.Start is called.
        /// </summary>
        private CancellationToken _CancellationToken;

        /// <summary>
        /// Serialises StartService, StopService and Dispose so that two callers cannot both start
        /// the task or both stop it.
        /// </summary>
        private readonly object _StartStopLock = new object();

        /// <summary>
        /// A non-zero result from Compare between the stored snapshot and the fresh one is what
        /// counts as a change.
        /// </summary>
        private readonly FileInformationComparer _Comparer = new FileInformationComparer();
        private readonly FileInformationFactory _Factory = new FileInformationFactory();
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FileSystemWatcherService" /> class.
        /// </summary>
        /// <param name="folderPath">The folder path to monitor for changes.</param>
        /// <param name="frequency">
        /// The frequency at which to check the folder for changes,
        /// must be greater than zero</param>
        /// <param name="waitTimeAfterException">
        /// The wait time after exception occurred,
        /// must be greater than zero</param>
        /// <exception cref="System.ArgumentNullException">
        /// folderPath
        /// </exception>
        /// <exception cref="System.ArgumentException">Empty or whitespace.</exception>
        public FileSystemWatcherService(
            string folderPath,
            TimeSpan frequency,
            TimeSpan waitTimeAfterException)
        {
            // The order of these checks decides the exception type: null gives
            // ArgumentNullException, and "" or "   " gives ArgumentException. Only after that are
            // the characters scanned, which would fail on null.
            if (folderPath == null)
            {
                throw new ArgumentNullException("folderPath");
            }
            if (string.IsNullOrWhiteSpace(folderPath))
            {
                throw new ArgumentException("Empty or whitespace.", "folderPath");
            }
            if (this.ContainsInvalidFolderCharacters(folderPath))
            {
                var message = string.Format(
                    CultureInfo.InvariantCulture,
                    "Path '{0}' contains invalid characters.",
                    folderPath);
                throw new ArgumentException(message, "folderPath");
            }
            // Ticks <= 0 rejects TimeSpan.Zero and every negative span, so the sleep in Work
            // always receives a finite, positive timeout.
            if (frequency.Ticks <= 0)
            {
                throw new ArgumentOutOfRangeException(
                    "frequency", 
                    "Cannot be less than or equal to zero.");
            }
            if (waitTimeAfterException.Ticks <= 0)
            {
                throw new ArgumentOutOfRangeException(
                    "waitTimeAfterException",
                    "Cannot be less than or equal to zero.");
            }
            
            this._FolderPath = folderPath;
            this._Frequency = frequency;
            this._WaitTimeAfterException = waitTimeAfterException;
        }

        /// <summary>
        /// Returns true at the first character of the path found in the platform's invalid path
        /// character set. The folder's existence is not checked here, only on each poll.
        /// </summary>
        private bool ContainsInvalidFolderCharacters(string folderPath)
        {
            foreach (var c in Path.GetInvalidPathChars())
            {
                if (folderPath.Contains(c))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
        #region Event Handlers

        #region Created
        private event EventHandler<FileSystemEventArgs> _Created;
        /// <summary>
        /// Occurs when a new file has been detected in the directory being monitored.
        /// </summary>
        public event EventHandler<FileSystemEventArgs> Created
        {
            add
            {
                this._Created += value;
            }
            remove
            {
                this._Created -= value;
            }
        }
        /// <summary>
        /// Subscriber exceptions are swallowed, except OutOfMemoryException, so a throwing handler
        /// cannot end the poll loop. Because a multicast invocation stops at the first throw,
        /// handlers after it miss that notification.
        /// </summary>
        private void OnCreated(string directory, string name)
        {
            if (this._Created != null)
            {
                try
                {
                    this._Created(this,
                        new FileSystemEventArgs(
                            WatcherChangeTypes.Created,
                            directory,
                            name));
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch
                {
                    return;
                }
            }
        }
        #endregion

        #region Changed
        private event EventHandler<FileSystemEventArgs> _Changed;
        /// <summary>
        /// Occurs when a file has been detected as having changed in the directory being monitored.
        /// </summary>
        public event EventHandler<FileSystemEventArgs> Changed
        {
            add
            {
                this._Changed += value;
            }
            remove
            {
                this._Changed -= value;
            }
        }
        private void OnChanged(string directory, string name)
        {
            if (this._Changed != null)
            {
                try
                {
                    this._Changed(this,
                        new FileSystemEventArgs(
                            WatcherChangeTypes.Changed,
                            directory,
                            name));
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch {}
            }
        }
        #endregion

        #region Deleted
        private event EventHandler<FileSystemEventArgs> _Deleted;
        /// <summary>
        /// Occurs when the file no longer exists in the directory being monitored.
        /// </summary>
        public event EventHandler<FileSystemEventArgs> Deleted
        {
            add
            {
                this._Deleted += value;
            }
            remove
            {
                this._Deleted -= value;
            }
        }
        private void OnDeleted(string directory, string name)
        {
            if (this._Deleted != null)
            {
                try
                {
                    this._Deleted(this, new FileSystemEventArgs(
                            WatcherChangeTypes.Deleted,
                            directory,
                            name));
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch
                {
                    return;
                }
            }
        }
        #endregion

        #region ExceptionOccurred
        private event EventHandler<ExceptionEventArgs> _ExceptionOccurred;
        /// <summary>
        /// Occurs when an exception is raised whilst querying the directory.
        /// After the event is raised the service goes to sleep for the duration specified by the
        /// WaitTimeAfterException property.
        /// </summary>
        public event EventHandler<ExceptionEventArgs> ExceptionOccurred
        {
            add
            {
                this._ExceptionOccurred += value;
            }
            remove
            {
                this._ExceptionOccurred -= value;
            }
        }
        /// <summary>
        /// Handles subscriber exceptions the same way as the other raisers. Work calls this from
        /// its catch block, so an exception escaping here would leave the loop and end the task.
        /// </summary>
        private void OnExceptionOccurred(Exception ex)
        {
            if (this._ExceptionOccurred != null)
            {
                try
                {
                    this._ExceptionOccurred(this,
                        new ExceptionEventArgs(ex));
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch
                {
                    return;
                }
            }
        }
        #endregion

        #endregion
        #region Properties

        /// <summary>
        /// Indicates whether <code>StartService()</code> has been called.
        /// </summary>
        public bool IsStarted { get; private set; }
        
        #endregion
        #region Methods

        #region StartService
        /// <summary>
        /// Starts the service.
        /// If the service is already started then <code>InvalidOperationException</code> will be thrown.
        /// </summary>
        public void StartService()
        {
            // The unlocked check fails fast in the common case. The repeat inside the lock closes
            // the race in which two threads both pass the first check.
            if (this.IsStarted)
            {
                throw new InvalidOperationException("Service already started.");
            }

            lock (this._StartStopLock)
            {
                if (this.IsStarted)
                {
                    throw new InvalidOperationException(
                        "Service already started.");
                }
                // IsStarted is set only after OnStartService returns, so if creating or starting
                // the task throws, the service stays marked as stopped.
                this.OnStartService();
                this.IsStarted = true;
            }
        }
        #endregion

        #region StopService
        /// <summary>
        /// Stops the service.
        /// If the service is already stopped then <code>InvalidOperationException</code> will be thrown.
        /// </summary>
        public void StopService()
        {
            if (!this.IsStarted)
            {
                throw new InvalidOperationException(
                    "Service already stopped.");
            }

            lock (this._StartStopLock)
            {
                if (!this.IsStarted)
                {
                    throw new InvalidOperationException(
                        "Service already stopped.");
                }
                this.OnStopService();
                this.IsStarted = false;
            }
        }
        #endregion

        #region OnStartService
        private void OnStartService()
        {
            this._CancellationTokenSource = new CancellationTokenSource();
            this._CancellationToken = this._CancellationTokenSource.Token;
            // The task is not given the cancellation token. Cancellation is therefore observed
            // only through Work's loop condition, its ThrowIfCancellationRequested calls and the
            // cancellable sleep.
            this._Task = new Task(
                this.Work, 
                TaskCreationOptions.LongRunning);
            // Runs once Work ends, whether it completes or faults. Reading t.Exception marks a
            // fault as observed.
            this._Task.ContinueWith(t =>
            {
                if (t != null)
                {
                    var exception = t.Exception;
                }
            });
            this._Task.Start();
        }
        #endregion

        #region OnStopService
        private void OnStopService()
        {
            // Cancelling first wakes the sleep in Work at once, so the 5-second wait normally
            // covers only the rest of a pass already in progress.
            this._CancellationTokenSource.Cancel();
            // If the wait times out, the task is still running and Task.Dispose throws
            // InvalidOperationException. That exception, and any AggregateException from a faulted
            // task, is swallowed, which leaves _Task set.
            try
            {
                this._Task.Wait(
                    TimeSpan.FromSeconds(5));
                this._Task.Dispose();
                this._Task = null;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch {}
            // Clearing here means the next StartService begins with no snapshots. Since firstQuery
            // is local to Work, that first pass records the files already present without
            // reporting them as created.
            this._Dictionary.Clear();
        }
        #endregion

        #region Work
        /// <summary>
        /// Each iteration is a sleep, an existence check, a deletion pass and then a file pass. For
        /// example, with a 2 s frequency and a 30 s after-exception wait, a pass that finds the
        /// folder missing raises ExceptionOccurred. The next pass then starts 30 s later, and after
        /// it succeeds the 2 s rhythm resumes.
        /// </summary>
        private void Work()
        {
            // queryAfterException picks the length of the next sleep. firstQuery suppresses
            // Created events until one full pass has succeeded, so if a first pass fails midway,
            // the next pass stays silent too.
            var queryAfterException = false;
            var firstQuery = true;
            
            while (!this._CancellationToken.IsCancellationRequested)
            {
                try
                {
                    if (!queryAfterException)
                    {
                        // The sleep comes before the first scan, so nothing is recorded until one
                        // frequency interval after the service starts.
                        this.Sleep(this._Frequency, this._CancellationToken);
                    }
                    else
                    {
                        queryAfterException = false;
                        this.Sleep(this._WaitTimeAfterException, this._CancellationToken);
                    }
                    
                    // A fresh DirectoryInfo on each pass re-reads whether the folder exists. A
                    // missing folder is turned into an exception so that it follows the same
                    // ExceptionOccurred and back-off path as any other failure.
                    var folder = new DirectoryInfo(this._FolderPath);
                    if (!folder.Exists)
                    {
                        var message = string.Format(
                            "Directory '{0}' not found.",
                            this._FolderPath);
                        throw new DirectoryNotFoundException(message);
                    }

                    // The keys are copied to an array because removing entries while enumerating
                    // the live Keys collection would throw InvalidOperationException.
                    var keys = this._Dictionary.Keys.ToArray();
                    foreach (var key in keys)
                    {
                        this._CancellationToken.ThrowIfCancellationRequested();

                        var item = this._Dictionary[key];
                        if (!File.Exists(item.FullName))
                        {
                            this._Dictionary.Remove(key);
                            // The event carries the watched folder and the file-name part of the
                            // stored full path, so the original casing is reported even though the
                            // key is lowercased.
                            this.OnDeleted(this._FolderPath, Path.GetFileName(item.FullName));
                        }
                    }

                    var files = folder.GetFiles();
                    foreach (var file in files)
                    {
                        this._CancellationToken.ThrowIfCancellationRequested();

                        // Lowercasing with the invariant culture makes names that differ only in
                        // case share one entry: "Data.CSV" and "data.csv" both map to the key
                        // "data.csv".
                        var key = file.Name.ToLowerInvariant();
                        var newItem = this._Factory.GetFileInformation(file);

                        if (this._Dictionary.ContainsKey(key))
                        {
                            var oldItem = this._Dictionary[key];
                            
                            if (this._Comparer.Compare(oldItem, newItem) != 0)
                            {
                                this._Dictionary[key] = newItem;
                                this.OnChanged(this._FolderPath, file.Name);
                            }
                        }
                        else
                        {
                            this._Dictionary[key] = newItem;
                            // On the first successful pass every file lands here. Recording it
                            // without an event keeps files that were already present at start from
                            // being reported as created.
                            if (!firstQuery)
                            {
                                this.OnCreated(this._FolderPath, file.Name);
                            }
                        }
                    }
                    firstQuery = false;
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation, whether from the sleep or from ThrowIfCancellationRequested,
                    // ends the loop quietly without raising ExceptionOccurred.
                    break;
                }
                catch (Exception ex)
                {
                    // Any other failure, including the missing-folder case, is reported and the
                    // loop continues. The flag makes the next sleep use _WaitTimeAfterException.
                    this.OnExceptionOccurred(ex);
                    queryAfterException = true;
                }
            }
        }
        /// <summary>
        /// The event is never set, so Wait simply blocks for the timeout. Unlike Thread.Sleep, it
        /// ends early by throwing OperationCanceledException when the token is cancelled.
        /// </summary>
        private void Sleep(TimeSpan _Frequency, CancellationToken _CancellationToken)
        {
            using (var manualResetEvent = new ManualResetEventSlim())
            {
                manualResetEvent.Wait(_Frequency, _CancellationToken);
            }
        }
        #endregion
        #region Dispose
        /// <summary>
        /// Indicates whether the object has already been disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }
        
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and, optionally, managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                if (disposing)
                {
                    // The unlocked check avoids taking the lock when the service is already
                    // stopped. The recheck under the lock guards against a concurrent StopService.
                    if (this.IsStarted)
                    {
                        lock (this._StartStopLock)
                        {
                            if (this.IsStarted)
                            {
                                this.OnStopService();
                            }
                        }
                    }
                }
                // Set even when disposing is false, so a second Dispose call does nothing.
                this.IsDisposed = true;
            }
        }
        #endregion
        #endregion
    }
}
