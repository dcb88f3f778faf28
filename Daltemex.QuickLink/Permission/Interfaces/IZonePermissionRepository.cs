/*
 * Declares the store behind zone permissions: group grants on assets (GroupPermission, looked up
 * by asset kind and id), rights held inside a zone (ZonePermission), a user's groups, and the zone
 * ids a user reaches. Changes come in batches and report success as a bool.
 */
using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.Permission.Interfaces
{
    /// <summary>
    /// Group grants on zones and group permissions inside zones.
    /// </summary>
    public interface IZonePermissionRepository
    {
        IEnumerable<GroupPermission> GetAllGroupPermissionsByAssetId(PermissionedAsset asset, long assetId);

        IEnumerable<ZonePermission> GetAllZonePermissionsByAssetId(long zoneId);

        long[] GetPermissionedZonesByGroupList(IRequestContext context, GroupPermissionType permissionType);

        long[] GetPermissionedZonesByZoneAllEditorsApproveOverride(IRequestContext context);

        IEnumerable<Group> GetAllUserGroupsByUserId(long id);

        long[] GetAllGroupsByUserIdentifier(string uniqueIdentifier);

        /// <summary>
        /// GrantAccess and RevokeAccess change group grants, while AssignZonePermission and
        /// UnassignZonePermission change in-zone rights.
        /// </summary>
        bool GrantAccess(IList<GroupPermission> permissionsToAdd);

        bool RevokeAccess(IList<GroupPermission> permissionsToRemove);

        bool AssignZonePermission(IList<ZonePermission> permissionsToAdd);

        bool UnassignZonePermission(IList<ZonePermission> permissionsToRemove);

        bool DeletePermissionsByGroupId(long groupId);

        bool DeleteGroupPermissionsByAsset(PermissionedAsset asset, long assetId);

        bool DeletePermissionsByZoneId(long zoneId);
    }
}
