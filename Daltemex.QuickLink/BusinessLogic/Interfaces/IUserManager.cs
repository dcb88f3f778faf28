using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// QuickLink users and their directory accounts.
    /// </summary>
    public interface IUserManager
    {
        /// <summary>
        /// True when the directory accepts the name and password and the account has a permission level in
        /// QuickLink; user then holds the account with its id, level and inherited accounts.
        /// </summary>
        bool TryValidateActiveDirectoryMember(string userName, string password, ref IUser user);

        IEnumerable<IUser> SearchActiveDirectoryUsers(SearchCriteria searchCriteria);

        IEnumerable<IUser> SearchActiveDirectoryUsersByName(SearchCriteria searchCriteria);

        IEnumerable<IUser> SearchActiveDirectoryGroupsByName(SearchCriteria searchCriteria);

        /// <summary>The user's notice preferences; those of the level when the user saved none.</summary>
        UserPreference GetUserPreferencesByUniqueIdentifier(PermissionLevel permissionLevel, string uniqueIdentifier);

        void AddUserPreferences(UserPreference userPreference);
    }
}
