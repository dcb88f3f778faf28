/*
 * Media folder management that keeps every path under the root configured for its folder type.
 * Root reads that setting fresh on each call. GetAbsolutePath resolves relative paths against the
 * root. Below then checks them by comparing full paths with a trailing separator. TestMediaFolder
 * checks the root, existence and writability in that order and reports the first failure through
 * its message. TryCreateMediaFolder builds on it, stores the absolute path and refuses duplicates.
 * Only successful adds and deletes are audited.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Resources;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// The library and synchronization folders. The root of each type is chosen at set-up (LibraryFolder,
    /// SyncFolder); the media folders the zones may use lie below it, exist and can be written.
    /// </summary>
    public class MediaFolderManager : IMediaFolderManager
    {
        private readonly ILogService _logService;
        private readonly IAuditLogWriter _auditLog;
        private readonly IMediaFolderRepository _mediaFolderRepository;
        private readonly IApplicationSettingRepository _applicationSettingRepository;

        public MediaFolderManager(ILogService logService, IAuditLogWriter auditLog, IMediaFolderRepository mediaFolderRepository,
            IApplicationSettingRepository applicationSettingRepository)
        {
            if (logService == null) throw new ArgumentNullException("logService");
            if (auditLog == null) throw new ArgumentNullException("auditLog");
            if (mediaFolderRepository == null) throw new ArgumentNullException("mediaFolderRepository");
            if (applicationSettingRepository == null) throw new ArgumentNullException("applicationSettingRepository");

            _logService = logService;
            _auditLog = auditLog;
            _mediaFolderRepository = mediaFolderRepository;
            _applicationSettingRepository = applicationSettingRepository;
        }

        /// <summary>
        /// True when the root for the type is non-empty.
        /// </summary>
        public bool IsFolderSet(FolderType folderType)
        {
            return !string.IsNullOrEmpty(Root(folderType));
        }

        public IEnumerable<MediaFolder> GetMediaFolderCollectionByFolderType(FolderType folderType)
        {
            return _mediaFolderRepository.GetMediaFoldersByType(folderType);
        }

        /// <summary>
        /// The message is set only on failure and is left as passed on success.
        /// </summary>
        public bool TestMediaFolder(MediaFolder mediaFolder, ref string message)
        {
            if (mediaFolder == null) throw new ArgumentNullException("mediaFolder");

            // A relative location is resolved under the root; a rooted one is kept as given and
            // must still pass the Below check.
            var path = GetAbsolutePath(mediaFolder.FolderLocation, mediaFolder.FolderType);
            if (!IsFolderSet(mediaFolder.FolderType) || string.IsNullOrEmpty(path) || !Below(path, Root(mediaFolder.FolderType)))
            {
                message = AppSettingResource.MediaFolderOutsideRoot;
                return false;
            }

            if (!Directory.Exists(path))
            {
                message = AppSettingResource.MediaFolderNotFound;
                return false;
            }

            try
            {
                // Writing and deleting an empty file with a random name proves write access. Any
                // exception from either step is logged and reported as not writable.
                var probe = Path.Combine(path, Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);
                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), mediaFolder);
                message = AppSettingResource.MediaFolderNotWritable;
                return false;
            }
        }

        /// <summary>A folder already listed is refused.</summary>
        public bool TryCreateMediaFolder(IRequestContext context, MediaFolder mediaFolder, ref string message)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (!TestMediaFolder(mediaFolder, ref message))
            {
                return false;
            }

            // The location is replaced by its absolute form before the duplicate check and the
            // store. Stored locations are therefore absolute, and relative and absolute spellings
            // of one folder match.
            mediaFolder.FolderLocation = GetAbsolutePath(mediaFolder.FolderLocation, mediaFolder.FolderType);
            // Same compares full paths without trailing separators and ignores case, so C:\Media\A
            // and c:\media\a\ are one folder.
            if (GetMediaFolderCollectionByFolderType(mediaFolder.FolderType).Any(f => Same(f.FolderLocation, mediaFolder.FolderLocation)))
            {
                message = AppSettingResource.MediaFolderExists;
                return false;
            }

            _mediaFolderRepository.AddMediaFolder(mediaFolder);
            _auditLog.Write(context.UserName, AuditLogActionPerformed.Create, AuditLogSection.MediaFolders, mediaFolder.FolderLocation, "FolderType", null, mediaFolder.FolderType.ToString());
            return true;
        }

        public bool DeleteMediaFolderById(IRequestContext context, long id)
        {
            if (context == null) throw new ArgumentNullException("context");

            var folder = _mediaFolderRepository.GetMediaFolderById(id);
            // An unknown id and a failed delete both return false without an audit entry; the
            // folder is read first so its location can be audited after removal.
            if (folder == null || !_mediaFolderRepository.DeleteMediaFolder(id))
            {
                return false;
            }

            _auditLog.Write(context.UserName, AuditLogActionPerformed.Delete, AuditLogSection.MediaFolders, folder.FolderLocation);
            return true;
        }

        /// <summary>Only folders below the root are listed.</summary>
        public IEnumerable<string> GetDirectory(string path, FolderType folderType)
        {
            // An empty path lists the root itself. An unset root, a folder outside the root or a
            // missing folder gives an empty list. Results are full paths sorted
            // case-insensitively.
            var folder = string.IsNullOrEmpty(path) ? Root(folderType) : GetAbsolutePath(path, folderType);
            if (!IsFolderSet(folderType) || !Below(folder, Root(folderType)) || !Directory.Exists(folder))
            {
                return new string[0];
            }

            return Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        /// <summary>The name must be one folder's name, and the new folder lie below the root.</summary>
        public bool CreatePhysicalFolder(string newFolderName, string path, FolderType folderType)
        {
            // Rejects blank names, names holding any character Path.GetInvalidFileNameChars
            // reports, which includes the directory separator, and names made only of dots such as
            // . or .., so the new folder is created directly in parent.
            if (string.IsNullOrWhiteSpace(newFolderName) || newFolderName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || newFolderName.Trim('.').Length == 0)
            {
                return false;
            }

            var parent = string.IsNullOrEmpty(path) ? Root(folderType) : GetAbsolutePath(path, folderType);
            if (!IsFolderSet(folderType) || !Below(parent, Root(folderType)) || !Directory.Exists(parent))
            {
                return false;
            }

            // CreateDirectory leaves an existing folder as it is, so true is returned in that case
            // too.
            Directory.CreateDirectory(Path.Combine(parent, newFolderName));
            return true;
        }

        /// <summary>
        /// Paths outside the root, or any path when no root is set, come back unchanged. Example:
        /// root D:\Sync and path D:\Sync\Team\A give Team\A, and the root itself gives an empty
        /// string.
        /// </summary>
        public string GetRelativePath(string path, FolderType folderType)
        {
            var root = Root(folderType);
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(root) || !Below(path, root))
            {
                return path;
            }

            return Path.GetFullPath(path).Substring(Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar).Length).TrimStart(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Empty, rooted or unset-root input is returned as given. Backslashes become the platform
        /// separator before combining, and GetFullPath folds . and .. segments, so ..\x lands
        /// beside the root and fails the callers' Below checks.
        /// </summary>
        public string GetAbsolutePath(string path, FolderType folderType)
        {
            if (string.IsNullOrEmpty(path) || Path.IsPathRooted(path) || string.IsNullOrEmpty(Root(folderType)))
            {
                return path;
            }

            return Path.GetFullPath(Path.Combine(Root(folderType), path.Replace('\\', Path.DirectorySeparatorChar)));
        }

        private string Root(FolderType folderType)
        {
            // FolderType.Library reads LibraryFolder and every other type reads SyncFolder. The
            // setting is read on each call, so a changed root takes effect without a new instance.
            return folderType == FolderType.Library ? _applicationSettingRepository.GetLibraryFolder() : _applicationSettingRepository.GetSyncFolder();
        }

        private static bool Below(string path, string root)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(root))
            {
                return false;
            }

            // Example: root C:\Media gives prefix C:\Media\. C:\Media\A passes and C:\MediaOld
            // fails. C:\Media itself passes because it gets the same trailing separator.
            var full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return full.StartsWith(Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        private static bool Same(string a, string b)
        {
            // Both paths must be resolvable; GetFullPath is applied to each before comparing.
            return string.Equals(Path.GetFullPath(a).TrimEnd(Path.DirectorySeparatorChar), Path.GetFullPath(b).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
        }
    }
}
