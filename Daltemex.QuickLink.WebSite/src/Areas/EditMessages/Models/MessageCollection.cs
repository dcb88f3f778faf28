/*
 * Generic paged result: Records holds the current page, Offset and PageSize place it,
 * TotalRecordCount gives the full count and Result a status such as "OK".
 */
using System.Collections.Generic;

namespace Daltemex.QuickLink.WebSite.Areas.EditMessages.Models
{
    public class MessageCollection<T>
    {
        public string Result { get; set; }
        public long Offset { get; set; }
        public int PageSize { get; set; }
        public IEnumerable<T> Records { get; set; }
        public long TotalRecordCount { get; set; }
    }
}
