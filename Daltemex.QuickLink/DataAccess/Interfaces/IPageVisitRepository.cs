using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.DataAccess.Interfaces
{
    /// <summary>
    /// The pages a user visited.
    /// </summary>
    public interface IPageVisitRepository
    {
        PageVisit AddPageVisit(PageVisit pageVisit);

        /// <summary>The user's visits, latest first.</summary>
        IEnumerable<PageVisit> GetPageVisitsByUserId(long userId);
    }
}
