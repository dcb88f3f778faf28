using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// The users' rejected changes, shown on their home page until dismissed.
    /// </summary>
    public interface IPendingApprovalNotificationManager
    {
        IEnumerable<PendingApprovalNotification> GetRejectedPendingApprovalNotificationByUserId(long userId);

        void UpdateUserNotificationDismissedByUserId(long userId);
    }
}
