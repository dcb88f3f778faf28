using System;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// The feeds of the home page.
    /// </summary>
    public interface IRssFeedManager
    {
        /// <summary>The news feed of the settings, read; empty when it cannot be read.</summary>
        RssFeed GetNewsRssFeed();

        RssFeed GetRssFeed(Uri feedLink);

        /// <summary>The news feed's title and link as stored.</summary>
        RssFeed GetNewsRssFeedSetting();

        bool SaveNewsRssFeed(RssFeed rssFeed, IRequestContext context);
    }
}
