/*
 * Paged result of groups, holding a status string, offset, page size, the groups on this page and
 * the total group count.
 */
using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;
    
namespace Daltemex.QuickLink.WebSite.Areas.ManageUsers.Models
{
    public class GroupCollection
    {
        public string Result { get; set; }
        public long Offset { get; set; }
        public int PageSize { get; set; }
        public IEnumerable<Group> Records { get; set; }
        public long TotalRecordCount { get; set; }
    }
}
