using Daltemex.QuickLink.ConnectionStrings;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.Logging.Interfaces;

namespace Daltemex.QuickLink.DataAccess
{
    /// <summary>
    /// The pages users visited, in the main QuickLink database.
    /// </summary>
    public class PageVisitRepository : SqlCeRepositoryBase, IPageVisitRepository
    {
        public PageVisitRepository(ILogService logService, IQuickLinkConnectionString connectionString)
            : base(logService, connectionString)
        {
        }
    }
}
