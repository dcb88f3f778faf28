using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.Permission.Interfaces
{
    /// <summary>
    /// Which layouts a user may use.
    /// </summary>
    public interface ILayoutPermissionService
    {
        /// <summary>Null for an administrator (every layout).</summary>
        long[] GetPermissionedLayoutIdsByRequestContext(IRequestContext context);

        bool HasPermission(IRequestContext context, GroupPermissionType permissionType, Layout layout);
    }
}
