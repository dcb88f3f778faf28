/*
 * Marks files as in progress by putting '~' in front of the file name, and finalises them by
 * renaming them back without it. MarkFileAsWritting only computes the prefixed name.
 * MarkFileAsFinal does the rename on disk through UpdateStatusSingle, which
 * ContentLogFileStatusManager also uses for its prefix changes. The expected order is to mark a
 * name, write the file under the returned name, then call MarkFileAsFinal with that full path.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Globalization;
namespace Daltemex.Moxie.ContentLogging.Storage.FileSystem
{
    public static class FileStatusManager
    {
        private static readonly TraceSource _TraceSource = new TraceSource("FileStatusManager");
        /// <summary>
        /// The same character as ContentLogFileConstants.WrittingToServer.
        /// </summary>
        private const char _TemporyFileWrittingPrevix = '~';

        /// <summary>
        /// Only computes a name: the file does not have to exist and nothing is moved. It throws
        /// InvalidOperationException if the name already starts with '~', so a name is never marked
        /// twice. Example: C:\logs\a.xml gives C:\logs\~a.xml, and a bare a.xml gives ~a.xml.
        /// </summary>
        public static void MarkFileAsWritting(string filePath, out string newFileFullPath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException("Empty or whitespace", "filePath");
            }
            var directory = Path.GetDirectoryName(filePath);
            var fileName = Path.GetFileName(filePath);
            // fileName[0] throws IndexOutOfRangeException when the path ends in a separator and
            // the name is empty.
            if (fileName[0] == _TemporyFileWrittingPrevix)
            {
                throw new InvalidOperationException("Cannot mark a filePath that is already marked for writting.");
            }
            if (!string.IsNullOrWhiteSpace(directory))
            {
                // The directory and name are joined with a backslash literal rather than
                // Path.Combine.
                newFileFullPath = string.Format(CultureInfo.InvariantCulture, "{0}\\{1}{2}",
                    directory, _TemporyFileWrittingPrevix, fileName);
                return;
            }
            newFileFullPath = string.Format(CultureInfo.InvariantCulture, "{0}{1}",
                _TemporyFileWrittingPrevix, fileName);
        }

        /// <summary>
        /// Joins directory and name with Path.Combine and marks the result; both parts must be
        /// non-blank.
        /// </summary>
        public static void MarkFileAsWritting(string directory, string fileName, out string newFileFullPath)
        {
            if (directory == null)
            {
                throw new ArgumentNullException("directory");
            }
            if (string.IsNullOrWhiteSpace(directory))
            {
                throw new ArgumentException("Empty or whitespace", "directory");
            }
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("Empty or whitespace", "fileName");
            }
            var fullPath = Path.Combine(directory, fileName);
            FileStatusManager.MarkFileAsWritting(fullPath, out newFileFullPath);
        }

        /// <summary>
        /// Renames a '~'-prefixed file to the same name without the prefix, in the same directory.
        /// It throws InvalidOperationException if the name lacks the prefix, and the rename's own
        /// exceptions pass through.
        /// </summary>
        public static void MarkFileAsFinal(string fileFullPath, bool canOverwrite)
        {
            if (fileFullPath == null)
            {
                throw new ArgumentNullException("fileFullPath");
            }
            if (string.IsNullOrWhiteSpace(fileFullPath))
            {
                throw new ArgumentException("Empty or whitespace", "fileFullPath");
            }
            var directory = Path.GetDirectoryName(fileFullPath);
            var fileName = Path.GetFileName(fileFullPath);
            if (fileName[0] != _TemporyFileWrittingPrevix)
            {
                throw new InvalidOperationException("The file has not being marked for writting yet.");
            }
            // Only the first character is removed, so ~a.xml becomes a.xml.
            var fileNameWithoutTempStatus = fileName.Substring(1);
            var finalFullPath = Path.Combine(directory, fileNameWithoutTempStatus);
            FileStatusManager.UpdateStatusSingle(fileFullPath, finalFullPath, canOverWrite: canOverwrite);
        }

        public static void MarkFileAsFinal(string directory, string fileName, bool canOverwrite)
        {
            if (directory == null)
            {
                throw new ArgumentNullException("directory");
            }
            if (string.IsNullOrWhiteSpace(directory))
            {
                throw new ArgumentException("Empty or whitespace", "directory");
            }
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("Empty or whitespace", "fileName");
            }
            var fullPath = Path.Combine(directory, fileName);
            FileStatusManager.MarkFileAsFinal(fullPath, canOverwrite);
        }

        /// <summary>
        /// Moves itemPath to newItemFullpath, and the source must exist or FileNotFoundException is
        /// thrown. If the target exists, it is deleted first when canOverWrite is true; otherwise
        /// InvalidOperationException is thrown and nothing changes.
        /// </summary>
        internal static void UpdateStatusSingle(string itemPath, string newItemFullpath, bool canOverWrite)
        {
            RaiseExceptionFileNotFound(itemPath);
            if (File.Exists(newItemFullpath))
            {
                if (canOverWrite)
                {
                    File.Delete(newItemFullpath);
                }
                else
                {
                    throw new InvalidOperationException("file exists");
                }
            }
            // Every caller in this document passes two paths in the same directory, so the move is
            // a rename in place.
            File.Move(itemPath, newItemFullpath);
        }

        /// <summary>
        /// The exception's message is the literal "filepath", not the path that was checked.
        /// </summary>
        private static void RaiseExceptionFileNotFound(string filePath)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("filepath");
            }
        }
    }
}
