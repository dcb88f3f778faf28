/*
 * Imports local files and directories into a backbone folder over a BackboneConnection, either
 * creating new items or overwriting existing ones. ProcessImportList hands each path to
 * ImportDirectory or ImportFile. These resolve a destination pointer, then either append or update
 * at once, or register a container in _CurrentFiles and wait for the pointer's PointerResolved
 * event. Resolved files go into a queue drained by ProcessFiles, which calls UpdateFile for valid
 * pointers and AppendFile otherwise. _ItemsToProcess counts outstanding work: it starts at the
 * number of paths, grows by each directory's file count and drops once per finished or rejected
 * entry. ImportCompleted is raised with the accumulated results whenever a check finds the counter
 * at zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Daltemex.Data;
using System.ComponentModel;
using Daltemex.Presentation;
using Daltemex.DataManager.Properties;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace Daltemex.DataManager
{
    public class FileImport : INotifyPropertyChanged
    {
        /// <summary>
        /// Lifecycle of one tracked path: Resolving while its pointer is pending, Resolved once it
        /// is ready to be appended, AlreadyExists when it maps to an existing item or folder, and
        /// Complete after its item has been appended or updated.
        /// </summary>
        private enum FileImportState
        {
            Initial,
            Resolving,
            Resolved,
            AlreadyExists,
            Complete,
        }


        /// <summary>
        /// Holds one local path with its destination pointer, its target parent folder and, once
        /// built, its data item; it is stored in _CurrentFiles and carried through the resolved
        /// queue.
        /// </summary>
        private class FileImportContainer
        {
            public FileImportState State { get; set; }
            public String FilePath { get; set; }
            public BackboneDataPointer Pointer { get; set; }
            public BackboneDataFolder Parent { get; set; }    
            public BackboneDataItem DataItem { get; set; }

            public FileImportContainer()
            {
                State = FileImportState.Initial;
            }
        }

        /// <summary>
        /// Limit on concurrent ProcessFiles drains as counted by _ProcessingFiles; a resolution
        /// event that finds this many running only enqueues its file, and a running drain picks the
        /// file up because it loops until the queue is empty.
        /// </summary>
        private const int MaxSimultaneousUpload = 3;

        #region member variables
        private List<string> _PathList;                             //list of paths to import, either files or folders
        private FileImportEventArgs _ImportResults;

        /// <summary>
        /// Containers keyed by the destination pointer's full path, compared ignoring case; pointer
        /// events find their container here, and Add throws if the same destination path is
        /// registered twice.
        /// </summary>
        private Dictionary<string, FileImportContainer> _CurrentFiles = new Dictionary<string, FileImportContainer>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Files whose pointers have resolved and that are waiting for ProcessFiles.
        /// </summary>
        private Queue<FileImportContainer> _ResolvedFiles = new Queue<FileImportContainer>();
        /// <summary>
        /// Number of ProcessFiles calls currently inside their drain loop.
        /// </summary>
        private int _ProcessingFiles;
        /// <summary>
        /// Backing list for TransferList; one entry is added per appended or updated item.
        /// </summary>
        private ObservableCollection<FileItemTransferProgress> _TransferListInternal = new ObservableCollection<FileItemTransferProgress>();
        #endregion

        #region properties
        public BackboneConnection Connection { get; private set; }  //connection on which a folder(children) is imported
        public BackboneDataFolder TargetBackboneFolder { get; private set; }        //the destination folder where the the files are moved to
        /// <summary>
        /// Set once a new item or folder has been appended; updates of existing items leave it
        /// unchanged.
        /// </summary>
        public bool IsTargetFolderPublishRequired { get; private set; }
        public ReadOnlyObservableCollection<FileItemTransferProgress> TransferList { get; private set; }

        private string _ProgressText;
        /// <summary>
        /// Each set raises PropertyChanged through the connection's dispatcher.
        /// </summary>
        public string ProgressText
        {
            get { return _ProgressText; }
            internal set
            {
                _ProgressText = value;
                OnPropertyChanged("ProgressText");
            }
        }
        private int _ItemsToProcess;
        public int ItemsToProcess
        {
            get { return _ItemsToProcess; }
            set { _ItemsToProcess = value; }
        }

        #endregion

        #region delegation
        event EventHandler<FileImportEventArgs> _ImportCompleted;
        /// <summary>
        /// Explicit accessors forward subscriptions to _ImportCompleted, which OnProcessCompleted
        /// invokes.
        /// </summary>
        public event EventHandler<FileImportEventArgs> ImportCompleted
        {
            add
            {
                _ImportCompleted += value;
            }
            remove
            {
                _ImportCompleted -= value;
            }
        }
        #endregion

        #region construction

        /// <param name="pathList">list of paths for files and folders to import</param>
        /// <param name="conn">the active and connected connection</param>
        /// <param name="destinationBackboneFolder">the destination folder on which to import <paramref name="pathList"/></param>
        public FileImport(IList<string> pathList, BackboneConnection conn, BackboneDataFolder destinationBackboneFolder)
        {
            if (pathList == null || conn == null || destinationBackboneFolder == null)
            {
                throw new ArgumentNullException("Input parameters: pathList or conn or destinationBackboneFolder are null");
            }
            // The read-only wrapper lets consumers observe additions to the internal collection
            // but not change it.
            TransferList = new ReadOnlyObservableCollection<FileItemTransferProgress>(_TransferListInternal);
            // ToList copies the paths, so later changes to the caller's list do not affect this
            // import.
            _PathList = pathList.ToList();
            Connection = conn;
            TargetBackboneFolder = destinationBackboneFolder;
            // Connection must already be assigned at this point, because setting ProgressText
            // dispatches the change notification through Connection.Dispatcher.
            ProgressText = Resources.StatusProcess;
        }
        #endregion

        #region public methods
        public void ProcessImportList()
        {
            // Results are created on the first call and kept afterwards, so a second call adds to
            // the same ImportedPaths and NotImportedPaths.
            if (_ImportResults == null)
            {
                _ImportResults = new FileImportEventArgs();
            }

            // With an empty list the counter is zero, but no completion check runs in this method,
            // so this call does not raise ImportCompleted.
            _ItemsToProcess = _PathList.Count;

            foreach (String path in _PathList)
            {
                if (!String.IsNullOrEmpty(path))
                {
                    // A directory is imported as a new subfolder named after it (isFirstLevel
                    // true); a plain file goes straight into the target folder.
                    if (Directory.Exists(path))
                    {
                        ImportDirectory(path, TargetBackboneFolder, true);
                    }
                    if (File.Exists(path))
                    {
                        ImportFile(path, TargetBackboneFolder, false);
                    }
                }
            }
        }

        /// <summary>
        /// Detaches this instance's handlers from every tracked item and pointer, so pending
        /// pointer resolutions and item changes stop calling back into it; containers with no data
        /// item or pointer are skipped.
        /// </summary>
        public void CleanupTempSubscription()
        {
            foreach (FileImportContainer contain in _CurrentFiles.Values)
            {
                if (contain.DataItem != null)
                {
                    contain.DataItem.PropertyChanged -= dataItem_PropertyChanged;
                }
                if (contain.Pointer != null)
                {
                    contain.Pointer.PointerResolved -= newfilePointer_PointerResolved;
                }
            }
        }

        #endregion

        #region local methods

        /// <param name="filePath">path to the files on the local computer to import</param>
        /// <param name="parentFolder">the destination folder</param>
        /// <param name="isParentNewFolder">signals if the <paramref name="parentFolder"/> is New (the files are first in the new folder) or it exists and the imported files are inserted in the folder</param>
        private void ImportFile(String filePath, BackboneDataFolder parentFolder, bool isParentNewFolder)
        {
            ProgressText = String.Format(Resources.FileImportProcessingFile, filePath);
            string fileName;
            string fileExtention;
            // CanFileBeUploaded has already recorded the reason for a rejected name; this path's
            // unit is counted off here.
            if (CanFileBeUploaded(filePath, out fileName, out fileExtention) == false)
            {
                _ItemsToProcess--;
                CheckIfEndProcessing();
                return;
            }

            // The destination path joins the parent's full path and the cleaned file name with
            // '|', e.g. a parent at A|B and the file report.play give A|B|report.play.
            BackboneDataPointer pointer = Connection.ResolvePointer(parentFolder.Pointer.FullPath + "|" + fileName);
            

            // When the parent was just created, or the pointer's Path differs from the parent's
            // full path (ignoring case), the file is appended without waiting for resolution;
            // AppendFile then counts off its unit and checks for completion.
            if (pointer != null && (isParentNewFolder || String.Compare(pointer.Path, parentFolder.Pointer.FullPath, true) != 0))
            {
                FileImportContainer container = new FileImportContainer() { State = FileImportState.Resolved, FilePath = filePath, Pointer = pointer, Parent = parentFolder};
                _CurrentFiles.Add(pointer.FullPath, container);
                AppendFile(container);
                CheckIfEndProcessing();
                return;
            }
            if (pointer == null)
            {
                _ImportResults.NotImportedPaths.Add(filePath, "null pointer was returned by connection.ResolvePointer: " + pointer);
                _ItemsToProcess--;
                CheckIfEndProcessing();
                return;
            }
            // A pointer that is not yet valid is parked as Resolving until its PointerResolved
            // event fires; a valid pointer names an existing item, which UpdateFile overwrites
            // with the file's content.
            if (!pointer.IsValid)
            {
                _CurrentFiles.Add(pointer.FullPath, new FileImportContainer() { State = FileImportState.Resolving, FilePath = filePath, Pointer = pointer, Parent = parentFolder });
                pointer.PointerResolved += newfilePointer_PointerResolved;
            }
            else
            {
                FileImportContainer container = new FileImportContainer() { State = FileImportState.AlreadyExists, FilePath = filePath, Pointer = pointer, Parent = parentFolder };
                _CurrentFiles.Add(pointer.FullPath, container);
                UpdateFile(container);
            }
            CheckIfEndProcessing();
        }
        /// <summary>
        /// checks if a file given by its <paramref name="filePath"/> can be imported (valid fileName and fileExtention)
        /// </summary>
        private bool CanFileBeUploaded(string filePath, out string fileName, out string fileExtention)
        {
            fileName = null;
            fileExtention = null;
            // Path.GetFileName and Path.GetExtension throw ArgumentException for paths with
            // invalid characters, which the catch below records.
            try
            {
                fileName = Path.GetFileName(filePath);
                fileExtention = Path.GetExtension(filePath).TrimStart('.');

                // '!' and ';' are removed only from the name used for the destination path, e.g.
                // 'a;b!.txt' becomes 'ab.txt'; the extension was taken before this step.
                fileName = fileName.Replace("!", string.Empty);
                fileName = fileName.Replace(";", string.Empty);
                if (String.Compare(fileName, "Thumbs.db", true) == 0)
                {
                    _ImportResults.NotImportedPaths.Add(filePath, "Igonored. Not loaded.");
                    return false;
                }
                // Catches paths ending in a separator, whose file name is empty, and names made
                // only of the removed characters, such as '!;'.
                if (string.IsNullOrEmpty(fileName))
                {
                    _ImportResults.NotImportedPaths.Add(filePath, "Could not get the file name from filePath.");
                    return false;
                }
                return true;
            }
            catch (ArgumentException)
            {
                _ImportResults.NotImportedPaths.Add(filePath, "Path contains invalid characters.");
                return false;
            }
        }

        /// <summary>
        /// Runs when a pending file pointer resolves. It detaches itself, so it fires once per
        /// registration, then marks the container Resolved and queues it; only pointers still found
        /// in _CurrentFiles are handled.
        /// </summary>
        private void newfilePointer_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer pointer = sender as BackboneDataPointer;
            pointer.PointerResolved -= newfilePointer_PointerResolved;
            FileImportContainer container;
            if (_CurrentFiles.TryGetValue(pointer.FullPath, out container))
            {
                container.State = FileImportState.Resolved;
                _ResolvedFiles.Enqueue(container);
                // Starts a new drain only while fewer than three are active; otherwise the queued
                // file waits for a running drain's loop.
                if (_ProcessingFiles < MaxSimultaneousUpload)
                {
                    ProcessFiles();
                }
            }
        }

        private void ProcessFiles()
        {
            try
            {
                // The increment comes before the loop, and the finally undoes it even if
                // UpdateFile or AppendFile throws, so the count of active drains stays accurate.
                _ProcessingFiles++;
                while (_ResolvedFiles.Count > 0)
                {
                    FileImportContainer current = _ResolvedFiles.Dequeue();
                    ProgressText = String.Format(Resources.FileImportProcessingFile, current.FilePath);
                    // A pointer that has become valid means the destination item exists now, so
                    // the file updates it instead of being appended.
                    if (current.Pointer.IsValid)
                    {
                        UpdateFile(current);
                    }
                    else
                    {
                        AppendFile(current);
                    }
                }
            }
            finally
            {
                _ProcessingFiles--;
            }
        }

        private void AppendFile(FileImportContainer importContainer)
        {
            // The extension is taken without its dot, e.g. 'report.play' gives 'play'; the switch
            // compares case-sensitively, so 'REPORT.PLAY' falls to the default branch.
            string fileExtension = Path.GetExtension(importContainer.FilePath).TrimStart('.');
            string fileName = importContainer.Pointer.Name;
            // new Uri requires an absolute path and throws UriFormatException for a relative
            // FilePath.
            Uri fileUri = new Uri(importContainer.FilePath);
            BackboneDataItem dItem;
            String textContent = null;

            // Known text formats are stored as their full text with the matching data type; any
            // other file is referenced by its file Uri as UnknownFileDataType.
            switch (fileExtension)
            {
                case "layout":
                    textContent = File.ReadAllText(importContainer.FilePath);
                    dItem = new BackboneDataItem(fileName, textContent, BackboneDataType.LayoutDataType);
                    break;
                case "play":
                    textContent = File.ReadAllText(importContainer.FilePath);
                    dItem = new BackboneDataItem(fileName, textContent, BackboneDataType.PlaylistDataType);
                    break;
                case "sched":
                    textContent = File.ReadAllText(importContainer.FilePath);
                    dItem = new BackboneDataItem(fileName, textContent, BackboneDataType.ScheduleDataType);
                    break;
                case "script":
                    textContent = File.ReadAllText(importContainer.FilePath);
                    dItem = new BackboneDataItem(fileName, textContent, BackboneDataType.ScriptDataType);
                    break;
                case "tsched":
                    textContent = File.ReadAllText(importContainer.FilePath);
                    dItem = new BackboneDataItem(fileName, textContent, BackboneDataType.TransmissionScheduleDataType);
                    break;
                case "convert":
                    textContent = File.ReadAllText(importContainer.FilePath);
                    dItem = new BackboneDataItem(fileName, textContent, BackboneDataType.DataConverterDataType);
                    break;
                default:
                    dItem = new BackboneDataItem(fileName, fileUri, BackboneDataType.UnknownFileDataType);
                    break;
            }

            CheckFileExtension(dItem, fileExtension);
            // This handler is detached again by CleanupTempSubscription through the container's
            // DataItem, which is set next.
            dItem.PropertyChanged += dataItem_PropertyChanged;
            importContainer.DataItem = dItem;
            // If the connection refuses the append, the failure is recorded under the item name
            // rather than the local path; the item is still added to the transfer list and counted
            // off.
            if (!Connection.TryAppendPublishItem(importContainer.Parent, dItem))
            {
                _ImportResults.NotImportedPaths.Add(dItem.Name, " was not imported due to insufficient permissions !");
            }
            else
            {
                _ImportResults.ImportedPaths.Add(importContainer.FilePath);
                IsTargetFolderPublishRequired = true;
            }

            AddDataItemToTransferList(dItem, importContainer.FilePath);
            importContainer.State = FileImportState.Complete;
            _ItemsToProcess--;
            CheckIfEndProcessing();
        }

        private void AddDataItemToTransferList(BackboneDataItem dItem, string filePath)
        {
            _TransferListInternal.Add(new FileItemTransferProgress(dItem, FileItemTransferType.Upload, filePath));
        }
        
        void dataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void UpdateFile(FileImportContainer importContainer)
        {
            string fileExtension = Path.GetExtension(importContainer.FilePath).TrimStart('.');
            // Fetches the existing item for the resolved pointer from the connection; its data
            // type and value are replaced using the same extension mapping as AppendFile.
            BackboneDataItem dItem = (Connection[importContainer.Pointer] as BackboneDataItem);
            CheckFileExtension(dItem, fileExtension);
            string textContent;
            switch (fileExtension)
            {
                case "layout":
                    dItem.DataType = BackboneDataType.LayoutDataType;
                    textContent = File.ReadAllText(importContainer.FilePath);
                    dItem.Value = textContent;
                    break;
                case "sched":
                    dItem.DataType = BackboneDataType.ScheduleDataType;
                    textContent = File.ReadAllText(importContainer.FilePath);
                    dItem.Value = textContent;
                    break;
                case "play":
                    dItem.DataType = BackboneDataType.PlaylistDataType;
                    textContent = File.ReadAllText(importContainer.FilePath);
                    dItem.Value = textContent;
                    break;
                case "script":
                    dItem.DataType = BackboneDataType.ScriptDataType;
                    textContent = File.ReadAllText(importContainer.FilePath);
                    dItem.Value = textContent;
                    break;
                case "tsched":
                    dItem.DataType = BackboneDataType.TransmissionScheduleDataType;
                    textContent = File.ReadAllText(importContainer.FilePath);
                    dItem.Value = textContent;
                    break;
                case "convert":
                    dItem.DataType = BackboneDataType.DataConverterDataType;
                    textContent = File.ReadAllText(importContainer.FilePath);
                    dItem.Value = textContent;
                    break;
                default:
                    dItem.DataType = BackboneDataType.UnknownFileDataType;
                    dItem.Value = new Uri(importContainer.FilePath);
                    break;
            }
            // Every path that reaches this line is recorded as imported;
            // IsTargetFolderPublishRequired is set only by appends.
            AddDataItemToTransferList(dItem, importContainer.FilePath);
            importContainer.State = FileImportState.Complete;
            _ImportResults.ImportedPaths.Add(importContainer.FilePath);
            _ItemsToProcess--;
            CheckIfEndProcessing();
        }

        /// <summary>
        /// Raises ImportCompleted each time it is called with the counter at exactly zero, and
        /// returns whether it did. Example: one directory holding two files, with an existing
        /// folder: 1 path, plus 2 files gives 3, minus 1 for the folder gives 2, and each appended
        /// file takes the counter down, to 0.
        /// </summary>
        private bool CheckIfEndProcessing()
        {
            if (_ItemsToProcess == 0)
            {
                OnProcessCompleted();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Overwrites an existing Extension field and otherwise adds one, so updating an existing
        /// item does not fail on a duplicate key.
        /// </summary>
        private void CheckFileExtension(BackboneDataItem dItem, string fileExtension)
        {
            if (dItem.SystemMetadata.ContainsKey("Extension"))
            {
                dItem.SystemMetadata["Extension"].Value = fileExtension;
            }
            else
            {
                dItem.SystemMetadata.Add("Extension", new MetaDataField("Extension", fileExtension));
            }
        }

        /// <summary>
        /// import the folder <paramref name="pathToDirectory"/> to the <paramref name="parentFolder"/> 
        /// </summary>
        /// <param name="pathToDirectory">the the path to the local directory to import</param>
        /// <param name="parentFolder">the destination folder for the import</param>
        /// <param name="isFirstLevel">signals the first level of import - the directory is new and all files and subdirs should be imported to it</param>
        private void ImportDirectory(String pathToDirectory, BackboneDataFolder parentFolder, bool isFirstLevel)
        {
            // Without isFirstLevel, the files go into parentFolder itself.
            String destinationPath = parentFolder.Pointer.FullPath;
            if (Directory.Exists(pathToDirectory))
            {
                // Appending a separator makes GetDirectoryName return the directory itself instead
                // of its parent, e.g. C:\data becomes C:\data\, which yields C:\data, whose Name
                // is 'data'.
                String dirInfo = Path.GetDirectoryName(pathToDirectory + Path.DirectorySeparatorChar);
                DirectoryInfo info = new DirectoryInfo(dirInfo);
                String folderName = info.Name;
                if (isFirstLevel)
                {
                    // The top level imports into a subfolder named after the local directory, e.g.
                    // A|B plus 'data' gives A|B|data.
                    destinationPath = destinationPath + "|" + folderName;
                }
                BackboneDataPointer folderPointer = Connection.ResolvePointer(destinationPath);
                if (folderPointer == null)
                {
                    _ItemsToProcess--;
                }
                string[] files = new string[0];
                try
                {
                    // Only files directly inside the directory are read; subdirectories are not
                    // walked. Every file adds one unit to the counter before any file is
                    // processed.
                    files = Directory.GetFiles(pathToDirectory);
                    _ItemsToProcess += files.Count();
                    // An unresolved folder pointer defers the files until
                    // folderPointer_PointerResolved, which also counts off the folder's own unit.
                    if (folderPointer != null && !folderPointer.IsValid)
                    {
                        _CurrentFiles.Add(folderPointer.FullPath, new FileImportContainer() { State = FileImportState.Resolving, FilePath = pathToDirectory, Pointer = folderPointer, Parent = parentFolder });
                        folderPointer.PointerResolved += folderPointer_PointerResolved;
                    }
                    else
                    {
                        // For a resolved folder, its unit is counted off here and each file is
                        // imported into it as an existing folder.
                        BackboneDataFolder folder = Connection.GetFolder(folderPointer);
                        _ItemsToProcess--;
                        foreach (String file in files)
                        {
                            ImportFile(file, folder, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    //here log errors that folders were not imported
                    _ImportResults.NotImportedPaths.Add(pathToDirectory, ex.Message);
                }
                CheckIfEndProcessing();
            }
        }

        /// <summary>
        /// Detaches itself and counts off the folder's unit before the lookup, so a pointer not
        /// found in _CurrentFiles still reduces the counter.
        /// </summary>
        private void folderPointer_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer pointer = sender as BackboneDataPointer;
            pointer.PointerResolved -= folderPointer_PointerResolved;
            BackboneDataFolder folder = null;
            bool isNewFolder = true;
            _ItemsToProcess--;
            FileImportContainer container;
            if (!_CurrentFiles.TryGetValue(pointer.FullPath, out container))
            {
                CheckIfEndProcessing();
                return;
            }

            // A valid pointer means the folder already exists, so its files are imported with
            // isNewFolder false and ImportFile checks each one against the existing contents.
            if (pointer.IsValid)
            {
                folder = Connection.GetFolder(pointer);
                isNewFolder = false;
                container.State = FileImportState.AlreadyExists;
            }
            else
            {
                // Otherwise the folder is created under the container's parent; if that is
                // refused, the failure is recorded under the folder name and none of its files are
                // imported.
                if (!Connection.TryAppendPublishFolder(container.Parent, pointer.Name, out folder))
                {
                    _ImportResults.NotImportedPaths.Add(pointer.Name, "Unable to create folder due to insufficent permissions");
                    CheckIfEndProcessing();
                    return;
                }
                isNewFolder = true;
                IsTargetFolderPublishRequired = true;
            }
            try
            {
                string[] files = Directory.GetFiles(container.FilePath);
                foreach (String file in files)
                {
                    // Files in a newly created folder are appended directly by ImportFile without
                    // waiting for item resolution.
                    ImportFile(file, folder, isNewFolder);
                }
            }
            catch (Exception ex)
            {
                _ImportResults.NotImportedPaths.Add(container.FilePath, ex.Message);
            }
            CheckIfEndProcessing();
        }

        private void OnProcessCompleted()
        {
            // The delegate is copied before the null check, so a handler removed meanwhile cannot
            // cause a null invocation; handlers receive the shared results object.
            EventHandler<FileImportEventArgs> process = _ImportCompleted;
            if (process != null)
            {
                process(this, _ImportResults);
            }

        }
        #endregion

        #region INotifyPropertyChange Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler process = PropertyChanged;
            if (process != null)
            {
                // BeginInvoke queues the notification on the connection's dispatcher and returns
                // at once, so listeners run later on that dispatcher's thread rather than on the
                // caller's.
                Connection.Dispatcher.BeginInvoke(process, DispatcherPriority.Normal, this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
