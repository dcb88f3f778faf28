using System;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.Rss.Interfaces
{
    /// <summary>
    /// Reads an RSS 2.0 feed.
    /// </summary>
    public interface IRssFeedService
    {
        /// <summary>The feed; empty when it cannot be read. A title given replaces the channel's.</summary>
        RssFeed GetRssFeed(Uri feedLink, string feedTitle);
    }
}
