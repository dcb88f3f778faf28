/*
 * File storage for the two image libraries, with Folder choosing the directory by library type:
 * LibraryLayout maps to Content/LibraryLayout and every other type to Content/LibraryZone.
 * Incoming names are cut to their last path segment by GetFileName before any file access, so only
 * the file-name part of a client path is used. CreateFile writes the stream and audits the upload.
 * ListFiles is static so LayoutManager can call it without an instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// The site's image libraries: zone images in Content/LibraryZone and layout images in Content/LibraryLayout,
    /// under the application's folder. A stored image replaces one of the same name.
    /// </summary>
    public class LibraryManager : ILibraryManager
    {
        private readonly ILogService _logService;
        private readonly IAuditLogWriter _auditLog;

        public LibraryManager(ILogService logService, IAuditLogWriter auditLog)
        {
            if (logService == null) throw new ArgumentNullException("logService");
            if (auditLog == null) throw new ArgumentNullException("auditLog");

            _logService = logService;
            _auditLog = auditLog;
        }

        /// <summary>
        /// The name is reduced the same way CreateFile reduces it, so both agree on which file a
        /// client path refers to.
        /// </summary>
        public bool FileExist(string fileName, LibraryType libraryType)
        {
            return File.Exists(Path.Combine(Folder(libraryType), GetFileName(fileName)));
        }

        public void CreateFile(IRequestContext context, string fileName, LibraryType libraryType, Stream content)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (content == null) throw new ArgumentNullException("content");

            var name = GetFileName(fileName);
            // A name that is empty after reduction is refused, such as a path ending in a
            // separator.
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("The file must have a name.", "fileName");

            try
            {
                // Creates the library folder on first upload and does nothing when it already
                // exists.
                Directory.CreateDirectory(Folder(libraryType));
                // File.Create truncates an existing file of the same name, which is how a stored
                // image replaces an earlier one.
                using (var file = File.Create(Path.Combine(Folder(libraryType), name)))
                {
                    // Copies from the stream's current position to its end.
                    content.CopyTo(file);
                }

                // Layout uploads are audited under Layouts and every other library under Zones,
                // with the reduced name.
                _auditLog.Write(context.UserName, AuditLogActionPerformed.Create, libraryType == LibraryType.LibraryLayout ? AuditLogSection.Layouts : AuditLogSection.Zones, name, "Library");
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context, fileName, libraryType);
                throw;
            }
        }

        /// <summary>Browsers may send a file's full client path, with either separator.</summary>
        public string GetFileName(string fileName)
        {
            // Example: "C:\img\a.png " gives "a.png"; null gives an empty string.
            return (fileName ?? string.Empty).Split('\\', '/').Last().Trim();
        }

        /// <summary>The library's files whose name holds the name, by name.</summary>
        internal static string[] ListFiles(LibraryType libraryType, string name)
        {
            // Filtering and sorting look only at the file name, case-insensitively, while the
            // entries returned are full paths. A missing folder gives an empty array rather than
            // an exception.
            var folder = Folder(libraryType);
            if (!Directory.Exists(folder))
            {
                return new string[0];
            }

            return Directory.GetFiles(folder)
                .Where(f => string.IsNullOrEmpty(name) || Path.GetFileName(f).IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(f => Path.GetFileName(f), StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        private static string Folder(LibraryType libraryType)
        {
            // The folder is resolved against the application base directory, not the process's
            // current directory.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", libraryType == LibraryType.LibraryLayout ? "LibraryLayout" : "LibraryZone");
        }
    }
}
