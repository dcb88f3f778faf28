/*
 * Moves cached files from an old folder to a new one and rewrites the database values that point
 * at them. The constructor records both paths and loads the database settings. EstimateWork then
 * lists the top-level files of the old folder and connects to the configured SQL Server or SQL
 * Compact database. It loads every file-typed data item, keeps only files whose full path some
 * item still holds, and works out name clashes with the target folder and the bytes needed against
 * the bytes free. DoWork moves each kept file and writes the new path into every item that
 * referenced it, so it relies on the list, the items and the connection that EstimateWork leaves
 * behind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Permissions;
using System.ServiceProcess;
using System.Windows;

using Daltemex.Backbone;
using Daltemex.Backbone.Common;
using Daltemex.Backbone.Permissioning;
using Daltemex.Backbone.Permissions;
using Daltemex.BackboneShared;
using Daltemex.EnterpriseSetupLibrary;
using Daltemex.Moxie.DSConfiguration.Resources;

namespace Daltemex.Moxie.DSConfiguration.Utils
{
    /// <summary>
    /// A mover can only be built through the two-path constructor, while the static helpers can be
    /// called on their own to decide whether a move is needed before building one.
    /// </summary>
    internal class CacheMover
    {
        #region Private Constants

        /// <summary>
        /// Appended to the folder two levels above the executing assembly's personal folder to
        /// reach the database directory; it starts and ends with a separator so plain concatenation
        /// works.
        /// </summary>
        private const string DataServerFolderSufix = @"\Data Server\DataServer\";

        #endregion Private Constants

        #region Private Fields

        /// <summary>
        /// Filled by EstimateWorkInternal from the old folder, pruned to files still referenced in
        /// the database, then walked by DoWorkInternal; it is empty until an estimate runs, so
        /// calling DoWork first moves nothing.
        /// </summary>
        private List<FileInfo> _FilesToBeMoved = new List<FileInfo>();

        /// <summary>
        /// Its ExecutingAssemblyLocation is set in the constructor, and this same instance is
        /// handed to every data object constructor below.
        /// </summary>
        private TelvidorBackboneCommon _BackboneCommon;
        /// <summary>
        /// Connection object for whichever data source the settings name; it stays null until
        /// EstablishConnectionToDatabase gets a non-null result, and RetrieveDataItemsInternal and
        /// MoveCacheFile both check it before use.
        /// </summary>
        private TelvidorDataSqlCe _DataSqlCe;
        /// <summary>
        /// Used only by EnsureDataServerServiceIsStopped to list and stop Windows services.
        /// </summary>
        private TelvidorServices _Services = new TelvidorServices();
        /// <summary>
        /// Replaced with a new list by each estimate that finds files, so a caller holding the
        /// previous list will not see later results.
        /// </summary>
        private List<FileInfo> _FilesAlreadyInTargetFolder = new List<FileInfo>();

        #endregion Private Fields

        #region Private Constructors

        /// <summary>
        /// Hidden so that a mover cannot exist without both cache paths.
        /// </summary>
        private CacheMover() { }

        #endregion Private Constructors

        #region Public Constructor

        public CacheMover(string oldCacheLocationPath, string newCacheLocationPath)
        {
            // We need this so that we can access the DataServer folder within the "Dll and Exe\Moxie" folder
            _BackboneCommon = new TelvidorBackboneCommon();
            Assembly assembly = Assembly.GetExecutingAssembly();
            string executingAssemblyLocation = TelvidorBackboneCommon.GetPersonalFolder(assembly);
            _BackboneCommon.ExecutingAssemblyLocation = executingAssemblyLocation;

            //Loads values from DatabaseSettings.ini file
            Daltemex.EnterpriseSetupLibrary.DatabaseSettings.Load();

            // Both paths are stored as given and not checked here, so a missing old folder only
            // surfaces when the estimate lists it.
            _OldCacheLocationPath = oldCacheLocationPath;
            _NewCacheLocationPath = newCacheLocationPath;
            // Starts as an empty array rather than null, so lookups made before items are
            // retrieved find nothing instead of failing.
            AllItems = new IDataItem[] { };
            HasWork = false;
        }

        #endregion Public Constructor

        #region Public Events

        /// <summary>
        /// Private backing delegate behind the public add and remove accessors; the On... methods
        /// below invoke this field, not the public event.
        /// </summary>
        private event EventHandler<CacheMoveOperationProgressArgs> _ProgressChanged;
        public event EventHandler<CacheMoveOperationProgressArgs> ProgressChanged
        {
            add { _ProgressChanged += value; }
            remove { _ProgressChanged -= value; }
        }

        private event EventHandler<CacheItemMoveEventArgs> _DataItemMove;
        public event EventHandler<CacheItemMoveEventArgs> DataItemMove
        {
            add { _DataItemMove += value; }
            remove { _DataItemMove -= value; }
        }

        private event EventHandler<CacheMoveSpaceEventArgs> _CacheMoveSpaceChanged;
        public event EventHandler<CacheMoveSpaceEventArgs> CacheMoveSpaceChanged
        {
            add { _CacheMoveSpaceChanged += value; }
            remove { _CacheMoveSpaceChanged -= value; }
        }

        #endregion Public Events

        #region Public Properties

        public string NewCacheLocationPath
        {
            get { return _NewCacheLocationPath; }
        }
        private string _NewCacheLocationPath;

        public string OldCacheLocationPath
        {
            get { return _OldCacheLocationPath; }
        }
        private string _OldCacheLocationPath;

        /// <summary>
        /// Set by the estimate to the count of files still to move; it is publicly settable, so a
        /// caller can overwrite it without changing the move list.
        /// </summary>
        public int NumberOfFiles { get; set; }

        /// <summary>
        /// Holds only items whose DataType is File; DoWork matches files against these items and
        /// rewrites the Value of each one that matches.
        /// </summary>
        public IDataItem[] AllItems { get; private set; }

        /// <summary>
        /// Text describing the database file or server connection, set by the Get... connection
        /// builders before the data object is constructed, so it is filled even when construction
        /// throws.
        /// </summary>
        public string DatabaseDetails { get; private set; }

        /// <summary>
        /// True only after InitializeTelvidorDataSqlCe returns a non-null connection object;
        /// EstimateWorkInternal tries to connect only while this is false.
        /// </summary>
        public bool DatabaseConnected { get; private set; }
        public string DatabaseConnectErrors { get; private set; }

        /// <summary>
        /// Gets/sets a value which specifies if files, that are already available in the target folder, should be overwritten by 
        /// the files which will be moved.
        /// </summary>
        public bool OverwriteFilesInTargetFolder { get; set; }

        /// <summary>
        /// Message of the last exception caught by DoWorkInternal; the exception is still rethrown
        /// to the caller.
        /// </summary>
        public string Errors { get; private set; }

        /// <summary>
        /// Gets the list of files in the target folder, that already exist in the source folder. These files will be replaced
        /// if OverwriteFilesInTargetFolder flag is set to true.
        /// </summary>
        public List<FileInfo> FilesAlreadyInTargetFolder
        {
            // Returns the live list rather than a copy, and it stays empty until an estimate finds
            // files to move.
            get { return _FilesAlreadyInTargetFolder; }
        }

        /// <summary>
        /// Sum, in bytes, of the lengths of the files to move that are reported as existing.
        /// </summary>
        public long SpaceRequired { get; private set; }

        /// <summary>
        /// Free bytes for the current user on the target drive, or 0 if the drive cannot be read.
        /// CheckSpaceRequirements fails when SpaceRequired plus 10 exceeds this value: with 1000
        /// available, 990 required passes because 1000 is not greater than 1000, while 991 required
        /// fails.
        /// </summary>
        public long SpaceAvailable { get; private set; }

        /// <summary>
        /// Set true when an estimate finds nothing to do, or after DoWork has handled every listed
        /// file; an exception during DoWork leaves it unchanged.
        /// </summary>
        public bool Successful { get; private set; }

        /// <summary>
        /// True if the CacheMover has work to do, else false.
        /// Work will be to move files to a new location and
        /// update database values referencing the cached files.
        /// </summary>
        public bool HasWork { get; private set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Determines whether a specified file based folder has its read-only property set.
        /// </summary>
        /// <param name="path">Folder path</param>
        /// <returns>True if folder is readonly, false otherwise.</returns>
        public static bool IsDirectoryReadOnly(string path)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(@path);
            FileAttributes attributes = dirInfo.Attributes;
            // Only the ReadOnly bit is masked, so other attributes such as Hidden do not affect
            // the result.
            bool isReadOnly = (attributes & FileAttributes.ReadOnly) != 0;
            return isReadOnly;
        }

        /// <summary>
        /// Checks if a valid directory exists at a specified path or not.
        /// </summary>
        /// <param name="path">Directory path</param>
        /// <returns>True if directory exists, false otherwise.</returns>
        public static bool CheckValidDirectoryExists(string path)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(@path);
            // Demand checks that the calling code holds read and write access to the path and
            // throws SecurityException otherwise, before any disk probe; that exception is not
            // caught here.
            FileIOPermission filePermission = new FileIOPermission(FileIOPermissionAccess.Read | FileIOPermissionAccess.Write, path);
            filePermission.Demand();
            try
            {
                // Touching a timestamp and then calling Refresh makes Exists reflect the current
                // disk state; a DirectoryNotFoundException from the probe is swallowed, so a
                // missing directory yields false instead of an error.
                DateTime creationTime = directoryInfo.LastAccessTime;
                directoryInfo.Refresh();
            }
            catch (DirectoryNotFoundException)
            {
                // DONT THROW THE EXCEPTION HERE
            }
            return directoryInfo.Exists;
        }

        /// <summary>
        /// Checks if the SQL CE database exists.
        /// </summary>
        /// <returns>True if the SQL CE database exists, false otherwise.</returns>
        public static bool SqlCeDbExists()
        {
            // The path comes from the executing assembly's location, not from the settings file,
            // so it points at the same file that the SQL Compact connection opens.
            string dbPath = GetSqlCEDatabaseFullPath();
            FileInfo fileInfo = new FileInfo(dbPath);
            FileIOPermission filePermission = new FileIOPermission(FileIOPermissionAccess.Read | FileIOPermissionAccess.Write, dbPath);
            filePermission.Demand();
            try
            {
                // A FileNotFoundException from reading the time is swallowed, so a missing file
                // only yields false from Exists.
                DateTime creationTime = fileInfo.CreationTime;
            }
            catch (FileNotFoundException)
            {
                // DONT THROW THE EXCEPTION HERE
            }
            return (fileInfo.Exists);
        }

        /// <summary>
        /// Checks whether DataServer is configured for SQL CE or not.
        /// </summary>
        /// <returns>True if DataServer is configured for SQL CE, false otherwise.</returns>
        public static bool IsConfiguredforSqlCe()
        {
            // Compared case-insensitively with the exact SQL Compact label; any other value, or a
            // missing Datasource setting, gives false.
            string value = ParseDatabaseSetting("Datasource");
            if (string.Compare(value, "Microsoft SQL Compact Edition 3.5", StringComparison.OrdinalIgnoreCase) == 0)
                return true;
            else
                return false;
        }

        public bool IsConnectedToSqlCe()
        {
            // Needs both a successful connection and the Compact setting, so a connection to SQL
            // Server gives false.
            return (DatabaseConnected && IsConfiguredforSqlCe());
        }

        /// <summary>
        /// Checks if a file move, from an old location is required or not.
        /// </summary>
        /// <param name="oldCacheLocation">Old file location path</param>
        /// <returns>True if file move is required, false otherwise.</returns>
        public static bool CacheMoveIsRequired(string oldCacheLocation)
        {
            // Static so that callers can decide whether to offer a move without building a mover;
            // failures come back as exceptions with localized messages rather than as false.
            return CacheMoveIsRequiredInternal(oldCacheLocation);
        }

        /// <summary>
        /// Estimates the work involved for moving files to a new location.
        /// </summary>
        public void EstimateWork()
        {
            // Must run before DoWork, because it fills the move list, connects to the database and
            // loads AllItems.
            EstimateWorkInternal();
        }

        /// <summary>
        /// Determines whether DataServer can connect to a database or not.
        /// </summary>
        /// <returns>True if connection is established successfully, false otherwise.</returns>
        /// <remarks>Cannot connect to a SQL CE database, when the DataServer is running.</remarks>
        public bool CanConnectToDatabase()
        {         
            // Stays false for any label other than the two supported ones, including a missing
            // Datasource setting.
            bool canConnect = false;
            string label = ParseDatabaseSetting("Datasource");
            // We can connect to a database simultaneously if it's configured for Sql server, else we must
            // ensure that the DataServer service is not running if it's configured for SQL CE.
            if (string.Compare(label, "Microsoft SQL Server", StringComparison.OrdinalIgnoreCase) == 0)
                return true;

            // For example, with the Compact label and the service running this returns false,
            // while with the SQL Server label the method has already returned true whatever the
            // service state.
            if (string.Compare(label, "Microsoft SQL Compact Edition 3.5", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return !CacheMoveHelper.IsDataServerServiceRunning();
            }
            return canConnect;
        }

        public bool IsDataServerRunning()
        {
            // Only reports the service state; EnsureDataServerServiceIsStopped is what actually
            // stops the service.
            return CacheMoveHelper.IsDataServerServiceRunning();
        }

        /// <summary>
        /// Method determines whether enough space is available or not.
        /// </summary>
        /// <returns>True if enough space is available to move files, false otherwise.</returns>
        public bool CheckSpaceRequirements()
        {
            // Check disk space I require for this and UI should then stop if not
            if (this.SpaceRequired + 10 > this.SpaceAvailable)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Retrieves a list of data items referencing the cached files.
        /// </summary>
        public void RetrieveDataItems()
        {
            // Needs a connection made earlier, usually by EstimateWork; without one it throws
            // InvalidOperationException.
            RetrieveDataItemsInternal();
        }

        /// <summary>
        /// Method moves files to a new location.
        /// </summary>
        public void DoWork()
        {
            // Moves only the files chosen by the latest EstimateWork, using the data items and the
            // connection it left behind.
            DoWorkInternal();
        }

        public void Dispose()
        {
            // Does nothing if no connection object was ever created.
            if (_DataSqlCe != null)
                _DataSqlCe.Dispose();
        }

        /// <summary>
        /// Computes intersection of 2 lists.
        /// </summary>
        /// <param name="sourceFiles">First list</param>
        /// <param name="targetFiles">Second list</param>
        private List<FileInfo> ComputeFileListIntersection(List<FileInfo> sourceFiles, List<FileInfo> targetFiles)
        {
            // Returns the target-folder entries rather than the source ones, so callers see the
            // files that would be overwritten.
            List<FileInfo> commonFiles = new List<FileInfo>();
            // A null target list, which GetFilesFromNewLocationInternal returns when the folder is
            // missing, gives an empty result.
            if (sourceFiles == null || targetFiles == null || sourceFiles.Count() == 0 || targetFiles.Count() == 0)
                return commonFiles;

            foreach (FileInfo sourceFileInfo in sourceFiles)
            {
                foreach (FileInfo targetFileInfo in targetFiles)
                {
                    // Matches by file name only, ignoring case and folder: source C:\Old\A.DAT and
                    // target D:\New\a.dat count as common, and the target entry is added once for
                    // each source with a matching name.
                    if (string.Compare(sourceFileInfo.Name, targetFileInfo.Name, StringComparison.OrdinalIgnoreCase) == 0)
                        commonFiles.Add(targetFileInfo);
                }
            }
            return commonFiles;
        }

        private List<FileInfo> GetFilesFromNewLocationInternal()
        {
            try
            {
                // Lists only the top-level files of the target folder.
                DirectoryInfo directoryInfo = new DirectoryInfo(NewCacheLocationPath);
                if (directoryInfo.Exists)
                {
                    List<FileInfo> lstFiles = directoryInfo.GetFiles().ToList();
                    return lstFiles;
                }
                // Null means the folder does not exist yet; the caller passes it straight to the
                // intersection, which treats it as empty.
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void DoWorkInternal()
        {
            try
            {
                // DoWork creates the target folder itself, so a target that did not exist during
                // the estimate needs no separate step.
                if (!Directory.Exists(NewCacheLocationPath))
                    Directory.CreateDirectory(NewCacheLocationPath);
            }
            catch (Exception ex)
            {
                Errors = ex.Message;
                throw;
            }
            try
            {
                int count = _FilesToBeMoved.Count;
                // Each file is moved and its items updated before the next file starts; the first
                // failure stops the loop, leaving earlier files moved and their database values
                // already changed.
                foreach (FileInfo fi in _FilesToBeMoved)
                {
                    // Move cache file and update database
                    MoveCacheFile(fi, AllItems, _NewCacheLocationPath);
                }
                // Reached only after every listed file was handled without an exception.
                this.Successful = true;
                this.HasWork = false;
            }
            catch (Exception ex)
            {
                Errors = ex.Message;
                throw;
            }
        }
        
        private void RetrieveDataItemsInternal()
        {
            // Raised before the query, so subscribers see the stage even if the query fails.
            OnProgressChanged(CacheMoveOperationProgress.RetrievingRecords);
            try
            {
                // Throws when no connection exists; the catch below traces the error and rethrows
                // it.
                if (_DataSqlCe != null)
                {
                    // Only File-typed items are kept, so no other item ever becomes a candidate
                    // for path rewriting.
                    IDataItem[] files = _DataSqlCe.GetAllDataItemValues(new RequesterArgs(true))
                        .Where(s => s.DataType == DataType.File)
                        .ToArray();
                    this.AllItems = files;
                }
                else
                    throw new InvalidOperationException("Not connected to database");
            }
            catch (Exception e)
            {
                Trace.TraceError("RetrieveDataItemsInternal {0}", e);
                throw;
            }
        }

        private void EstimateWorkInternal()
        {
            // With SQL Compact configured but no database file, nothing can reference the cache,
            // so the estimate ends early: no files are listed, only free space is refreshed, and
            // SpaceRequired and NumberOfFiles keep their earlier values.
            if (IsConfiguredforSqlCe() == true)
            {
                bool isThere = SqlCeDbExists();
                if (isThere == false)
                {
                    HasWork = false;
                    Successful = true;                   
                    SpaceAvailable = GetAvailableSpaceOnDrive(_NewCacheLocationPath);

                    OnProgressChanged(CacheMoveOperationProgress.EstimateWorkCompleted);
                    return;
                }
            }

            // Get list of files in old cache location
            FileInfo[] fileInfoList = GetFilesFromOldLocation(_OldCacheLocationPath);
            // The list is a copy of the array, so the loop below can remove entries from the list
            // while it iterates the array.
            _FilesToBeMoved = new List<FileInfo>(fileInfoList);
            // Zero-filled arguments whose SpaceRequired is set by CalculateSpaceNeeded before the
            // space event is raised.
            CacheMoveSpaceEventArgs args = new CacheMoveSpaceEventArgs(0, 0, string.Empty);
            if (_FilesToBeMoved.Count > 0)
            {
                // Connects only once; later estimates reuse the existing connection.
                if (this.DatabaseConnected == false)
                {
                    EstablishConnectionToDatabase();
                }
                // Items are reloaded on every estimate so that references reflect the current
                // database; if the connection attempt left _DataSqlCe null, this throws
                // InvalidOperationException.
                RetrieveDataItemsInternal();
                // Now check to see if files are still referenced in the database
                OnProgressChanged(CacheMoveOperationProgress.CheckingFilesToBeMoved);
                // Example: an old folder holding a.dat and b.dat, where only one item's value
                // equals the full path of a.dat, leaves just a.dat to move.
                foreach (FileInfo fi in fileInfoList)
                {
                    bool stillReferenced = IsFileReferencedInDatabase(fi, this.AllItems);
                    if (stillReferenced == false)                                            
                        _FilesToBeMoved.Remove(fi);
                }

                // Now check to see if any files from file list we are going to move are already in new cache location
                List<FileInfo> files = GetFilesFromNewLocationInternal();
                // Computed after pruning, so only files that will actually be moved can appear as
                // clashes.
                this._FilesAlreadyInTargetFolder = ComputeFileListIntersection(_FilesToBeMoved, files);
            }
            // Also runs when the old folder is empty, which leaves SpaceRequired at 0 and
            // NumberOfFiles at 0.
            SpaceAvailable = GetAvailableSpaceOnDrive(_NewCacheLocationPath);
            SpaceRequired = CalculateSpaceNeeded(_FilesToBeMoved, args);
            NumberOfFiles = _FilesToBeMoved.Count;
            // Successful is set to the opposite, so an estimate with nothing to move already
            // counts as done.
            HasWork = NumberOfFiles > 0;

            //Determine if we have successfully completed this "work"
            Successful = !HasWork;
            OnProgressChanged(CacheMoveOperationProgress.EstimateWorkCompleted);
        }

        private bool InitializeTelvidorDataSqlCe()
        {
            // The Datasource setting decides which connection builder GetTelvidorData uses.
            string label = ParseDatabaseSetting("Datasource");
            try
            {
                _DataSqlCe = GetTelvidorData(label);
            }
            catch (Exception ex)
            {
                // The exception is logged through the helper before it is rethrown, so the failure
                // is recorded even if the caller only shows its message.
                CacheMoveHelper.WriteToLog(ex);
                throw;
            }
            // Null occurs when the SQL Compact file is missing, and that case is reported as not
            // connected rather than as an exception.
            return (_DataSqlCe == null) ? false : true;
        }

        private void OnDataItemMove(CacheItemMoveEventArgs args)
        {
            // Copying the delegate to a local first means that an unsubscribe on another thread
            // between the null check and the call cannot cause a NullReferenceException; the other
            // On... methods follow the same pattern.
            EventHandler<CacheItemMoveEventArgs> temp = _DataItemMove;
            if (temp != null)
                temp(this, args);
        }

        private void OnCacheMoveSpaceChanged(CacheMoveSpaceEventArgs args)
        {
            EventHandler<CacheMoveSpaceEventArgs> temp = _CacheMoveSpaceChanged;
            if (temp != null)
                temp(this, args);
        }

        private void OnProgressChanged(CacheMoveOperationProgress state)
        {
            // Wraps the bare stage value so that code inside the class can raise progress with a
            // single argument.
            CacheMoveOperationProgressArgs args = new CacheMoveOperationProgressArgs(state);
            OnProgressChanged(args);
        }

        private void OnProgressChanged(CacheMoveOperationProgressArgs args)
        {
            EventHandler<CacheMoveOperationProgressArgs> temp = _ProgressChanged;
            if (temp != null)
                temp(this, args);
        }

        /// <summary>
        /// Establishes connection to database.
        /// </summary>
        private void EstablishConnectionToDatabase()
        {
            // Overwrites DatabaseConnected with the result, so a null connection object resets it
            // to false.
            this.DatabaseConnected = InitializeTelvidorDataSqlCe();
        }
        private static string ParseDatabaseSetting(string settingName)
        {
            // Reads from the settings that the constructor loaded; static callers such as
            // IsConfiguredforSqlCe use this too.
            string settingValue = DatabaseSettings.FindValue(settingName);
            return settingValue;
        }

        private long CalculateSpaceNeeded(List<FileInfo> filesToBeMoved, CacheMoveSpaceEventArgs args)
        {
            // Example: files of 300 and 700 bytes give 1000; a file reported as not existing adds
            // nothing.
            long totalLength = 0;
            foreach (FileInfo fi in filesToBeMoved)
            {
                if (fi.Exists)
                {
                    totalLength += fi.Length;
                }
            }
            // The space event carries only the required size here; the other argument values stay
            // at the zeros set by the caller.
            args.SpaceRequired = totalLength;
            OnCacheMoveSpaceChanged(args);
            return totalLength;
        }

        private long GetAvailableSpaceOnDrive(string path)
        {
            long availableFreeSpace = 0;
            try
            {
                // Free space is read for the root of the target path, so a target folder that does
                // not exist yet still gets a value as long as its root is valid.
                string rootPath = Directory.GetDirectoryRoot(path);
                DriveInfo driveInfo = new DriveInfo(rootPath);
                availableFreeSpace = driveInfo.AvailableFreeSpace;
            }
            catch (Exception e)
            {
                // Any failure is traced and gives 0, which makes the space check fail rather than
                // throw.
                Trace.TraceError("GetAvailableSpaceOnDrive {0}", e);
            }
            return availableFreeSpace;
        }

        private FileInfo[] GetFilesFromOldLocation(string oldCacheLocation)
        {
            OnProgressChanged(CacheMoveOperationProgress.GetFilesFromOldLocation);
            FileInfo[] files = null;
            DirectoryInfo directoryInfo = new DirectoryInfo(oldCacheLocation);
            // Only top-level files are listed, so subfolders are never moved; a missing old folder
            // throws DirectoryNotFoundException to the caller of EstimateWork.
            files = directoryInfo.GetFiles();
            return files;
        }

        private bool IsFileReferencedInDatabase(FileInfo fi, IDataItem[] dataItems)
        {
            // With no items loaded nothing counts as referenced, so every file is dropped from the
            // move list.
            if (dataItems == null || dataItems.Count() == 0)
                return false;
            foreach (IDataItem di in dataItems)
            {
                // The full path is compared with the stored value ignoring case, so C:\Cache\A.dat
                // matches a value of c:\cache\a.dat.
                if (string.Compare(fi.FullName, di.Value, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }
            return false;
        }

        private IDataItem[] FindDataItemsByValue(FileInfo fi, IDataItem[] dataItemCollection)
        {
            List<IDataItem> foundItems = new List<IDataItem>();
            // A null file yields an empty array, which MoveCacheFile treats as nothing to do.
            if (fi != null)
            {
                foreach (IDataItem di in dataItemCollection)
                {
                    if (string.Compare(fi.FullName, di.Value, StringComparison.OrdinalIgnoreCase) == 0)
                        foundItems.Add(di);
                }
            }
            return foundItems.ToArray();
        }

        private void MoveCacheFile(FileInfo fi, IDataItem[] dataItemCollection, string newFileLocation)
        {
            // Files with no referencing items are skipped without being moved, so only referenced
            // files leave the old folder.
            IDataItem[] dataItemsReferencingFiles = FindDataItemsByValue(fi, dataItemCollection);
            if (dataItemsReferencingFiles == null || dataItemsReferencingFiles.Count() == 0)
                return;
            // Without a connection the database cannot be updated, so the file is left in place.
            if (_DataSqlCe == null)
                return;
            // All the found items hold the same path apart from case, so the first one supplies
            // the path to move.
            IDataItem di = dataItemsReferencingFiles[0];
            string oldPath = di.Value;
            string fileName = Path.GetFileName(oldPath);
            // Example: a value of C:\Old\a.dat with a target of D:\New gives D:\New\a.dat.
            string newPath = Path.Combine(newFileLocation, fileName);
            // A file that already sits at the target path needs neither a move nor an update.
            if (string.Compare(newPath, oldPath, StringComparison.OrdinalIgnoreCase) == 0)
                return;

            // Both existence checks are taken once, before any move.
            bool isOldFileExists = File.Exists(oldPath);
            bool isNewFileExists = File.Exists(newPath);
            if (isOldFileExists == true)
            {
                // With overwriting on, the existing target is deleted first, because File.Move
                // fails when the destination exists.
                if (isNewFileExists == true && OverwriteFilesInTargetFolder == true)
                {
                    try
                    {
                        File.Delete(newPath);
                    }
                    catch (Exception ex)
                    {
                        // Errors are rethrown as plain exceptions with localized text that names
                        // the path and includes the underlying message.
                        string message = string.Format(CacheMove.ErrorOnDeleteFile, newPath, System.Environment.NewLine, ex.Message);
                        throw new Exception(message);
                    }

                    try
                    {
                        File.Move(oldPath, newPath);
                    }
                    catch (Exception ex)
                    {
                        string message = string.Format(CacheMove.ErrorOnMovingFile, oldPath, newPath, System.Environment.NewLine, ex.Message);
                        throw new Exception(message);
                    }
                }

                // Usual case: the target path is free, so the file is moved directly.
                if (isNewFileExists == false)
                {
                    try
                    {
                        File.Move(oldPath, newPath);
                    }
                    catch (Exception ex)
                    {
                        string message = string.Format(CacheMove.ErrorOnMovingFile, oldPath, newPath, System.Environment.NewLine, ex.Message);
                        throw new Exception(message);
                    }
                }

                // Update database
                foreach (IDataItem id in dataItemsReferencingFiles)
                {
                    try
                    {
                        // The item is changed in memory before the write, so a failed write leaves
                        // AllItems holding the new path while the database keeps the old one.
                        id.Value = newPath;
                        _DataSqlCe.SqlCe.DatabaseProvider.ModifyDataItemValueDatabase(id);
                        // Raised once per item after its value is stored, with a false flag and an
                        // empty message.
                        CacheItemMoveEventArgs args = new CacheItemMoveEventArgs(id, false, string.Empty);
                        OnDataItemMove(args);
                    }
                    catch (Exception ex)
                    {
                        // The first failing item stops the loop, and items handled before it stay
                        // updated.
                        string message = string.Format(CacheMove.ErrorOnUpdateDatabase, System.Environment.NewLine, ex.Message);
                        throw new Exception(message);
                    }
                }
            }
        }

        internal bool EnsureDataServerServiceIsStopped(out string exception)
        {
            // Parallel lists filled by FindAllServices; a service's name and its status share an
            // index.
            List<string> serviceNames = new List<string>();
            List<string> serviceStatuses = new List<string>();
            string serviceName = null;
            string serviceStatus = null;
            exception = string.Empty;

            // Find all the services. If the DataServer service exists, fetch its name and status.
            _Services.FindAllServices(ref serviceNames, ref serviceStatuses);
            // No service information at all is treated as nothing to stop.
            if (serviceNames == null || serviceStatuses == null || serviceNames.Count == 0 || serviceStatuses.Count == 0)
                return true;
            int index = -1;
            // Takes the first service whose lowercased name contains either spelling; any later
            // matches are ignored.
            for (int i = 0; i < serviceNames.Count; i++)
            {
                string svrName = serviceNames[i];
                // The if condition ensures we cater for names that would contain data server without a space
                // in between ('dataserver'), or with a space ('data server').
                if (svrName.ToLower().Contains("data server") || svrName.ToLower().Contains("dataserver"))
                {
                    index = i;
                    break;
                }
            }
            // No matching service counts as already stopped.
            if (index == -1)
                return true;

            serviceName = serviceNames[index];
            serviceStatus = serviceStatuses[index];

            // If the DataServer service status was not already 'Stopped' then stop it.
            if (string.Compare(serviceStatus, ServiceControllerStatus.Stopped.ToString(), StringComparison.OrdinalIgnoreCase) != 0)
            {
                List<string> sn = new List<string>() { serviceName };
                List<string> successfulStops = new List<string>();
                List<string> failedStops = new List<string>();

                // Stops only the matched service; the outcome comes back through the two lists.
                _Services.StopServices(sn, ref successfulStops, ref failedStops);

                if (successfulStops.Contains(serviceName) == false)
                {                    
                    // The first failure entry becomes the message; with none, a localized default
                    // is used.
                    if (failedStops.Count > 0)
                        exception = failedStops[0];
                    else
                        exception = CacheMove.ErrorWhileStoppingCouldNotStop;
                    return false;
                }
            }

            // Reached when the service was already stopped or was stopped successfully.
            exception = string.Empty;
            return true;
        }

        private static bool CacheMoveIsRequiredInternal(string oldCacheLocation)
        {
            // First check if old cache location is specified and valid
            try
            {
                // A missing folder gives false here, while a SecurityException from the permission
                // demand falls to the catch below and is wrapped.
                if (!CheckValidDirectoryExists(oldCacheLocation))
                {
                    return false;
                }

                // if there is nothing in the old cache location, we dont have anything to move.
                string file = Directory.EnumerateFiles(oldCacheLocation).FirstOrDefault();

                // Only the first top-level file is enumerated, so a large folder is not listed in
                // full just to learn whether it has content.
                if (string.IsNullOrEmpty(file))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any failure in the checks above is rethrown with a localized message that
                // includes the original text; the original exception is not attached.
                string errorMessage = String.Format(CacheMove.ErrorAccessOldCacheFolder, Environment.NewLine, ex.Message);
                Exception e = new Exception(errorMessage);
                throw e;
            }

            try
            {
                // With SQL Compact configured but its file missing, no item can reference the
                // cache, so no move is required.
                if (IsConfiguredforSqlCe() == true)
                {
                    bool isThere = SqlCeDbExists();
                    if (isThere == false)                    
                        return false;
                }
            }
            catch (Exception ex)
            {
                // Failures while reading settings or probing the database file get a different
                // message, so callers can tell the two stages apart.
                string errorMessage = String.Format(CacheMove.ErrorAccessSqlCeDb, Environment.NewLine, ex.Message);
                Exception e = new Exception(errorMessage);
                throw e;
            }
            return true;
        }

        private static string GetDataServerDbDirectory()
        {
            // Derived from where the running assembly lives, independent of the settings file.
            Assembly assembly = Assembly.GetExecutingAssembly();
            string installationDir = TelvidorBackboneCommon.GetPersonalFolder(assembly);
            // Example: a personal folder of C:\A\B\C becomes C:\A\B\C\..\.., which the full-path
            // call below resolves to C:\A, then with the suffix to C:\A\Data Server\DataServer\.
            installationDir += @"\..\..";
            installationDir = Path.GetFullPath(installationDir + DataServerFolderSufix);
            return installationDir;
        }

        public static string GetSqlCEDatabaseFullPath()
        {
            string path;
            try
            {
                string executionLocation = GetDataServerDbDirectory();
                // Fixed file name inside the data server directory; GetSQLCe35 passes the same
                // name to the connection.
                path = Path.Combine(executionLocation, "Backbone.sdf");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return path;

        }

        private TelvidorDataSqlCe GetTelvidorData(string dataSourceLabel)
        {
            TelvidorDataSqlCe TelvidorData = null;
            string dbPath = null;
            // we only support 2 sources.
            if (string.Compare(dataSourceLabel, "Microsoft SQL Server", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The SQL Server branch ignores dbPath, because all of its details come from the
                // settings.
                TelvidorData = GetSQLServer();
            }
            else if (string.Compare(dataSourceLabel, "Microsoft SQL Compact Edition 3.5", StringComparison.OrdinalIgnoreCase) == 0)
            {
                try
                {
                    // The directory passed is the same one GetSqlCEDatabaseFullPath uses, so the
                    // existence check and the connection refer to one file.
                    dbPath = GetDataServerDbDirectory();
                    TelvidorData = GetSQLCe35(dbPath, _BackboneCommon);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                // Labels other than the two supported ones, including a missing setting, throw
                // here; InitializeTelvidorDataSqlCe logs the exception and rethrows it.
                throw new ArgumentOutOfRangeException("dataSourceLabel", dataSourceLabel, "not supported");
            }
            return TelvidorData;
        }

        private TelvidorDataSqlCe GetSQLCe35(string dbPath, TelvidorBackboneCommon backboneCommon)
        {
            TelvidorDataSqlCe TelvidorData = null;
            string SqlCEDatbasePath = GetSqlCEDatabaseFullPath();
            // Null is returned when the database file is missing, and InitializeTelvidorDataSqlCe then
            // reports the connection as not made. DatabaseDetails is set only when the file
            // exists.
            bool isThere = File.Exists(SqlCEDatbasePath);
            if (isThere == true)
            {
                try
                {
                    DatabaseDetails = SqlCEDatbasePath;
                    // The folder and the file name are passed separately, with empty user,
                    // password and server values.
                    TelvidorData = new TelvidorDataSqlCe(false, DatabaseTypeEnum.SqlCe, "", "", "", dbPath, "Backbone.sdf", 0, true, false, backboneCommon, true);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return TelvidorData;
        }

        private TelvidorDataSqlCe GetSQLServer()
        {
            TelvidorDataSqlCe TelvidorData = null;
            try
            {
                //Get relevant info
                bool blnWinAuth = false;
                bool blnImpersonateLogin = false;
                // Both flags come from text settings; ImpersonateDS is parsed only when Windows
                // authentication is on, so its value is ignored for SQL authentication.
                string UseWinAuth = ParseDatabaseSetting("UseWinAuth");
                string ImpersonateDS = ParseDatabaseSetting("ImpersonateDS");
                // Example: a UseWinAuth value of "True" or "false" parses, while "yes" or an empty
                // value throws with a message naming the setting.
                if (!bool.TryParse(UseWinAuth, out blnWinAuth))
                {
                    string message = string.Format(CacheMove.UnableToParseSettingValue, "UseWinAuth", UseWinAuth);
                    throw new InvalidOperationException(message);
                }
                if (blnWinAuth && !bool.TryParse(ImpersonateDS, out blnImpersonateLogin))
                {
                    string message = string.Format(CacheMove.UnableToParseSettingValue, "ImpersonateDS", ImpersonateDS);
                    throw new InvalidOperationException(message);
                }

                //Parse DSLDialog InformationINI
                string WinAuthUsername = ParseDatabaseSetting("WinAuthUsername");
                string WinAuthPassword = ParseDatabaseSetting("WinAuthPassword");
                string ServerName = ParseDatabaseSetting("ServerName");
                string ServerPort = ParseDatabaseSetting("ServerPort");
                string DatabaseName = ParseDatabaseSetting("DatabaseName");
                // An empty or missing name falls back to a default database name.
                if (string.IsNullOrEmpty(DatabaseName))
                    DatabaseName = "Moxie_Database";
                string SqlAuthUsername = ParseDatabaseSetting("SqlAuthUsername");
                string SqlAuthPassword = ParseDatabaseSetting("SqlAuthPassword");

                // The three conditions do not overlap, so exactly one builder runs.
                if (!blnWinAuth) //SQL Server Auth
                {
                    // int.Parse throws if ServerPort is missing or not a whole number, and the
                    // catch below rethrows that exception.
                    TelvidorData = GetSQLServerWithSqlAuth(SqlAuthUsername, SqlAuthPassword, ServerName, int.Parse(ServerPort), DatabaseName);
                }
                if (blnWinAuth && !blnImpersonateLogin) //Windows Auth
                {
                    TelvidorData = GetSQLServerWithWinAuth(WinAuthUsername, WinAuthPassword, ServerName, int.Parse(ServerPort), DatabaseName);
                }
                if (blnWinAuth && blnImpersonateLogin) //Windows Auth + Impersonation
                {
                    TelvidorData = GetSQLServerWithImpersonation(WinAuthUsername, WinAuthPassword, ServerName, DatabaseName, int.Parse(ServerPort));
                }
            }
            catch (Exception)
            {
                TelvidorData = null;
                throw;
            }

            return TelvidorData;
        }

        private TelvidorDataSqlCe GetSQLServerWithSqlAuth(string sqlAuthUsername, string sqlAuthPassword, string serverName, int serverPort, string databaseName)
        {
            TelvidorDataSqlCe TelvidorData = null;
            //Parse INI to get database detail string
            DatabaseDetails = String.Format(CacheMove.SqlSvrConnectionFormat, serverName, databaseName,
                                            CacheMove.SQLServerAuthtentication, sqlAuthUsername);

            // DatabaseDetails was assigned before this block, so it stays set even if the
            // constructor throws.
            try
            {
                //we use the comonly available parameters and pass them on to the constructor.
                TelvidorData = new TelvidorDataSqlCe(false, DatabaseTypeEnum.SqlServer, sqlAuthUsername, sqlAuthPassword, serverName,
                                           databaseName, serverPort, true, false, _BackboneCommon, true);
            }
            catch (Exception)
            {
                TelvidorData = null;
                throw;
            }
            return TelvidorData;
        }

        private TelvidorDataSqlCe GetSQLServerWithWinAuth(string winAuthUsername, string winAuthPassword, string serverName, int serverPort, string databaseName)
        {
            TelvidorDataSqlCe TelvidorData = null;
            // The user shown in DatabaseDetails is the account running this process, not the
            // configured Windows user whose credentials go to the constructor.
            string DatabaseUsername = String.Format("{0}\\{1}", Environment.UserDomainName, Environment.UserName);
            //Parse INI to get database detail string
            DatabaseDetails = String.Format(CacheMove.SqlSvrConnectionFormat, serverName, databaseName,
                                            CacheMove.WindowsAuthtentication, DatabaseUsername);

            try
            {
                //we use the comonly available parameters and pass them on to the constructor.
                TelvidorData = new TelvidorDataSqlCe(true, DatabaseTypeEnum.SqlServer, winAuthUsername, winAuthPassword, serverName,
                                           databaseName, serverPort, true, false, _BackboneCommon, true);
            }
            catch (Exception)
            {
                TelvidorData = null;
                throw;
            }
            return TelvidorData;
        }

        private TelvidorDataSqlCe GetSQLServerWithImpersonation(string winAuthUsername, string winAuthPassword, string serverName, string databaseName, int serverPort)
        {
            TelvidorDataSqlCe TelvidorData = null;
            var IL = new TelvidorLdapImpersonation();
            // Here the shown user joins the current domain and the configured user with a space.
            string DatabaseUsername = String.Format("{0} {1}", Environment.UserDomainName, winAuthUsername);
            DatabaseDetails = String.Format(CacheMove.SqlSvrConnectionFormat, serverName, databaseName,
                                            CacheMove.WindowsAuthtenticationImpersonation, DatabaseUsername);

            try
            {
                //1. Impersonate
                IL.Impersonate(Environment.UserDomainName, winAuthUsername, winAuthPassword);

                //2. Now we use the commonly available parameters and pass them on to the constructor.
                TelvidorData = new TelvidorDataSqlCe(true, DatabaseTypeEnum.SqlServer, winAuthUsername, winAuthPassword, serverName,
                                           databaseName, serverPort, true, false, _BackboneCommon, true);
            }
            catch (Exception)
            {
                TelvidorData = null;
                throw;
            }
            finally
            {
                // Undoing in finally reverts impersonation on both the success and the failure
                // paths, so only the constructor call runs as the impersonated user.
                if (IL != null)
                {
                    IL.UndoImpersonation();
                }
            }
            return TelvidorData;
        }

        #endregion Private Methods
    }
}
