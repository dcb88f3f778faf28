using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Permissions;
using System.ServiceProcess;
using Daltemex.Backbone;
using Daltemex.Backbone.Common;
using Daltemex.Backbone.Permissions;
using Daltemex.Backbone.Permissioning;
using Daltemex.BackboneShared;
using Daltemex.EnterpriseSetupLibrary;
using Daltemex.EnterpriseSetupLibrary.Properties;
using Microsoft.Win32;

namespace Daltemex.EnterpriseSetupLibrary
{
    /// <summary>
    /// Provides support for relocating on-disk storage (ie, cache files) from one
    /// path to another.
    /// 
    /// Use this Class to move contents of CacheLocation to new location. When relocating cache location files CacheMover moves
    /// all files from a folder to new destination even if some of those files might reference other cache items. Additionally
    /// based on specific configurations of database source there may be few different ways of relocating contents.
    /// 
    /// Presently there are two main configurations for database connections: SQL Server vs embedded database (SqlCE) and few
    /// more sub-configurations of how to establish the connection (see below).
    /// </summary>
    public class CacheMover
    {
        /// <summary>
        /// Data Source Configuration cases.
        ///  0 - SQL Server Authentication ("Server: {0}\tDatabase: {1}\tUser: {2}")
        ///  1 - Windows Authentication ("Server: {0}\tDatabase: {1}\tUser: {2}\\{3}")
        ///  2 - Windows Authentication - Impersonation ("Server: {0}\tDatabase: {1}\tUser: {2} {3}")
        ///  3 - SQL Ce ("Server: {0}\tDatabase: {1}")
        /// </summary>
        /// <remarks>Formatters from zero to 3 used for constants SqlSvrConnectionFormat and Description</remarks>
        private const string SqlSvrConnectionFormat = "Server: {0}\tDatabase: {1}\t{2} UserName: {3}";

        /// <summary>
        /// Parsing error message that can repeat few times.
        /// </summary>
        private const string UnableToParseSettingValue = "Cound not parse configuration setting {0}. Unable to convert value: {1}";

        /// <summary>
        /// String representining SQL Server authentication type for database connection.
        /// </summary>
        private const string SQLServerAuthtentication = "SQL Server authentication";

        /// <summary>
        /// String representining Windows authentication type for database connection.
        /// </summary>
        private const string WindowsAuthtentication = "Windows authentication";

        /// <summary>
        /// String representining Windows authentication type for database connection with impersonating.
        /// </summary>
        private const string WindowsAuthtenticationImpersonation = "Windows authentication-impersonation";

        /// <summary>
        /// This is the same suffix GetDataServerDbDirectory appends on the tools path. It is not
        /// referenced in the code shown.
        /// </summary>
        private const string DataServerFolderSufix = @"\Data Server\DataServer\";

		/// <summary>
		///     Reference to Daltemex Backbone.
		/// </summary>
		private TelvidorBackboneCommon _BackboneCommon;

		/// <summary>
		/// Embedded database connection.
		/// </summary>
		private TelvidorDataSQLite _DataSQLite;

        /// <summary>
        /// Reference to the old cache location.
        /// </summary>
        private string _OldCacheLocationPath;

        /// <summary>
        /// Reference to the new cache location.
        /// </summary>
        private string _NewCacheLocationPath;

        /// <summary>
        /// List of files that might be or not be referenced by Data Items. During work execution
        /// will be updated. If work was not estimated the list will be empty.
        /// </summary>
        private List<FileInfo> _FilesToBeMoved = new List<FileInfo>();

        /// <summary>
        /// Private Service manager reference initialized by default constructor and used to get services,
        /// start and stop them. 
        /// </summary>
        private TelvidorServices _Services = new TelvidorServices();

        /// <summary>
        /// Hidden private default constructor.
        /// </summary>
        private CacheMover()
        {
        }

#region New methods

        /// <summary>
        /// Creates instance of class CacheMover to help accomplish relocating "on-disk" cache items (such as preview files)
        /// from one directory (location) to other.
        /// </summary>
        public CacheMover(string oldCacheLocationPath, string newCacheLocationPath)
        {
            // The backbone helper gets this library's own folder, and the same instance is later
            // passed to every database connection.
            this._BackboneCommon = new TelvidorBackboneCommon();
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            var executingAssemblyLocation = TelvidorBackboneCommon.GetPersonalFolder(executingAssembly);
            this._BackboneCommon.ExecutingAssemblyLocation = executingAssemblyLocation;

            // Load application's configuration file
            DatabaseSettings.Load();

            // initialize protected member variables
            _OldCacheLocationPath = oldCacheLocationPath;
            _NewCacheLocationPath = newCacheLocationPath;
            // An empty array, not null, so consumers can enumerate AllItems before
            // RetrieveDataItems runs.
            AllItems = new IDataItem[0];
            HasWork = false;
        }

        /// <summary>
        /// Indicate progress made in processing relocation of "on-disk" cache items. Applications may use
        /// these events to update progress meter (0..100%) or just show some numeric or index information.
        /// </summary>
        public event EventHandler<CacheMoveOperationProgressArgs> ProgressChanged
        {
            // Explicit accessors forward to the private event so that only this class raises it,
            // through OnProgressChanged.
            add
            {
                this._ProgressChanged += value;
            }
            remove
            {
                this._ProgressChanged -= value;
            }
        }

        /// <summary>
        /// Private event to bubble out to public event to indicate progress made in processing relocation
        /// of "on-disk" cache items.
        /// </summary>
        private event EventHandler<CacheMoveOperationProgressArgs> _ProgressChanged;

        /// <summary>
        /// DataItemMove is raised once per file actually moved or skipped by MoveCacheFile.
        /// </summary>
        public event EventHandler<CacheItemMoveEventArgs> DataItemMove
        {
            add
            {
                this._DataItemMove += value;
            }
            remove
            {
                this._DataItemMove -= value;
            }
        }

        private event EventHandler<CacheItemMoveEventArgs> _DataItemMove;

