using System;
using System.Reflection;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Notification;
using Daltemex.QuickLink.Resources;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// Content items of the zones. A contributor's item in a zone that requires approval waits for it:
    /// it is stored as pending, with a pending-approval record whose notice goes to the approvers.
    /// </summary>
    public class ContentManager : IContentManager
    {
        private readonly ILogService _logService;
        private readonly IAuditLogWriter _auditLog;
        private readonly IContentRepository _contentRepository;
        private readonly IZoneRepository _zoneRepository;
        private readonly IPendingApprovalNotificationRepository _pendingApprovalNotificationRepository;
        private readonly INotificationManager _notificationManager;

        public ContentManager(ILogService logService, IAuditLogWriter auditLog, IContentRepository contentRepository, IZoneRepository zoneRepository,
            IPendingApprovalNotificationRepository pendingApprovalNotificationRepository, INotificationManager notificationManager)
        {
            if (logService == null) throw new ArgumentNullException("logService");
            if (auditLog == null) throw new ArgumentNullException("auditLog");
            if (contentRepository == null) throw new ArgumentNullException("contentRepository");
            if (zoneRepository == null) throw new ArgumentNullException("zoneRepository");
            if (pendingApprovalNotificationRepository == null) throw new ArgumentNullException("pendingApprovalNotificationRepository");
            if (notificationManager == null) throw new ArgumentNullException("notificationManager");

            _logService = logService;
            _auditLog = auditLog;
            _contentRepository = contentRepository;
            _zoneRepository = zoneRepository;
            _pendingApprovalNotificationRepository = pendingApprovalNotificationRepository;
            _notificationManager = notificationManager;
        }

        /// <summary>
        /// Stores the item of an existing zone (E500 otherwise). The file named by uploadKey is put in
        /// place by the site that received it.
        /// </summary>
        public bool CreateContent(IRequestContext context, ContentItem contentItem, string uploadKey, ref CustomError customError)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (contentItem == null) throw new ArgumentNullException("contentItem");
            if (string.IsNullOrWhiteSpace(contentItem.FileName)) throw new ArgumentException("The content item must name its file.", "contentItem");

            customError = customError ?? new CustomError();
            try
            {
                var zone = _zoneRepository.GetZoneById(contentItem.ZoneId);
                if (zone == null)
                {
                    customError.ErrorCode = "E500";
                    customError.ErrorMessage = ErrorLogResources.E500;
                    return false;
                }

                contentItem.PendingApproval = zone.RequiresApproval && context.UserPermissionLevel == PermissionLevel.Contributor;
                contentItem.CreatedBy = context.UserName;
                contentItem.Created = DateTime.UtcNow;
                _contentRepository.AddContent(contentItem);
                _auditLog.Write(context.UserName, AuditLogActionPerformed.Create, AuditLogSection.Content, contentItem.FileName);

                if (contentItem.PendingApproval)
                {
                    var notification = _pendingApprovalNotificationRepository.AddPendingApprovalNotification(new PendingApprovalNotification
                    {
                        ZoneId = zone.Id,
                        AssetName = contentItem.FileName,
                        ActionPerformed = ActionPerformed.Add,
                        EditorActionPerformed = ChangeApprovalType.PendingApproval,
                        PendingApprovalCreatedBy = context.UserName,
                        CreatedByUniqueIdentifier = context.UniqueIdentifier,
                        Created = contentItem.Created
                    });
                    _notificationManager.SendApprovalChange(context, notification.Id);
                }

                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context, contentItem, uploadKey, customError);
                throw;
            }
        }

        public ContentItem GetContentItemById(long contentItemId)
        {
            return _contentRepository.GetContentItemById(contentItemId);
        }
    }
}
