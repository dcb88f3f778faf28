using System;

namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A page a user opened.
    /// </summary>
    public class PageVisit
    {
        public long Id { get; set; }

        public long UserId { get; set; }

        public string PageTitle { get; set; }

        public string Url { get; set; }

        public DateTime Visited { get; set; }
    }
}
