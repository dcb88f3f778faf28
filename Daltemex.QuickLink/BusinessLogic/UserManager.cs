using System;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Security.Interfaces;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// QuickLink users and their directory accounts.
    /// </summary>
    public class UserManager : IUserManager
    {
        private readonly IActiveDirectoryQuerier _activeDirectoryQuerier;
        private readonly IGroupRepository _groupRepository;
        private readonly IUserRepository _userRepository;
        private readonly ILogService _logService;
        private readonly IAuditLogWriter _auditLog;
        private readonly IPageVisitManager _pageVisitManager;

        public UserManager(IActiveDirectoryQuerier activeDirectoryQuerier, IGroupRepository groupRepository, IUserRepository userRepository,
            ILogService logService, IAuditLogWriter auditLog, IPageVisitManager pageVisitManager)
        {
            if (activeDirectoryQuerier == null) throw new ArgumentNullException("activeDirectoryQuerier");
            if (groupRepository == null) throw new ArgumentNullException("groupRepository");
            if (userRepository == null) throw new ArgumentNullException("userRepository");
            if (logService == null) throw new ArgumentNullException("logService");
            if (auditLog == null) throw new ArgumentNullException("auditLog");
            if (pageVisitManager == null) throw new ArgumentNullException("pageVisitManager");

            _activeDirectoryQuerier = activeDirectoryQuerier;
            _groupRepository = groupRepository;
            _userRepository = userRepository;
            _logService = logService;
            _auditLog = auditLog;
            _pageVisitManager = pageVisitManager;
        }
    }
}
