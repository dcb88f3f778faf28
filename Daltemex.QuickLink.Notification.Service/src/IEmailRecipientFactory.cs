/*
 * Declares where recipients come from for each kind of change. Most lookups return a sequence, the
 * zone lookup also takes the zone and the action, and one lookup returns a single recipient by
 * unique identifier.
 */
using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.Notification.Service
{
    /// <summary>
    /// Who is told of each kind of change.
    /// </summary>
    public interface IEmailRecipientFactory
    {
        IEnumerable<IEmailRecipient> GetAuditLogPurgeRecipients();

        IEnumerable<IEmailRecipient> GetOptionChangeRecipients();

        IEnumerable<IEmailRecipient> GetPermissionChangeRecipients();

        IEnumerable<IEmailRecipient> GetZoneChangesRecipients(long zoneId, Zone zone, ActionPerformed actionPerformed);

        IEmailRecipient GetUserEmailByUniqueIdentifier(string uniqueIdentifier);

        IEnumerable<IEmailRecipient> GetPendingApprovalRecipients(long zoneId);

        IEnumerable<IEmailRecipient> GetLayoutChangesRecipients(long layoutId);
    }
}
