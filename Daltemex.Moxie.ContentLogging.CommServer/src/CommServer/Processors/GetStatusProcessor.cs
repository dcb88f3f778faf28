/*
 * Resolves, reads and deletes a per-client status file kept under a base folder, in a subfolder
 * built from forest, domain and client identifier. Both public operations check their arguments
 * and then call GetFullPathToStatusFile. That method prefers file-system-safe folder names,
 * confirms the result stays inside the base folder, and creates the folder if it is missing. When
 * that path cannot be used, it falls back to a folder named directly after the client. Reading
 * copies the whole file into memory, so the file handle is released before the caller gets the
 * stream.
 */
using Daltemex.Moxie.ContentLogging.IO;
using System;
using System.IO;

namespace Daltemex.Moxie.ContentLogging.CommServer.Processors
{
    internal class GetStatusProcessor
    {
        /// <summary>
        /// Base folder that every resolved status path must lie inside, as checked by
        /// IsWithinBaseFolder.
        /// </summary>
        private readonly string _Path;
        /// <summary>
        /// Name of the status file inside each client folder; it is the same for every client.
        /// </summary>
        private readonly string _FileName;

        public GetStatusProcessor(string path, string fileName)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException("is white space", "path");
            }
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("is white space", "fileName");
            }
            _FileName = fileName;
            _Path = path;
        }

        /// <summary>
        /// Forest and domain are only checked for null, so empty values pass. Path.Combine skips
        /// empty segments, so the client folder then sits one or two levels higher.
        /// </summary>
        public Stream LocateStatusFileForClient(string forest, string domain, string clientIndentifier)
        {
            if (forest == null)
            {
                throw new ArgumentNullException("forest");
            }
            if (domain == null)
            {
                throw new ArgumentNullException("domain");
            }
            if (clientIndentifier == null)
            {
                throw new ArgumentNullException("clientIndentifier");
            }
            if (string.IsNullOrWhiteSpace(clientIndentifier))
            {
                throw new ArgumentException("is white space", "clientIndentifier");
            }
            // Returns null when no status file exists or reading it fails.
            return LocateStatusFileForClientInternal(forest, domain, clientIndentifier);
        }

        public void DeleteStatusFileForClient(string forest, string domain, string clientIndentifier)
        {
            DeleteStatusFileForClient(forest, domain, clientIndentifier, string.Empty);
        }

        public void DeleteStatusFileForClient(string forest, string domain, string clientIndentifier, string passphrase)
        {
            if (forest == null)
            {
                throw new ArgumentNullException("forest");
            }
            if (domain == null)
            {
                throw new ArgumentNullException("domain");
            }
            if (clientIndentifier == null)
            {
                throw new ArgumentNullException("clientIndentifier");
            }
            if (string.IsNullOrWhiteSpace(clientIndentifier))
            {
                throw new ArgumentException("is white space", "clientIndentifier");
            }
            DeleteStatusFileForClientInternal(forest, domain, clientIndentifier);
        }

        private Stream LocateStatusFileForClientInternal(string forest, string domain, string clientIndentifier)
        {
            Stream result = null;
            Stream stream = null;
            MemoryStream memoryStream = null;
            try
            {
                string fullPathToStatusFile = GetFullPathToStatusFile(forest, domain, clientIndentifier);
                if (File.Exists(fullPathToStatusFile))
                {
                    // The file is opened shared for reading, copied whole into a MemoryStream and
                    // closed at once, so the handle is not held while the caller reads.
                    stream = new FileStream(fullPathToStatusFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                    memoryStream = new MemoryStream();
                    stream.CopyTo(memoryStream);
                    stream.Close();
                    stream = null;
                    // Rewinds the copy so the caller reads from the start.
                    memoryStream.Seek(0L, SeekOrigin.Begin);
                    result = memoryStream;
                    // Cleared after hand-off so the catch block cannot close the stream being
                    // returned.
                    memoryStream = null;
                }
            }
            catch (Exception ex)
            {
                // Any failure other than out-of-memory closes whatever was opened and is
                // swallowed, leaving the result null.
                if (stream != null)
                {
                    stream.Close();
                }
                if (memoryStream != null)
                {
                    memoryStream.Close();
                }
                if (ex is OutOfMemoryException)
                {
                    throw;
                }
            }
            return result;
        }

        private void DeleteStatusFileForClientInternal(string forest, string domain, string clientIndentifier)
        {
            // Resolving the path can create the client folder even though the file is being
            // deleted. File.Delete does not throw for a missing file, so deleting an absent status
            // does nothing.
            string fullPathToStatusFile = GetFullPathToStatusFile(forest, domain, clientIndentifier);
            File.Delete(fullPathToStatusFile);
        }

        private string GetFullPathToStatusFile(string forest, string domain, string clientIndentifier)
        {
            string folderPath = null;
            try
            {
                // This raw combination stays in use if the converter reports failure. A rooted or
                // ".." segment can move it outside _Path, which IsWithinBaseFolder rejects below.
                folderPath = Path.Combine(_Path, forest, domain, clientIndentifier);
                FileSystemSafeNameConverter fileSystemSafeNameConverter = new FileSystemSafeNameConverter();
                if (fileSystemSafeNameConverter.TryGetSafeActiveDirectoryFolderNames(forest, out string safeForest, domain, out string safeDomain, clientIndentifier, out string safeClient, out string[] safeNames))
                {
                    folderPath = Path.Combine(_Path, safeForest, safeDomain, safeClient);
                }
            }
            catch (Exception ex)
            {
                // Errors while building the path other than out-of-memory leave folderPath as last
                // assigned, possibly null, and lead to the fallback.
                if (ex is OutOfMemoryException)
                {
                    throw;
                }
            }
            // Short-circuit order matters: the folder is created only after it is known to lie
            // inside the base folder.
            if (folderPath != null && IsWithinBaseFolder(folderPath) && EnsureStatusFolder(folderPath))
            {
                return Path.Combine(folderPath, _FileName);
            }
            // The fallback drops forest and domain. For example, with _Path C:\status and client
            // ..\other, the full path becomes C:\other\ plus the file name, which fails the check
            // and throws.
            string fallbackPath = Path.Combine(_Path, clientIndentifier, _FileName);
            if (!IsWithinBaseFolder(fallbackPath))
            {
                throw new ArgumentException("is outside the status folder", "clientIndentifier");
            }
            return fallbackPath;
        }

        private bool IsWithinBaseFolder(string path)
        {
            try
            {
                // Trailing separators are trimmed so that C:\status and C:\status\ compare equal.
                // The prefix test appends one separator so a sibling such as C:\status2 does not
                // count as inside, and case is ignored.
                char[] separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
                string basePath = Path.GetFullPath(_Path).TrimEnd(separators);
                string fullPath = Path.GetFullPath(path).TrimEnd(separators);
                return fullPath.Equals(basePath, StringComparison.OrdinalIgnoreCase)
                    || fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException)
                {
                    throw;
                }
                // Paths that GetFullPath rejects, such as ones with invalid characters, count as
                // outside.
                return false;
            }
        }

        /// <summary>
        /// Returns true when the folder already exists or was created. The listed file-system
        /// errors, including a file already using the name, give false; any other exception
        /// propagates.
        /// </summary>
        private static bool EnsureStatusFolder(string path)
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