        /// <summary>
        /// This is raised when CalculateSpaceNeeded finishes, carrying the total bytes required.
        /// </summary>
        public event EventHandler<CacheMoveSpaceEventArgs> CacheMoveSpaceChanged
        {
            add
            {
                this._CacheMoveSpaceChanged += value;
            }
            remove
            {
                this._CacheMoveSpaceChanged -= value;
            }
        }

        private event EventHandler<CacheMoveSpaceEventArgs> _CacheMoveSpaceChanged;


        /// <summary>
        /// New cache location passed in via constructor CacheMover().
        /// </summary>
        public string NewCacheLocationPath
        {
            get
            {
                return _NewCacheLocationPath;
            }
        }

        /// <summary>
        /// Old cache location passed in via constructor CacheMover().
        /// </summary>
        public string OldCacheLocationPath
        {
            get
            {
                return _OldCacheLocationPath;
            }
        }


        /// <summary>
        /// Number of physical cache files to be moved. Applications may use
        /// this property to show progress in terms of N of Total files. This can be used
        /// in conjecture with ProgressChanged events.
        /// </summary>
        public int NumberOfFiles { get; set; }

        /// <summary>
        /// Retrieves collection of all core data items
        /// </summary>
        public IDataItem[] AllItems { get; private set; }

        /// <summary>
        /// Set by whichever Get* connection method last ran. It holds the SQL Ce file path or a
        /// formatted SqlSvrConnectionFormat line, and is null before a connection attempt.
        /// </summary>
        public string DatabaseDetails { get; private set; }

        /// <summary>
        /// Indicate database established properly.
        /// </summary>
        public bool DatabaseConnected { get; private set; }

        /// <summary>
        /// Database specific errors. Typically used with DatabaseConnected.
        /// </summary>
        public string DatabaseConnectErrors { get; private set; }

        /// <summary>
        /// Set of regular or expected errors. Indicates success of certain operations.
        /// </summary>
        public string Errors { get; private set; }

        /// <summary>
        /// Indicates amount of space necessary to move old cache files to new location.
        /// Property must be set after estimation of work is complete. That is after call
        /// to EstimateWork.
        /// </summary>
        public Int64 SpaceRequired { get; private set; }

        /// <summary>
        /// Indicates amount of space available on target volume. Property must be set after
        /// estimation of work is complete. That is after call to EstimateWork.
        /// </summary>
        public Int64 SpaceAvailable { get; private set; }

        /// <summary>
        /// Indicates success or failure of operation. Usually set upon call to EstimateWork.
        /// </summary>
        public bool Successful { get; private set; }

        /// <summary>
        /// Indicates if work (copy opertion) remains to be done by a call to DoWork.
        /// Typical flow: check whether cache move is required, estimate work if cache move
        /// is required, prompt user whether to move, call DoWork if user insists.
        /// </summary>
        public bool HasWork { get; private set; }

        /// <summary>
        /// Instruct CacheMover to overwrite files in destination location.
        /// </summary>
        public bool OverwriteFilesInTargetFolder { get; set; }

        public static bool IsDirectoryReadOnly(string path)
        {
            DirectoryInfo info = new DirectoryInfo(path);

            FileAttributes attributes = info.Attributes;

            // Only the ReadOnly attribute bit is tested. Write permission from ACLs is not
            // considered.
            if ((attributes & FileAttributes.ReadOnly) != 0)
            {
                return true;
            }
            
            return false;
        }

        public static bool CheckValidDirectoryExists(string path)
        {
            DirectoryInfo info = new DirectoryInfo(path);

            // Demand throws SecurityException when the current code lacks read/write permission on
            // the path. This happens before the existence check, so callers see a security failure
            // rather than false.
            FileIOPermission permission = new FileIOPermission(FileIOPermissionAccess.Read | FileIOPermissionAccess.Write, path);
            permission.Demand();
            try
            {
                // Reading LastAccessTime forces DirectoryInfo to load its state. Refresh then
                // re-reads it, so Exists reflects the disk now and not at construction.
                var x = info.LastAccessTime;
                info.Refresh();
            }
            catch (System.IO.DirectoryNotFoundException) { }

            // False means the folder was not found. Other IO errors from the property read
            // propagate to the caller.
            return info.Exists;
        }

        public static bool SqlCeDbExists()
        {
            string mySqlCEDatabaseDbFullPath = GetSqlCEDatabaseFullPath();
            FileInfo info = new FileInfo(mySqlCEDatabaseDbFullPath);

            // This has the same permission demand as CheckValidDirectoryExists, applied to the
            // database file path.
            FileIOPermission permission = new FileIOPermission(FileIOPermissionAccess.Read | FileIOPermissionAccess.Write, mySqlCEDatabaseDbFullPath);
            permission.Demand();
            try
            {
                // Reading CreationTime populates the FileInfo state before Exists is returned. A
                // missing file only yields false.
                var x = info.CreationTime;
            }
            catch (System.IO.FileNotFoundException) { }

            return info.Exists;
        }

        public static bool IsConfiguredforSqlCe()
        {
            // The Datasource setting chooses between SQL Server and the local embedded database.
            // Anything IsLocalEmbeddedDatabase recognises counts as SQL Ce.
            string settingValue = ParseDatabaseSetting("Datasource");
            if (BackboneShared.EnterpriseShared.IsLocalEmbeddedDatabase(settingValue)) return true;

            return false;
        }

        public bool IsConnectedToSqlCe()
        {
            // Both must hold: a live connection and SQL Ce configuration. A configured but
            // unconnected SQL Ce database returns false.
            return (DatabaseConnected && IsConfiguredforSqlCe());
        }

        /// <summary>
        /// Determines whether the old cache location exists and holds files that need to be moved.
        /// </summary>
        /// <param name="oldCacheLocation"></param>
        /// <returns></returns>
        public static bool CacheMoveIsRequired(string oldCacheLocation)
        {
            // This wraps the private check, which converts any access failure into an exception
            // carrying a resource message.
            return CacheMoveIsRequiredInternal(oldCacheLocation);
        }

