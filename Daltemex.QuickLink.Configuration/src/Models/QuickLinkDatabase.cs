/*
 * Names three databases; QuickLink is 0, so it is the default value.
 */
namespace Daltemex.QuickLink.Configuration.Models
{
    public enum QuickLinkDatabase
    {
        QuickLink,
        QuickLinkAuditLog,
        QuickLinkNotification
    }

}
