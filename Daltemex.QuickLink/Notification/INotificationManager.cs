/*
 * Declares one send method for each kind of change: audit-log purge, option change, layout change,
 * zone change, permission change and approval change. Each takes the request context first and
 * carries the same parameters as the matching notifier's BuildEmail, although the audit-log purge
 * method puts purgeAll last. Unlike BuildEmail, these methods return nothing.
 */
using Daltemex.QuickLink.DataObjects;
using System;

namespace Daltemex.QuickLink.Notification
{
    public interface INotificationManager
    {
        void SendAuditLogPurge( IRequestContext context, DateTime dateFrom, DateTime dateTo, bool purgeAll);
        void SendOptionChange(IRequestContext context, bool dataPipeConfigModified, bool smtpConfigModified, bool rssFeedModified, bool brandingModified);
        void SendLayoutChange(IRequestContext context, long layoutId, string layoutName, ActionPerformed actionPerformed);
        void SendZoneChange(IRequestContext context, long zoneId, string zoneName, long layoutId, string layoutName, ActionPerformed actionPerformed, Zone zone);
        void SendPermissionChange(IRequestContext context, Zone currentZone, Zone changedZone);
        void SendApprovalChange(IRequestContext context, long pendingApprovalNotificationId);
    }
}
