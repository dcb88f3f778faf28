namespace Daltemex.BackboneShared
{
    /// <summary>
    /// Used by identity and group interfaces to say whether an entry is a group or a user.
    /// </summary>
    public enum GroupTypeEnum
    {
        Group,
        User,
        // The data server's own groups ("Data Server Admins"), as 033 names them.
        System,
    }
}
