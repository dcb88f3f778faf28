using System;
using System.Collections.Generic;
using Daltemex;
using Daltemex.Studio;

namespace Daltemex.Studio.RSS
{
    /// <summary>
    /// Provides a service for accessing news (read-only)
    /// from the vendor web site.
    /// </summary>
    public class NewsService
    {

        private const string NewsAndAnnouncementsAddress = "https://www.vendor.example/rss/news-and-announcements";

        /// <summary>
        /// Feeds are cached per address, so each one is created once and then shared.
        /// </summary>
        private Dictionary<string, INewsFeed> _Feeds = new Dictionary<string, INewsFeed>(1);

        /// <summary>
        /// Gets the news from the news and announcements.
        /// </summary>
        public INewsFeed NewsAndAnnouncements => GetFeed(NewsAndAnnouncementsAddress);

        private INewsFeed GetFeed(string address)
        {
            if (!_Feeds.TryGetValue(address, out var feed))
            {
                feed = new NewsFeed(new Uri(address, UriKind.Absolute));
                _Feeds.Add(address, feed);
            }
            return feed;
        }

        public static string GetFormattedDate(DateTime dateTime)
        {
            // Uses the current culture's long date and time, e.g. a date then ", " then a time.
            return $"{dateTime.ToLongDateString()}, {dateTime.ToLongTimeString()}";
        }

    }
}
