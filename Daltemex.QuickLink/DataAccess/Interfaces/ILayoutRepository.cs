using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.DataAccess.Interfaces
{
    /// <summary>
    /// Layouts.
    /// </summary>
    public interface ILayoutRepository
    {
        /// <summary>Null when there is no such layout.</summary>
        Layout GetLayoutById(long layoutId);

        /// <summary>Stores the layout and returns it with its new id.</summary>
        Layout AddLayout(Layout layout);

        IEnumerable<Layout> GetAllLayouts();

        bool UpdateLayout(Layout layout);

        bool DeleteLayout(long layoutId);
    }
}
