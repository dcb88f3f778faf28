/*
 * Holds one directory user or group as an IUser; the directory querier sets the name, e-mail,
 * identifier and provider, and sets IsGroup only for groups.
 */
using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.Security
{
    /// <summary>
    /// A user or group found in the directory.
    /// </summary>
    public class ActiveDirectoryMember : IUser
    {
        public long Id { get; set; }

        public string DisplayName { get; set; }

        public string EmailAddress { get; set; }

        public string UniqueIdentifier { get; set; }

        public bool IsGroup { get; set; }

        public string Provider { get; set; }

        public PermissionLevel PermissionLevel { get; set; }

        /// <summary>
        /// Defaults to an empty array rather than null.
        /// </summary>
        public IEnumerable<long> InheritedUserIdList { get; set; } = new long[0];
    }
}
