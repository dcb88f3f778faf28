/*
 * Holds the channel's title, description, link and optional date, plus a list of items that can
 * only grow: AddFeedItem appends in call order and RssFeedItem reads the list back.
 */
using System;
using System.Collections.Generic;

namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// An RSS channel and its items.
    /// </summary>
    public class RssFeed
    {
        private readonly List<RssFeedItem> _items = new List<RssFeedItem>();

        public string FeedTitle { get; set; }

        public string FeedDescription { get; set; }

        public Uri FeedLink { get; set; }

        public DateTime? FeedPublishDate { get; set; }

        public IEnumerable<RssFeedItem> RssFeedItem
        {
            get { return _items; }
        }

        public void AddFeedItem(RssFeedItem item)
        {
            _items.Add(item);
        }
    }
}
