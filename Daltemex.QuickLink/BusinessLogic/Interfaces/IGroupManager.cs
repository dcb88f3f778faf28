using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// QuickLink groups and their members.
    /// </summary>
    public interface IGroupManager
    {
        /// <summary>False with the reason in customError when the group cannot be added.</summary>
        bool AddGroup(IRequestContext context, Group group, out CustomError customError);

        /// <summary>A group with Id 0 when there is none.</summary>
        Group GetGroupById(long id, bool includeUsers);

        /// <summary>Adds a directory user or group to the group, storing the account first when it is new.</summary>
        bool AssociateUserToGroup(IUser user, Group group, string userName);

        bool DisassociateUserFromGroup(long userId, long groupId, string userName);

        /// <summary>False with E10004 when another group has the name, E10007 for a built-in group.</summary>
        bool UpdateGroup(IRequestContext context, Group group, out CustomError customError);

        /// <summary>False with E10001 for no such group, E10007 for a built-in group.</summary>
        bool DeleteGroupById(IRequestContext context, long id, string userName, out CustomError customError);

        IEnumerable<Group> GetAllGroups(bool includeUsers);

        /// <summary>The groups of the level whose name holds the name.</summary>
        IEnumerable<Group> SearchGroup(string name, PermissionLevel permissionLevel, bool includeUsers);

        /// <summary>One page of the groups whose name holds the name.</summary>
        IEnumerable<Group> SearchGroupByName(IRequestContext context, string name, long startIndex, int pageSize, out long totalRecordCount);

        /// <summary>One page of the group's members whose name holds the name.</summary>
        IEnumerable<User> SearchGroupMemberByName(IRequestContext context, long groupId, string name, long startIndex, int pageSize, out long totalRecordCount);

        /// <summary>Id and name of each permission level.</summary>
        IEnumerable<KeyValuePair<string, string>> GetPermissionLevelList();

        /// <summary>
        /// Whether one of the accounts is the signed-in user, or a directory group through which the signed-in
        /// user holds access: adding them would change the user's own access.
        /// </summary>
        bool CheckIfMemberToBeDeleted(IEnumerable<IUser> users, long groupId);
    }
}
