using System.Collections.Generic;

namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A QuickLink account: a directory user, or a directory group added as one member.
    /// </summary>
    public interface IUser
    {
        long Id { get; set; }

        string DisplayName { get; set; }

        string EmailAddress { get; set; }

        string UniqueIdentifier { get; set; }

        bool IsGroup { get; set; }

        string Provider { get; set; }

        /// <summary>The highest level of the QuickLink groups the account is in, directly or through a directory group.</summary>
        PermissionLevel PermissionLevel { get; set; }

        /// <summary>The ids of the directory-group accounts through which the account is in QuickLink groups.</summary>
        IEnumerable<long> InheritedUserIdList { get; set; }
    }
}
