using System;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.Logging.Interfaces;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// The pages users visited.
    /// </summary>
    public class PageVisitManager : IPageVisitManager
    {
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
    }
}
