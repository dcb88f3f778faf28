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

        /// <summary>Null when there is no such account.</summary>
        IUser GetUserById(long userId);

        /// <summary>The directory groups added to QuickLink as accounts.</summary>
        IEnumerable<IUser> GetGroupAccounts();

        /// <summary>Replaces the members cached for a directory-group account.</summary>
        void SaveGroupUsersCache(long userId, IEnumerable<GroupUsersCache> members);

        /// <summary>Stores the preferences of the user they name, over any saved before.</summary>
        bool SaveUserPreferences(UserPreference preference);
    }
}
