/*
 * Stores an uploaded status-request stream in a folder tree derived from an encoded file name.
 * ActiveDirectoryFileNameConverter decodes the name, FileSystemSafeNameConverter filters each
 * decoded part, and the parts form a folder below the root path. The data is written under a name
 * obtained from FileStatusManager.MarkFileAsWritting and handed to MarkFileAsFinal once complete.
 * Like FileStreamSaver, each instance saves once and reports I/O, security and access failures as
 * false. It also returns false when the target file already exists.
 */
namespace Daltemex.Moxie.ContentLogging.Communications.Common
{
    using System;
    using System.IO;
    using System.Security;

    using Daltemex.Moxie.ContentLogging.IO;
    using Daltemex.Moxie.ContentLogging.Storage.FileSystem;

    public class StatusRequestStreamSaver
    {
        private const int ReadBufferLenght = 65000;

        private readonly string _RootPath;
        private readonly string _EncodedFileName;

        private System.IO.Stream _SourceStream;
        private bool _SaveOpWasCalled;
        /// <summary>
        /// Set only once a write was attempted; counts the bytes read up to any failure.
        /// </summary>
        public int TotalBytesRead { get; private set; }


        public StatusRequestStreamSaver(string rootPath, string encodedFileName, System.IO.Stream sourceStream)
        {
            if (rootPath == null)
            {
                throw new System.ArgumentNullException("rootPath");
            }

            if (string.IsNullOrEmpty(rootPath) || string.IsNullOrWhiteSpace(rootPath))
            {
                throw new System.ArgumentException("is empty or white space", "rootPath");
            }

            if (encodedFileName == null)
            {
                throw new System.ArgumentNullException("encodedFileName");
            }

            if (string.IsNullOrEmpty(encodedFileName) || string.IsNullOrWhiteSpace(encodedFileName))
            {
                throw new System.ArgumentException("is empty or white space", "encodedFileName");
            }

            if (sourceStream == null)
            {
                throw new System.ArgumentNullException("sourceStream");
            }

            _RootPath = rootPath;
            _EncodedFileName = encodedFileName;
            _SourceStream = sourceStream;
            _SaveOpWasCalled = false;


        }


        public bool DoSaveOperation()
        {
            return DoSaveOperationInternal();
        }


        private bool DoSaveOperationInternal()
        {
            // The flag is set before validation and I/O, so one instance can never retry, even
            // after returning false.
            if (_SaveOpWasCalled)
            {
                throw new System.InvalidOperationException("save was already called");
            }

            bool wasSuccessful = true;

            _SaveOpWasCalled = true;

            string fileName = null;
            string fullPathDirectory = null;

            // Returns false without reading or releasing the stream when decoding, filtering,
            // folder creation or the existence check fails.
            if (!CanEnsureFileStoragePath(_EncodedFileName, out fullPathDirectory, out fileName))
            {
                wasSuccessful = false;
            }
            else
            {
                byte[] readBuffer = new byte[ReadBufferLenght];
                int bytesRead;
                int totalBytes = 0;

                FileStream fileToSave = null;

                try
                {
                    string fileNameTmp = null;

                    // The data goes to the name returned here rather than the final name; it is
                    // combined with the folder computed earlier.
                    FileStatusManager.MarkFileAsWritting(fileName, out fileNameTmp);
                    string fileNameTmpPath = Path.Combine(fullPathDirectory, fileNameTmp);
                    fileToSave = new FileStream(fileNameTmpPath, FileMode.Create, FileAccess.Write, FileShare.None);

                    while ((bytesRead = _SourceStream.Read(readBuffer, 0, ReadBufferLenght)) > 0)
                    {
                        totalBytes += bytesRead;
                        fileToSave.Write(readBuffer, 0, bytesRead);
                    }

                    // Closed and nulled before MarkFileAsFinal, so the handle is released first
                    // and the finally block does not close it a second time.
                    fileToSave.Close();
                    fileToSave = null;

                    // Runs only after the whole stream was copied; if copying throws, this call is
                    // skipped.
                    FileStatusManager.MarkFileAsFinal(fileNameTmpPath, false);
                    _SourceStream.Close();
                }

                catch (IOException)
                {
                    // Exceptions other than these three, including any from the FileStatusManager
                    // calls, propagate once the finally block has run.
                    wasSuccessful = false;
                }
                catch (SecurityException)
                {
                    wasSuccessful = false;
                }
                catch (UnauthorizedAccessException)
                {
                    wasSuccessful = false;
                }

                finally
                {
                    if (fileToSave != null)
                    {
                        fileToSave.Close();
                    }

                    // closing of _SourceStream is owner by caller OperationContext
                    // so lets clean reference
                    _SourceStream = null;
                    TotalBytesRead = totalBytes;

                }
            }

            return wasSuccessful;
        }


