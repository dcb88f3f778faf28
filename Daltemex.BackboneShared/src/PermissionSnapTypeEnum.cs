using System;

namespace Daltemex.BackboneShared
{
    /// <summary>
    /// Bit flags, so several snap types can be combined in one request.
    /// </summary>
    [Flags]
    public enum PermissionSnapTypeEnum : uint
    {
        None = 0,

        /// <summary>
        /// Responsible for retreiving the permissions assigned to a folder.
        /// </summary>
        FolderPermissions = 1 << 0,

        /// <summary>
        /// Responsible for retrieving the available Windows Active Directory groups available in the Active Directory
        /// </summary>
        AvailableLdapGroups = 1 << 1,

        /// <summary>
        /// Responsible for retrieving available groups
        /// </summary>
        AvailableTelvidorGroups = 1 << 2,

        /// <summary>
        /// Responsible for retrieving the groups a user is a member of.
        /// </summary>
        GroupsUserIsMemberOf = 1 << 3,

        /// <summary>
        /// Responsible for getting the permissions assigned to the target folder based on the user's role and group memberships.
        /// </summary>
        FolderPermissionsByUser = 1 << 4,

        /// <summary>
        /// Do not pass this bit to backbone. This is used to signal the data processing function from the calling class to use local object data.
        /// </summary>
        Local = 1 << 5,

        /// <summary>
        /// Retrieves the current active directory user
        /// </summary>
        GetCurrentUser = 1 << 6,

        /// <summary>
        /// Returns the matching principal account for the name and domain passed in.
        /// </summary>
        FindIdentity = 1 << 7,

        /// <summary>
        /// Returns the AD group specified
        /// </summary>
        GetMembers = 1 << 8,

        /// <summary>
        /// Returns the Group members from a specified group
        /// </summary>
        GetGroupsForMember = 1 << 10,

        /// <summary>
        /// Used by the backbone to signal a transmission of a response
        /// </summary>
        SetPermissionsResponse = 1 << 11,

        /// <summary>
        /// Used to inform the server to save the objects to disk, but not publish the updates. 
        /// </summary>
        LocalSetPermissions = 1 << 12,

        /// <summary>
        /// Used to represent that this folder has no permissions at all
        /// </summary>
        NoPermissions = 1 << 13,

        /// <summary>
        /// Calls local sub snap retrieval functions
        /// </summary>
        LocalSubSnap = 1 << 14,

        /// <summary>
        /// Bit 9 is never assigned, so 1 &lt;&lt; 9 has no name.
        /// </summary>
        AvailableFilteredLdapGroups = 1 << 15,

        /// <summary>
        /// All covers bits 0 to 15; that includes Local, which must not be sent to the backbone,
        /// and the unnamed bit 9.
        /// </summary>
        All = 0xFFFF
    }
}
