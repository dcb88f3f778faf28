using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.DataAccess.Interfaces
{
    /// <summary>
    /// QuickLink groups and their members.
    /// </summary>
    public interface IGroupRepository
    {
        IEnumerable<Group> GetGroupByPermissionLevel(PermissionLevel permissionLevel);

        IEnumerable<Group> GetGroupListByUserUniqueIdentifierList(string[] uniqueIdentifierList);

        /// <summary>The group, with its members when asked; null when there is none.</summary>
        Group GetGroupById(long groupId, bool includeUsers);

        Group GetGroupByName(string name);

        /// <summary>Stores the group and returns it with its new id.</summary>
        Group AddGroup(Group group);

        bool AddUserToGroup(long userId, long groupId);

        bool DeleteUserFromGroup(long userId, long groupId);

        IEnumerable<Group> GetAllGroups();

        bool UpdateGroup(Group group);

        /// <summary>Removes the group and its memberships.</summary>
        bool DeleteGroup(long groupId);

        /// <summary>Id and name of each permission level.</summary>
        IEnumerable<KeyValuePair<string, string>> GetPermissionLevels();
    }
}
