using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.DataAccess.Interfaces
{
    /// <summary>
    /// QuickLink accounts, their group memberships, the members cached for directory groups, and the
    /// users' notice preferences.
    /// </summary>
    public interface IUserRepository
    {
        IEnumerable<UserPreference> GetAllUserPreferences();

        /// <summary>A preference with no UniqueIdentifier when the user saved none.</summary>
        UserPreference GetUserPreferencesByUniqueIdentifier(string uniqueIdentifier);

        IEnumerable<IUser> GetAllUsers();

        IUser GetUserByUniqueIdentifier(string uniqueIdentifier);

        IEnumerable<IUser> GetUserListByGroupId(long groupId);

        IEnumerable<IUser> GetUserListByGroupIdList(long[] groupIdList);

        IEnumerable<GroupUsersCache> GetGroupUsersCacheByUserId(long userId);

        IEnumerable<GroupUsersCache> GetGroupUsersCacheByUserUniqueIdentifier(string uniqueIdentifier);

        /// <summary>Stores the account and returns it with its new id.</summary>
        IUser AddUser(IUser user);

        bool DeleteUserById(long userId);
    }
}
