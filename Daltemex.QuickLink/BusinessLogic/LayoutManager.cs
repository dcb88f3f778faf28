/*
 * Layout management over a repository, with each write following one pattern. The write checks its
 * arguments, calls the store, writes an audit entry and sends a change notice. On any exception it
 * logs the arguments and rethrows. Update and delete first load the stored layout through
 * GetLayoutById, so an unknown id throws LayoutNotFoundException before anything changes. Search
 * filters the full layout list in memory by the caller's permitted ids and a name substring, then
 * pages it. Image files come from LibraryManager's static listing and are returned as
 * application-relative paths.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Notification;
using Daltemex.QuickLink.Permission.Interfaces;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// Layouts: a new layout is audited and announced to the users of its zones (administrators while
    /// it has none). A layout with zones is not deleted. The layout images are the files of the site's
    /// Content/LibraryLayout folder.
    /// </summary>
    public class LayoutManager : ILayoutManager
    {
        private readonly ILogService _logService;
        private readonly IAuditLogWriter _auditLog;
        private readonly ILayoutRepository _layoutRepository;
        private readonly ILayoutPermissionService _layoutPermissionService;
        private readonly INotificationManager _notificationManager;
        private readonly IZoneRepository _zoneRepository;

        /// <summary>
        /// Every dependency is required and a null one throws ArgumentNullException naming it, so
        /// the other members use the fields without null checks.
        /// </summary>
        public LayoutManager(ILogService logService, IAuditLogWriter auditLog, ILayoutRepository layoutRepository,
            ILayoutPermissionService layoutPermissionService, INotificationManager notificationManager, IZoneRepository zoneRepository)
        {
            if (logService == null) throw new ArgumentNullException("logService");
            if (auditLog == null) throw new ArgumentNullException("auditLog");
            if (layoutRepository == null) throw new ArgumentNullException("layoutRepository");
            if (layoutPermissionService == null) throw new ArgumentNullException("layoutPermissionService");
            if (notificationManager == null) throw new ArgumentNullException("notificationManager");
            if (zoneRepository == null) throw new ArgumentNullException("zoneRepository");

            _logService = logService;
            _auditLog = auditLog;
            _layoutRepository = layoutRepository;
            _layoutPermissionService = layoutPermissionService;
            _notificationManager = notificationManager;
            _zoneRepository = zoneRepository;
        }

        /// <summary>
        /// The layout is stored with the given image name, then audited and announced, and true is
        /// returned when no step throws. A failure in any step is logged with the arguments and
        /// rethrown, so an audit or notice failure still surfaces as an exception after the store
        /// call has already run.
        /// </summary>
        public bool AddLayout(Layout layout, string imageName, IRequestContext context)
        {
            if (layout == null) throw new ArgumentNullException("layout");
            if (context == null) throw new ArgumentNullException("context");
            if (string.IsNullOrWhiteSpace(layout.Name)) throw new ArgumentException("The layout must have a name.", "layout");

            try
            {
                // The image name is written onto the caller's object, null included, so the caller
                // sees the change.
                layout.ImageName = imageName;
                _layoutRepository.AddLayout(layout);
                _auditLog.Write(context.UserName, AuditLogActionPerformed.Create, AuditLogSection.Layouts, layout.Name);
                // layout.Id is read after AddLayout, so the notice carries whatever id the
                // repository left on the object.
                _notificationManager.SendLayoutChange(context, layout.Id, layout.Name, ActionPerformed.Add);
                return true;
            }
            catch (Exception ex)
            {
                // GetCurrentMethod hands the logger this method's reflection info, and the bare
                // throw keeps the original stack trace.
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), layout, imageName, context);
                throw;
            }
        }

        /// <summary>
        /// An unknown id throws rather than returning null. DeleteLayout and UpdateLayout call this
        /// before their try blocks, so they stop on that case without logging it.
        /// </summary>
        public Layout GetLayoutById(long layoutId)
        {
            var layout = _layoutRepository.GetLayoutById(layoutId);
            if (layout == null)
            {
                throw new LayoutNotFoundException(string.Format(CultureInfo.InvariantCulture, "Layout {0} does not exist.", layoutId));
            }

            return layout;
        }

        public bool HasPermission(IRequestContext context, GroupPermissionType permissionType, Layout layout)
        {
            return _layoutPermissionService.HasPermission(context, permissionType, layout);
        }
    /// <summary>
    /// A null permitted-id set means no restriction by id; otherwise only layouts whose id it
    /// contains are kept. The name match is a case-insensitive substring, and a null or empty name
    /// matches all. Example: 25 matches, startIndex 20 and pageSize 10 give totalRecords 25 and the
    /// last 5 layouts; a negative startIndex counts as 0.
    /// </summary>
    public IEnumerable<Layout> SearchLayoutByName(IRequestContext context, string name, long startIndex, int pageSize, out long totalRecords)
        {
            if (context == null) throw new ArgumentNullException("context");

            var permitted = _layoutPermissionService.GetPermissionedLayoutIdsByRequestContext(context);
            var layouts = _layoutRepository.GetAllLayouts()
                .Where(l => (permitted == null || permitted.Contains(l.Id)) && (string.IsNullOrEmpty(name) || l.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0))
                .ToArray();
            // The count is taken before paging, so it covers every match and not just the returned
            // page.
            totalRecords = layouts.Length;
            return layouts.Skip((int)Math.Max(startIndex, 0)).Take(pageSize).ToArray();
        }

        /// <summary>
        /// False is returned, with no audit entry and no notice, when any zone still uses the
        /// layout or the repository reports the delete failed. The zone check runs first, so the
        /// repository delete is never called for a layout in use. The layout is loaded beforehand
        /// to throw on an unknown id and to keep its name for the audit entry.
        /// </summary>
        public bool DeleteLayout(long layoutId, IRequestContext context)
        {
            if (context == null) throw new ArgumentNullException("context");

            var layout = GetLayoutById(layoutId);
            try
            {
                if (_zoneRepository.GetZoneByLayoutId(layoutId).Any() || !_layoutRepository.DeleteLayout(layoutId))
                {
                    return false;
                }

                _auditLog.Write(context.UserName, AuditLogActionPerformed.Delete, AuditLogSection.Layouts, layout.Name);
                _notificationManager.SendLayoutChange(context, layout.Id, layout.Name, ActionPerformed.Delete);
                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), layoutId, context);
                throw;
            }
        }

        /// <summary>An empty image name keeps the layout's image.</summary>
        public bool UpdateLayout(Layout layout, string imageName, IRequestContext context)
        {
            if (layout == null) throw new ArgumentNullException("layout");
            if (context == null) throw new ArgumentNullException("context");
            if (string.IsNullOrWhiteSpace(layout.Name)) throw new ArgumentException("The layout must have a name.", "layout");

            // The stored copy supplies the old values for the audit entries and the image to keep
            // when none is given.
            var stored = GetLayoutById(layout.Id);
            try
            {
                // Example: stored image a.png with an empty imageName stays a.png; imageName b.png
                // gives b.png and an ImageName audit entry.
                layout.ImageName = string.IsNullOrEmpty(imageName) ? stored.ImageName : imageName;
                // A false update returns false with no audit entries and no notice.
                if (!_layoutRepository.UpdateLayout(layout))
                {
                    return false;
                }

                // One audit entry is written per changed field, with field name, old value and new
                // value. Null and empty count as equal, so a Description going from null to empty
                // writes nothing.
                foreach (var change in new[]
                {
                    new[] { "Name", stored.Name, layout.Name },
                    new[] { "Description", stored.Description, layout.Description },
                    new[] { "ImageName", stored.ImageName, layout.ImageName }
                }.Where(c => (c[1] ?? string.Empty) != (c[2] ?? string.Empty)))
                {
                    _auditLog.Write(context.UserName, AuditLogActionPerformed.Update, AuditLogSection.Layouts, layout.Name, change[0], change[1], change[2]);
                }

                // The notice is sent after every successful update, even one that changed no
                // field.
                _notificationManager.SendLayoutChange(context, layout.Id, layout.Name, ActionPerformed.Edit);
                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), layout, imageName, context);
                throw;
            }
        }

        /// <summary>
        /// Pages the sorted, name-filtered layout images and maps each full path to its file name
        /// under ~/Content/LibraryLayout/. totalFiles counts all matches before paging, and a
        /// missing folder gives zero and an empty list.
        /// </summary>
        public IEnumerable<string> GetLibraryFileList(string name, long startIndex, int pageSize, out long totalFiles)
        {
            var files = LibraryManager.ListFiles(LibraryType.LibraryLayout, name);
            totalFiles = files.Length;
            return files.Skip((int)Math.Max(startIndex, 0)).Take(pageSize).Select(f => "~/Content/LibraryLayout/" + Path.GetFileName(f)).ToArray();
        }
    }
}
