/*
 * View models for the approval screen. PendingApprovalModel copies the zone, layout and content
 * fields of one pending approval, and PendingTextModel pairs a cell's pending value with its live
 * value.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.WebSite.Areas.ApproveMessages.Models
{
    public class PendingApprovalModel
    {
        public string LayoutName { get; set; }
        public long ZoneId { get; set; }
        public long LayoutId { get; set; }
        public string ZoneName { get; set; }
        public ZoneType ZoneType { get; set; }
        public string ZoneDescription { get; set; }
        public string ZoneDestinationFolder { get; set; }
        public DateTime CreatedDateTimeUtc { get; set; }
        /// <summary>
        /// Set by MessagesController.Search from the last mapping that matched.
        /// </summary>
        public PendingApproval PendingApproval { get; set; }
        public ContentItem ContentItem { get; set; }
        /// <summary>
        /// Null when the source had no mappings, and empty when none of them matched.
        /// </summary>
        public IEnumerable<PendingTextModel> PendingTextCollection { get; set; }
    }

    public class PendingTextModel
    {
        public string Location { get; set; }
        public string Name { get; set; }
        public string PendingValue { get; set; }
        public string LiveValue { get; set; }
    }
}
