/*
 * Records page visits through the repository and returns a user's visits reduced to one per URL
 * and capped at RecentCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// The pages users visited; the home page lists a user's last ten pages, each once.
    /// </summary>
    public class PageVisitManager : IPageVisitManager
    {
        private const int RecentCount = 10;

        private readonly ILogService _logService;
        private readonly IAuditLogWriter _auditLog;
        private readonly IPageVisitRepository _pageVisitRepository;

        public PageVisitManager(ILogService logService, IAuditLogWriter auditLog, IPageVisitRepository pageVisitRepository)
        {
            if (logService == null) throw new ArgumentNullException("logService");
            if (auditLog == null) throw new ArgumentNullException("auditLog");
            if (pageVisitRepository == null) throw new ArgumentNullException("pageVisitRepository");

            _logService = logService;
            _auditLog = auditLog;
            _pageVisitRepository = pageVisitRepository;
        }

        public void CreatePageVisit(PageVisit pageVisit)
        {
            if (pageVisit == null) throw new ArgumentNullException("pageVisit");

            // An unset visit time, the DateTime default, is filled with the current UTC time, and
            // a time the caller set is kept.
            if (pageVisit.Visited == DateTime.MinValue)
            {
                pageVisit.Visited = DateTime.UtcNow;
            }

            _pageVisitRepository.AddPageVisit(pageVisit);
        }

        public IEnumerable<PageVisit> GetPageVisitByUserId(IRequestContext context)
        {
            if (context == null) throw new ArgumentNullException("context");

            // GroupBy keeps groups in the order each URL first appears, and First takes that
            // appearance. Each URL is therefore represented by its earliest entry in the
            // repository's order, and Take keeps the first ten URLs. URLs differing only in case
            // count as one. Example: a, B, A, c gives a, B, c.
            return _pageVisitRepository.GetPageVisitsByUserId(context.UserId)
                .GroupBy(v => v.Url, StringComparer.OrdinalIgnoreCase).Select(g => g.First())
                .Take(RecentCount).ToArray();
        }
    }
}
