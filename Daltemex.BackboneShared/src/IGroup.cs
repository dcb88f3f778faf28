using System;

namespace Daltemex.BackboneShared
{
    /// <summary>
    /// Group entry. IdentityType tells a group apart from a user.
    /// </summary>
    public interface IGroup
    {
        /// <summary>
        /// The domain of the object in question
        /// </summary>
        string Domain { get; set; }

        /// <summary>
        /// Forest for the object in question
        /// </summary>
        string Forest { get; set; }

        /// <summary>
        /// The globally unique idenifier for the Active Directory Object requested
        /// </summary>
        string GroupGuid { get; set; }

        /// <summary>
        /// The name of the object in question
        /// </summary>
        string GroupName { get; set; }

        /// <summary>
        /// This enum describes whether the Identity is a Group or User
        /// </summary>
        GroupTypeEnum IdentityType { get; set; }
    }
}
