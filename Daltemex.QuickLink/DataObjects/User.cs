/*
 * A plain IUser record; InheritedUserIdList starts as an empty array, so an account that was never
 * given directory groups enumerates as none instead of null.
 */
using System.Collections.Generic;

namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A QuickLink account.
    /// </summary>
    public class User : IUser
    {
        public long Id { get; set; }

        public string DisplayName { get; set; }

        public string EmailAddress { get; set; }

        public string UniqueIdentifier { get; set; }

        public bool IsGroup { get; set; }

        public string Provider { get; set; }

        public PermissionLevel PermissionLevel { get; set; }

        public IEnumerable<long> InheritedUserIdList { get; set; } = new long[0];
    }
}
