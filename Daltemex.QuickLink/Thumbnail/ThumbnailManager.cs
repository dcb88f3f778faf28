/*
 * Resolves a zone's file from an id and a folder choice, then returns its thumbnail from the
 * stored copies or has one made. Control runs from the id to a zone, from the zone's folder and
 * the file name to a path on disk, and from that path to a store name given by the name provider.
 * That name is used first to read a stored copy and, on a miss, to save the picture the thumbnail
 * task makes, unless the icon service recognises it as the extension's generic icon.
 */
using System;
using System.IO;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Thumbnail.Interfaces;

namespace Daltemex.QuickLink.Thumbnail
{
    /// <summary>
    /// Thumbnails of the files of the zones: the file is looked up in the zone's library or destination folder
    /// (for a content item, in its zone's), made once and then kept; generic icons are not kept per file.
    /// </summary>
    public class ThumbnailManager : IThumbnailManager
    {
        private readonly IZoneRepository _zoneRepository;
        private readonly IContentRepository _contentRepository;
        private readonly IThumbnailTask _thumbnailTask;
        private readonly IThumbnailFileService _thumbnailFileService;
        private readonly IFileNameProvider _fileNameProvider;
        private readonly ISystemIconService _systemIconService;

        public ThumbnailManager(IZoneRepository zoneRepository, IContentRepository contentRepository, IThumbnailTask thumbnailTask,
            IThumbnailFileService thumbnailFileService, IFileNameProvider fileNameProvider, ISystemIconService systemIconService)
        {
            if (zoneRepository == null) throw new ArgumentNullException("zoneRepository");
            if (contentRepository == null) throw new ArgumentNullException("contentRepository");
            if (thumbnailTask == null) throw new ArgumentNullException("thumbnailTask");
            if (thumbnailFileService == null) throw new ArgumentNullException("thumbnailFileService");
            if (fileNameProvider == null) throw new ArgumentNullException("fileNameProvider");
            if (systemIconService == null) throw new ArgumentNullException("systemIconService");

            _zoneRepository = zoneRepository;
            _contentRepository = contentRepository;
            _thumbnailTask = thumbnailTask;
            _thumbnailFileService = thumbnailFileService;
            _fileNameProvider = fileNameProvider;
            _systemIconService = systemIconService;
        }

        public bool TryGetThumbnail(ThumbnailFileSource source, long id, FolderType folderType, string fileName, out byte[] thumbnail)
        {
            thumbnail = null;
            var zoneId = id;
            // For a content item, id is the item's id and both the zone and the file name come
            // from the item, so the fileName argument is ignored; for any other source id is the
            // zone's own id.
            if (source == ThumbnailFileSource.ContentItem)
            {
                var item = _contentRepository.GetContentItemById(id);
                if (item == null)
                {
                    return false;
                }

                zoneId = item.ZoneId;
                fileName = item.FileName;
            }

            var zone = _zoneRepository.GetZoneById(zoneId);
            // Library picks the zone's library folder and any other folder type the destination
            // folder; a missing zone or missing zone detail gives no folder.
            var folder = zone == null || zone.ZoneTypeDetail == null ? null : folderType == FolderType.Library ? zone.ZoneTypeDetail.LibraryFolder : zone.ZoneTypeDetail.DestinationFolder;
            // Only the last segment of the file name is kept, so "sub\photo.jpg" with library
            // folder "D:\lib" becomes "D:\lib\photo.jpg"; a null file name combines to the folder
            // itself, which File.Exists then rejects.
            var path = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, Path.GetFileName(fileName ?? string.Empty));
            if (path == null || !File.Exists(path))
            {
                return false;
            }

            // The name depends on the file's last write time, so an edited file misses its stored
            // copy and gets a new thumbnail.
            var name = _fileNameProvider.GetFileName(path);
            if (_thumbnailFileService.TryRead(name, out thumbnail))
            {
                return true;
            }

            thumbnail = _thumbnailTask.CreateThumbnail(path);
            // A generic icon is still returned to the caller but is not saved under this file's
            // name.
            if (thumbnail != null && !_systemIconService.IsSystemIcon(Path.GetExtension(path), thumbnail))
            {
                _thumbnailFileService.Save(name, thumbnail);
            }

            // True also when the picture is a generic icon; false when no fetcher took the file.
            return thumbnail != null;
        }
    }
}
