/*
 * Holds one page of Layout records together with its offset, page size, total record count and a
 * result string.
 */
using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.WebSite.Models
{
    public class LayoutCollection
    {
        public string Result { get; set; }
        public long Offset { get; set; }
        public int PageSize { get; set; }
        public IEnumerable<Layout> Records { get; set; }
        public long TotalRecordCount { get; set; }
    }
}
