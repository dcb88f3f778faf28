using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// Layouts, and who may use them.
    /// </summary>
    public interface ILayoutManager
    {
        bool AddLayout(Layout layout, string imageName, IRequestContext context);

        /// <summary>Throws LayoutNotFoundException when there is no such layout.</summary>
        Layout GetLayoutById(long layoutId);

        bool HasPermission(IRequestContext context, GroupPermissionType permissionType, Layout layout);
    }
}
