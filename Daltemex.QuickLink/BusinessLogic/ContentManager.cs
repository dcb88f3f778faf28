/*
 * Manages a zone's content items and their files on disk. Creating copies a file, either from the
 * zone's library folder or from an upload that is then deleted, into the zone's destination
 * folder. When NeedsApproval holds for the user and zone, the file goes to the zone's pending
 * folder instead, and a pending approval and a notification are added. Any item of the same name
 * is first taken out through Remove, which is also what a direct delete uses. A contributor's
 * delete in an approval zone only files an approval request. Search and the library listing match
 * a case-insensitive substring and return one page with a total count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.MimeTypes;
using Daltemex.QuickLink.Notification;
using Daltemex.QuickLink.Resources;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// Content items of the zones, and their files. A live item's file is in its zone's destination
    /// (synchronization) folder. A contributor's change in a zone that requires approval waits for it: a new
    /// item's file is kept in App_Data/PendingContent/{zone} until approved, a deletion leaves the item live;
    /// each such change gets a pending approval and a notice to the approvers. An item of the name of one
    /// the zone already holds replaces it.
    /// </summary>
    public class ContentManager : IContentManager
    {
        private readonly ILogService _logService;
        private readonly IAuditLogWriter _auditLog;
        private readonly IContentRepository _contentRepository;
        private readonly IZoneRepository _zoneRepository;
        private readonly IPendingApprovalNotificationRepository _pendingApprovalNotificationRepository;
        private readonly INotificationManager _notificationManager;
        private readonly IPendingApprovalRepository _pendingApprovalRepository;
        private readonly IMetadataManager _metadataManager;
        private readonly IMimeTypeProvider _mimeTypeProvider;

        /// <summary>
        /// Every dependency is required and is checked here, before any method can run.
        /// </summary>
        public ContentManager(ILogService logService, IAuditLogWriter auditLog, IContentRepository contentRepository, IZoneRepository zoneRepository,
            IPendingApprovalNotificationRepository pendingApprovalNotificationRepository, INotificationManager notificationManager,
            IPendingApprovalRepository pendingApprovalRepository, IMetadataManager metadataManager, IMimeTypeProvider mimeTypeProvider)
        {
            if (logService == null) throw new ArgumentNullException("logService");
            if (auditLog == null) throw new ArgumentNullException("auditLog");
            if (contentRepository == null) throw new ArgumentNullException("contentRepository");
            if (zoneRepository == null) throw new ArgumentNullException("zoneRepository");
            if (pendingApprovalNotificationRepository == null) throw new ArgumentNullException("pendingApprovalNotificationRepository");
            if (notificationManager == null) throw new ArgumentNullException("notificationManager");
            if (pendingApprovalRepository == null) throw new ArgumentNullException("pendingApprovalRepository");
            if (metadataManager == null) throw new ArgumentNullException("metadataManager");
            if (mimeTypeProvider == null) throw new ArgumentNullException("mimeTypeProvider");

            _logService = logService;
            _auditLog = auditLog;
            _contentRepository = contentRepository;
            _zoneRepository = zoneRepository;
            _pendingApprovalNotificationRepository = pendingApprovalNotificationRepository;
            _notificationManager = notificationManager;
            _pendingApprovalRepository = pendingApprovalRepository;
            _metadataManager = metadataManager;
            _mimeTypeProvider = mimeTypeProvider;
        }

        /// <summary>The file of the zone's library folder; E500 when there is no such zone or file.</summary>
        public bool CreateContent(IRequestContext context, ContentItem contentItem, string libraryFileName, ref CustomError customError)
        {
            if (contentItem == null) throw new ArgumentNullException("contentItem");

            // Only the file-name part of libraryFileName is appended to the library folder, so
            // "sub\a.pdf" reads "a.pdf" from that folder. A missing zone or library folder gives a
            // null source, which Create reports as E500.
            var zone = _zoneRepository.GetZoneById(contentItem.ZoneId);
            var source = zone == null || zone.ZoneTypeDetail == null || string.IsNullOrEmpty(zone.ZoneTypeDetail.LibraryFolder)
                ? null
                : Path.Combine(zone.ZoneTypeDetail.LibraryFolder, Path.GetFileName(libraryFileName ?? string.Empty));
            // move is false, so the library file stays where it is after the copy.
            return Create(context, contentItem, source, false, ref customError);
        }

        /// <summary>The file uploaded under the key; E500 when there is no such zone or upload.</summary>
        public bool CreateContent(IRequestContext context, ContentItem contentItem, Guid uploadKey, ref CustomError customError)
        {
            // The upload path is built from the key whether or not the file exists; Create reports
            // E500 when it does not. With move true, the temporary file is deleted after the copy.
            return Create(context, contentItem, UploadedFile(uploadKey), true, ref customError);
        }

        public ContentItem GetContentItemById(long contentItemId)
        {
            return _contentRepository.GetContentItemById(contentItemId);
        }

        public IEnumerable<ContentItem> Search(long zoneId, string name, long startIndex, int pageSize, out long totalCount)
        {
            // Holds matches every item when name is null or empty; otherwise the name is looked
            // for in the file name or the description.
            var items = _contentRepository.GetContentItemsByZoneId(zoneId).Where(i => Holds(i.FileName, name) || Holds(i.Description, name)).ToArray();
            // The total counts every match before paging, so a pager can show all pages.
            totalCount = items.Length;
            // A negative startIndex is treated as 0. For example, with 25 matches, startIndex 20
            // and pageSize 10, five items come back and totalCount is 25.
            return items.Skip((int)Math.Max(startIndex, 0)).Take(pageSize).ToArray();
        }

        public IEnumerable<string> GetLibraryFileList(long zoneId, string name, int startIndex, int pageSize, out long totalCount)
        {
            var zone = _zoneRepository.GetZoneById(zoneId);
            var folder = zone == null || zone.ZoneTypeDetail == null ? null : zone.ZoneTypeDetail.LibraryFolder;
            // A missing zone, an unset folder or a folder absent from disk gives an empty list and
            // a total of 0. Matching looks at the file name only, but the entries returned are the
            // paths from Directory.GetFiles, sorted without regard to case.
            var files = string.IsNullOrEmpty(folder) || !Directory.Exists(folder)
                ? new string[0]
                : Directory.GetFiles(folder).Where(f => Holds(Path.GetFileName(f), name)).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray();
            totalCount = files.Length;
            return files.Skip(Math.Max(startIndex, 0)).Take(pageSize).ToArray();
        }

        public bool UpdateMetadata(IRequestContext context, ContentItem contentItem)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (contentItem == null) throw new ArgumentNullException("contentItem");

            // Item throws ContentNotFoundException for an unknown id. Only Description and
            // MetadataXml are taken from the caller; every other stored field is kept.
            var stored = Item(contentItem.Id);
            stored.Description = contentItem.Description;
            stored.MetadataXml = contentItem.MetadataXml;
            if (!_contentRepository.UpdateContentItem(stored))
            {
                return false;
            }

            // The audit entry records only the new metadata; its old value is null.
            _auditLog.Write(context.UserName, AuditLogActionPerformed.Update, AuditLogSection.Content, stored.FileName, "Metadata", null, stored.MetadataXml);
            return true;
        }

        public bool IsFileExists(long zoneId, string fileName, ActionPerformed actionPerformed)
        {
            // The directory part of fileName is dropped before either check.
            var name = Path.GetFileName(fileName ?? string.Empty);
            // For an add, the check is against the zone's items in the database, ignoring case.
            // Any other action checks the file in the zone's destination folder on disk.
            if (actionPerformed == ActionPerformed.Add)
            {
                return _contentRepository.GetContentItemsByZoneId(zoneId).Any(i => string.Equals(i.FileName, name, StringComparison.OrdinalIgnoreCase));
            }

            var zone = _zoneRepository.GetZoneById(zoneId);
            return zone != null && zone.ZoneTypeDetail != null && !string.IsNullOrEmpty(zone.ZoneTypeDetail.DestinationFolder)
                && File.Exists(Path.Combine(zone.ZoneTypeDetail.DestinationFolder, name));
        }

        /// <summary>An item already waiting for approval is left as it is.</summary>
        public bool DeleteContent(IRequestContext context, long[] contentItemIds, out bool requiresApproval)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (contentItemIds == null) throw new ArgumentNullException("contentItemIds");

            requiresApproval = false;
            try
            {
                // ToArray loads every item before any is touched, so an unknown id throws before
                // anything is removed.
                foreach (var item in contentItemIds.Select(Item).ToArray())
                {
                    var zone = _zoneRepository.GetZoneById(item.ZoneId);
                    if (NeedsApproval(context, zone))
                    {
                        // This is set when any one item needed approval, even if others were
                        // removed directly.
                        requiresApproval = true;
                        // An item that already has a pending approval, whether for an add or a
                        // delete, gets no second request.
                        if (item.PendingApproval == null)
                        {
                            AskApproval(context, zone, item, ActionPerformed.Delete);
                        }

                        continue;
                    }

                    // Remove deletes the file, any pending approval and the item row; the audit
                    // entry follows only when that succeeds.
                    Remove(item, zone);
                    _auditLog.Write(context.UserName, AuditLogActionPerformed.Delete, AuditLogSection.Content, item.FileName);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Items removed before a failure stay removed; the error is logged and rethrown.
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context, contentItemIds);
                throw;
            }
        }

        public IEnumerable<MetadataField> GetMetadataByFileName(long zoneId, string fileName)
        {
            // The first item whose name matches, ignoring case, supplies the metadata. When there
            // is none, null is passed to TryDecode, and its result flag is ignored.
            var item = _contentRepository.GetContentItemsByZoneId(zoneId).FirstOrDefault(i => string.Equals(i.FileName, fileName, StringComparison.OrdinalIgnoreCase));
            IEnumerable<MetadataField> fields;
            _metadataManager.TryDecode(item == null ? null : item.MetadataXml, out fields);
            return fields;
        }

        /// <summary>Where a zone's items wait for approval.</summary>
        internal static string PendingFolder(long zoneId)
        {
            // Each zone gets its own folder under App_Data/PendingContent; for example, zone 42
            // uses App_Data\PendingContent\42. The invariant culture keeps the number free of
            // group separators.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "PendingContent", zoneId.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Where the upload handler keeps an uploaded file.</summary>
        internal static string UploadedFile(Guid uploadKey)
        {
            // The file is named by the key's default string form plus ".tmp".
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", "Upload", "temp", uploadKey.ToString() + ".tmp");
        }

        /// <summary>Removes the item, its file and any change waiting for it.</summary>
        internal void Remove(ContentItem item, Zone zone)
        {
            // An item whose add is still waiting has its file in the pending folder, not in the
            // destination folder.
            var pendingAdd = item.PendingApproval != null && item.PendingApproval.ActionPerformed == ActionPerformed.Add;
            var folder = pendingAdd ? PendingFolder(item.ZoneId) : zone == null || zone.ZoneTypeDetail == null ? null : zone.ZoneTypeDetail.DestinationFolder;
            if (!string.IsNullOrEmpty(folder))
            {
                // With no known folder, the file step is skipped and only the database records are
                // removed.
                File.Delete(Path.Combine(folder, item.FileName));
            }

            if (item.PendingApproval != null)
            {
                // The pending approval is deleted before the item row it refers to.
                _pendingApprovalRepository.DeletePendingApproval(item.PendingApproval.Id);
            }

            _contentRepository.DeleteContentItem(item.Id);
        }

        private bool Create(IRequestContext context, ContentItem contentItem, string source, bool move, ref CustomError customError)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (contentItem == null) throw new ArgumentNullException("contentItem");
            // The name is checked before zone lookup, so a blank name throws instead of returning
            // E500.
            if (string.IsNullOrWhiteSpace(contentItem.FileName)) throw new ArgumentException("The content item must name its file.", "contentItem");

            // A null customError is replaced, so the caller always gets an object back that can
            // carry E500.
            customError = customError ?? new CustomError();
            try
            {
                var zone = _zoneRepository.GetZoneById(contentItem.ZoneId);
                // A missing zone counts as not pending and then fails the folder check below.
                var pending = zone != null && NeedsApproval(context, zone);
                // A pending item uses the zone's pending folder even when the zone has no
                // destination folder set.
                var folder = pending ? PendingFolder(zone.Id) : zone == null || zone.ZoneTypeDetail == null ? null : zone.ZoneTypeDetail.DestinationFolder;
                // A missing zone, folder or source file gives E500 and false; nothing is changed
                // on disk or in the database.
                if (string.IsNullOrEmpty(folder) || source == null || !File.Exists(source))
                {
                    customError.ErrorCode = "E500";
                    customError.ErrorMessage = ErrorLogResources.E500;
                    return false;
                }

                // Any directory part of the item's name is dropped, so the file is always written
                // directly in the target folder.
                contentItem.FileName = Path.GetFileName(contentItem.FileName);
                // Items of the same name are removed first, ignoring case, along with their files
                // and pending approvals. ToArray finishes the query before Remove changes the
                // repository.
                foreach (var replaced in _contentRepository.GetContentItemsByZoneId(zone.Id).Where(i => string.Equals(i.FileName, contentItem.FileName, StringComparison.OrdinalIgnoreCase)).ToArray())
                {
                    Remove(replaced, zone);
                }

                Directory.CreateDirectory(folder);
                var target = Path.Combine(folder, contentItem.FileName);
                // overwrite is true, so a file left in the folder under this name is replaced.
                File.Copy(source, target, true);
                if (move)
                {
                    // The source is deleted only after the copy has succeeded.
                    File.Delete(source);
                }

                // The MIME type is worked out from the file name, not from the file's content.
                contentItem.MimeType = _mimeTypeProvider.GetMimeType(contentItem.FileName);
                contentItem.CreatedBy = context.UserName;
                contentItem.Created = DateTime.UtcNow;
                // The item is stored before AskApproval, which puts contentItem.Id on the approval
                // it creates.
                _contentRepository.AddContent(contentItem);
                // The entry is audited as a create even when it still waits for approval.
                _auditLog.Write(context.UserName, AuditLogActionPerformed.Create, AuditLogSection.Content, contentItem.FileName);
                if (pending)
                {
                    contentItem.PendingApproval = AskApproval(context, zone, contentItem, ActionPerformed.Add);
                }

                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context, contentItem, source, move, customError);
                throw;
            }
        }

        /// <summary>
        /// Adds the pending approval, then a notification with the same timestamp, then sends the
        /// notice by that notification's id; the stored approval is returned.
        /// </summary>
        private PendingApproval AskApproval(IRequestContext context, Zone zone, ContentItem item, ActionPerformed actionPerformed)
        {
            var pendingApproval = _pendingApprovalRepository.AddPendingApproval(new PendingApproval
            {
                ZoneId = zone.Id,
                ContentItemId = item.Id,
                ActionPerformed = actionPerformed,
                CreatedBy = context.UserName,
                CreatedByUniqueIdentifier = context.UniqueIdentifier,
                CreatedDateTimeUtc = DateTime.UtcNow
            });
            var notification = _pendingApprovalNotificationRepository.AddPendingApprovalNotification(new PendingApprovalNotification
            {
                ZoneId = zone.Id,
                AssetName = item.FileName,
                ActionPerformed = actionPerformed,
                EditorActionPerformed = ChangeApprovalType.PendingApproval,
                PendingApprovalCreatedBy = context.UserName,
                CreatedByUniqueIdentifier = context.UniqueIdentifier,
                Created = pendingApproval.CreatedDateTimeUtc
            });
            _notificationManager.SendApprovalChange(context, notification.Id);
            return pendingApproval;
        }

        /// <summary>
        /// Throws rather than returning null, so callers can use the result directly.
        /// </summary>
        private ContentItem Item(long contentItemId)
        {
            var item = _contentRepository.GetContentItemById(contentItemId);
            if (item == null)
            {
                throw new ContentNotFoundException(string.Format(CultureInfo.InvariantCulture, ContentItemResource.ContentNotFoundById, contentItemId));
            }

            return item;
        }

        /// <summary>A contributor's changes in a zone that requires approval wait for an approver.</summary>
        internal static bool NeedsApproval(IRequestContext context, Zone zone)
        {
            // Only the Contributor level waits for approval; every other level applies changes
            // directly. The zone must not be null.
            return zone.RequiresApproval && context.UserPermissionLevel == PermissionLevel.Contributor;
        }

        private static bool Holds(string text, string name)
        {
            // A null or empty name matches everything, and a null text is searched as empty. The
            // match is an ordinal substring that ignores case, so Holds("Report.PDF", "pdf") is
            // true.
            return string.IsNullOrEmpty(name) || (text ?? string.Empty).IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
