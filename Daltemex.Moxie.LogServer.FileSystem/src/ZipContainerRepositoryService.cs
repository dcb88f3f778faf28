using Daltemex.Common.Diagnostics;
using Daltemex.Moxie.LogServer.FileSystem.Properties;
using Daltemex.Moxie.ContentLogging.IO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Daltemex.Moxie.LogServer.Status;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Daltemex.Moxie.ContentLogging.Status;

namespace Daltemex.Moxie.LogServer.FileSystem
{
    /// <summary>
    /// Service for returning the next set of log files that are in the 'Packaged' status which have 
    /// already been somewhat pre-parsed into the name parts (forest, domain, computer and other attributes).
    /// </summary>
    public sealed class ZipContainerRepositoryService : ILogServerContainerRepositoryService, IDisposable
    {
        /// <summary>
        /// Upper bound on cached containers, also passed to the disk scan as its limit so one
        /// fill-up never collects much more than the cache can take.
        /// </summary>
        private readonly int _MaxContainersHeldInCache = 5000;
        private readonly string _RootContainerDirectory;
        private readonly string _ContainerFileExtension = "ovxgz";
        private readonly string _ContainerFileSearchPattern;
        private readonly IEventLogWriter _EventLogWriter = new EventLogWriter(true);

        // Local cache for the next files
        private readonly object _SyncObjectLock = new object();
        /// <summary>
        /// Keyed by container GUID, so a container found twice on disk, under another path or in a
        /// later scan, is held once.
        /// </summary>
        private readonly Dictionary<Guid, ContainerFile> _ContainerFileCache = new Dictionary<Guid, ContainerFile>(500);
        /// <summary>
        /// Starts at construction time, so the "no containers" event cannot fire in the first hour
        /// after start.
        /// </summary>
        private DateTime _LastContainerFoundDateTime = DateTime.UtcNow;

        // Delegates to simplify unit tests
        private readonly Action FillUpContainerCacheAction;
        /// <summary>
        /// Arguments are root directory, search pattern, search option and maximum count, in that
        /// order.
        /// </summary>
        private readonly Func<string, string, SearchOption, int, ContainerFile[]> GetContainerRecordsFunc;
        private readonly Func<FileInfo, ContainerFile> ContainerFileFactoryFunc;
        /// <summary>
        /// Set by StopService without the lock; the scan and fill-up loops check it and stop early,
        /// leaving the cache partly filled.
        /// </summary>
        private bool _ShutDownCalled;

        #region LogServerPackageRepositoryService

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="rootDirectory"></param>
        public ZipContainerRepositoryService(string rootDirectory)
        {
            // Null is rejected apart from the blank check so the caller gets ArgumentNullException
            // rather than ArgumentException.
            if (rootDirectory == null)
            {
                throw new ArgumentNullException("rootDirectory");
            }

            if (String.IsNullOrWhiteSpace(rootDirectory))
            {
                throw new ArgumentException("cannot be empty", "rootDirectory");
            }

            if (!Directory.Exists(rootDirectory))
            {
                string message = String.Format(
                    CultureInfo.InvariantCulture,
                    "rootDirectory '{0}' does not exist.",
                    rootDirectory
                    );
                throw new DirectoryNotFoundException(message);
            }

            _RootContainerDirectory = rootDirectory;
            // Pattern is "*.ovxgz"; EnumerateFiles matches it against every subdirectory under the
            // root.
            _ContainerFileSearchPattern = "*." + this._ContainerFileExtension;

            // Bound to the real methods here; these delegates are the only way the service reaches
            // the cache fill, disk scan and file-name parsing.
            FillUpContainerCacheAction = FillUpContainerCache;
            GetContainerRecordsFunc = GetContainerRecords;
            ContainerFileFactoryFunc = ContainerFileFactory;
        }

        #endregion LogServerPackageRepositoryService

        #region IMoxieService

        /// <summary>
        /// Preload the cache if required.
        /// </summary>

