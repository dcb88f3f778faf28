using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// The library and synchronization folders: the root of each type (chosen at set-up) and the media
    /// folders under it that zones may use.
    /// </summary>
    public interface IMediaFolderManager
    {
        bool IsFolderSet(FolderType folderType);

        IEnumerable<MediaFolder> GetMediaFolderCollectionByFolderType(FolderType folderType);

        /// <summary>True when the folder exists and can be written; otherwise false with the reason.</summary>
        bool TestMediaFolder(MediaFolder mediaFolder, ref string message);

        bool TryCreateMediaFolder(IRequestContext context, MediaFolder mediaFolder, ref string message);

        bool DeleteMediaFolderById(IRequestContext context, long id);

        /// <summary>The folders in the folder (the root of the type when none is given).</summary>
        IEnumerable<string> GetDirectory(string path, FolderType folderType);

        bool CreatePhysicalFolder(string newFolderName, string path, FolderType folderType);

        /// <summary>The path below the root of the type; a path outside it is given back as it is.</summary>
        string GetRelativePath(string path, FolderType folderType);

        /// <summary>A path below the root of the type made full; a full path is given back as it is.</summary>
        string GetAbsolutePath(string path, FolderType folderType);
    }
}
