using System;

namespace Daltemex.QuickLink.Rss.Interfaces
{
    /// <summary>
    /// Reads the publication date of a feed or item.
    /// </summary>
    public interface IFeedPublishDateTime
    {
        /// <summary>The time in UTC; DateTime.MinValue when the text is no date.</summary>
        DateTime Parse(string publishDate);
    }
}
