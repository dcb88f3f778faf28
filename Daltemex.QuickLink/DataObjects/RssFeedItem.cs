using System;

namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// One item of an RSS feed.
    /// </summary>
    public class RssFeedItem
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public Uri Link { get; set; }

        public DateTime? PublishDate { get; set; }
    }
}
