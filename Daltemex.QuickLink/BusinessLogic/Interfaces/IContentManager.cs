using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// The content items of the zones.
    /// </summary>
    public interface IContentManager
    {
        /// <summary>False with the reason in customError when the item cannot be added.</summary>
        bool CreateContent(IRequestContext context, ContentItem contentItem, string uploadKey, ref CustomError customError);

        /// <summary>Null when there is no such item.</summary>
        ContentItem GetContentItemById(long contentItemId);
    }
}
