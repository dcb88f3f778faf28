/*
 * Scans every file under a root folder and sorts each one into a list according to its extension
 * and a one-character status mark, keeping the Guid read from its name beside its full path.
 * BuildState must run before ReconcileState, because reconciliation only walks the lists the scan
 * filled. Reconciliation then renames or deletes those files through InitialStateFileMarkUpdater
 * and records the renamed results in the public lists. The updater's rename and delete methods
 * trace and rethrow any exception, so one failing file stops the reconciliation and leaves later
 * lists untouched. The lists are never cleared, so a second BuildState adds the same files again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Daltemex.Moxie.LogServer.FileSystem;

namespace Daltemex.Moxie.LogServer 
{
    internal class ContentLogServerStartupStateManager
    {
        #region Initializatin Methods To Build State Of Log File System

        /// <summary>
        /// Rejects a null path with ArgumentNullException. Rejects an empty or whitespace-only path
        /// with ArgumentException. The folder's existence is not checked here, so a missing folder
        /// only shows up when BuildState enumerates it.
        /// </summary>
        public ContentLogServerStartupStateManager(string rootPath)
        {
            if (rootPath == null)
                throw new ArgumentNullException("rootPath");

            // Null is already ruled out at this point, so this catches "" and strings such as "
            // ".
            if (string.IsNullOrEmpty(rootPath) || string.IsNullOrWhiteSpace(rootPath)) throw new ArgumentException("is empty or white spaces", "rootPath");

            _RootPath = rootPath;
        }

        /// <summary>
        /// Fills the status lists from the file system. It must run before ReconcileState, or
        /// reconciliation finds every list empty and does nothing.
        /// </summary>
        public void BuildState()
        {
            BuildStateInternal();
        }

        /// <summary>
        /// Acts only on the lists filled by BuildState. An exception from any rename or delete ends
        /// the call, and the lists after that point are left unprocessed.
        /// </summary>
        public void ReconcileState()
        {
            ReconcileStateInternal();
        }

        private void ReconcileStateInternal()
        {
            // One updater serves every step; its only state is a trace source.
            var updater = new InitialStateFileMarkUpdater();
            
            // Each '$'-marked content log is renamed by dropping its first character and its
            // extension. The same Guid is stored with the new path. For example,
            // D:\root\a\$X.ContentLog becomes D:\root\a\X.
            foreach (var i in _ReadContentLogFiles)
            {
                string newFullPath = null;
                // The call either returns true or throws, so every file that was moved is added.
                if (updater.TryUpdateContentLogFileToNewStatus(i.Item2, out newFullPath))

                    _NewContentLogFiles.Add(
                        new Tuple<Guid, string>(i.Item1, newFullPath)
                        );

            }
            
            // Removes zip files marked '~'.
            foreach (var i in _ZipFilesIncomplete)
            {
                updater.TryDeleteFile(i.Item2);
            }

            // Removes zip files marked '{'.
            foreach (var i in _ZipFilesInvalid)
            {
                updater.TryDeleteFile(i.Item2);
            }

            // Removes ack/nack files marked '~'.
            foreach (var i in _AckNackFilesIncompleted)
            {
                updater.TryDeleteFile(i.Item2);
            }

            // Entries are added only when the static method returns true, and each is paired with
            // the path that method reports.
            foreach (var i in _AckNackFilesReadStatus)
            {
                string newFullPath = null;
                if (InitialStateFileMarkUpdater.TrySetAckNackReadyToSentClient(i.Item2, out newFullPath))
                    _AckNackFilesReadyForClients.Add(
                        new Tuple<Guid,string>(i.Item1, newFullPath)
                        );
            }
        }

        private void BuildStateInternal()
        {
            // The scan must come first because it alone fills the lists.
            TraverseSubfoldersGatherFileStatusInfo();
            EnsureAckNackFiles();
        }

        private static void EnsureAckNackFiles()
        {
        }

        /// <summary>
        /// Passes every file in the root and in all its subfolders to AddFileToBucket; the "*"
        /// pattern matches any name.
        /// </summary>
        private void TraverseSubfoldersGatherFileStatusInfo()
        {
            var rootDirInfo = new DirectoryInfo(_RootPath);

            string searchPattern = "*";
            
            if (rootDirInfo != null)
            {
                // EnumerateFiles yields files lazily as the walk proceeds. It throws
                // DirectoryNotFoundException if the root folder does not exist.
                var filesEnumerable = rootDirInfo.EnumerateFiles(searchPattern, SearchOption.AllDirectories);

                foreach (var i in filesEnumerable)
                    AddFileToBucket(i);
            }

        }

        /// <summary>
        /// A file is ignored when no Guid can be read from its name, or when its extension and mark
        /// pair matches none of the cases below. Extensions are compared with ==, which is
        /// case-sensitive, so ".ZIP" matches nothing.
        /// </summary>
        private void AddFileToBucket(FileInfo f)
        {
            //get prefix from file name
            Guid guid = Guid.Empty;
            string fileName = f.Name;
            string fileExt = f.Extension;
            // This value is replaced by the out parameter of TryExtractGuidFromFileName before it
            // is read.
            char prefix = fileName[0];
            // The Guid parse sees the name without its final extension; for example,
            // "$X.ContentLog" becomes "$X".
            string fileNameWithoutEx =  Path.GetFileNameWithoutExtension(fileName);
            
            if (TryExtractGuidFromFileName(fileNameWithoutEx, out guid, out prefix))
            {
                //-- zip 

                if (fileExt == ZipExt)
                {
                    
                    //Path any temp files, They need to deleted
                    if (prefix == CANCELLED)
                    {
                        // Zip files marked '~' are deleted by ReconcileState.
                        _ZipFilesIncomplete.Add(new Tuple<Guid, string>(guid, f.FullName));
                        return;
                    }
                    
                    //Left over files to be deleted
                    if (prefix == COMPLETED)
                    {
                        _ZipFilesToBeDeleted.Add(new Tuple<Guid, string>(guid, f.FullName));
                        return;
                    }

                    //Corrupted zip containers
                    if (prefix == FAILED)
                    {
                        // Zip files marked '{' are deleted by ReconcileState.
                        _ZipFilesInvalid.Add(new Tuple<Guid, string>(guid, f.FullName));
                        return;
                    }
                }
                else if (fileExt == ContentLogExt)
                {
                    // The same marks mean different states under different extensions. The
                    // extension test picks the group first, so '$' here cannot be confused with
                    // '$' on an ack/nack file.
                    if (prefix == _CONTENT_LOG_FILE_NEW)
                    {
                        // ReconcileState renames these files and moves their entries into
                        // NewContentLogFiles.
                        _ReadContentLogFiles.Add(
                            new Tuple<Guid, string>(guid, f.FullName)
                            );
                        return;
                    }

                    if (prefix == _CONTENT_LOG_FILE_COMPLETE)
                    {
                        _DatabaseLoadedFiles.Add(
                            new Tuple<Guid, string>(guid, f.FullName)
                            );
                        return;
                    }

                    if (prefix == _CONTENT_LOG_FILE_FAILED)
                    {
                        _DatabaseFailedFiles.Add(
                            new Tuple<Guid, string>(guid, f.FullName)
                            );
                        return;
                    }
                }
                else if (fileExt == AckNackExt)
                {
                    // '~' here marks an incomplete ack/nack file and is also the mark of a
                    // cancelled zip; the extension test above keeps the two apart.
                    if (prefix == _ACK_NACK_FILE_INCOMPLETED)
                    {
                        _AckNackFilesIncompleted.Add(
                            new Tuple<Guid, string>(guid, f.FullName)
                            );
                        return;
                    }

                    if (prefix == _ACK_NACK_FILE_READY_TO_BE_SENT_TO_CLIENT)
                    {
                        // ReconcileState passes these files to TrySetAckNackReadyToSentClient.
                        _AckNackFilesReadStatus.Add(
                            new Tuple<Guid, string>(guid, f.FullName)
                            );
                        return;
                    }

                }
            }
        }

        /// <summary>
        /// Reads both the Guid and the status mark through FileNameUtil; AddFileToBucket relies on
        /// this mark, not on the first character it read itself.
        /// </summary>
        private static bool TryExtractGuidFromFileName(string fileName, out Guid guid, out char prefix)
        {
            return FileNameUtil.TryExtractGuidFromFileName(fileName, out guid, out prefix);
        }
        #endregion
        #region States

        /// <summary>
        /// These properties return the live lists, not copies, so a caller's changes alter this
        /// manager's state.
        /// </summary>
        public List<Tuple<Guid, string>> NewContentLogFiles { get { return _NewContentLogFiles; } }

        public List<Tuple<Guid, string>> AckNackFilesReadyForClients { get { return _AckNackFilesReadyForClients; } }

        public List<Tuple<Guid, string>> ZipFilesUnpacked { get { return _ZipFilesUnpacked; } }

        /// <summary>
        /// Each list pairs the Guid taken from a file name with that file's full path.
        /// </summary>
        List<Tuple<Guid, string>> _NewContentLogFiles = new List<Tuple<Guid, string>>();
        List<Tuple<Guid, string>> _ReadContentLogFiles = new List<Tuple<Guid, string>>();
        List<Tuple<Guid, string>> _DatabaseLoadedFiles = new List<Tuple<Guid, string>>();
        List<Tuple<Guid, string>> _DatabaseFailedFiles = new List<Tuple<Guid, string>>();

        List<Tuple<Guid, string>> _ZipFilesIncomplete = new List<Tuple<Guid, string>>();
        List<Tuple<Guid, string>> _ZipFilesInvalid = new List<Tuple<Guid, string>>();
        List<Tuple<Guid, string>> _ZipFilesUnpacked = new List<Tuple<Guid, string>>();
        List<Tuple<Guid, string>> _ZipFilesToBeDeleted = new List<Tuple<Guid, string>>();

        List<Tuple<Guid, string>> _AckNackFilesReadyForClients = new List<Tuple<Guid, string>>();
        List<Tuple<Guid, string>> _AckNackFilesIncompleted = new List<Tuple<Guid, string>>();
        List<Tuple<Guid, string>> _AckNackFilesReadStatus = new List<Tuple<Guid, string>>();
        #endregion


        private string _RootPath;

        /// <summary>
        /// Matched exactly against FileInfo.Extension, which includes the leading dot.
        /// </summary>
        private const string ZipExt = ".zip";
        private const string ContentLogExt = ".ContentLog";
        private const string AckNackExt = ".AckNack";

        /// <summary>
        /// Status marks for zip files.
        /// </summary>
        private const char CANCELLED = '~';
        private const char COMPLETED = '}';
        private const char FAILED = '{';

        /// <summary>
        /// Status marks for content log files.
        /// </summary>
        private const char _CONTENT_LOG_FILE_NEW = '$';
        private const char _CONTENT_LOG_FILE_COMPLETE = ']';
        private const char _CONTENT_LOG_FILE_FAILED = '[';

        /// <summary>
        /// Status marks for ack/nack files; they reuse characters that the other groups also use.
        /// </summary>
        private const char _ACK_NACK_FILE_INCOMPLETED = '~';
        private const char _ACK_NACK_FILE_READY_TO_BE_SENT_TO_CLIENT = '$';
    }

    /// <summary>
    /// Renames and deletes files for the startup reconciliation. Each rename or delete method
    /// traces any exception and rethrows it, so it returns true or throws; none of them returns
    /// false.
    /// </summary>
    class InitialStateFileMarkUpdater
    {
        /// <summary>
        /// Messages go to whatever listeners are configured for this source name.
        /// </summary>
        private readonly TraceSource _TS = new TraceSource("Foo");

        #region [  Zip Methods  ]
        /// <summary>
        /// Delete half finished zip file
        /// </summary>
        public bool TryDeleteIncompleteZipFile(string path)
        {
            try
            {
                // File.Delete does not throw when the file is already gone, so a missing file
                // counts as success.
                File.Delete(path);
            }
            catch (Exception ex)
            {
                _TS.TraceInformation("Error:", ex);
                // A bare throw rethrows with the original stack trace.
                throw;
            }

            return true;
        }

        public bool TryDeleteInvalidZipFile(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (Exception ex)
            {
                _TS.TraceInformation("Error:", ex);
                throw;
            }

            return true;
        }

        #endregion
        #region [  ContentLog Methods  ]

        /// <summary>
        /// Drops the mark character and the extension and keeps the folder. For example,
        /// D:\r\$X.ContentLog is moved to D:\r\X.
        /// </summary>
        public bool TryUpdateContentLogFileToNewStatus(string path, out string newFullPath)
        {
            newFullPath = null;

            try
            {
                var dirname = Path.GetDirectoryName(path);
                var filename = Path.GetFileNameWithoutExtension(path);
                var newfilename = filename.Substring(1);
                newFullPath = Path.Combine(dirname, newfilename);

                // File.Move throws IOException if a file already exists at the new path; that
                // exception is traced and rethrown.
                File.Move(path, newFullPath);
            }
            catch (Exception ex)
            {
                _TS.TraceInformation("Error:", ex);
                throw;
            }

            return true;
        }
        #endregion
        #region [  AckNack Methods  ]

        /// <summary>
        /// Delete half finished AckNack file
        /// </summary>
        public bool TryDeleteIncompleteAcknackFile(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (Exception ex)
            {
                _TS.TraceInformation("Error:", ex);
                throw;
            }

            return true;
        }
        
        /// <summary>
        /// A null path is the only input it rejects.
        /// </summary>
        public static bool TrySetAckNackReadyToSentClient(string fullPath, out string newFullPath)
        {
            if (fullPath == null) throw new ArgumentNullException("fullPath");

            newFullPath = null;
            return true;
        }
        #endregion

        /// <summary>
        /// The delete used by ReconcileState for all three of its delete lists.
        /// </summary>
        public bool TryDeleteFile(string filePath)
        {
            try
            {
                File.Delete(filePath);
            }
            catch (Exception ex)
            {
                _TS.TraceInformation("Error:", ex);
                throw;
            }

            return true;
        }
    }
}
