using System;
using System.Collections.Generic;

namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A change waiting for approval with its zone and layout: a content item, or the cells whose values wait.
    /// </summary>
    public class PendingApprovalContent
    {
        public PendingApproval PendingApproval { get; set; }

        public long LayoutId { get; set; }

        public string LayoutName { get; set; }

        public long ZoneId { get; set; }

        public string ZoneName { get; set; }

        public ZoneType ZoneType { get; set; }

        public string ZoneDescription { get; set; }

        public string ZoneDestinationFolder { get; set; }

        public DateTime CreatedDateTimeUtc { get; set; }

        /// <summary>Null for a set of cell values.</summary>
        public ContentItem ContentItem { get; set; }

        /// <summary>Null for a content item; each mapping carries the values of this change.</summary>
        public IEnumerable<ZoneDataPipeMapping> ZoneDataPipeMappingCollection { get; set; }
    }
}
