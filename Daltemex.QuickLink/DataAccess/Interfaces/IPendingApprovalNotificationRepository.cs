using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.DataAccess.Interfaces
{
    /// <summary>
    /// Records of changes that need approval or were decided, and whether they were mailed.
    /// </summary>
    public interface IPendingApprovalNotificationRepository
    {
        /// <summary>Null when there is no such record.</summary>
        PendingApprovalNotification GetPedningApprovalNotificationById(long id);

        /// <summary>Stores the record and returns it with its new id.</summary>
        PendingApprovalNotification AddPendingApprovalNotification(PendingApprovalNotification notification);

        bool UpdateEmailSentById(long[] idList);

        /// <summary>The denied changes of the user that the user has not dismissed, latest first.</summary>
        IEnumerable<PendingApprovalNotification> GetRejectedPendingApprovalNotifications(string uniqueIdentifier);

        bool UpdateUserNotificationDismissed(string uniqueIdentifier);
    }
}
