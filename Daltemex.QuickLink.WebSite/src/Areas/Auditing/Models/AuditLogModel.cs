/*
 * Holds one page of audit log entries along with its offset, page size, total record count and a
 * result string.
 */
using System.Collections.Generic;
using Daltemex.QuickLink.AuditLog.Interfaces;

namespace Daltemex.QuickLink.WebSite.Areas.Auditing.Models
{
    public class AuditLogModel
    {
        public string Result { get; set; }
        public long Offset { get; set; }
        public int PageSize { get; set; }
        public IEnumerable<IAuditLogEntry> Records { get; set; }
        public long TotalRecordCount { get; set; }
    }
}
