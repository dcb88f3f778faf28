using System;

namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A file shown in a content zone; PendingApproval holds its change awaiting approval (null when none).
    /// </summary>
    public class ContentItem
    {
        public long Id { get; set; }

        public long ZoneId { get; set; }

        public string FileName { get; set; }

        public string Description { get; set; }

        public string MetadataXml { get; set; }

        public string MimeType { get; set; }

        public PendingApproval PendingApproval { get; set; }

        public string CreatedBy { get; set; }

        public DateTime Created { get; set; }
    }
}
