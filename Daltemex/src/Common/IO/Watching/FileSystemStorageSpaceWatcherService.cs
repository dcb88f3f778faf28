using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Daltemex.Common.Diagnostics;
using Daltemex.Common.Diagnostics.Exceptions;
using Daltemex.Common.Properties;

namespace Daltemex.Common.IO.Watching
{
    /// <summary>
    /// Monitors storage space in an open directory and provides informational events
    /// when the ratio <code>(((Free space) / (Total storage space)) * 100)</code> falls below a given percentage.
    /// </summary>
    /// <seealso cref="Daltemex.Common.IO.Watching.IStorageSpaceWatcherService" />
    public class FileSystemStorageSpaceWatcherService : IStorageSpaceWatcherService
    {
        #region Members

        private readonly object _StartStopLock = new object();
        private readonly IEventLogWriter _EventLogWriter = new EventLogWriter(true);
        private readonly ExceptionStringGenerator _ExceptionStringGenerator = new ExceptionStringGenerator(
            new ExceptionStringGeneratorConfiguration
            {
                InnerExceptions = true,
                StackTrace = false
            });

        private CancellationTokenSource _CancellationTokenSource;
        private CancellationToken _CancellationToken;
        private Task _Task;
        private readonly TimeSpan _ScanFrequency;
        private readonly string _NameOfProgram;

        private DriveInfo _DriveInfoCachedObject;
        private long _CurrentAvaliableFreeSpace;
        private long _TotalDriveSize;
        private bool _IsFirstDiskQuery = true;
        #endregion

        #region Constructors
        private FileSystemStorageSpaceWatcherService() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSystemStorageSpaceWatcherService" /> class.
        /// </summary>
        /// <param name="nameOfProgram">
        /// Name of the program.
        /// Required as Exceptions that are thrown during <code>FaultedException</code> need to be written
        /// to the event log.
        /// </param>
        /// <param name="driveName">The full name including drive letter e.g. <code>C:</code></param>
        /// <param name="percentAvailableFreeSpaceToPreserve">
        /// Range 0 through 100
        /// The percentage of available free space that must remain in order to prevent
        /// <code>Events.ISpaceAvailableChanged</code> raising a value of false.
        /// </param>
        /// <param name="scanFrequency">Frequency at which disk space will be queried.</param>
        /// <exception cref="System.ArgumentNullException">driveName</exception>
        /// <exception cref="System.ArgumentException">nameOfProgram is invalid;
        /// or parameter is empty or white space - driveName</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">percentAvailableFreeSpaceToPreserve;
        /// scanFrequency</exception>
        public FileSystemStorageSpaceWatcherService
            (string nameOfProgram, string driveName, 
            int percentAvailableFreeSpaceToPreserve, 
            TimeSpan scanFrequency)
        {
            if (string.IsNullOrEmpty(nameOfProgram) || string.IsNullOrWhiteSpace(nameOfProgram))
            {
                throw new ArgumentException("nameOfProgram is invalid");
            }
            if (driveName == null)
            {
                throw new ArgumentNullException("driveName");
            }
            if (string.IsNullOrEmpty(driveName) || string.IsNullOrWhiteSpace(driveName))
            {
                throw new ArgumentException("parameter is empty or white space", "driveName");
            }
            if (percentAvailableFreeSpaceToPreserve < 0 || percentAvailableFreeSpaceToPreserve > 100)
            {
                throw new ArgumentOutOfRangeException("percentAvailableFreeSpaceToPreserve");
            }
            if (scanFrequency.Ticks <= 0)
            {
                throw new ArgumentOutOfRangeException("scanFrequency", "Cannot be zero or less.");
            }
			// Attempting to load a DriveInfo object will check if the given string represents
			// a valid drive.
            this.TryCreateDriveInfoObject(driveName);

            this._ScanFrequency = scanFrequency;
            this._MinimumPercentAvailableFreeSpace = percentAvailableFreeSpaceToPreserve;
            this._NameOfProgram = nameOfProgram;
        }
        #endregion
        #region Events

        #region IsSpaceAvailableChanged
        private event EventHandler _IsSpaceAvailableChanged;
        /// <summary>
        /// Occurs when space available status changes.
        /// </summary>
        public event EventHandler IsSpaceAvailableChanged
        {
            add
            {
                this._IsSpaceAvailableChanged += value;
            }
            remove
            {
                this._IsSpaceAvailableChanged -= value;
            }
        }
        /// <summary>
        /// Called when <code>IsSpaceAvailableChanged</code> occurs.
        /// </summary>
        protected void OnIsSpaceAvailableChanged()
        {
            if (this._IsSpaceAvailableChanged != null)
            {
                this._IsSpaceAvailableChanged(this,
                    new EventArgs());
            }
        }
        #endregion