        public void StartService()
        {
            this.StartServiceInternal();
        }

        /// <summary>
        /// Exit gracefully by setting member var
        /// </summary>
        public void StopService()
        {
            this.StopServiceInternal();
        }

        #endregion IMoxieService

        #region ILogServerFileSystemRepositoryService

        /// <summary>
        /// Get the next record in the repository.
        /// </summary>
        /// <param name="maxRecords">Maximum number of records</param>
        /// <param name="ofStatus">
        /// The status of the files which will be returned. 
        /// Currently only <see cref="ContentLogStatus.Packaged"/> is supported.
        /// </param>
        /// <param name="changeStatusTo">
        /// The status for the files being returned. 
        /// Can be set to the same status as <paramref name="ofStatus"/>.
        /// </param>
        /// <param name="containerFiles">
        /// The list of matching container files. 
        /// Can be empty if none are found.
        /// <paramref name="errors"/> will also be <c>null</c> in such cases.
        /// </param>
        /// <param name="errors"> list of errors</param>
        /// <returns><c>false</c> if no containers were found or errors occured while trying to get records, <c>true</c> otherwise</returns>
        public bool TryGetNextContainers(int maxRecords, ContentLogStatus ofStatus, ContentLogStatus changeStatusTo, out ContainerFile[] containerFiles, out string[] errors)
        {
            // One lock covers the cache fill, the take and the removal, so two callers never get
            // the same container.
            lock (_SyncObjectLock)
            {
                if (ofStatus == ContentLogStatus.Packaged)
                {
                    return this.TryGetNextFilesInternal(maxRecords, changeStatusTo, out containerFiles, out errors);
                }

                // Any status other than Packaged returns false with one error and a null array,
                // and leaves the cache untouched.
                containerFiles = null;
                string error = String.Format(
                    CultureInfo.InvariantCulture,
                    "invalid argument value: ofStatus {0} is not supported, only ContentLogStatus.Packaged is supported",
                    ofStatus
                    );
                errors = new[] { error };
                return false;
            }
        }

        /// <summary>
        /// Changing the status of containers by guids is not supported.
        /// </summary>
        /// <param name="guids">The guids of the containers.</param>
        /// <param name="status">The new status to apply to the containers.</param>
        /// <exception cref="NotSupportedException">Always.</exception>
        public void ChangeStatus(Guid[] guids, ContentLogStatus status)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reset the container file cache - useful
        /// when the service needs to reassess all container files on disk.
        /// 
        /// </summary>
        public void Reset()
        {
            this.OnReset();
        }

        #endregion ILogServerFileSystemRepositoryService

        /// <summary>
        /// The first fill runs under the same lock as TryGetNextContainers, so no batch is handed
        /// out from a half-built cache.
        /// </summary>
        private void StartServiceInternal()
        {
            lock (_SyncObjectLock)
            {
                try
                {
                    this.FillUpContainerCacheAction();
                }
                catch (Exception e)
                {
                    string message = String.Format(
                        CultureInfo.InvariantCulture,
                        Resources.ZipContainerGetFilesError,
                        e.GetType().Name,
                        e.Message,
                        e.StackTrace
                        );
                    // The failure is logged and rethrown, so a bad root or a disk error stops
                    // startup.
                    this._EventLogWriter.Write(Resources.ApplicationName, message, EventLogEntryType.Error, EventLogArea.LogServerContentProcessor);
                    throw;
                }
            }
        }

        private void StopServiceInternal()
        {
            this._ShutDownCalled = true;
        }

