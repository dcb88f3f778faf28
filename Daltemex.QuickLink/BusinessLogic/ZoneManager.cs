/*
 * Creates, updates and deletes zones and answers queries about them. Each write resolves the
 * zone's layout first and completes the type details. It then saves the zone and its permissions
 * through the permission service, and only on success writes the audit log and sends
 * notifications. Reads load permissions into a zone, filter a layout's zones by the user's view
 * permission, and page results in memory. Text zones get a mapping for every cell of their range,
 * and content zones get absolute folder paths.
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
    /// Zones: a zone is stored with what it shows and its permissions, audited, and announced as a zone
    /// change and as a permission change. A content zone's folders may be given below the roots of the
    /// media folders and are kept full. A text zone has a cell for each cell of its range; the cells the
    /// zone gives a name or a type keep them, the others are named by their location.
    /// </summary>
    public class ZoneManager : IZoneManager
    {
        private readonly ILogService _logService;
        private readonly IAuditLogWriter _auditLog;
        private readonly IZoneRepository _zoneRepository;
        private readonly ILayoutRepository _layoutRepository;
        private readonly IZonePermissionService _zonePermissionService;
        private readonly INotificationManager _notificationManager;
        private readonly IMediaFolderManager _mediaFolderManager;

        public ZoneManager(ILogService logService, IAuditLogWriter auditLog, IZoneRepository zoneRepository, ILayoutRepository layoutRepository,
            IZonePermissionService zonePermissionService, INotificationManager notificationManager, IMediaFolderManager mediaFolderManager)
        {
            if (logService == null) throw new ArgumentNullException("logService");
            if (auditLog == null) throw new ArgumentNullException("auditLog");
            if (zoneRepository == null) throw new ArgumentNullException("zoneRepository");
            if (layoutRepository == null) throw new ArgumentNullException("layoutRepository");
            if (zonePermissionService == null) throw new ArgumentNullException("zonePermissionService");
            if (notificationManager == null) throw new ArgumentNullException("notificationManager");
            if (mediaFolderManager == null) throw new ArgumentNullException("mediaFolderManager");

            _logService = logService;
            _auditLog = auditLog;
            _zoneRepository = zoneRepository;
            _layoutRepository = layoutRepository;
            _zonePermissionService = zonePermissionService;
            _notificationManager = notificationManager;
            _mediaFolderManager = mediaFolderManager;
        }

        /// <summary>
        /// The zone's layout must exist. False when its permissions could not be saved.
        /// </summary>
        public bool CreateZone(IRequestContext context, Zone zone, ZoneTypeDetail zoneTypeDetail)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (zone == null) throw new ArgumentNullException("zone");
            if (string.IsNullOrWhiteSpace(zone.Name)) throw new ArgumentException("The zone must have a name.", "zone");

            try
            {
                // Resolving the layout first throws for an unknown layout id before anything is
                // stored. The layout's id and name are also needed for the notification.
                var layout = Layout(zone.LayoutId);
                // A null detail is replaced by an empty one, so Complete always has an object to
                // fill.
                zone.ZoneTypeDetail = Complete(zone.ZoneType, zoneTypeDetail ?? new ZoneTypeDetail());
                // The zone is added before its permissions are saved. If saving the permissions
                // then returns false, the added zone stays stored, and no audit entry or
                // notification is written.
                _zoneRepository.AddZone(zone);
                if (!_zonePermissionService.SavePermissions(context, zone))
                {
                    return false;
                }

                _auditLog.Write(context.UserName, AuditLogActionPerformed.Create, AuditLogSection.Zones, zone.Name);
                _notificationManager.SendZoneChange(context, zone.Id, zone.Name, layout.Id, layout.Name, ActionPerformed.Add, zone);
                // No earlier zone exists, so null is passed as the previous state.
                _notificationManager.SendPermissionChange(context, null, zone);
                return true;
            }
            catch (Exception ex)
            {
                // The zone is logged with its inputs and the exception is rethrown. A false return
                // does not pass through here.
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context, zone, zoneTypeDetail);
                throw;
            }
        }

        /// <summary>The zone stays in its layout; its permissions are replaced by those given.</summary>
        public bool UpdateZone(IRequestContext context, Zone zone, ZoneTypeDetail zoneTypeDetail)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (zone == null) throw new ArgumentNullException("zone");
            if (string.IsNullOrWhiteSpace(zone.Name)) throw new ArgumentException("The zone must have a name.", "zone");

            // This read happens outside the try, so an unknown id throws without being logged
            // here. The stored copy, with its permissions loaded, serves as the before state for
            // the audit and the permission notice.
            var stored = GetZoneById(zone.Id);
            try
            {
                var layout = Layout(stored.LayoutId);
                // The caller's layout id is ignored and replaced by the stored one.
                zone.LayoutId = stored.LayoutId;
                zone.ZoneTypeDetail = Complete(zone.ZoneType, zoneTypeDetail ?? new ZoneTypeDetail());
                // Permissions are saved only if the zone row was updated. If the row updates but
                // the permissions fail, false is returned with the zone changes kept and nothing
                // audited.
                if (!_zoneRepository.UpdateZone(zone) || !_zonePermissionService.SavePermissions(context, zone))
                {
                    return false;
                }

                // Each changed field gets one audit entry, compared as strings. Null and empty
                // count as equal, so a description going from null to "" writes nothing. Flags
                // compare by their text, "True" against "False".
                foreach (var change in new[]
                {
                    new[] { "Name", stored.Name, zone.Name },
                    new[] { "Description", stored.Description, zone.Description },
                    new[] { "RequiresApproval", stored.RequiresApproval.ToString(), zone.RequiresApproval.ToString() },
                    new[] { "AllEditorsApprove", stored.AllEditorsApprove.ToString(), zone.AllEditorsApprove.ToString() }
                }.Where(c => (c[1] ?? string.Empty) != (c[2] ?? string.Empty)))
                {
                    _auditLog.Write(context.UserName, AuditLogActionPerformed.Update, AuditLogSection.Zones, zone.Name, change[0], change[1], change[2]);
                }

                _notificationManager.SendZoneChange(context, zone.Id, zone.Name, layout.Id, layout.Name, ActionPerformed.Edit, zone);
                // The stored copy, read before the update, is passed as the earlier state.
                _notificationManager.SendPermissionChange(context, stored, zone);
                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context, zone, zoneTypeDetail);
                throw;
            }
        }

        /// <summary>The zone's permissions go with it.</summary>
        public bool DeleteZone(IRequestContext context, long zoneId)
        {
            if (context == null) throw new ArgumentNullException("context");

            // An unknown id throws from GetZoneById before the try, so it is not logged here.
            var zone = GetZoneById(zoneId);
            try
            {
                var layout = Layout(zone.LayoutId);
                // Permissions are removed before the zone, and this call's outcome is not checked.
                // If the zone delete then returns false, the permissions are already gone and
                // nothing is audited.
                _zonePermissionService.DeletePermissionsByZone(context, zone);
                if (!_zoneRepository.DeleteZone(zoneId))
                {
                    return false;
                }

                _auditLog.Write(context.UserName, AuditLogActionPerformed.Delete, AuditLogSection.Zones, zone.Name);
                // Unlike create and update, no permission change is sent on delete.
                _notificationManager.SendZoneChange(context, zone.Id, zone.Name, layout.Id, layout.Name, ActionPerformed.Delete, zone);
                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context, zoneId);
                throw;
            }
        }

        public Zone GetZoneById(long zoneId)
        {
            var zone = _zoneRepository.GetZoneById(zoneId);
            if (zone == null)
            {
                // A missing zone also raises LayoutNotFoundException, with a message naming the
                // zone.
                throw new LayoutNotFoundException(string.Format(CultureInfo.InvariantCulture, "Zone {0} does not exist.", zoneId));
            }

            // Permissions are loaded through a ref parameter, so the zone returned may be a
            // different instance from the one read.
            _zonePermissionService.LoadPermissions(ref zone);
            return zone;
        }

        /// <summary>
        /// Callers name the zone by id; the stored zone decides (its all-editors-approve flag counts for
        /// editors).
        /// </summary>
        public bool HasAccess(IRequestContext context, GroupPermissionType permissionType, Zone zone)
        {
            if (zone == null) throw new ArgumentNullException("zone");

            // If no zone is stored under the given id, the zone as passed is used instead.
            return _zonePermissionService.HasAccess(context, permissionType, _zoneRepository.GetZoneById(zone.Id) ?? zone);
        }

        public bool HasPermission(IRequestContext context, ZonePermissionType permissionType, Zone zone)
        {
            // Unlike HasAccess, the zone is passed on as given and not reloaded.
            return _zonePermissionService.HasPermission(context, permissionType, zone);
        }

        public IEnumerable<Zone> SearchZoneByName(IRequestContext context, long layoutId, string name, long startIndex, int pageSize, out long totalCount)
        {
            // Filtering covers all of the layout's permitted zones in memory. An empty name
            // matches every zone, and matching is a case-insensitive substring test, so "lobby"
            // matches "Main Lobby".
            var zones = Permitted(context, layoutId).Where(z => string.IsNullOrEmpty(name) || z.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
            // The count is taken before paging, so it is the total number of matches, not the page
            // size.
            totalCount = zones.Length;
            // A negative start index is treated as 0, so -5 returns the first page.
            return zones.Skip((int)Math.Max(startIndex, 0)).Take(pageSize).ToArray();
        }

        public long GetZoneCountByLayoutId(IRequestContext context, long layoutId)
        {
            // Uses the same view filter as the search, so it equals SearchZoneByName's total when
            // the name is empty.
            return Permitted(context, layoutId).Count();
        }

        public IDictionary<string, string> GetZoneType()
        {
            // Only these two zone types are offered, each keyed by its numeric value written in
            // invariant culture.
            return new Dictionary<string, string>
            {
                { ((int)ZoneType.Content).ToString(CultureInfo.InvariantCulture), nameof(ZoneType.Content) },
                { ((int)ZoneType.Text).ToString(CultureInfo.InvariantCulture), nameof(ZoneType.Text) }
            };
        }

        public IDictionary<string, string> GetCellDataType()
        {
            // Every CellDataType value is listed, keyed by its number. Two members sharing a value
            // would make ToDictionary throw on the duplicate key.
            return Enum.GetValues(typeof(CellDataType)).Cast<CellDataType>().ToDictionary(t => ((int)t).ToString(CultureInfo.InvariantCulture), t => t.ToString());
        }

        public IEnumerable<string> GetLibraryFileList(string name, int startIndex, int pageSize, out long totalCount)
        {
            // Files come from the static LibraryManager and are paged in memory, the same way as
            // in SearchZoneByName.
            var files = LibraryManager.ListFiles(LibraryType.Library, name);
            totalCount = files.Length;
            return files.Skip(Math.Max(startIndex, 0)).Take(pageSize).ToArray();
        }

        public IEnumerable<MetadataField> GetMetadataFieldByZoneId(long zoneId)
        {
            var zone = _zoneRepository.GetZoneById(zoneId);
            // An unknown zone, or one without type details, gives an empty list instead of
            // throwing as GetZoneById does. Permissions are not loaded here.
            if (zone == null || zone.ZoneTypeDetail == null)
            {
                return new MetadataField[0];
            }

            // Each metadata name becomes a field with an empty value for the caller to fill.
            return zone.ZoneTypeDetail.Metadata.Select(m => new MetadataField { Name = m, Value = string.Empty }).ToArray();
        }

        /// <summary>The layout's zones the user may view, by name; all of them for administrators.</summary>
        private IEnumerable<Zone> Permitted(IRequestContext context, long layoutId)
        {
            if (context == null) throw new ArgumentNullException("context");

            // A null id list lets every zone through, while an empty list lets none through.
            var permitted = _zonePermissionService.GetPermissionedZonesIdList(context, GroupPermissionType.View);
            // The zones are sorted by name ignoring case, so paging in SearchZoneByName walks them
            // in name order.
            return _zoneRepository.GetZoneByLayoutId(layoutId).Where(z => permitted == null || permitted.Contains(z.Id)).OrderBy(z => z.Name, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Throws instead of returning null, so callers can use the result directly.
        /// </summary>
        private Layout Layout(long layoutId)
        {
            var layout = _layoutRepository.GetLayoutById(layoutId);
            if (layout == null)
            {
                throw new LayoutNotFoundException(string.Format(CultureInfo.InvariantCulture, "Layout {0} does not exist.", layoutId));
            }

            return layout;
        }

        /// <summary>
        /// Fills in a zone's type details in place and returns the same object. A text zone gets a
        /// mapping for every cell in its range, and any other type gets its two folders resolved to
        /// absolute paths.
        /// </summary>
        private ZoneTypeDetail Complete(ZoneType zoneType, ZoneTypeDetail detail)
        {
            if (zoneType == ZoneType.Text)
            {
                // The given mappings are copied because the collection is replaced below. Mappings
                // whose location falls outside the range are dropped.
                var named = detail.DataPipeMappingCollection.ToArray();
                var cells = new List<ZoneDataPipeMapping>();
                // Both bounds are inclusive, so rows 1 to 2 and columns 1 to 3 give six cells. An
                // ending value below its start gives no cells.
                for (var row = detail.StartingRow; row <= detail.EndingRow; row++)
                {
                    for (var column = detail.StartingColumn; column <= detail.EndingColumn; column++)
                    {
                        // For example, sheet 1, row 2, column 3 gives "S1R2C3". A given mapping
                        // keeps its name and type only if its CellLocation equals this text
                        // exactly.
                        var location = string.Format(CultureInfo.InvariantCulture, "S{0}R{1}C{2}", detail.Sheet, row, column);
                        // If several given mappings share a location, only the first one is used.
                        var given = named.FirstOrDefault(m => m.CellLocation == location);
                        // A blank given name falls back to the location, and a cell with no given
                        // mapping is typed Text.
                        cells.Add(new ZoneDataPipeMapping
                        {
                            CellLocation = location,
                            Name = given == null || string.IsNullOrWhiteSpace(given.Name) ? location : given.Name,
                            CellDataType = given == null ? CellDataType.Text : given.CellDataType
                        });
                    }
                }

                detail.DataPipeMappingCollection = cells;
                return detail;
            }

            // This runs for every type other than Text. The sync and library folders are resolved
            // by their own folder types.
            detail.DestinationFolder = _mediaFolderManager.GetAbsolutePath(detail.DestinationFolder, FolderType.Sync);
            detail.LibraryFolder = _mediaFolderManager.GetAbsolutePath(detail.LibraryFolder, FolderType.Library);
            return detail;
        }
    }
}
