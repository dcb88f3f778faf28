/*
 * Paged result of users, holding a status string, offset, page size, the users on this page and
 * the total user count.
 */
using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;


namespace Daltemex.QuickLink.WebSite.Areas.ManageUsers.Models
{
    public class MemberCollection
    {
        public string Result { get; set; }
        public long Offset { get; set; }
        public int PageSize { get; set; }
        public IEnumerable<User> Records { get; set; }
        public long TotalRecordCount { get; set; }
    }
}
