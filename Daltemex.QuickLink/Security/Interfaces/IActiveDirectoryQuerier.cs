using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.Security.Interfaces
{
    /// <summary>
    /// Looks up and signs in the members of the directory.
    /// </summary>
    public interface IActiveDirectoryQuerier
    {
        /// <summary>Users whose name matches the term; "*" stands for any text.</summary>
        List<IUser> SearchUsers(string searchTerm, bool exactMatch);

        List<IUser> SearchGroupsByName(string searchTerm);

        /// <summary>The user when the password is right; null otherwise.</summary>
        IUser ValidateUser(string userName, string password);

        /// <summary>The users in the directory group; empty for no such group.</summary>
        List<IUser> GetGroupMembers(string groupUniqueIdentifier);
    }
}
