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
    }
}