        /// <summary>
        /// Adds newly found containers until the cache reaches the maximum. Containers already
        /// cached are skipped, so repeated calls only top it up.
        /// </summary>
        private void FillUpContainerCache()
        {
            ContainerFile[] containerFiles = this.GetContainerRecordsFunc(
                this._RootContainerDirectory,
                this._ContainerFileSearchPattern,
                SearchOption.AllDirectories,
                this._MaxContainersHeldInCache
                );
            if (containerFiles != null && containerFiles.Length > 0)
            {
                // The timestamp resets only when the scan finds something. An hour of empty scans
                // then raises one information event, and then one more per hour.
                this._LastContainerFoundDateTime = DateTime.UtcNow;

                foreach (ContainerFile containerFile in containerFiles)
                {
                    if (this._ShutDownCalled)
                    {
                        return;
                    }
                    // The scan already drops cached IDs; this check also guards delegates that
                    // return duplicates.
                    if (!this._ContainerFileCache.ContainsKey(containerFile.ContainerId))
                    {
                        this._ContainerFileCache.Add(containerFile.ContainerId, containerFile);

                        // allows caller to call multiple sets of fill ups
                        if (this._ContainerFileCache.Count >= this._MaxContainersHeldInCache)
                        {
                            return;
                        }
                    }
                }
            }
            else
            {
                // events only once an hour so we don't overfill EventLog
                if (this._LastContainerFoundDateTime <= DateTime.UtcNow.AddHours(-1))
                {
                    // Setting the timestamp here limits the "no containers" event to one per hour
                    // rather than one per empty scan.
                    this._LastContainerFoundDateTime = DateTime.UtcNow;
                    this._EventLogWriter.Write(Resources.ApplicationName, Resources.ZipContainerRepositoryNoContainersLastHour, EventLogEntryType.Information, EventLogArea.LogServerContainerRepository);
                }
            }
        }

        /// <summary>
        /// Returns null for names that are not content log containers, and the scan skips null.
        /// file.Name[0] assumes a non-empty name, which any name matching the search pattern has.
        /// </summary>
        private ContainerFile ContainerFileFactory(FileInfo file)
        {
            // parses the file name into the member parts describing the log file
            ContainerFile containerFile = null;
            if (file == null)
            {
                containerFile = null;
                return containerFile;
            }
            // quick test to see if it really is a content log file - and not a temp ful or a status or something else.
            char c = file.Name[0];
            // Names starting with '~', '{', '}' or "status" are rejected before parsing.
            if (c == '~' || c == '{' || c == '}'
                || file.Name.StartsWith("status", StringComparison.OrdinalIgnoreCase))
            {
                containerFile = null;
                return containerFile;
            }

            var filenameConverter = new ActiveDirectoryFileNameConverter();
            string forest,
                domain,
                computer,
                timestamp;
            string[] otherTags;
            if (filenameConverter.TryDeconvert(file.Name, out domain, out forest, out computer, out timestamp, out otherTags))
            {
                // The last name part parsed by the converter still holds the extension. Only the
                // part before it must be a GUID, which becomes the container ID.
                string guidString = Path.GetFileNameWithoutExtension(timestamp);
                Guid guid;
                if (Guid.TryParse(guidString, out guid))
                {
                    containerFile = new ContainerFile(
                        file.FullName,
                        file.CreationTimeUtc,
                        guid,
                        domain,
                        forest,
                        computer,
                        ContentLogStatus.Packaged // has to be status from container files
                        );
                }
            }

            return containerFile;
        }

