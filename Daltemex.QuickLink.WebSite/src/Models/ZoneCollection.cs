/*
 * Holds one page of Zone records together with its offset, page size, total record count and a
 * result string.
 */
using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.WebSite.Models
{
    public class ZoneCollection
    {
        public string Result { get; set; }
        public long Offset { get; set; }
        public int PageSize { get; set; }
        public IEnumerable<Zone> Records { get; set; }
        public long TotalRecordCount { get; set; }
    }
}
