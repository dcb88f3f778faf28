using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// Thumbnails of the files of the zones.
    /// </summary>
    public interface IThumbnailManager
    {
        /// <summary>
        /// The PNG thumbnail of the file of the zone (or content item) id in its library or synchronization
        /// folder; false when there is no such file.
        /// </summary>
        bool TryGetThumbnail(ThumbnailFileSource source, long id, FolderType folderType, string fileName, out byte[] thumbnail);
    }
}
