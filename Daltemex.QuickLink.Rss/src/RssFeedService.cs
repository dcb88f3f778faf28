/*
 * Downloads an RSS document from a URL and maps its channel and item elements into an RssFeed.
 * GetRssFeed opens the stream, loads it into an XDocument and walks rss/channel/item. It sends
 * both the channel and each item through ParseElement, which reads title, description, link and
 * pubDate into an RssFeedItem. Date text is parsed by the injected IFeedPublishDateTime. Any
 * failure is logged through ILogService and yields whatever was filled in so far, rather than an
 * exception.
 */
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Rss.Interfaces;
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Linq;

namespace Daltemex.QuickLink.Rss
{
    public class RssFeedService : IRssFeedService
    {
        private ILogService _logService;
        /// <summary>
        /// Turns pubDate text into a DateTime; ParseElement treats a DateTime.MinValue result as
        /// "no date".
        /// </summary>
        private IFeedPublishDateTime _feedPublishDateTime;

        public RssFeedService(ILogService logService, IFeedPublishDateTime feedPublishDateTime)
        {
            // Both dependencies are checked once here, so the other methods use the fields without
            // null checks.
            if (logService == null)
                throw new ArgumentNullException("logService");

            if (feedPublishDateTime == null)
                throw new ArgumentNullException("feedPublishDateTime");

            _logService = logService;
            _feedPublishDateTime = feedPublishDateTime;
        }

        public RssFeed GetRssFeed(Uri feedLink, string feedTitle)
        {
            if (feedLink == null)
                throw new ArgumentNullException("feedLink");

            // This is created before the try block, so a failed download or parse still returns a
            // feed object, possibly with no title or items.
            var rssFeed = new RssFeed();

            try
            {
                XDocument feedXml = new XDocument();

                using (WebClient client = new WebClient())
                {
                    using (Stream stream = client.OpenRead(feedLink))
                    {
                        var settings = new XmlReaderSettings
                        {
                            DtdProcessing = DtdProcessing.Parse,
                            XmlResolver = null,
                            IgnoreWhitespace = true,
                            MaxCharactersFromEntities = 10000000
                        };

                        using (XmlReader reader = XmlReader.Create(stream, settings))
                        {
                            feedXml = XDocument.Load(reader);
                        }
                    }
                }

                if (feedXml != null)
                {
                    // Element("rss") matches only a root named rss with no namespace; any other
                    // root gives an empty feed and logs nothing.
                    var feed = feedXml.Element("rss");
                    if (feed != null)
                    {
                        var channel = feed.Element("channel");
                        if (channel != null)
                        {
                            // The channel goes through the same parser as items, and only its four
                            // parsed fields are copied to the feed.
                            var channelInfo = ParseElement(channel);
                            // A non-empty caller title wins, e.g. "News" replaces the channel's
                            // own title; null or "" falls back to the channel title.
                            if (string.IsNullOrEmpty(feedTitle))
                            {
                                rssFeed.FeedTitle = channelInfo.Title;
                            }
                            else
                            {
                                rssFeed.FeedTitle = feedTitle;
                            }

                            rssFeed.FeedDescription = channelInfo.Description;
                            rssFeed.FeedLink = channelInfo.Link;
                            rssFeed.FeedPublishDate = channelInfo.PublishDate;

                            // Items are added in document order; a channel without item elements
                            // gives a feed with no items.
                            foreach (var element in channel.Elements("item"))
                            {
                                var feedItem = ParseElement(element);
                                rssFeed.AddFeedItem(feedItem);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // The exception is logged with the method, link and title, then swallowed so the
                // partial feed below is returned.
                _logService.LogError(exception, System.Reflection.MethodInfo.GetCurrentMethod(), feedLink, feedTitle);
            }

            return rssFeed;
        }

        private RssFeedItem ParseElement(XElement element)
        {
            // These defaults stand when an element is absent or empty: empty strings, a null link
            // and a MinValue date.
            string rssElementTitle = string.Empty;
            string rssElementDescription = string.Empty;
            Uri rssElementLink = null;
            DateTime rssElementPubDate = DateTime.MinValue;

            if (element.Element("title") != null && !string.IsNullOrEmpty(element.Element("title").Value)) {
                rssElementTitle = element.Element("title").Value;
            }

            if (element.Element("description") != null && !string.IsNullOrEmpty(element.Element("description").Value)) {
                rssElementDescription = element.Element("description").Value;
            }

            if (element.Element("link") != null && !string.IsNullOrEmpty(element.Element("link").Value)) {
                // Only absolute URIs are kept; a relative value such as "/post/1" makes TryCreate
                // leave rssElementLink null.
                Uri.TryCreate(element.Element("link").Value, UriKind.Absolute, out rssElementLink);
            }

            if (element.Element("pubDate") != null && element.Element("pubDate").Value != null) {
                rssElementPubDate = _feedPublishDateTime.Parse(element.Element("pubDate").Value);
            }

            DateTime? publishDate = null;
            // MinValue marks a missing or unparsed date and becomes null; other dates are
            // converted to local time, with a Kind of Unspecified treated as UTC by ToLocalTime.
            if (rssElementPubDate != DateTime.MinValue) {
                publishDate = rssElementPubDate.ToLocalTime();
            }

            var rssFeedItem = new RssFeedItem()
            {
                Title = rssElementTitle,
                Description = rssElementDescription,
                Link = rssElementLink,
                PublishDate = publishDate
            };

            return rssFeedItem;
        }
    }
}
