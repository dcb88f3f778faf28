using System;

namespace Daltemex.Common
{
    /// <summary>
    /// Every right except the two permission rights includes Read, so Delete is 0x21. Test a right
    /// with (value &amp; flag) == flag.
    /// </summary>
    [Flags()]
    public enum AccessAttributes
    {
        None = 0x00,            // No access
        Read = 0x01,            // Overlying Items Available and ValueAttributes Available
        ChangeName = Read | 0x02,            // Access to ChangeName
        ChangeValue = Read | 0x04,            // Access to Value
        Write = ChangeName | ChangeValue,
        ChangeMetadata = Read | 0x08,            //Access to Modify Metadata
        Copy = Read | 0x10,
        Delete = Read | 0x20,            // Condition of deleting
        Cut = Copy | Delete,
        /// <summary>
        /// Neither permission right includes Read. All works out to 0xFF.
        /// </summary>
        ViewPermission = 0x40,        // Access the permissions
        ChangePermission = ViewPermission | 0x80,	    // Access to change Permissions
        All = Write | Cut | ViewPermission | ChangePermission | ChangeMetadata,
        // The names 077's and 059's permission checks give these rights.
        AllAccess = All,
        Rename = ChangeName,
        WriteOrCreate = ChangeValue,
        Execute = 0x20,
        CanAddItems = ChangeValue,
        Create = ChangeValue,
        CanAddFolders = ChangeName,
        CanRead = Read,
        CanCreateAndModify = Write,
        Full = All,
        // The names 045's data manager gives these rights, and the roles it grants on workspaces.
        WriteData = ChangeValue,
        AllPermissions = All,
        View = Read,
        Editor = Write | ChangeMetadata,
        Design = Cut,
        Administrator = ChangePermission,
        // The name 058's save check gives the right to write into a folder.
        NonInheritedWriteAccess = Write,
        // The names 065's save check gives these rights.
        UserRead = Read,
        UserWrite = Write,
        UserAll = All,
        // The names 033's permission editor gives these rights.
        ReadAccess = Read,
        UpdateAccess = ChangeMetadata,
        DeleteAccess = Delete,
        GetPermissions = ViewPermission,
        BackboneCoreSystemReadPermission = ViewPermission,
        BackboneCoreSystemUpdatePermission = ChangePermission,
        // The names 044's save checks give the rights to read and write, and to send (publish) into a folder.
        ReadWrite = Write,
        Send = ChangeValue,
        // The script editor's (046) name of every right on a script it saves.
        ReadWriteExecAll = All,
        // The names 010's folder rights check gives these rights.
        Readable = Read,
        Writeable = Write,
        Deleteable = Delete,
        Renameable = ChangeName,
        Executable = Execute,
        Moveable = Cut,
        // The names 040's and 055's save checks give the rights to write items into a folder, and every right.
        Publish = Write,
        edit_write = Write,
        edit_addchilditems = CanAddItems,
        user_mask = All,
        // The names 017's save check gives the rights over a folder (full, writing into it, going through it).
        FullControl = All,
        DirectoryWrite = Write,
        DirectoryExecute = Execute
    };

    public static class AccessPermissionsCommon
    {
        public const string LocalDataServerAdminsLabel = "Data Server Admins";
    }
}
