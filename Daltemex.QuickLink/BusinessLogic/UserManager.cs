/*
 * Signs users in against the directory and works out their permission level, searches the
 * directory for users and groups, and reads and saves notification preferences. Sign-in validates
 * the credentials, runs a directory synchronization, and then reads the group-user cache. It
 * gathers the identifiers of the user and of the group accounts the user belongs to, and derives
 * the level from their QuickLink groups. When no preferences are stored, defaults are chosen by
 * permission level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Security;
using Daltemex.QuickLink.Security.Interfaces;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// QuickLink users and their directory accounts. A user's permission level is the highest of the
    /// QuickLink groups the user is in, directly or through directory groups added as accounts.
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

        /// <summary>
        /// An empty password is refused before the directory is asked. The members of the directory groups
        /// are refreshed first, so a user added to such a group has access at once; a user signing in for the
        /// first time is stored as an account.
        /// </summary>
        public bool TryValidateActiveDirectoryMember(string userName, string password, ref IUser user)
        {
            // A user name of only spaces is refused here, while a password of spaces is passed on
            // to the directory.
            if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrEmpty(password))
            {
                return false;
            }

            try
            {
                // A null member means the directory did not accept the credentials, and false is
                // returned with the ref parameter left unchanged.
                var member = _activeDirectoryQuerier.ValidateUser(userName, password);
                if (member == null)
                {
                    return false;
                }

                new ActiveDirectorySynchronizer(_activeDirectoryQuerier, _userRepository, _logService).SynchronizeNow();
                // These are the stored ids of the group accounts listing this member in the cache.
                // Distinct keeps each id once, and the array is also handed back as
                // InheritedUserIdList.
                var inherited = _userRepository.GetGroupUsersCacheByUserUniqueIdentifier(member.UniqueIdentifier).Select(c => c.UserId).Distinct().ToArray();
                // Group ids with no stored user are dropped. The member's own identifier comes
                // first, so a user with no groups still has their direct QuickLink groups looked
                // up.
                var identifiers = new[] { member.UniqueIdentifier }.Concat(inherited.Select(id => _userRepository.GetUserById(id)).Where(a => a != null).Select(a => a.UniqueIdentifier));
                // Groups granting NoAccess are filtered out here, so they neither grant access nor
                // lower the level from other groups.
                var levels = _groupRepository.GetGroupListByUserUniqueIdentifierList(identifiers.ToArray())
                    .Select(g => (PermissionLevel)g.PermissionLevelId).Where(l => l != PermissionLevel.NoAccess).ToArray();
                // A member of no QuickLink group, or only of NoAccess groups, is refused even with
                // valid credentials.
                if (levels.Length == 0)
                {
                    return false;
                }

                // On a first sign-in the member is stored as a new account. Either way the stored
                // id is copied onto the directory object returned to the caller.
                var stored = _userRepository.GetUserByUniqueIdentifier(member.UniqueIdentifier) ?? _userRepository.AddUser(member);
                member.Id = stored.Id;
                // Min takes the lowest enum value among the levels. With the class summary this
                // means higher permissions sit at lower enum values; for levels valued 2 and 3 the
                // user gets 2.
                member.PermissionLevel = levels.Min();
                member.InheritedUserIdList = inherited;
                user = member;
                return true;
            }
            catch (Exception ex)
            {
                // The failure is logged with the user name, not the password, and rethrown with
                // its original stack trace.
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), userName);
                throw;
            }
        }

        public IEnumerable<IUser> SearchActiveDirectoryUsers(SearchCriteria searchCriteria)
        {
            if (searchCriteria == null) throw new ArgumentNullException("searchCriteria");

            // Only the criteria's name is used, with the second argument fixed to false.
            return _activeDirectoryQuerier.SearchUsers(searchCriteria.Name, false);
        }

        public IEnumerable<IUser> SearchActiveDirectoryUsersByName(SearchCriteria searchCriteria)
        {
            // Gives the same result as SearchActiveDirectoryUsers, including its null check.
            return SearchActiveDirectoryUsers(searchCriteria);
        }

        public IEnumerable<IUser> SearchActiveDirectoryGroupsByName(SearchCriteria searchCriteria)
        {
            if (searchCriteria == null) throw new ArgumentNullException("searchCriteria");

            // Groups come back as IUser, since directory groups are added to QuickLink as
            // accounts.
            return _activeDirectoryQuerier.SearchGroupsByName(searchCriteria.Name);
        }

        /// <summary>
        /// Without saved preferences every notice of the level is on: administrators get them all, editors all
        /// but the audit log and option notices, contributors their rejections and the changes of zones and layouts.
        /// </summary>
        public UserPreference GetUserPreferencesByUniqueIdentifier(PermissionLevel permissionLevel, string uniqueIdentifier)
        {
            if (uniqueIdentifier == null) throw new ArgumentNullException("uniqueIdentifier");

            var preference = _userRepository.GetUserPreferencesByUniqueIdentifier(uniqueIdentifier);
            // A preference with an empty identifier counts as not stored. A stored one is returned
            // as is, whatever permission level was passed in.
            if (!string.IsNullOrEmpty(preference.UniqueIdentifier))
            {
                return preference;
            }

            // The defaults are built here and not saved; AddUserPreferences stores them. For
            // example, an Editor gets permission changes and pending approvals but not option
            // changes or audit log purges. Any other non-admin level gets only the four flags that
            // are always on.
            var administrator = permissionLevel == PermissionLevel.Administrator;
            var approver = administrator || permissionLevel == PermissionLevel.Editor;
            return new UserPreference
            {
                UniqueIdentifier = uniqueIdentifier,
                SendEmails = true,
                SendZoneChanges = true,
                SendLayoutChanges = true,
                SendPermissionChanges = approver,
                SendOptionsChanges = administrator,
                SendPurgeAuditLog = administrator,
                SendPendingApproval = approver,
                SendApprovalRejections = true
            };
        }

        public void AddUserPreferences(UserPreference userPreference)
        {
            if (userPreference == null) throw new ArgumentNullException("userPreference");

            try
            {
                // Failures are logged together with the preference object and rethrown.
                _userRepository.SaveUserPreferences(userPreference);
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), userPreference);
                throw;
            }
        }
    }
}
