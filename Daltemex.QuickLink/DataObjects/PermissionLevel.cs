namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// Permission level of a group; the values are the ids of the seeded permission levels, lowest the
    /// most rights. Editorial is the editors' level under the name the zone permission repository reads.
    /// </summary>
    public enum PermissionLevel
    {
        NoAccess = 0,
        Administrator = 1,
        Editor = 2,
        Contributor = 3,
        Editorial = Editor
    }
}
