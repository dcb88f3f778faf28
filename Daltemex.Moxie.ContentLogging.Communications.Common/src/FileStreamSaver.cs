/*
 * Copies a source stream into a file, once per instance. The constructors fix the target folder
 * and file name, either by splitting a full path with Path or from separate parts, and hold the
 * stream. DoSaveOperation creates the folder when missing and copies the data across in 65000-byte
 * chunks. It reports I/O, security and access failures as false instead of throwing. Once a copy
 * has been attempted, the instance drops its stream reference and TotalBytesRead holds the count
 * read.
 */
namespace Daltemex.Moxie.ContentLogging.Communications.Common
{
    using System;
    using System.IO;
    using System.Security;

    public class FileStreamSaver
    {
        private const int ReadBufferLenght = 65000;

        private string _Path;
        private  string _FileName;
        private System.IO.Stream _SourceStream;
        private bool _SaveOpWasCalled;
        /// <summary>
        /// Set only when a copy was attempted; after a failure partway it holds the bytes read
        /// before the error.
        /// </summary>
        public int TotalBytesRead { get; private set; }


        public FileStreamSaver(string fullPath, System.IO.Stream sourceStream)
        {
            if (fullPath == null)
            {
                throw new System.ArgumentNullException("fullPath");
            }

            if (string.IsNullOrEmpty(fullPath) || string.IsNullOrWhiteSpace(fullPath))
            {
                throw new System.ArgumentException("is empty or white space", "fullPath");
            }

            // For example "C:\cache\a.bin" gives folder "C:\cache" and name "a.bin". A root such
            // as "C:\" gives a null folder, which EnsureStorageFolder later reports as false.
            SplitPath(fullPath, out _Path, out _FileName);

            _SourceStream = sourceStream;
            _SaveOpWasCalled = false;


        }

        public FileStreamSaver(string path, string fileName, Stream sourceStream)
        {
            if (path == null)
            {
                throw new System.ArgumentNullException("path");
            }

            if (string.IsNullOrEmpty(path) || string.IsNullOrWhiteSpace(path))
            {
                throw new System.ArgumentException("is empty or white space", "path");
            }

            if (fileName == null)
            {
                throw new System.ArgumentNullException("fileName");
            }
            if (string.IsNullOrEmpty(fileName) || string.IsNullOrWhiteSpace(fileName))
            {
                throw new System.ArgumentException("is empty or white space", "fileName");
            }

            if (sourceStream == null)
            {
                throw new System.ArgumentNullException("sourceStream");
            }

            _Path = path;
            _FileName= fileName;
            _SourceStream = sourceStream;
            _SaveOpWasCalled = false;

        }


        public bool DoSaveOperation()
        {
            return DoSaveOperationInternal();
        }

        private bool DoSaveOperationInternal()
        {
            // The flag is set before any work, so even a failed attempt cannot be repeated; a
            // second call throws InvalidOperationException.
            if (_SaveOpWasCalled)
            {
                throw new System.InvalidOperationException("save was already called");
            }

            bool wasSuccessful = true;

            _SaveOpWasCalled = true;

            // When the folder cannot be ensured, the stream is never read and the instance keeps
            // its reference.
            if (!EnsureStorageFolder(this._Path))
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
                    string pathAndFileName = Path.Combine(_Path, _FileName);

                    // FileMode.Create replaces an existing file of the same name, and
                    // FileShare.None keeps other openers out while writing.
                    fileToSave = new FileStream(pathAndFileName, FileMode.Create, FileAccess.Write, FileShare.None);

                    // Read returns 0 only at the end of the stream. For example, 150000 bytes
                    // arrive as 65000, 65000 and 20000, or in smaller pieces.
                    while ((bytesRead = _SourceStream.Read(readBuffer, 0, ReadBufferLenght)) > 0)
                    {
                        totalBytes += bytesRead;
                        fileToSave.Write(readBuffer, 0, bytesRead);
                    }
                    // Reached only after a complete copy; when one of the caught exceptions
                    // occurs, this close is skipped.
                    _SourceStream.Close();
                    
                }
                catch (IOException)
                {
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
                    this.TotalBytesRead = totalBytes;
                  
                }
            }

            return wasSuccessful;
        }


        /// <summary>
        /// Creates the folder, with any missing parents, when it does not exist; the listed
        /// exceptions become false. A null path raises ArgumentNullException, which the
        /// ArgumentException catch also covers.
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

        private static void SplitPath(string fullPath, out string folder, out string fileName)
        {

            folder = Path.GetDirectoryName(fullPath);
            fileName = Path.GetFileName(fullPath);
           
        }


    }
}
