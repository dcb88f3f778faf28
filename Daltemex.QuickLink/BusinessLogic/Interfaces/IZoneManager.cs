using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// Zones, and who may use them.
    /// </summary>
    public interface IZoneManager
    {
        bool CreateZone(IRequestContext context, Zone zone, ZoneTypeDetail zoneTypeDetail);

        /// <summary>The zone with its permissions; null when there is none.</summary>
        Zone GetZoneById(long zoneId);

        bool HasAccess(IRequestContext context, GroupPermissionType permissionType, Zone zone);

        bool HasPermission(IRequestContext context, ZonePermissionType permissionType, Zone zone);
    }
}
