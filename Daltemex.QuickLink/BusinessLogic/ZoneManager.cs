using System;
using System.Globalization;
using System.Reflection;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Exceptions;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Notification;
using Daltemex.QuickLink.Permission.Interfaces;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// Zones: a new zone is stored with what it shows and its permissions, audited, and announced as a
    /// zone change and as a permission change.
    /// </summary>
    public class ZoneManager : IZoneManager
    {
        private readonly ILogService _logService;
        private readonly IAuditLogWriter _auditLog;
        private readonly IZoneRepository _zoneRepository;
        private readonly ILayoutRepository _layoutRepository;
        private readonly IZonePermissionService _zonePermissionService;
        private readonly INotificationManager _notificationManager;

        public ZoneManager(ILogService logService, IAuditLogWriter auditLog, IZoneRepository zoneRepository, ILayoutRepository layoutRepository,
            IZonePermissionService zonePermissionService, INotificationManager notificationManager)
        {
            if (logService == null) throw new ArgumentNullException("logService");
            if (auditLog == null) throw new ArgumentNullException("auditLog");
            if (zoneRepository == null) throw new ArgumentNullException("zoneRepository");
            if (layoutRepository == null) throw new ArgumentNullException("layoutRepository");
            if (zonePermissionService == null) throw new ArgumentNullException("zonePermissionService");
            if (notificationManager == null) throw new ArgumentNullException("notificationManager");

            _logService = logService;
            _auditLog = auditLog;
            _zoneRepository = zoneRepository;
            _layoutRepository = layoutRepository;
            _zonePermissionService = zonePermissionService;
            _notificationManager = notificationManager;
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
                var layout = _layoutRepository.GetLayoutById(zone.LayoutId);
                if (layout == null)
                {
                    throw new LayoutNotFoundException(string.Format(CultureInfo.InvariantCulture, "Layout {0} does not exist.", zone.LayoutId));
                }

                zone.ZoneTypeDetail = zoneTypeDetail;
                _zoneRepository.AddZone(zone);
                if (!_zonePermissionService.SavePermissions(context, zone))
                {
                    return false;
                }

                _auditLog.Write(context.UserName, AuditLogActionPerformed.Create, AuditLogSection.Zones, zone.Name);
                _notificationManager.SendZoneChange(context, zone.Id, zone.Name, layout.Id, layout.Name, ActionPerformed.Add, zone);
                _notificationManager.SendPermissionChange(context, null, zone);
                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context, zone, zoneTypeDetail);
                throw;
            }
        }

        public Zone GetZoneById(long zoneId)
        {
            var zone = _zoneRepository.GetZoneById(zoneId);
            if (zone != null)
            {
                _zonePermissionService.LoadPermissions(ref zone);
            }

            return zone;
        }

        /// <summary>
        /// Callers name the zone by id; the stored zone decides (its all-editors-approve flag counts for
        /// editors).
        /// </summary>
        public bool HasAccess(IRequestContext context, GroupPermissionType permissionType, Zone zone)
        {
            if (zone == null) throw new ArgumentNullException("zone");

            return _zonePermissionService.HasAccess(context, permissionType, _zoneRepository.GetZoneById(zone.Id) ?? zone);
        }

        public bool HasPermission(IRequestContext context, ZonePermissionType permissionType, Zone zone)
        {
            return _zonePermissionService.HasPermission(context, permissionType, zone);
        }
    }
}
