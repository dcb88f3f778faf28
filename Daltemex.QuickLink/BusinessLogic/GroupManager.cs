using System;
using System.Reflection;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Resources;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// QuickLink groups and their members; each change is audited under the acting user's name.
    /// </summary>
    public class GroupManager : IGroupManager
    {
        private readonly ILogService _logService;
        private readonly IAuditLogWriter _auditLog;
        private readonly IGroupRepository _groupRepository;
        private readonly IUserRepository _userRepository;

        public GroupManager(ILogService logService, IAuditLogWriter auditLog, IGroupRepository groupRepository, IUserRepository userRepository)
        {
            if (logService == null) throw new ArgumentNullException("logService");
            if (auditLog == null) throw new ArgumentNullException("auditLog");
            if (groupRepository == null) throw new ArgumentNullException("groupRepository");
            if (userRepository == null) throw new ArgumentNullException("userRepository");

            _logService = logService;
            _auditLog = auditLog;
            _groupRepository = groupRepository;
            _userRepository = userRepository;
        }

        /// <summary>
        /// A name already taken by another group is refused with E10004.
        /// </summary>
        public bool AddGroup(IRequestContext context, Group group, out CustomError customError)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (group == null) throw new ArgumentNullException("group");

            customError = new CustomError();
            try
            {
                if (_groupRepository.GetGroupByName(group.Name) != null)
                {
                    customError.ErrorCode = "E10004";
                    customError.ErrorMessage = ErrorLogResources.E10004;
                    return false;
                }

                _groupRepository.AddGroup(group);
                _auditLog.Write(context.UserName, AuditLogActionPerformed.Create, AuditLogSection.Groups, group.Name);
                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context, group);
                throw;
            }
        }

        public Group GetGroupById(long id, bool includeUsers)
        {
            return _groupRepository.GetGroupById(id, includeUsers) ?? new Group();
        }

        /// <summary>
        /// The account is looked up by its unique identifier and stored as given when it is new; the
        /// stored id is set on the user passed in.
        /// </summary>
        public bool AssociateUserToGroup(IUser user, Group group, string userName)
        {
            if (user == null) throw new ArgumentNullException("user");
            if (group == null) throw new ArgumentNullException("group");

            try
            {
                var stored = _userRepository.GetUserByUniqueIdentifier(user.UniqueIdentifier) ?? _userRepository.AddUser(user);
                user.Id = stored.Id;
                if (!_groupRepository.AddUserToGroup(stored.Id, group.Id))
                {
                    return false;
                }

                _auditLog.Write(userName, AuditLogActionPerformed.Update, AuditLogSection.Groups, group.Name, "Members", null, stored.DisplayName ?? stored.UniqueIdentifier);
                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), user, group, userName);
                throw;
            }
        }
    }
}
