/*
 * Manages QuickLink groups and their membership over the group and user repositories. Each change
 * runs its checks first and reports a refusal through a CustomError code and a false result. Only
 * then does it call the repository and write an audit entry, and any exception is logged with the
 * call's arguments and rethrown. Deleting a group clears its zone permissions first, and a new
 * member account is completed from the directory before it is stored. Searches load the full list,
 * then filter and page it in memory through Holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Resources;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// QuickLink groups and their members; each change is audited under the acting user's name. The built-in
    /// groups (read-only) keep their name and level and are never deleted.
    /// </summary>
    public class GroupManager : IGroupManager
    {
        private readonly ILogService _logService;
        private readonly IAuditLogWriter _auditLog;
        private readonly IGroupRepository _groupRepository;
        private readonly IUserRepository _userRepository;
        private readonly Permission.Interfaces.IZonePermissionService _zonePermissionService;
        private readonly Security.Interfaces.IActiveDirectoryQuerier _activeDirectoryQuerier;

        /// <summary>
        /// Every dependency is required; a null one throws ArgumentNullException.
        /// </summary>
        public GroupManager(ILogService logService, IAuditLogWriter auditLog, IGroupRepository groupRepository, IUserRepository userRepository,
            Permission.Interfaces.IZonePermissionService zonePermissionService, Security.Interfaces.IActiveDirectoryQuerier activeDirectoryQuerier)
        {
            if (logService == null) throw new ArgumentNullException("logService");
            if (auditLog == null) throw new ArgumentNullException("auditLog");
            if (groupRepository == null) throw new ArgumentNullException("groupRepository");
            if (userRepository == null) throw new ArgumentNullException("userRepository");
            if (zonePermissionService == null) throw new ArgumentNullException("zonePermissionService");
            if (activeDirectoryQuerier == null) throw new ArgumentNullException("activeDirectoryQuerier");

            _logService = logService;
            _auditLog = auditLog;
            _groupRepository = groupRepository;
            _userRepository = userRepository;
            _zonePermissionService = zonePermissionService;
            _activeDirectoryQuerier = activeDirectoryQuerier;
        }

        /// <summary>
        /// A name already taken by another group is refused with E10004.
        /// </summary>
        public bool AddGroup(IRequestContext context, Group group, out CustomError customError)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (group == null) throw new ArgumentNullException("group");

            // Assigned before the try so the out value is always set; it stays empty on success.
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
            // A missing group yields an empty Group, never null, so callers test its Id.
            return _groupRepository.GetGroupById(id, includeUsers) ?? new Group();
        }

        /// <summary>
        /// The account is looked up by its unique identifier; when it is new it is stored, with the name and
        /// address the directory gives it when it comes without them. The stored id is set on the user passed in.
        /// </summary>
        public bool AssociateUserToGroup(IUser user, Group group, string userName)
        {
            if (user == null) throw new ArgumentNullException("user");
            if (group == null) throw new ArgumentNullException("group");

            try
            {
                // A known account is reused as stored. Only an unknown one goes through Described
                // and AddUser, so the directory is queried only for new accounts that lack a
                // display name.
                var stored = _userRepository.GetUserByUniqueIdentifier(user.UniqueIdentifier) ?? _userRepository.AddUser(Described(user));
                // The passed user takes the stored id even when the linking below fails, and a
                // newly added account stays stored in that case.
                user.Id = stored.Id;
                if (!_groupRepository.AddUserToGroup(stored.Id, group.Id))
                {
                    return false;
                }

                // The audit records the member as the new value, by display name or, lacking one,
                // by unique identifier.
                _auditLog.Write(userName, AuditLogActionPerformed.Update, AuditLogSection.Groups, group.Name, "Members", null, stored.DisplayName ?? stored.UniqueIdentifier);
                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), user, group, userName);
                throw;
            }
        }
    /// <summary>
    /// Both records are read first so the audit entry can name them. A missing group or user
    /// returns false before DeleteUserFromGroup is called, and a refused delete returns false with
    /// no audit entry.
    /// </summary>
    public bool DisassociateUserFromGroup(long userId, long groupId, string userName)
        {
            try
            {
                var group = _groupRepository.GetGroupById(groupId, false);
                var user = _userRepository.GetUserById(userId);
                if (group == null || user == null || !_groupRepository.DeleteUserFromGroup(userId, groupId))
                {
                    return false;
                }

                _auditLog.Write(userName, AuditLogActionPerformed.Update, AuditLogSection.Groups, group.Name, "Members", user.DisplayName ?? user.UniqueIdentifier, null);
                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), userId, groupId, userName);
                throw;
            }
        }

        public bool UpdateGroup(IRequestContext context, Group group, out CustomError customError)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (group == null) throw new ArgumentNullException("group");

            customError = new CustomError();
            try
            {
                // The stored copy is read before the update because the read-only check and the
                // audit entries compare against it.
                var stored = _groupRepository.GetGroupById(group.Id, false);
                if (stored == null)
                {
                    return Error(customError, "E10001", ErrorLogResources.E10001);
                }

                // A built-in group may still be saved when its name and level are unchanged.
                if (stored.ReadOnly && (stored.Name != group.Name || stored.PermissionLevelId != group.PermissionLevelId))
                {
                    return Error(customError, "E10007", ErrorLogResources.E10007);
                }

                // A match with the same Id is this group keeping its own name, which is allowed.
                var named = _groupRepository.GetGroupByName(group.Name);
                if (named != null && named.Id != group.Id)
                {
                    return Error(customError, "E10004", ErrorLogResources.E10004);
                }

                _groupRepository.UpdateGroup(group);
                // One audit entry is written per changed field; saving with neither name nor level
                // changed writes none.
                if (stored.Name != group.Name)
                {
                    _auditLog.Write(context.UserName, AuditLogActionPerformed.Update, AuditLogSection.Groups, group.Name, "Name", stored.Name, group.Name);
                }

                if (stored.PermissionLevelId != group.PermissionLevelId)
                {
                    // Level ids are shown by their PermissionLevel names; an id with no member in
                    // that enum prints as its number.
                    _auditLog.Write(context.UserName, AuditLogActionPerformed.Update, AuditLogSection.Groups, group.Name, "PermissionLevel",
                        ((PermissionLevel)stored.PermissionLevelId).ToString(), ((PermissionLevel)group.PermissionLevelId).ToString());
                }

                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context, group);
                throw;
            }
        }

        /// <summary>The group's zone permissions go with it.</summary>
        public bool DeleteGroupById(IRequestContext context, long id, string userName, out CustomError customError)
        {
            if (context == null) throw new ArgumentNullException("context");

            customError = new CustomError();
            try
            {
                var group = _groupRepository.GetGroupById(id, false);
                if (group == null)
                {
                    return Error(customError, "E10001", ErrorLogResources.E10001);
                }

                if (group.ReadOnly)
                {
                    return Error(customError, "E10007", ErrorLogResources.E10007);
                }

                // The zone permissions are removed before the group itself, so a failure there
                // throws before the group is deleted.
                _zonePermissionService.DeletePermissionsByGroup(context, group);
                _groupRepository.DeleteGroup(id);
                // The audit entry uses the userName argument, not context.UserName.
                _auditLog.Write(userName, AuditLogActionPerformed.Delete, AuditLogSection.Groups, group.Name);
                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context, id, userName);
                throw;
            }
        }

        public IEnumerable<Group> GetAllGroups(bool includeUsers)
        {
            // With includeUsers, each group is read again by id with its members, which costs one
            // extra repository call per group.
            return _groupRepository.GetAllGroups().Select(g => includeUsers ? _groupRepository.GetGroupById(g.Id, true) : g).ToArray();
        }

        public IEnumerable<Group> SearchGroup(string name, PermissionLevel permissionLevel, bool includeUsers)
        {
            // The level is matched by its integer value against PermissionLevelId, and the name
            // through Holds.
            return GetAllGroups(includeUsers).Where(g => g.PermissionLevelId == (int)permissionLevel && Holds(g.Name, name)).ToArray();
        }

        public IEnumerable<Group> SearchGroupByName(IRequestContext context, string name, long startIndex, int pageSize, out long totalRecordCount)
        {
            var groups = _groupRepository.GetAllGroups().Where(g => Holds(g.Name, name)).ToArray();
            // The total counts every match before paging. For example, 25 matches with startIndex
            // 20 and pageSize 10 return 5 groups and a total of 25; a negative startIndex counts
            // as 0.
            totalRecordCount = groups.Length;
            return groups.Skip((int)Math.Max(startIndex, 0)).Take(pageSize).ToArray();
        }

        public IEnumerable<User> SearchGroupMemberByName(IRequestContext context, long groupId, string name, long startIndex, int pageSize, out long totalRecordCount)
        {
            // Only entries of type User are kept, and they are sorted by display name before
            // paging so each page comes from the same order.
            var members = _userRepository.GetUserListByGroupId(groupId).OfType<User>().Where(u => Holds(u.DisplayName, name)).OrderBy(u => u.DisplayName).ToArray();
            totalRecordCount = members.Length;
            return members.Skip((int)Math.Max(startIndex, 0)).Take(pageSize).ToArray();
        }

        public IEnumerable<KeyValuePair<string, string>> GetPermissionLevelList()
        {
            return _groupRepository.GetPermissionLevels();
        }

        /// <summary>The signed-in user is the one of the thread's principal (its name identifier claim).</summary>
        public bool CheckIfMemberToBeDeleted(IEnumerable<IUser> users, long groupId)
        {
            if (users == null) throw new ArgumentNullException("users");

            // With no current principal, or no name identifier claim, the method answers false.
            var principal = ClaimsPrincipal.Current;
            var claim = principal == null ? null : principal.FindFirst(ClaimTypes.NameIdentifier);
            if (claim == null)
            {
                return false;
            }

            // Maps each cached group-user entry of the signed-in identifier to its stored user and
            // keeps the unique identifiers, skipping ids with no stored user.
            var inherited = _userRepository.GetGroupUsersCacheByUserUniqueIdentifier(claim.Value)
                .Select(c => _userRepository.GetUserById(c.UserId)).Where(a => a != null).Select(a => a.UniqueIdentifier).ToArray();
            // True when any given account has the signed-in user's own identifier or one of those
            // identifiers; the comparison is exact and case-sensitive.
            return users.Any(u => u.UniqueIdentifier == claim.Value || inherited.Contains(u.UniqueIdentifier));
        }

        /// <summary>
        /// Returns the same object it was given, filled in place. A user that already has a display
        /// name is returned untouched, with no directory query.
        /// </summary>
        private IUser Described(IUser user)
        {
            if (!string.IsNullOrEmpty(user.DisplayName))
            {
                return user;
            }

            // Fetches all directory groups or all users with a wildcard search and picks the one
            // with the same unique identifier. With no match, the user is returned as it came.
            var member = (user.IsGroup ? _activeDirectoryQuerier.SearchGroupsByName("*") : _activeDirectoryQuerier.SearchUsers("*", false))
                .FirstOrDefault(m => m.UniqueIdentifier == user.UniqueIdentifier);
            if (member != null)
            {
                user.DisplayName = member.DisplayName;
                user.EmailAddress = member.EmailAddress;
                user.Provider = member.Provider;
            }

            return user;
        }

        /// <summary>
        /// Sets both fields and always returns false, so a refusal can be written as one return
        /// statement.
        /// </summary>
        private static bool Error(CustomError customError, string code, string message)
        {
            customError.ErrorCode = code;
            customError.ErrorMessage = message;
            return false;
        }

        /// <summary>An empty name holds every text.</summary>
        private static bool Holds(string text, string name)
        {
            // Leading and trailing asterisks are dropped, and the match is a case-insensitive
            // substring. For example, "*sales*" becomes "sales" and matches "North Sales". A name
            // made only of asterisks trims to empty and matches every text, and a null text is
            // searched as empty.
            return string.IsNullOrEmpty(name) || (text ?? string.Empty).IndexOf(name.Trim('*'), StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
