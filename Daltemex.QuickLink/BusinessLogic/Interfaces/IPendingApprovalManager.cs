using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// The changes waiting for approval, and their approval or rejection.
    /// </summary>
    public interface IPendingApprovalManager
    {
        /// <summary>The changes the user may approve.</summary>
        IEnumerable<PendingApprovalContent> GetPendingApprovals(IRequestContext context);

        /// <summary>The user's own changes that wait.</summary>
        IEnumerable<PendingApprovalContent> GetPendingApprovalsByUserId(IRequestContext context);

        void ApprovePendingContentItem(IRequestContext context, long contentItemId);

        void RejectPendingContentItem(IRequestContext context, long contentItemId, string reason);

        /// <summary>False when the values could not be sent to the data pipe.</summary>
        bool ApprovePendingContentDataPipe(IRequestContext context, long pendingApprovalId);

        void RejectPendingContentDataPipe(IRequestContext context, long pendingApprovalId, string reason);
    }
}