        /// <summary>
        /// Begins work to check for files to be moved, space requirements.. as well as
        /// analyze core item manager to see what items to be updated.
        /// </summary>
        public void EstimateWork()
        {
            // The order of the internal steps matters: files are listed first, the database is
            // queried only if there are files, and space is computed from the filtered list.
            this.EstimateWorkInternal();
        }

        /// <summary>
        /// Indicate if database connection is possible.
        /// </summary>
        /// <returns></returns>
        public bool CanConnectToDatabase()
        {
            // Determine database type and invariant type name:
            // "Moxie Enterprise SQL Ce Datafactory"
            // "Moxie Enterprise SQL Datafactory"
            bool canConnect = false;

            // A value matching neither "Microsoft SQL Server" nor the embedded database returns
            // false.
            string settingValue = ParseDatabaseSetting("Datasource");
            if (string.Compare(settingValue, "Microsoft SQL Server", ignoreCase: true) == 0)
            {
                // SQL Server is assumed reachable without any connection attempt. Real failures
                // surface later from EstimateWork.
                return true;
            }
            else if (BackboneShared.EnterpriseShared.IsLocalEmbeddedDatabase(settingValue))
            {
                // local embedded database can be connected only when services are not running
                return !IsDataServerRunning();
            }

            return canConnect;
        }

        public bool IsDataServerRunning()
        {
            return CacheMoveHelper.IsDataServerServiceRunning();
        }

