using System;
using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// The content items of the zones.
    /// </summary>
    public interface IContentManager
    {
        /// <summary>
        /// Adds an item whose file is taken from the zone's library folder (libraryFileName). False with the
        /// reason in customError when the item cannot be added.
        /// </summary>
        bool CreateContent(IRequestContext context, ContentItem contentItem, string libraryFileName, ref CustomError customError);

        /// <summary>Adds an item whose file was uploaded under the key (Content/Upload/temp/{key}.tmp).</summary>
        bool CreateContent(IRequestContext context, ContentItem contentItem, Guid uploadKey, ref CustomError customError);

        /// <summary>Null when there is no such item.</summary>
        ContentItem GetContentItemById(long contentItemId);

        /// <summary>One page of the zone's items whose file name or description holds the name.</summary>
        IEnumerable<ContentItem> Search(long zoneId, string name, long startIndex, int pageSize, out long totalCount);

        /// <summary>One page of the files of the zone's library folder whose name holds the name (full paths).</summary>
        IEnumerable<string> GetLibraryFileList(long zoneId, string name, int startIndex, int pageSize, out long totalCount);

        bool UpdateMetadata(IRequestContext context, ContentItem contentItem);

        /// <summary>Whether the zone already has an item of the file name (for an Add), or the file is in its folder.</summary>
        bool IsFileExists(long zoneId, string fileName, ActionPerformed actionPerformed);

        /// <summary>
        /// Deletes the items, or, where the zone requires approval of the user's changes, asks for it
        /// (requiresApproval). Throws ContentNotFoundException for an id with no item.
        /// </summary>
        bool DeleteContent(IRequestContext context, long[] contentItemIds, out bool requiresApproval);

        /// <summary>The metadata of the zone's item of the file name; empty when there is none.</summary>
        IEnumerable<MetadataField> GetMetadataByFileName(long zoneId, string fileName);
    }
}
