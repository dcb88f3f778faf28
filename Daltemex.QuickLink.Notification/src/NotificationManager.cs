/*
 * Each public Send method packs its arguments into a dictionary keyed by parameter name and hands
 * it, with a notification type and the container, to a new NotificationTask. The task is waited on
 * before the method returns, so the caller's thread is held until the notice has been handled. The
 * manager keeps no state but the container, so calls do not affect one another through it.
 */
using System;
using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;
using Unity;

namespace Daltemex.QuickLink.Notification
{
    /// <summary>
    /// Turns each change into a NotificationTask of its type, which has the notifier registered in the
    /// container queue the e-mails.
    /// </summary>
    public class NotificationManager : INotificationManager
    {
        /// <summary>
        /// Passed unchanged to every task; the manager resolves nothing from it itself.
        /// </summary>
        private readonly IUnityContainer _container;

        public NotificationManager(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            _container = container;
        }

        public void SendAuditLogPurge(IRequestContext context, DateTime dateFrom, DateTime dateTo, bool purgeAll)
        {
            // The keys repeat the parameter names as strings the compiler does not check, and
            // values are stored as object, so bools, dates and ids are boxed.
            Perform(NotificationType.AuditLogChange, new Dictionary<string, object>
            {
                { "context", context }, { "purgeAll", purgeAll }, { "dateFrom", dateFrom }, { "dateTo", dateTo }
            });
        }

        public void SendOptionChange(IRequestContext context, bool dataPipeConfigModified, bool smtpConfigModified, bool rssFeedModified, bool brandingModified)
        {
            Perform(NotificationType.OptionChange, new Dictionary<string, object>
            {
                { "context", context }, { "dataPipeConfigModified", dataPipeConfigModified }, { "smtpConfigModified", smtpConfigModified },
                { "rssFeedModified", rssFeedModified }, { "brandingModified", brandingModified }
            });
        }

        public void SendLayoutChange(IRequestContext context, long layoutId, string layoutName, ActionPerformed actionPerformed)
        {
            Perform(NotificationType.LayoutChange, new Dictionary<string, object>
            {
                { "context", context }, { "layoutId", layoutId }, { "layoutName", layoutName }, { "actionPerformed", actionPerformed }
            });
        }

        public void SendZoneChange(IRequestContext context, long zoneId, string zoneName, long layoutId, string layoutName, ActionPerformed actionPerformed, Zone zone)
        {
            // The zone travels both by id and as the Zone object, and the layout by id and name.
            Perform(NotificationType.ZoneChange, new Dictionary<string, object>
            {
                { "context", context }, { "zoneId", zoneId }, { "zoneName", zoneName }, { "layoutId", layoutId }, { "layoutName", layoutName },
                { "actionPerformed", actionPerformed }, { "zone", zone }
            });
        }

        public void SendPermissionChange(IRequestContext context, Zone currentZone, Zone changedZone)
        {
            Perform(NotificationType.PermissionChange, new Dictionary<string, object>
            {
                { "context", context }, { "currentZone", currentZone }, { "changedZone", changedZone }
            });
        }

        /// <summary>
        /// Only the id of the pending approval notification is passed, no zone or asset.
        /// </summary>
        public void SendApprovalChange(IRequestContext context, long pendingApprovalNotificationId)
        {
            Perform(NotificationType.ApprovalChange, new Dictionary<string, object>
            {
                { "context", context }, { "pendingApprovalNotificationId", pendingApprovalNotificationId }
            });
        }

        /// <summary>
        /// The task runs to its end here; a notice that fails is reported by the task as false and does
        /// not fail the change it tells of.
        /// </summary>
        private void Perform(NotificationType notificationType, Dictionary<string, object> parameters)
        {
            // Wait blocks here until the task has ended; the result it reports is not read.
            new NotificationTask(_container, parameters, notificationType).PerformTaskAsync().Wait();
        }
    }
}
