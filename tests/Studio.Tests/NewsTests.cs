using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Daltemex.Studio.RSS;
using Xunit;

namespace Daltemex.Studio.Tests
{
    /// <summary>
    /// The news feed's items as the start page reads them (a feed file here, never the vendor's address): the
    /// "read more" link of an item's HTML and its cleaned title.
    /// </summary>
    public class NewsTests
    {
        private static XElement[] Items()
        {
            var feed = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "news.rss"));
            return feed.Element("rss").Element("channel").Elements("item").ToArray();
        }

        [Fact]
        public void FeedItem_ReadMoreLinkAndCleanTitle()
        {
            var item = Items()[0];

            Assert.Equal(new Uri("http://127.0.0.1/news/release-8-1"), RSSHtmlParser.GetReadMoreLink(item.Element("description").Value));
            Assert.Equal("Release 8.1 - what's new", RSSHtmlParser.CleanString(item.Element("title").Value));
        }

        [Fact]
        public void ReadMoreLink_NoneForARelativeLinkOrTooFewSegments()
        {
            var items = Items();

            // The text is matched ignoring case, but only an absolute address is a link.
            Assert.Null(RSSHtmlParser.GetReadMoreLink(items[1].Element("description").Value));
            Assert.Null(RSSHtmlParser.GetReadMoreLink(items[2].Element("description").Value));
        }
    }
}
