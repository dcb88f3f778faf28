using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.DataAccess.Interfaces
{
    /// <summary>
    /// The media folders the zones may use, of each type.
    /// </summary>
    public interface IMediaFolderRepository
    {
        IEnumerable<MediaFolder> GetMediaFoldersByType(FolderType folderType);

        /// <summary>Null when there is no such folder.</summary>
        MediaFolder GetMediaFolderById(long id);

        /// <summary>Stores the folder and returns it with its new id.</summary>
        MediaFolder AddMediaFolder(MediaFolder mediaFolder);

        bool DeleteMediaFolder(long id);
    }
}
