using System;
using System.Windows.Documents;

namespace Daltemex.Studio.RSS
{
    /// <summary>What a news document built from a feed holds.</summary>
    public enum FeedDocumentType
    {
        Headlines,
        FullArticle
    }

    /// <summary>An RSS feed read from its address, shown as a FlowDocument.</summary>
    public interface INewsFeed
    {
        Uri Address { get; }

        DateTime FeedDate { get; }

        string FeedDescription { get; }

        string FeedName { get; }

        /// <summary>Raised once a download of the feed was read.</summary>
        event EventHandler Refreshed;

        FlowDocument GetFeed(FeedDocumentType type);

        FlowDocument GetFeed(FeedDocumentType type, int maxItems);

        /// <summary>Downloads the feed again (at most every few minutes).</summary>
        void Refresh();
    }
}