        /// <summary>
        /// Compares space requirements derived from details retrieved from service to space that is available on a drive
        /// currently. 
        /// </summary>
        /// <returns>True if enough space is available for the operation; otherwise false.</returns>
        public bool CheckSpaceRequirements()
        {
            // Ten extra bytes are kept as a margin. For example, with 1,000 bytes required, at
            // least 1,010 must be free. SpaceAvailable of 0, the failure value from
            // GetAvailableSpaceOnDrive, therefore makes any move with files fail this check.
            if (this.SpaceRequired + 10L > this.SpaceAvailable)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Retrieves items from database for further analysis. Items having type "5" are cache items and match "Cache|*" value.
        /// </summary>
        public void RetrieveDataItems()
        {
            // This needs a prior connection from EstimateWork. Without one it throws
            // InvalidOperationException.
            this.RetrieveDataItemsInternal();
        }
        
        public void DoWork()
        {
            // This moves only the files EstimateWork kept. Without a prior estimate the list is
            // empty, and the target folder is still cleaned out.
            this.DoWorkInternal();
        }

        public void Dispose()
        {
            // Only the embedded or SQL connection object is released; the service helper holds
            // nothing to dispose.
            if (_DataSQLite != null)
            {
                _DataSQLite.Dispose();
            }
        }
#endregion

        #region Private Methods

        /// <summary>
        /// Compute the intersection between two lists containing FileInfo.
        /// </summary>
        /// <param name="sourceFiles">List of source files to be an interesected with list of target files</param>
        /// <param name="targetFiles">List of target files to retrieve intersection from a source list</param>
        /// <returns>List of target files whose names match a source file name.</returns>
        private List<FileInfo> ComputeFileListIntersection(List<FileInfo> sourceFiles, List<FileInfo> targetFiles)
        {
            List<FileInfo> listIntersection = new List<FileInfo>();

            // An empty result is returned for any null or empty input, never null.
            if (sourceFiles == null || targetFiles == null || sourceFiles.Count() == 0 || targetFiles.Count() == 0)
            {
                return listIntersection;
            }

            foreach (FileInfo fiSource in sourceFiles)
            {
                foreach (FileInfo fiTarget in targetFiles)
                {
                    // Names are compared case-insensitively, matching Windows file name rules. A
                    // target file is added once per matching source, so duplicate source names
                    // produce duplicate entries.
                    if (string.Compare(fiSource.Name, fiTarget.Name, ignoreCase: true) == 0)
                    {
                        listIntersection.Add(fiTarget);
                    }
                }
            }

            return listIntersection;
        }

        /// <summary>
        /// Gets the FileInfo at the provided location (<paramref name="path"/>).
        /// </summary>
        /// <remarks>
        /// It does not search sub folders.
        /// </remarks>
        /// <param name="path">Path to the folder containing files.</param>
        /// <returns>List of <see cref="FileInfo"/> of files located at given path or null if DirectoryInfo object created does not exist.</returns>
        private List<FileInfo> GetFilesAtLocation(string path)
        {
            try
            {
                var dirInfo = new DirectoryInfo(path);
                // A missing folder returns null, not an empty list. CleanOutTargetFolder checks
                // existence first so it never iterates null.
                if (dirInfo.Exists)
                {
                    var fileList = dirInfo.GetFiles().ToList();
                    return fileList;
                }
                else return null;
            }
            catch (Exception ex)
            {
                // Rethrowing with throw ex resets the stack trace to this frame.
                throw ex;
            }

        }

        private void DoWorkInternal()
        {
            try
            {
                // validate new cache location directory exist
                if (!Directory.Exists(this.NewCacheLocationPath))
                {
                    // A freshly created folder is empty, so no cleanup is needed in this branch.
                    Directory.CreateDirectory(this.NewCacheLocationPath);
                }
                else
                {
                    // Remove any files at the new cache location to prevent backup files from being created
                    // or Move File exceptions from being thrown
                    CleanOutTargetFolder(this.NewCacheLocationPath);

                    // CleanOutTargetFolder does not clean out the Working folder, so clean it out too.
                    string workingPath = string.Format("{0}{1}{2}", this.NewCacheLocationPath, Path.DirectorySeparatorChar, "Working");
                    // Only the top level of each folder is cleared. Subfolders other than Working
                    // and their contents remain.
                    if (Directory.Exists(workingPath))
                    {
                        CleanOutTargetFolder(workingPath);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors keeps the message for the UI, and the exception still propagates to the
                // caller.
                this.Errors = ex.Message;
                throw ex;
            }

            try
            {
                // Files are moved one at a time. The first failure stops the loop, leaving files
                // already moved in the new folder and the rest in the old one, with Successful
                // still false.
                foreach (FileInfo fi in this._FilesToBeMoved)
                {
                    this.MoveCacheFile(fi, this._NewCacheLocationPath);
                }

                // HasWork is cleared only after every file moved, so a failed run can be retried
                // with DoWork.
                this.Successful = true;
                this.HasWork = false;
            }
            catch (Exception ex)
            {
                this.Errors = ex.Message;
                throw ex;
            }
        }

        private void CleanOutTargetFolder(string path)
        {
            if (Directory.Exists(path))
            {
                List<FileInfo> filesFound = this.GetFilesAtLocation(path);

                foreach (FileInfo fi in filesFound)
                {
                    try
                    {
                        // Delete failures, such as locked or read-only files, are ignored. A
                        // leftover file then takes the keep-existing path in MoveCacheFile unless
                        // overwriting is enabled.
                        File.Delete(fi.FullName);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void RetrieveDataItemsInternal()
        {
            // Progress is reported before the query, which can take a while on large databases.
            this.OnProgressChanged(CacheMoveOperationProgress.RetrievingRecords);

            try
            {
                if (this._DataSQLite != null)
                {
                    IDataItem[] cacheItems = _DataSQLite.GetAllDataItemValues(new RequesterArgs(true)).Where(s => s.DataType == 5).ToArray();
                    this.AllItems = cacheItems;
                }
                else
                {
                    // This is reached when no connection was made, including when GetSQLCe35
                    // returned null because the database file is missing.
                    throw new InvalidOperationException("Not connected to database");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void EstimateWorkInternal()
        {
            // Limitation on Pocket PC where Local Embedded db is not present
            if (IsConfiguredforSqlCe())
            {
                // When SQL Ce is configured but its database file is absent, no items can
                // reference files. The estimate then reports no work and success, without listing
                // the old folder.
                if (!SqlCeDbExists())
                {
                    this.HasWork = false;
                    this.Successful = true;
                    this.SpaceAvailable = this.GetAvailableSpaceOnDrive(this._NewCacheLocationPath);
                    this.OnProgressChanged(CacheMoveOperationProgress.EstimateWorkCompleted);
                    return;
                }
            }

            // DirectoryInfo.GetFiles throws if the old folder is missing. CacheMoveIsRequired is
            // expected to have confirmed it exists.
            FileInfo[] files = this.GetFilesFromOldLocation(this._OldCacheLocationPath);
            // This is a copy of the array, so entries can be removed below while iterating the
            // original files array.
            this._FilesToBeMoved = new List<FileInfo>(files);

            // Prepare values and event args that will be used to set up and update space requirements while verifying
            // whether files belong to Items
            CacheMoveSpaceEventArgs cacheMoveSpaceArgs = new CacheMoveSpaceEventArgs(0, 0, string.Empty);

            // Check if this._FilesToBeMoved.Count > 0 before making a call to resources -- database or registry
            if (this._FilesToBeMoved.Count > 0)
            {
                // An existing connection is reused across repeated estimates. A failed attempt
                // leaves DatabaseConnected false and RetrieveDataItemsInternal throws.
                if (!this.DatabaseConnected)
                {
                    // try to connect, update boolean info and connection error message
                    this.EstablishConnectionToDatabase();
                }
                
                this.RetrieveDataItemsInternal();

                this.OnProgressChanged(CacheMoveOperationProgress.CheckingFilesToBeMoved);
                foreach (FileInfo fi in files)
                {
                    // A file without a matching "Cache|" record is dropped and stays in the old
                    // folder. With no records at all, every file is dropped.
                    if (IsFileReferencedInDatabase(fi, this.AllItems) == false)
                    {
                        this._FilesToBeMoved.Remove(fi);
                    }
                }
            }

            this.SpaceAvailable = this.GetAvailableSpaceOnDrive(this._NewCacheLocationPath);
            // Space is summed over the filtered list, so unreferenced files do not count toward
            // the requirement.
            this.SpaceRequired = this.CalculateSpaceNeeded(this._FilesToBeMoved, cacheMoveSpaceArgs);
            this.NumberOfFiles = this._FilesToBeMoved.Count;

            // Set up class properties to indicate that files to be move as well as space requirements were computed
            this.HasWork = this.NumberOfFiles > 0;
            // Successful is true only when there is nothing left to move. With files pending it
            // stays false until DoWork completes.
            this.Successful = !this.HasWork;
            this.OnProgressChanged(CacheMoveOperationProgress.EstimateWorkCompleted);
        }

        /// <summary>
        /// Take underlying configuration information and try to initialize TelvidorData object.
        /// Depending on user configuration, initialization may include MS SQL Server
        /// database and authentication or Embedded/Local SqlCE.
        /// </summary>
        /// <returns></returns>
        private bool InitializeTelvidorDataSqlCe()
        {
            // Determine database type and invariant type name:
            // "Moxie Enterprise SQL Ce Datafactory"
            // "Moxie Enterprise SQL Datafactory"
            string settingValue = ParseDatabaseSetting("Datasource");

            try
            {
                // This returns null for SQL Ce when the database file is missing, and throws for
                // unsupported Datasource values.
                this._DataSQLite = this.GetTelvidorData(settingValue);
            }
            catch (Exception e)
            {
                // The failure is logged before it is rethrown, so it is recorded even if the
                // caller only shows a message.
                CacheMoveHelper.WriteToLog(e);
                throw e;
            }

            return (this._DataSQLite != null);
        }

        private void OnDataItemMove(CacheItemMoveEventArgs args)
        {
            // The null check skips raising the event when no handler is attached.
            if (this._DataItemMove != null)
            {
                this._DataItemMove(this, args);
            }
        }

        private void OnCacheMoveSpaceChanged(CacheMoveSpaceEventArgs args)
        {
            if (this._CacheMoveSpaceChanged != null)
            {
                this._CacheMoveSpaceChanged(this, args);
            }
        }

        private void OnProgressChanged(CacheMoveOperationProgress state)
        {
            CacheMoveOperationProgressArgs args =
                new CacheMoveOperationProgressArgs(state);
            this.OnProgressChanged(args);
        }

        private void OnProgressChanged(CacheMoveOperationProgressArgs args)
        {
            if (this._ProgressChanged != null)
            {
                this._ProgressChanged(this, args);
            }
        }

        /// <summary>
        /// Call InitializeTelvidorDataSqlCe method and record whether or not database connection was
        /// established.
        /// </summary>
        private void EstablishConnectionToDatabase()
        {
            // False when no data object was created. Exceptions from the attempt propagate instead
            // of setting this.
            this.DatabaseConnected = this.InitializeTelvidorDataSqlCe();
        }

        /// <summary>
        /// Take <paramref name="settingName"/> and return "settingValue" from local application configuration
        /// file:
        /// <example>
        ///     string datasource = ParseDatabaseSetting("Datasource");
        /// </example>
        /// </summary>
        /// <param name="settingName"></param>
        /// <returns>Setting value</returns>
        /// <remarks>Method relies on calls to DatabaseSettings.FindValue.</remarks>
        private static string ParseDatabaseSetting(string settingName)
        {
            // This returns the raw setting text. Callers handle empty values themselves, for
            // example DatabaseName falling back to a default.
            return DatabaseSettings.FindValue(settingName);
        }

        /// <summary>
        /// Accumulates space needed for each existing cache file. Before
        /// calling this method the validation of files as referenced items should be done . 
        /// Consumer may access value of space needed from the SpaceRequired property of the args.
        /// </summary>
        /// <param name="filesToBeMoved"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private Int64 CalculateSpaceNeeded(List<FileInfo> filesToBeMoved, CacheMoveSpaceEventArgs args)
        {
            Int64 spaceRequired = 0;
            foreach (FileInfo fi in filesToBeMoved)
            {
                // Files removed since listing are skipped, since Length would throw for a missing
                // file.
                if (fi.Exists == true)
                {
                    spaceRequired += fi.Length;
                }
            }

            // The total goes both into the event args for listeners and into the return value for
            // SpaceRequired.
            args.SpaceRequired = spaceRequired;
            this.OnCacheMoveSpaceChanged(args);
            return spaceRequired;
        }

        private Int64 GetAvailableSpaceOnDrive(string path)
        {
            Int64 availableFreeSpace = 0;
            try
            {
                // The root of the target path is used so a folder that does not yet exist still
                // resolves to its drive.
                string driveRoot = Directory.GetDirectoryRoot(path);
                DriveInfo drive = new DriveInfo(driveRoot);
                availableFreeSpace = drive.AvailableFreeSpace;
            }
            catch (Exception)
            {
            }
            return availableFreeSpace;
        }

        private FileInfo[] GetFilesFromOldLocation(string oldCacheLocation)
        {
            this.OnProgressChanged(CacheMoveOperationProgress.GetFilesFromOldLocation);
            FileInfo[] fileInfo = null;
            DirectoryInfo directoryInfo = new DirectoryInfo(oldCacheLocation);
            // Only the top level is listed, so subfolders such as Working are not moved.
            fileInfo = directoryInfo.GetFiles();
            return fileInfo;
        }

        /// <summary>
        /// Checks whether file location is referenced as cache item in collection of data items.
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="dataItems"></param>
        /// <returns></returns>
        /// <remarks>Current implementation is not the most efficient as iterates through collection of data items.</remarks>
        private bool IsFileReferencedInDatabase(FileInfo fi, IDataItem[] dataItems)
        {
            // A null or empty item set means no file is referenced, so every file is excluded from
            // the move.
            if ((dataItems == null) || (dataItems.Count() == 0))
            {
                return false;
            }

            // Search for file match...
            foreach (IDataItem item in dataItems) 
            {
                // For file "a.png" the key is "Cache|a.png". The match ignores case, so the file
                // name and the stored value may differ in case.
                string idx = "Cache|" + fi.Name;
                if (string.Compare(idx, item.Value, ignoreCase: true) == 0)
                {
                    return true;
                }
            }

            return false;
        }

         /// <summary>
        ///     Selects IDataItem(s) whose value matches the full name of the file.
        /// </summary>
        /// <param name="fi">
        ///     Is checked for match with passed in DataItem collection.
        /// </param>
        /// <param name="dataItemCollection"></param>
        private IDataItem[] FindDataItemsByValue(FileInfo fi, IDataItem[] dataItemCollection)
        {
            List<IDataItem> itemsToRemove = new List<IDataItem>();
            if (fi != null)
            {
                foreach (IDataItem item in dataItemCollection)
                {
                    // This compares the full path with the item value, unlike the "Cache|" name
                    // key used by IsFileReferencedInDatabase. It is not called in the code shown.
                    if (string.Compare(fi.FullName, item.Value, ignoreCase: true) == 0)
                    {
                        itemsToRemove.Add(item);
                    }
                }
            }

            return itemsToRemove.ToArray();
        }
    
        private void MoveCacheFile(FileInfo fi, string newFileLocation)
        {
            // The destination keeps the source file name in the new folder.
            string destFileNameFullPath = Path.Combine(newFileLocation, fi.Name);

            bool isFileExists = System.IO.File.Exists(fi.FullName);
            // An existing destination is kept unless OverwriteFilesInTargetFolder is set.
            // Otherwise the source is left in place.
            bool isFileBackupExists = System.IO.File.Exists(destFileNameFullPath);

            // A source that has vanished since estimation is skipped silently, with no event.
            if (isFileExists)
            {
                if (isFileBackupExists)
                {
                    if (this.OverwriteFilesInTargetFolder)
                    {
                        // 0 - "Failure! Could not delete previously existing cache backup file: {0}{1}{2}"
                        // 1 - destinationPath
                        // 2 - Environment.NewLine
                        // 3 - ex.Message
                        try
                        {
                            // The destination must be deleted first, because File.Move throws
                            // IOException when the target exists.
                            System.IO.File.Delete(destFileNameFullPath);
                        }
                        catch (Exception ex)
                        {
                            string errorMessage = 
                                string.Format(Daltemex.EnterpriseSetupLibrary.Properties.Resources.ErrorOnDeleteFile,
                                    destFileNameFullPath, Environment.NewLine, ex.Message);

                            // The message is wrapped in a plain Exception, and DoWorkInternal
                            // copies it into Errors.
                            throw new Exception(errorMessage);
                        }

                        // 0 - "Failure! Could not move cache file: {0} to {1}{2}{3}"
                        // 1 - source path
                        // 2 - destinationPath
                        // 3 - Environment.NewLine
                        // 4 - ex.Message
                        try
                        {

                            System.IO.File.Move(fi.FullName, destFileNameFullPath);
                        }
                        catch (Exception ex)
                        {
                            string errorMessage =
                                string.Format(Daltemex.EnterpriseSetupLibrary.Properties.Resources.ErrorOnMovingFile,
                                    fi.FullName, destFileNameFullPath, Environment.NewLine, ex.Message);

                            throw new Exception(errorMessage);
                        }
                    }

                    // Nothing to do -- we'll bypass backup copy of file if target file already exists and we can't/won't overwrite it
                }
                else
                {
                    // 0 - "Failure! Could not move cache file: {0} to {1}{2}{3}"
                    // 1 - source path
                    // 2 - destinationPath
                    // 3 - Environment.NewLine
                    // 4 - ex.Message
                    try 
                    {
                        System.IO.File.Move(fi.FullName, destFileNameFullPath);
                    }
                    catch (Exception ex)
                    {
                        string errorMessage =
                            string.Format(Daltemex.EnterpriseSetupLibrary.Properties.Resources.ErrorOnMovingFile,
                                fi.FullName, destFileNameFullPath, Environment.NewLine, ex.Message);

                        throw new Exception(errorMessage);
                    }
                }

                 // The event is raised whether the file was moved or the existing destination was
                 // kept. The null first argument means no data item is attached.
                 CacheItemMoveEventArgs args = new CacheItemMoveEventArgs(null, fi.Name, false, string.Empty);
                 this.OnDataItemMove(args);
            }
        }
        
        public bool EnsureDataServerServiceIsStopped(out string exception)
		{
			var serviceNames = new List<String>();
			var serviceStatus = new List<String>();
			string dataServerServiceName = null;
			string dataServerServiceStatus = null;
			exception = string.Empty;

			// names[i] and status[i] refer to the same service, which the lookup by index below
			// relies on.
			_Services.FindAllServices(ref serviceNames, ref serviceStatus);
			if (serviceNames == null || serviceStatus == null || serviceNames.Count == 0 || serviceStatus.Count == 0)
			{
				// With no services listed, there is nothing to stop and the check reports success.
				return true;
			}

			int idx = -1;
			for (int i = 0; i < serviceNames.Count; i++)
			{
				string serviceName = serviceNames[i];
				// The first display name containing "data server" or "dataserver" in any case is
				// treated as the data server. Later matches are ignored.
				if ((serviceName.ToLower().Contains("data server")) || (serviceName.ToLower().Contains("dataserver")))
				{
					idx = i;
					break;
				}
			}

			if (idx == -1)
			{
				// When no data server service is installed, nothing holds the database, so this
				// counts as stopped.
				return true;
			}

			dataServerServiceName = serviceNames[idx];
			dataServerServiceStatus = serviceStatus[idx];

			// Any state other than Stopped, including StopPending or Paused, triggers a stop
			// request.
			if (string.Compare(dataServerServiceStatus, ServiceControllerStatus.Stopped.ToString(), ignoreCase: true) != 0)
			{
				List<string> svcs = new List<string> { dataServerServiceName };
				List<string> stoppedSvcs = new List<string>();
				List<string> failedSvcs = new List<string>();

				this._Services.StopServices(svcs, ref stoppedSvcs, ref failedSvcs);

				// The stop helper records the display name it was given, so a successful stop is
				// found by that exact name.
				if (!stoppedSvcs.Contains(dataServerServiceName))
				{
					if (failedSvcs.Count > 0)
					{
						// failedSvcs holds service names, so the "exception" text returned here is
						// the service name rather than an error message.
						exception = failedSvcs[0];
					}
					else
					{
						exception = Daltemex.EnterpriseSetupLibrary.Properties.Resources.ErrorWhileStoppingCouldNotStop;
					}

					return false;
				}
			}

			exception = string.Empty;
			return true;
		}

		private static bool CacheMoveIsRequiredInternal(string oldCacheLocation)
		{
            try
            {
                // A missing folder means nothing to move. Permission failures from the demand are
                // caught below and rethrown with a resource message.
                if (!CheckValidDirectoryExists(oldCacheLocation))
                {
                    return false;
                }

                // A server without any cache files should not need to move cache files.
                // When the directory does exist, but is inaccessible for some other reasons
                // (permissions, etc.), the move cache utility will fail and nothing will happen.

                // Get first available file if there are any.  If none, no reason to create a new cache directory.
                string filename = System.IO.Directory.EnumerateFiles(oldCacheLocation).FirstOrDefault();
                // One file is enough. EnumerateFiles stops after the first file instead of listing
                // the whole folder.
                if (string.IsNullOrEmpty(filename))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format(Daltemex.EnterpriseSetupLibrary.Properties.Resources.ErrorAccessOldCacheFolder, Environment.NewLine, ex.Message);
                Exception newEx = new Exception(errorMessage);
                throw newEx;
            }

            try
            {
                // Avoid issues with CE app manager..
                if ((CacheMover.IsConfiguredforSqlCe() == true) &&
                    (CacheMover.SqlCeDbExists() == false))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format(Daltemex.EnterpriseSetupLibrary.Properties.Resources.ErrorAccessSqlCeDb, Environment.NewLine, ex.Message);
                Exception newEx = new Exception(errorMessage);
                throw newEx;
            }

            return true;
		}

		/// <summary>
        /// Gets the folder path to the executable of data server.
        /// </summary>
        /// <returns>The path to folder of data server executable.</returns>
        /// <remarks>
        /// Data server is installed in different places depending on the release.
        /// 
        /// CE/Support: 
        /// Data server is installed in [sys drive]\tools\mdsc\DataServer and typically drive [sys drive]
        /// is C:\ 
        ///    data server exe,db, etc. files located under: C:\Tools\MDSC\DataServer\
        /// </remarks>
        public static string GetDataServerDbDirectory()
        {
            var ecommerDllAssembly = Assembly.GetEntryAssembly();
            String dbPath = TelvidorBackboneCommon.GetPersonalFolder(ecommerDllAssembly);
            
            // CE support: the path to 'Backbone.db' is under %system drive%\tools\mdsc\DataServer\
            if (dbPath.IndexOf(@"\tools\mdsc",StringComparison.OrdinalIgnoreCase) > 0)
            {
                 dbPath = dbPath.Substring(0, dbPath.ToLower().IndexOf(@"\tools\mdsc"));
                 dbPath = string.Format(@"{0}\Data Server\DataServer\", dbPath);
            }
            else 
            {
                 // This branch requires "\mdsc" in the path. Without it IndexOf returns -1 and
                 // Substring throws ArgumentOutOfRangeException.
                 dbPath = dbPath.Substring(0, dbPath.ToLower().IndexOf(@"\mdsc"));
                 dbPath = string.Format(@"{0}\DataServer\", dbPath);
            }

           return dbPath;
        }
    	
	public static string GetDataServerLogDirectory()
	{
		// This uses the executing assembly, while GetDataServerDbDirectory uses the entry
		// assembly, so the two can resolve from different folders.
		var ecommerDllAssembly = Assembly.GetExecutingAssembly();
		String logPath = TelvidorBackboneCommon.GetPersonalFolder(ecommerDllAssembly);

		// CE support: the log path is under %system drive%\tools\mdsc\DataServer\
		if (logPath.IndexOf(@"\tools\mdsc", StringComparison.OrdinalIgnoreCase) > 0)
		{
			logPath = logPath.Substring(0, logPath.ToLower().IndexOf(@"\tools\mdsc"));
			logPath = string.Format(@"{0}\Data Server\DataServer\Log\", logPath);
		}
		else
		{
			logPath = logPath.Substring(0, logPath.ToLower().IndexOf(@"\mdsc"));
			logPath = string.Format(@"{0}\DataServer\Log\", logPath);
		}

		return logPath;
	}

        public static string GetSqlCEDatabaseFullPath()
        {
            try
            {
                // CE support: the path to 'Backbone.db' is under %system drive%\tools\mdsc\DataServer\
                var dbPath = GetDataServerDbDirectory();
                // The embedded database file name is fixed at "Backbone.db" inside the data server
                // folder.
                return Path.Combine(dbPath, "Backbone.db");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        /// <summary>
        /// </summary>
        /// <param name="dataSourceLabel">
        /// "Moxie Enterprise SQL Ce Datafactory"
        /// "Moxie Enterprise SQL Datafactory"
        /// </param>
        /// <returns></returns>
        private TelvidorDataSQLite GetTelvidorData(string dataSourceLabel)
        {
            TelvidorDataSQLite telvidorData = null;

            // Check database label parameter in from Configuration Settings
            if (0 == string.Compare(dataSourceLabel, "Microsoft SQL Server", ignoreCase: true))
            {
                telvidorData = this.GetSQLServer();
            }
            else if (BackboneShared.EnterpriseShared.IsLocalEmbeddedDatabase(dataSourceLabel))
            {
                try
                {
                    string sqlCEDatabaseDirectoryPath = GetDataServerDbDirectory();
                    telvidorData = this.GetSQLCe35(sqlCEDatabaseDirectoryPath, this._BackboneCommon);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                // Unknown Datasource values fail here with the offending value, rather than
                // silently leaving no connection.
                throw new ArgumentOutOfRangeException("dataSourceLabel", dataSourceLabel, "not supported");
            }

            return telvidorData;
        }

        private TelvidorDataSQLite GetSQLCe35(string dbPath, TelvidorBackboneCommon backboneCommon)
        {
            TelvidorDataSQLite telvidorData = null;
            string dataSource = GetSqlCEDatabaseFullPath();

            bool databaseExists = File.Exists(dataSource);

            // A missing database file returns null, with no exception and no DatabaseDetails set.
            if (databaseExists)
            {
                try
                {
                    // New init to support Local Embedded database (SQL Ce)
                    DatabaseDetails = dataSource;
                    telvidorData = new TelvidorDataSQLite(
                        isWindowsAuth: false, 
                        databaseType: DatabaseTypeEnum.LocalSqlCe, 
                        winAuthUsername: string.Empty, 
                        winAuthPassword: string.Empty, 
                        serverName: string.Empty, 
                        databaseName: dbPath,
                        databaseFileName: "Backbone.db", 
                        serverPort: 0,
                        supressPopupWindows: true, 
                        impersonateDS: false, 
                        backboneCommon: backboneCommon, 
                        logLogonSuccess: true);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            return telvidorData;
        }

        private TelvidorDataSQLite GetSQLServer()
        {
            TelvidorDataSQLite retVal = null;
            try
            {
                bool useWinAuth = false;
                bool impersonateDS = false;

                string useWinAuthStringValue = ParseDatabaseSetting("UseWinAuth");
                string impersonateDSStringValue = ParseDatabaseSetting("ImpersonateDS");

                // UseWinAuth must parse as a boolean. An empty or missing value throws, with no
                // default applied.
                bool parsedBool = bool.TryParse(useWinAuthStringValue, out useWinAuth);
                if (false == parsedBool)
                {
                    string errorMessage = string.Format(UnableToParseSettingValue, "UseWinAuth", useWinAuthStringValue);
                    throw new InvalidOperationException(errorMessage);
                }

                if (useWinAuth)
                {
                    // ImpersonateDS is parsed only under Windows authentication, and stays false
                    // otherwise.
                    parsedBool = bool.TryParse(impersonateDSStringValue, out impersonateDS);
                    if (false == parsedBool)
                    {
                        string errorMessage = string.Format(UnableToParseSettingValue, "ImpersonateDS", impersonateDSStringValue);
                        throw new InvalidOperationException(errorMessage);
                    }
                }

                string winAuthUsername = ParseDatabaseSetting("WinAuthUsername");
                string winAuthPassword = ParseDatabaseSetting("WinAuthPassword");
                string serverName = ParseDatabaseSetting("ServerName");
                string serverPortString = ParseDatabaseSetting("ServerPort");
                string databaseName = ParseDatabaseSetting("DatabaseName");
                if (string.IsNullOrEmpty(databaseName))
                {
                    // An empty DatabaseName falls back to the default name.
                    databaseName = "Moxie_Database";
                }

                string sqlAuthUsername = ParseDatabaseSetting("SqlAuthUsername");
                string sqlAuthPassword = ParseDatabaseSetting("SqlAuthPassword");

                if (useWinAuth == false)
                {
                    // Connect with SQL Server authentication
                    retVal = this.GetSQLServerWithSqlAuth(sqlAuthUsername, sqlAuthPassword, serverName, int.Parse(serverPortString), databaseName); 
                }

                // The three branches are mutually exclusive: SQL auth when not using Windows auth,
                // plain Windows auth without impersonation, and impersonation otherwise.
                if (useWinAuth && impersonateDS == false)
                {
                    // Connect with WIndows Authentication
                    retVal = this.GetSQLServerWithWinAuth(winAuthUsername, winAuthPassword, serverName, int.Parse(serverPortString), databaseName);
                }

                if (useWinAuth)
                {
                    // Connect with Windows Impersonation
                    if (impersonateDS)
                    {
                        retVal = this.GetSQLServerWithImpersonation(winAuthUsername, winAuthPassword, serverName, databaseName, int.Parse(serverPortString));
                    }
                }
            }
            catch (Exception e)
            {
                retVal = null;
                throw e;
            }

            return retVal;
        }

        private TelvidorDataSQLite GetSQLServerWithSqlAuth(
            string sqlAuthUsername,
            string sqlAuthPassword, 
            string serverName, 
            int serverPort, 
            string databaseName)
        {
            TelvidorDataSQLite retVal = null;
            // DatabaseDetails shows the server, database, authentication type and user name, never
            // the password.
            this.DatabaseDetails = string.Format(SqlSvrConnectionFormat, serverName, databaseName, SQLServerAuthtentication, sqlAuthUsername);
            try
            {
                retVal = new TelvidorDataSQLite(
                    isWindowsAuth: false,
                    databaseType: DatabaseTypeEnum.SQLDatabase,
                    winAuthUsername: sqlAuthUsername,
                    winAuthPassword: sqlAuthPassword,
                    serverName: serverName,
                    databaseName: databaseName,
                    serverPort: serverPort,
                    supressPopupWindows: true,
                    impersonateDS: false,
                    backboneCommon: this._BackboneCommon,
                    logLogonSuccess: true);
            }
            catch (Exception e)
            {
                retVal = null;
                throw e;
            }

            return retVal;
        }

        private TelvidorDataSQLite GetSQLServerWithWinAuth(
            string winAuthUsername, 
            string winAuthPassword, 
            string serverName, 
            int serverPort, 
            string databaseName)
        {
            TelvidorDataSQLite retVal = null;

            // The displayed user is the current process account, since plain Windows
            // authentication connects as that account, not as the configured user.
            string authUsername =
                string.Format("{0}\\{1}", Environment.UserDomainName, Environment.UserName);

            this.DatabaseDetails = string.Format(SqlSvrConnectionFormat, serverName, databaseName, WindowsAuthtentication, authUsername);
            try
            {
                retVal = new TelvidorDataSQLite(
                    isWindowsAuth: true,
                    databaseType: DatabaseTypeEnum.SQLDatabase,
                    winAuthUsername: winAuthUsername,
                    winAuthPassword: winAuthPassword,
                    serverName: serverName,
                    databaseName: databaseName,
                    serverPort: serverPort,
                    supressPopupWindows: true,
                    impersonateDS: false,
                    backboneCommon: this._BackboneCommon,
                    logLogonSuccess: true);
            }
            catch (Exception e)
            {
                retVal = null;
                throw e;
            }

            return retVal;
        }

        /// <summary>
        /// Connect to the databae via Windows Impersonation
        /// </summary>
        /// <param name="winAuthUsername"></param>
        /// <param name="winAuthPassword"></param>
        /// <param name="serverName"></param>
        /// <param name="databaseName"></param>
        /// <param name="serverPort"></param>
        /// <returns></returns>
        private TelvidorDataSQLite GetSQLServerWithImpersonation(
            string winAuthUsername, 
            string winAuthPassword, 
            string serverName, 
            string databaseName,
            int serverPort)
        {
            TelvidorDataSQLite retVal = null;

            TelvidorLdapImpersonation impersonation = new TelvidorLdapImpersonation();
            string authUsername = string.Format("{0} {1}", Environment.UserDomainName, winAuthUsername);
            this.DatabaseDetails = string.Format(SqlSvrConnectionFormat, serverName, databaseName, WindowsAuthtenticationImpersonation, authUsername);

            try
            {
                // Impersonation wraps only construction of the data object. It is undone in
                // finally whether or not construction succeeds.
                impersonation.Impersonate(Environment.UserDomainName, winAuthUsername, winAuthPassword);
                retVal = new TelvidorDataSQLite(
                    isWindowsAuth: true,
                    databaseType: DatabaseTypeEnum.SQLDatabase,
                    winAuthUsername: winAuthUsername,
                    winAuthPassword: winAuthPassword,
                    serverName: serverName,
                    databaseName: databaseName,
                    serverPort: serverPort,
                    supressPopupWindows: true,
                    impersonateDS: false,
                    backboneCommon: this._BackboneCommon,
                    logLogonSuccess: true);
            }
            catch (Exception e)
            {
                retVal = null;
                throw e;
            }
            finally
            {
                if (impersonation != null)
                {
                    // The null check is always true here, since impersonation is assigned before
                    // the try.
                    impersonation.UndoImpersonation();
                }
            }

            return retVal;
        }
#endregion
    }
}
