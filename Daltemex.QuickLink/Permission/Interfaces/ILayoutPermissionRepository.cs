namespace Daltemex.QuickLink.Permission.Interfaces
{
    /// <summary>
    /// Layouts reached through the zones a user's groups are granted.
    /// </summary>
    public interface ILayoutPermissionRepository
    {
        long[] GetPermissionedLayoutsByGroupList(IRequestContext context);

        long[] GetPermissionedLayoutsByZoneAllEditorsApproveOverride(IRequestContext context);
    }
}
