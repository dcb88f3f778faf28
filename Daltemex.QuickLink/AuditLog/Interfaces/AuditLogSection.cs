namespace Daltemex.QuickLink.AuditLog.Interfaces
{
    /// <summary>
    /// The part of QuickLink an audited change was made in.
    /// </summary>
    public enum AuditLogSection
    {
        Permissions = 1,
        Groups = 2,
        Layouts = 3,
        Zones = 4,
        Content = 5,
        Options = 6,
        AuditLog = 7,
        MediaFolders = 8
    }
}
