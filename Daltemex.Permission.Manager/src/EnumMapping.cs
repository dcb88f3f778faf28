/*
 * Declares the enums used across the permission manager for commands, identity searches,
 * permission tabs, permission kinds and values, change kinds and view modes. Five of the public
 * enums name LocalizedEnumConverter as their TypeConverter, so converting their values to and from
 * other types goes through that class. CommandId and the two internal enums have no converter. No
 * member has an explicit value, so each enum numbers its members from 0 in declaration order, and
 * reordering members changes their numeric values.
 */
using System.ComponentModel;
using Daltemex.Presentation;

namespace Daltemex.Permission.Manager
{
    public enum CommandId
    {
        Properties,
        AddPermission,
        DeletePermission,
        ViewPermissionsByContent,
        ViewPermissionsByGroup,
        ViewDefaultPlayerPermGroups,
        Copy
    }

    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum IdentitySearchOptionsEnum
    {
        IsExactly,
        StartsWith,
        Contains
    }

    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum IdentitySearchTargetTypesEnum
    {
        Users,
        Groups,
        UsersOrGroups
    }

    internal enum PermissionChangeType
    {
        Add,
        Delete,
        Update
    }

    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum PermissionTabEnum
    {
        DataItems,
        Modules,
        Players,
        SyncServices,
        ScriptServices,
        NewAppsDefault
    }

    [TypeConverter(typeof (LocalizedEnumConverter))]
    public enum PermissionType
    {
        Read,
        Write,
        Delete,
        ChangeMetadata,
        PlayerAccess,
        ReadPermissions,
        ViewPermissions,
        ChangePermissions,
        ApplyToAllDescendants,
        Access,
        ChangeName,
        ChangeValue,
        GroupName,
        AppAccess
    }

    [TypeConverter(typeof (LocalizedEnumConverter))]
    public enum PermissionValueEnum
    {
        Allowed,
        Disallowed,
        MultipleValuesSelected
    }

    internal enum PermissionView
    {
        ByContent,
        ByGroup
    }
}
