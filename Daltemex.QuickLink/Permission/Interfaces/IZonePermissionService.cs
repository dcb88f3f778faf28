using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.Permission.Interfaces
{
    /// <summary>
    /// Which zones a user may use, and the upkeep of a zone's permissions.
    /// </summary>
    public interface IZonePermissionService
    {
        /// <summary>Null for an administrator (every zone).</summary>
        long[] GetPermissionedZonesIdList(IRequestContext context, GroupPermissionType permissionType);

        bool HasAccess(IRequestContext context, GroupPermissionType permissionType, Zone zone);

        bool HasPermission(IRequestContext context, ZonePermissionType permissionType, Zone zone);

        bool DeletePermissionsByGroup(IRequestContext context, Group group);

        bool DeletePermissionsByZone(IRequestContext context, Zone zone);

        bool SavePermissions(IRequestContext context, Zone zone);

        void LoadPermissions(ref Zone zone);
    }
}
