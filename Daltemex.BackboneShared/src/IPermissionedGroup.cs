using System;

namespace Daltemex.BackboneShared
{
    /// <summary>
    /// A group or user that holds permissions.
    /// </summary>
    public interface IPermissionedGroup
    {
        /// <summary>
        /// The domain of the object in question
        /// </summary>
        string Domain { get; set; }

        /// <summary>
        /// The forest this identity is from.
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
        /// The type of identity that is being permissioned. This can be a User or a Group.
        /// </summary>
        GroupTypeEnum TypeOfIdentity { get; set; }
    }
}
