using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.DataAccess.Interfaces
{
    /// <summary>
    /// Content items of the zones.
    /// </summary>
    public interface IContentRepository
    {
        /// <summary>Stores the item and returns it with its new id.</summary>
        ContentItem AddContent(ContentItem contentItem);

        /// <summary>Null when there is no such item.</summary>
        ContentItem GetContentItemById(long contentItemId);

        /// <summary>The zone's items by file name, each with its change awaiting approval.</summary>
        IEnumerable<ContentItem> GetContentItemsByZoneId(long zoneId);

        /// <summary>Stores the description and metadata of the item.</summary>
        bool UpdateContentItem(ContentItem contentItem);

        bool DeleteContentItem(long contentItemId);
    }
}
