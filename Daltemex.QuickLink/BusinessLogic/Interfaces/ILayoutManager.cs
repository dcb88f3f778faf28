using System.Collections.Generic;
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

        /// <summary>One page of the layouts the user may use whose name holds the name.</summary>
        IEnumerable<Layout> SearchLayoutByName(IRequestContext context, string name, long startIndex, int pageSize, out long totalRecords);

        /// <summary>Throws LayoutNotFoundException when there is no such layout; false while it has zones.</summary>
        bool DeleteLayout(long layoutId, IRequestContext context);

        /// <summary>Throws LayoutNotFoundException when there is no such layout.</summary>
        bool UpdateLayout(Layout layout, string imageName, IRequestContext context);

        /// <summary>One page of the layout images (virtual paths under ~/Content/LibraryLayout/) whose name holds the name.</summary>
        IEnumerable<string> GetLibraryFileList(string name, long startIndex, int pageSize, out long totalFiles);
    }
}
