using System;

namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// The record of a change that needs approval, or was approved or denied, and whether it was mailed.
    /// </summary>
    public class PendingApprovalNotification
    {
        public long Id { get; set; }

        public long ZoneId { get; set; }

        public string AssetName { get; set; }

        public ActionPerformed ActionPerformed { get; set; }

        public ChangeApprovalType EditorActionPerformed { get; set; }

        public string PendingApprovalCreatedBy { get; set; }

        public string CreatedByUniqueIdentifier { get; set; }

        public string ApprovedBy { get; set; }

        public string Comment { get; set; }

        public DateTime Created { get; set; }

        public bool EmailSent { get; set; }
    }
}