        #region Faulted 
        private event EventHandler _Faulted;
        /// <summary>
        /// Occurs if an exception is caught whilst querying disk space.
        /// </summary>
        public event EventHandler Faulted
        {
            add
            {
                this._Faulted += value;
            }
            remove
            {
                this._Faulted -= value;
            }
        }
        private void OnFaulted()
        {
            var handler = this._Faulted;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// Indicates whether <code>StartUp()</code> has been called.
        /// </summary>
        public bool IsStarted { get; private set; }

        private bool _IsSpaceAvailable = false;
        /// <summary>
        /// Gets a value indicating whether space is available.
        /// Available is defined as the percentage of free space exceeding <code>MinimumPercentAvailableFreeSpace</code>.
        /// </summary>
        /// <returns>True indicates space is available, False indicates space is not available.</returns>
        public bool IsSpaceAvailable
        {
            get
            {
                return this._IsSpaceAvailable;
            }
            private set
            {
                this._IsSpaceAvailable = value;
                this.OnIsSpaceAvailableChanged();
            }
        }

        private int _MinimumPercentAvailableFreeSpace;
        /// <summary>
        /// Gets the percent available free space.
        /// </summary>
        public int PercentAvailableFreeSpace { get; private set; }
        /// <summary>
        /// Range 0 through 100.
        /// Percentage of total storage space that must be free for <code>IsSpaceAvailable</code> to be true.
        /// <para>
        /// Setting a new values forces an immediate evalutaion of disk space.
        /// </para>
        /// </summary>
        public int MinimumPercentAvailableFreeSpace
        {
            get
            {
                return _MinimumPercentAvailableFreeSpace;
            }
            set
            {
                if (value != this._MinimumPercentAvailableFreeSpace)
                {
                    this._MinimumPercentAvailableFreeSpace = value;
                    this._IsFirstDiskQuery = true;
                    this.QueryDiskInternal();
                }
            }
        }

        /// <summary>
        /// Gets the drive letter for the drive being watched.
        /// Format example C:
        /// </summary>
        /// <returns>The drive name to which the watch was made and includes the drive letter.</returns>
        public string DriveLetter
        {
            get
            {
                return (this._DriveInfoCachedObject != null)
                    ?this._DriveInfoCachedObject.Name
                    :null;
            }
        }

        private bool _IsDisposed = false;
        #endregion

        #region Methods

        /// <summary>
        /// Starts monitoring disk space.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">FileSystemStorageSpaceWatcherService already started.</exception>
        public void Startup()
        {
            if (this.IsStarted)
            {
                throw new InvalidOperationException("FileSystemStorageSpaceWatcherService already started.");
            }

            lock (this._StartStopLock)
            {
                if (this.IsStarted)
                {
                    throw new InvalidOperationException("FileSystemStorageSpaceWatcherService already started.");
                }
                this.OnStartService();
                this.IsStarted = true;
            }
        }
        /// <summary>
        /// Stops monitoring disk space.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">FileSystemStorageSpaceWatcherService already stopped.</exception>
        public void Shutdown()
        {
            if (!this.IsStarted)
            {
                throw new InvalidOperationException("FileSystemStorageSpaceWatcherService already stopped.");
            }

            lock (this._StartStopLock)
            {
                if (!this.IsStarted)
                {
                    throw new InvalidOperationException("FileSystemStorageSpaceWatcherService already stopped.");
                }
                this.OnStopService();
                this.IsStarted = false;
            }
        }

        /// <summary>
        /// Determines whether a file with the given size can be written.
        /// Check must be such that once this method returns true a file of the given size can
        /// be written as long as at least the given minimum space remains and no changes to directory structure occur
        /// between the time this method returns true and a new file is created.
        /// </summary>
        /// <param name="fileSize">The size of the file to test for .</param>
        /// <returns>True if the file can be written, False otherwise.</returns>
        /// <exception cref="System.InvalidOperationException">FileSystemStorageSpaceWatcherService is </exception>
        /// <exception cref="System.ArgumentOutOfRangeException">fileSize - must be positive</exception>
        public bool CanWriteFile(long fileSize)
        {
            if (!this.IsStarted || this._CancellationToken.IsCancellationRequested)
            {
                throw new InvalidOperationException("FileSystemStorageSpaceWatcherService is ");
            }
            if (fileSize < 0)
            {
                throw new ArgumentOutOfRangeException("fileSize", "must be positive");
            }
            return this.CanWriteFileInternal(fileSize);
        }

        #region OnStartService
        private void OnStartService()
        {
            this._CancellationTokenSource = new CancellationTokenSource();
            this._CancellationToken = this._CancellationTokenSource.Token;
            this._Task = new Task(
                    () => 
                    { 
                        this.QueryDisk(this._CancellationToken);
                    }, 
                    this._CancellationToken, 
                    (TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning));
            this._Task.ContinueWith(t =>
                {
                    if (t != null && t.IsFaulted)
                    {
                        this.OnFaulted(t.Exception);
                    }
                });
            this._Task.Start();
        }
        #endregion

        #region OnStopService
        private void OnStopService()
        {
            this._CancellationTokenSource.Cancel();
            this._Task.Wait(TimeSpan.FromSeconds(15));
            this._Task.Dispose();
            this._Task = null;
            this._CancellationToken = new CancellationToken();
            this._CancellationTokenSource.Dispose();
            this._CancellationTokenSource = null;
        }
        #endregion

        #region OnFaulted
        private void OnFaulted(AggregateException aggregateException)
        {
            try
            {
                var exceptionString =
                    this._ExceptionStringGenerator.GetExceptionString(aggregateException);
                var logEntry = string.Format(
                    CultureInfo.InvariantCulture, 
                    Resources.FileSystemStorageSpaceWatcherServiceCriticalError, 
                    exceptionString);
                this._EventLogWriter.Write(
                    this._NameOfProgram, 
                    logEntry, 
                    EventLogEntryType.Error, 
                    EventLogArea.FileStorageWatcherError);
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch { }
            try
            {
                this.OnFaulted();
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch { }
        }
        #endregion

        #region QueryDisk
        private void QueryDisk(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    this.QueryDiskInternal();

                    using (var manualResetEvent = new ManualResetEventSlim())
                    {
                        manualResetEvent.Wait(this._ScanFrequency, ct);
                    }
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch { }
            }
        }
        #endregion

		#region QueryDiskInternal
		private bool _QueryUnderway = false;
		private void QueryDiskInternal()
        {
            if (this._QueryUnderway)
            {
                return;
            }
            this._QueryUnderway = true;
            try
            {
                try
                {
                    this._CurrentAvaliableFreeSpace = this._DriveInfoCachedObject
                        .AvailableFreeSpace;
                    this._TotalDriveSize = this._DriveInfoCachedObject.TotalSize;

                    var ratio = (100 * ((decimal)this._CurrentAvaliableFreeSpace / this._TotalDriveSize));
                    var availablePercentage = Convert.ToInt32(ratio);
                    this.PercentAvailableFreeSpace = availablePercentage;


                    var thereIsSpaceAvailable = this.PercentAvailableFreeSpace >
                            this.MinimumPercentAvailableFreeSpace;

                    var  isSpaceAvailableChanged =
                        thereIsSpaceAvailable != this.IsSpaceAvailable;
                    if (isSpaceAvailableChanged || this._IsFirstDiskQuery)
                    {
                        this._IsFirstDiskQuery = false;
                        this.IsSpaceAvailable = thereIsSpaceAvailable;

                        var startOfMessage = string.Empty;
                        
                        var logEntryType = EventLogEntryType.Information;
                        EventLogArea eventLogArea 
                            = EventLogArea.FileStorageWatcherInfoDiskSpace;
                        if (this.IsSpaceAvailable)
                        {
                            startOfMessage 
                                = Resources.DiskSpaceBecameAvailableMessage;
                            logEntryType = EventLogEntryType.Information;
                        }
                        else
                        {
                            startOfMessage 
                                = Resources.DiskSpaceBecameUnavailableMessage;
                            logEntryType = EventLogEntryType.Error;
                            eventLogArea 
                                = EventLogArea.FileStorageWatcherErrorDiskSpace;
                        }

                        var logEntry = string.Format(
                            CultureInfo.InvariantCulture,
                            Resources.DiskSpaceAvailabilityChangedMessage,
                            startOfMessage,
                            this._DriveInfoCachedObject.TotalSize,
                            this._CurrentAvaliableFreeSpace,
                            this.PercentAvailableFreeSpace,
                            this._MinimumPercentAvailableFreeSpace,
                            this._DriveInfoCachedObject.Name);
                        this._EventLogWriter.Write(
                            this._NameOfProgram,
                            logEntry,
                            logEntryType,
                            eventLogArea);
                    }
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                this._QueryUnderway = false;
            }
        }
        #endregion

        #region TryCreateDriveInfoObject
        private void TryCreateDriveInfoObject(string driveName)
        {
            var drive = new DriveInfo(driveName);
            this._DriveInfoCachedObject = drive;
        }
        #endregion

        #region CanWriteFileInternal
        private bool CanWriteFileInternal(long fileSize)
        {
            var spaceRemaining = this._CurrentAvaliableFreeSpace - fileSize;
            var percentageSpaceRemaining = 100.0d * ((1.0d * spaceRemaining) / (1.0d * this._TotalDriveSize));
            return percentageSpaceRemaining >= this._MinimumPercentAvailableFreeSpace;
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!this._IsDisposed)
            {
                if (disposing)
                {
                    if (this.IsStarted)
                    {
                        lock (this._StartStopLock)
                        {
                            if (this.IsStarted)
                            {
                                this.OnStopService();
                                this.IsStarted = false;
                            }
                        }
                    }
                }
                this._IsDisposed = true;
            }
        }
        #endregion
        #endregion
    }
}