        /// <summary>
        /// Decodes the name, filters each part, builds root/first/second/third part as the folder
        /// and creates it. It succeeds only when no file with the filtered name is there yet. On
        /// success the out values hold that folder and the filtered name; on failure
        /// fullPathDirectory is null.
        /// </summary>
        private bool CanEnsureFileStoragePath(string encodedFileName, out string fullPathDirectory, out string fileName)
        {
            fileName = null;

            fullPathDirectory = null;

            bool result = false;

            string mac;
            string domain;
            string passphrase;
            string[] directories;

            ActiveDirectoryFileNameConverter encodedInfo = new ActiveDirectoryFileNameConverter();

            // 1. extract information from the encoded string

            if (encodedInfo.TryDeconvert(encodedFileName, out mac, out domain, out passphrase, out fileName, out directories))
            {
                // 2. ensure elements only are characteres which may be part of file system path

                string filteredMac = null;
                string filteredDomain = null;
                string filteredPassphrase = null;
                string filteredFileName = null;
                string[] filePathDirectories=null;

                FileSystemSafeNameConverter safeNameConverter = new FileSystemSafeNameConverter();

                // All four parts pass through the folder-name filter, the file name included.
                bool wasMacFiltered = safeNameConverter.TryGetSafeFolderName(mac, out filteredMac, out filePathDirectories);

                bool wasDomainFiltered = safeNameConverter.TryGetSafeFolderName(domain, out filteredDomain, out filePathDirectories);

                bool wasPassphraseFiltered = safeNameConverter.TryGetSafeFolderName(passphrase, out filteredPassphrase, out filePathDirectories);

                bool wasFileNameFiltered = safeNameConverter.TryGetSafeFolderName(fileName, out filteredFileName, out filePathDirectories);

                // Any part that fails filtering rejects the whole encoded name.
                if (wasMacFiltered
                    && wasDomainFiltered != false
                    && wasPassphraseFiltered != false && wasFileNameFiltered != false)
                {
                    // 3. construct the storage path

                    string fullPath = Path.Combine(_RootPath, filteredMac, filteredDomain, filteredPassphrase);
                    
                    // Example: root "D:\status" with filtered parts "x1", "x2" and "x3" gives the
                    // folder "D:\status\x1\x2\x3", created along with any missing parents.
                    if (EnsureStorageFolder(fullPath))
                    {
                        fullPathDirectory = fullPath;
                        fileName = filteredFileName;
                        
                        string pathAndFileName = Path.Combine(fullPathDirectory, filteredFileName);

                        // An existing file with the final name blocks the save, so earlier
                        // requests are not overwritten. The check looks only at the final name,
                        // not at the name used while writing.
                        if (File.Exists(pathAndFileName))
                        {
                            result = false;
                        }
                        else
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }


            return result;
        }


        /// <summary>
        /// Same folder check as in FileStreamSaver: missing folders are created with their parents,
        /// and the listed exceptions map to false.
        /// </summary>
        private static bool EnsureStorageFolder(string path)
        {
            bool result = false;

            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                result = true;
            }
            catch (ArgumentException)
            {
                result = false;
            }
            catch (NotSupportedException)
            {
                result = false;
            }
            catch (PathTooLongException)
            {
                result = false;
            }
            catch (UnauthorizedAccessException)
            {
                result = false;
            }
            catch (DirectoryNotFoundException)
            {
                result = false;
            }
            catch (IOException)
            {
                result = false;
            }

            return result;
        }

    }
}
