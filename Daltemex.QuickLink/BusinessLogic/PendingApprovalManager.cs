/*
 * Each approve or reject call first loads the waiting change and checks the caller through
 * MayApprove. It throws before changing anything when the change is not waiting or the caller may
 * not decide. After it acts, Decide writes the audit entry, stores a notification record and sends
 * that record's id. A PendingApproval with a ContentItemId belongs to a content item; one without
 * it holds cell values, and the two kinds have separate methods. Listings turn each
 * PendingApproval into a PendingApprovalContent through Content, leaving out changes whose zone no
 * longer exists.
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
using Daltemex.QuickLink.Notification;
using Daltemex.QuickLink.Permission.Interfaces;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// The changes waiting for approval. Administrators approve every zone's changes, editors those of the
    /// zones they may view. An approved new item goes live and an approved deletion removes the item; approved
    /// cell values are sent to the data pipe. A rejected new item and rejected values are dropped. Each decision
    /// is audited and its notice goes to the user who made the change.
    /// </summary>
    public class PendingApprovalManager : IPendingApprovalManager
    {
        private readonly ILogService _logService;
        private readonly IAuditLogWriter _auditLog;
        private readonly IPendingApprovalRepository _pendingApprovalRepository;
        private readonly IPendingApprovalNotificationRepository _pendingApprovalNotificationRepository;
        private readonly IContentRepository _contentRepository;
        private readonly IZoneRepository _zoneRepository;
        private readonly ILayoutRepository _layoutRepository;
        private readonly IDataPipeRepository _dataPipeRepository;
        private readonly IZonePermissionService _zonePermissionService;
        private readonly INotificationManager _notificationManager;
        /// <summary>
        /// ContentManager supplies Remove and the static PendingFolder, and DataPipeManager sends
        /// cell values and names cells.
        /// </summary>
        private readonly ContentManager _contentManager;
        private readonly DataPipeManager _dataPipeManager;

        /// <summary>
        /// All twelve dependencies are required, and a null one throws ArgumentNullException naming
        /// it.
        /// </summary>
        public PendingApprovalManager(ILogService logService, IAuditLogWriter auditLog, IPendingApprovalRepository pendingApprovalRepository,
            IPendingApprovalNotificationRepository pendingApprovalNotificationRepository, IContentRepository contentRepository, IZoneRepository zoneRepository,
            ILayoutRepository layoutRepository, IDataPipeRepository dataPipeRepository, IZonePermissionService zonePermissionService,
            INotificationManager notificationManager, ContentManager contentManager, DataPipeManager dataPipeManager)
        {
            if (logService == null) throw new ArgumentNullException("logService");
            if (auditLog == null) throw new ArgumentNullException("auditLog");
            if (pendingApprovalRepository == null) throw new ArgumentNullException("pendingApprovalRepository");
            if (pendingApprovalNotificationRepository == null) throw new ArgumentNullException("pendingApprovalNotificationRepository");
            if (contentRepository == null) throw new ArgumentNullException("contentRepository");
            if (zoneRepository == null) throw new ArgumentNullException("zoneRepository");
            if (layoutRepository == null) throw new ArgumentNullException("layoutRepository");
            if (dataPipeRepository == null) throw new ArgumentNullException("dataPipeRepository");
            if (zonePermissionService == null) throw new ArgumentNullException("zonePermissionService");
            if (notificationManager == null) throw new ArgumentNullException("notificationManager");
            if (contentManager == null) throw new ArgumentNullException("contentManager");
            if (dataPipeManager == null) throw new ArgumentNullException("dataPipeManager");

            _logService = logService;
            _auditLog = auditLog;
            _pendingApprovalRepository = pendingApprovalRepository;
            _pendingApprovalNotificationRepository = pendingApprovalNotificationRepository;
            _contentRepository = contentRepository;
            _zoneRepository = zoneRepository;
            _layoutRepository = layoutRepository;
            _dataPipeRepository = dataPipeRepository;
            _zonePermissionService = zonePermissionService;
            _notificationManager = notificationManager;
            _contentManager = contentManager;
            _dataPipeManager = dataPipeManager;
        }

        public IEnumerable<PendingApprovalContent> GetPendingApprovals(IRequestContext context)
        {
            if (context == null) throw new ArgumentNullException("context");

            // Changes of deleted zones are dropped, then those the caller may not approve; for
            // non-administrators MayApprove reads the zone again.
            return _pendingApprovalRepository.GetAllPendingApprovals().Select(Content).Where(c => c != null && MayApprove(context, c.ZoneId)).ToArray();
        }

        public IEnumerable<PendingApprovalContent> GetPendingApprovalsByUserId(IRequestContext context)
        {
            if (context == null) throw new ArgumentNullException("context");

            // The caller's own changes, matched by unique identifier. There is no approval-right
            // check, since these are the changes the caller made, not ones to decide.
            return _pendingApprovalRepository.GetAllPendingApprovals().Where(p => p.CreatedByUniqueIdentifier == context.UniqueIdentifier)
                .Select(Content).Where(c => c != null).ToArray();
        }

        /// <summary>
        /// Throws through WaitingItem when the item is not waiting or the caller may not decide;
        /// otherwise an exception is logged and rethrown.
        /// </summary>
        public void ApprovePendingContentItem(IRequestContext context, long contentItemId)
        {
            var item = WaitingItem(context, contentItemId);
            var zone = _zoneRepository.GetZoneById(item.ZoneId);
            try
            {
                // A deletion is carried out by ContentManager.Remove; any other action publishes
                // the file.
                if (item.PendingApproval.ActionPerformed == ActionPerformed.Delete)
                {
                    _contentManager.Remove(item, zone);
                }
                else
                {
                    // Creates the destination folder when missing.
                    Directory.CreateDirectory(zone.ZoneTypeDetail.DestinationFolder);
                    var target = Path.Combine(zone.ZoneTypeDetail.DestinationFolder, item.FileName);
                    // The live copy overwrites a file of the same name; the pending copy and the
                    // approval record are removed only after the copy succeeds.
                    File.Copy(Path.Combine(ContentManager.PendingFolder(zone.Id), item.FileName), target, true);
                    File.Delete(Path.Combine(ContentManager.PendingFolder(zone.Id), item.FileName));
                    _pendingApprovalRepository.DeletePendingApproval(item.PendingApproval.Id);
                }

                // The file name serves as the asset name in the audit entry and the notice.
                Decide(context, item.PendingApproval, item.FileName, ChangeApprovalType.Approved, null);
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context, contentItemId);
                throw;
            }
        }

        /// <summary>
        /// Rejecting a new item removes it through ContentManager. For any other action only the
        /// approval record is deleted and the item is left in place.
        /// </summary>
        public void RejectPendingContentItem(IRequestContext context, long contentItemId, string reason)
        {
            var item = WaitingItem(context, contentItemId);
            try
            {
                if (item.PendingApproval.ActionPerformed == ActionPerformed.Add)
                {
                    _contentManager.Remove(item, _zoneRepository.GetZoneById(item.ZoneId));
                }
                else
                {
                    _pendingApprovalRepository.DeletePendingApproval(item.PendingApproval.Id);
                }

                Decide(context, item.PendingApproval, item.FileName, ChangeApprovalType.Denied, reason);
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context, contentItemId, reason);
                throw;
            }
        }

        /// <summary>The values stay waiting when they could not be sent.</summary>
        public bool ApprovePendingContentDataPipe(IRequestContext context, long pendingApprovalId)
        {
            // Throws through WaitingValues when the approval is unknown, belongs to a content
            // item, or the caller may not decide.
            var pendingApproval = WaitingValues(context, pendingApprovalId);
            try
            {
                var values = _dataPipeRepository.GetContentDataPipeByPendingApprovalId(pendingApprovalId).ToArray();
                // Values and mappings are paired by index, so the i-th pending value goes to the
                // i-th mapping.
                var mappings = values.Select(v => _dataPipeRepository.GetZoneDataPipeMappingById(v.ZoneDataPipeMappingId)).ToArray();
                var zone = _zoneRepository.GetZoneById(pendingApproval.ZoneId);
                // The missing-mapping check comes before Send, so nothing is sent when any mapping
                // is gone, and the approval is left unchanged.
                if (mappings.Any(m => m == null) || !_dataPipeManager.Send(context, zone, mappings, values.Select(v => v.PendingValue).ToArray()))
                {
                    return false;
                }

                // The pending values are deleted before their approval record.
                _dataPipeRepository.DeleteContentDataPipeByPendingApprovalId(pendingApprovalId);
                _pendingApprovalRepository.DeletePendingApproval(pendingApprovalId);
                // The asset name lists each cell's friendly name, joined with a comma and a space.
                Decide(context, pendingApproval, string.Join(", ", mappings.Select(_dataPipeManager.GetFriendlyCellName)), ChangeApprovalType.Approved, null);
                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context, pendingApprovalId);
                throw;
            }
        }

        public void RejectPendingContentDataPipe(IRequestContext context, long pendingApprovalId, string reason)
        {
            var pendingApproval = WaitingValues(context, pendingApprovalId);
            try
            {
                // Unlike approval, a missing mapping is skipped here, so a rejection still
                // succeeds and names only the cells that still exist.
                var names = _dataPipeRepository.GetContentDataPipeByPendingApprovalId(pendingApprovalId)
                    .Select(v => _dataPipeRepository.GetZoneDataPipeMappingById(v.ZoneDataPipeMappingId)).Where(m => m != null)
                    .Select(_dataPipeManager.GetFriendlyCellName).ToArray();
                _dataPipeRepository.DeleteContentDataPipeByPendingApprovalId(pendingApprovalId);
                _pendingApprovalRepository.DeletePendingApproval(pendingApprovalId);
                Decide(context, pendingApproval, string.Join(", ", names), ChangeApprovalType.Denied, reason);
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context, pendingApprovalId, reason);
                throw;
            }
        }

        /// <summary>
        /// A null context throws ArgumentNullException. An unknown item, or one with no pending
        /// approval, throws ContentNotFoundException. A caller who may not decide gets
        /// UnauthorizedAccessException from Approver.
        /// </summary>
        private ContentItem WaitingItem(IRequestContext context, long contentItemId)
        {
            if (context == null) throw new ArgumentNullException("context");

            var item = _contentRepository.GetContentItemById(contentItemId);
            if (item == null || item.PendingApproval == null)
            {
                throw new ContentNotFoundException(string.Format(CultureInfo.InvariantCulture, "Content item {0} is not waiting for approval.", contentItemId));
            }

            Approver(context, item.ZoneId);
            return item;
        }

        private PendingApproval WaitingValues(IRequestContext context, long pendingApprovalId)
        {
            if (context == null) throw new ArgumentNullException("context");

            var pendingApproval = _pendingApprovalRepository.GetPendingApprovalById(pendingApprovalId);
            // An approval tied to a content item is refused, so the cell-value methods act only on
            // approvals without a ContentItemId.
            if (pendingApproval == null || pendingApproval.ContentItemId.HasValue)
            {
                throw new ContentNotFoundException(string.Format(CultureInfo.InvariantCulture, "No cell values wait for approval {0}.", pendingApprovalId));
            }

            Approver(context, pendingApproval.ZoneId);
            return pendingApproval;
        }

        private void Approver(IRequestContext context, long zoneId)
        {
            if (!MayApprove(context, zoneId))
            {
                throw new UnauthorizedAccessException("The user may not approve the changes of this zone.");
            }
        }

        /// <summary>
        /// Administrators pass for any zone id, even one with no zone. Editors pass only for an
        /// existing zone they may view. Every other permission level fails.
        /// </summary>
        private bool MayApprove(IRequestContext context, long zoneId)
        {
            if (context.UserPermissionLevel == PermissionLevel.Administrator)
            {
                return true;
            }

            var zone = _zoneRepository.GetZoneById(zoneId);
            return context.UserPermissionLevel == PermissionLevel.Editor && zone != null && _zonePermissionService.HasAccess(context, GroupPermissionType.View, zone);
        }

        /// <summary>
        /// Approved is audited as Approve and any other decision as Reject. The entry names the
        /// zone, or the asset when the zone is gone, and carries the change's author and the
        /// reason.
        /// </summary>
        private void Decide(IRequestContext context, PendingApproval pendingApproval, string assetName, ChangeApprovalType decision, string reason)
        {
            var zone = _zoneRepository.GetZoneById(pendingApproval.ZoneId);
            _auditLog.Write(context.UserName, decision == ChangeApprovalType.Approved ? AuditLogActionPerformed.Approve : AuditLogActionPerformed.Reject,
                AuditLogSection.Content, zone == null ? assetName : zone.Name, assetName, null, pendingApproval.CreatedBy, reason);
            // The record is stored first because its repository-assigned id is what
            // SendApprovalChange sends.
            var notification = _pendingApprovalNotificationRepository.AddPendingApprovalNotification(new PendingApprovalNotification
            {
                ZoneId = pendingApproval.ZoneId,
                AssetName = assetName,
                ActionPerformed = pendingApproval.ActionPerformed,
                EditorActionPerformed = decision,
                PendingApprovalCreatedBy = pendingApproval.CreatedBy,
                CreatedByUniqueIdentifier = pendingApproval.CreatedByUniqueIdentifier,
                ApprovedBy = context.UserName,
                Comment = reason,
                Created = DateTime.UtcNow
            });
            _notificationManager.SendApprovalChange(context, notification.Id);
        }

        /// <summary>Null when the change's zone is gone.</summary>
        private PendingApprovalContent Content(PendingApproval pendingApproval)
        {
            var zone = _zoneRepository.GetZoneById(pendingApproval.ZoneId);
            if (zone == null)
            {
                return null;
            }

            // A missing layout only leaves LayoutName null; the change is still listed.
            var layout = _layoutRepository.GetLayoutById(zone.LayoutId);
            var content = new PendingApprovalContent
            {
                PendingApproval = pendingApproval,
                LayoutId = zone.LayoutId,
                LayoutName = layout == null ? null : layout.Name,
                ZoneId = zone.Id,
                ZoneName = zone.Name,
                ZoneType = zone.ZoneType,
                ZoneDescription = zone.Description,
                ZoneDestinationFolder = zone.ZoneTypeDetail == null ? null : zone.ZoneTypeDetail.DestinationFolder,
                CreatedDateTimeUtc = pendingApproval.CreatedDateTimeUtc
            };
            // A content-item change carries its item and no mappings; a cell-value change carries
            // mappings instead.
            if (pendingApproval.ContentItemId.HasValue)
            {
                content.ContentItem = _contentRepository.GetContentItemById(pendingApproval.ContentItemId.Value);
                return content;
            }

            var values = _dataPipeRepository.GetContentDataPipeByPendingApprovalId(pendingApproval.Id).ToArray();
            // Only the zone's mappings with at least one pending value are kept, each holding its
            // own values. Example: values for mappings 3, 3 and 5 on a zone with mappings 3, 4 and
            // 5 give mapping 3 with two values and mapping 5 with one.
            content.ZoneDataPipeMappingCollection = (zone.ZoneTypeDetail == null ? new ZoneDataPipeMapping[0] : zone.ZoneTypeDetail.DataPipeMappingCollection)
                .Where(m => values.Any(v => v.ZoneDataPipeMappingId == m.Id))
                .Select(m =>
                {
                    // The zone's mapping objects are changed in place, so ContentDataPipe on them
                    // holds these values afterwards.
                    m.ContentDataPipe = values.Where(v => v.ZoneDataPipeMappingId == m.Id).ToArray();
                    return m;
                }).ToArray();
            return content;
        }
    }
}
