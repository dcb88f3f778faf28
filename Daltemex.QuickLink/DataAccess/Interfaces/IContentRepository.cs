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
    }
}
