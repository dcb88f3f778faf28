using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// The pages users visited.
    /// </summary>
    public interface IPageVisitManager
    {
        void CreatePageVisit(PageVisit pageVisit);

        /// <summary>The user's latest visits, one a page, latest first.</summary>
        IEnumerable<PageVisit> GetPageVisitByUserId(IRequestContext context);
    }
}