        /// <summary>
        /// Get up to <paramref name="maximumFiles"/> probably cache size
        /// </summary>
        /// <param name="rootDirectory"></param>
        /// <param name="searchPattern"></param>
        /// <param name="searchOption"></param>
        /// <param name="maximumFiles"></param>
        /// <returns></returns>
        private ContainerFile[] GetContainerRecords(string rootDirectory,
            string searchPattern,
            SearchOption searchOption,
            int maximumFiles)
        {
            // Holds only containers new to both the cache and this scan, keyed by ID, so a
            // duplicate file counts once.
            var foundFiles = new Dictionary<Guid, ContainerFile>();

            var rootDir = new DirectoryInfo(rootDirectory);

            // Counting starts from the current cache size, so the limit applies to cache plus new
            // items, not to new items alone.
            var cacheCountBeforeSearch = this._ContainerFileCache.Count();
            var cacheCountAfterSearch = cacheCountBeforeSearch;

            foreach (FileInfo file in rootDir.EnumerateFiles(searchPattern, searchOption))
            {
                if (this._ShutDownCalled)
                {
                    break;
                }

                ContainerFile containerFile = this.ContainerFileFactoryFunc(file);
                if (containerFile != null)
                {
                    var containerId = containerFile.ContainerId;
                    // add to cache if the guid is not present locally either in the cache or the list of found files 
                    if (!this._ContainerFileCache.ContainsKey(containerId) &&
                        !foundFiles.ContainsKey(containerId))
                    {
                        foundFiles.Add(containerId, containerFile);
                        cacheCountAfterSearch++;
                    }
                }

                // Stops after the count passes the maximum, so it can end one above it, e.g. 4999
                // cached plus 2 new gives 5001. FillUpContainerCache stops adding at the limit.
                if (cacheCountAfterSearch > maximumFiles)
                {
                    break;
                }
            }
            if (!this._ShutDownCalled && foundFiles.Count > 0)
            {
                // When the total passes 500, the new items are sorted by creation time, oldest
                // first. At or below 500 they keep the dictionary's order.
                if (cacheCountAfterSearch > 500)
                {
                    var orderByCurrentItems = foundFiles.Select(kvp => kvp.Value).OrderBy(cf => cf.CreationDateTime).ToArray();
                    return orderByCurrentItems ;
                }

                var existingCurrentItems = foundFiles.Values.ToArray();
                return existingCurrentItems;
            }
            // On shutdown or when nothing new was found, an empty array is returned rather than
            // null, and any partial results are dropped.
            return new ContainerFile[0];
        }

        private bool TryGetNextFilesInternal(int maxRecords, ContentLogStatus changeStatusTo, out ContainerFile[] containerFiles, out string[] errors)
        {
            bool success;
            try
            {
                success = false;
                // Refills only when the cache holds fewer than asked for. A full cache is served
                // without touching the disk.
                if (_ContainerFileCache.Count < maxRecords)
                {
                    FillUpContainerCacheAction();
                }

                ContainerFile[] result = null;
                // Take is materialized with ToArray before removal, because removing keys while
                // enumerating the dictionary would throw.
                var currentCache = _ContainerFileCache.Take(maxRecords).ToArray();
                result = currentCache.Select(k => k.Value).ToArray();

                foreach (var kvp in currentCache)
                {
                    _ContainerFileCache.Remove(kvp.Key);
                    // The status is set on objects already in the returned array, so callers see
                    // the new status.
                    kvp.Value.Status = changeStatusTo;
                }

                containerFiles = result;
                // An empty batch gives false with errors null, which the caller cannot tell apart
                // from other failures by errors alone.
                success = result.Count() != 0;

                errors = null;
                return success;
            }
            catch (Exception exception)
            {
                var errorMsg = string.Format(
                    CultureInfo.InvariantCulture,
                    Resources.ZipContainerGetFilesError,
                    exception.GetType().Name,
                    exception.Message,
                    exception.StackTrace
                    );
                this._EventLogWriter.Write(Resources.ApplicationName, errorMsg, EventLogEntryType.Warning, EventLogArea.LogServerContentProcessor);

                // Logged as a warning and rethrown, so callers get the exception and not a false
                // result.
                throw;
            }
        }

        /// <summary>
        /// Called - resets the cache.
        /// </summary>
        private void OnReset()
        {
            lock (_SyncObjectLock)
            {

                // The cache size is sent before Clear so the message reports how many entries were
                // dropped.
                if (LogServerPerformanceCounter.MonitorIsConnected())
                {
                    var resetMsg = String.Format(CultureInfo.InvariantCulture, Resources.ZipContainerRepositoryServiceResetting, this._ContainerFileCache.Count);
                    LogServerPerformanceCounter.SendMessageToMonitor(0, resetMsg);
                }
                if (this._ContainerFileCache != null)
                    this._ContainerFileCache.Clear();
            }
        }

        private void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
