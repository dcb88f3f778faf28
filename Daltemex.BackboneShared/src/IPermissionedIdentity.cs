using Daltemex.Common;
using System;

namespace Daltemex.BackboneShared
{
    /// <summary>
    /// Gives an access attribute to one folder or item for one identity.
    /// </summary>
    public interface IPermissionedIdentity
    {
        /// <summary>
        /// The access attribute to apply to the object
        /// </summary>
        AccessAttributes Access { get; set; }

        /// <summary>
        /// The globally unique identifier for the folder/item being permissioned
        /// </summary>
        string FolderItemGuid { get; set; }

        /// <summary>
        /// The globally unique idenifier for the Active Directory Object requested
        /// </summary>
        string GroupGuid { get; set; }

        /// <summary>
        /// The globally unique identifier.
        /// </summary>
        string Guid { get; set; }

        /// <summary>
        /// Is this a Group or User identity
        /// </summary>
        ObjectType IdentityType { get; set; }
    }
}
