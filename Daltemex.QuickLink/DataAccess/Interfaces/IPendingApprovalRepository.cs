using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.DataAccess.Interfaces
{
    /// <summary>
    /// The changes waiting for an approver.
    /// </summary>
    public interface IPendingApprovalRepository
    {
        /// <summary>Stores the change and returns it with its new id.</summary>
        PendingApproval AddPendingApproval(PendingApproval pendingApproval);

        /// <summary>Oldest first.</summary>
        IEnumerable<PendingApproval> GetAllPendingApprovals();

        /// <summary>Null when there is no such change.</summary>
        PendingApproval GetPendingApprovalById(long id);

        /// <summary>Null when the item has no change waiting.</summary>
        PendingApproval GetPendingApprovalByContentItemId(long contentItemId);

        bool DeletePendingApproval(long id);
    }
}
