using System;

namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A change waiting for an approver: a content item added or deleted, or a set of cell values; who made it and when.
    /// </summary>
    public class PendingApproval
    {
        public long Id { get; set; }

        public long ZoneId { get; set; }

        /// <summary>Null for a set of cell values.</summary>
        public long? ContentItemId { get; set; }

        public ActionPerformed ActionPerformed { get; set; }

        public string CreatedBy { get; set; }

        public string CreatedByUniqueIdentifier { get; set; }

        public DateTime CreatedDateTimeUtc { get; set; }
    }
}
