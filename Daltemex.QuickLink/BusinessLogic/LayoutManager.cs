using System;
using System.Globalization;
using System.Reflection;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Exceptions;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Notification;
using Daltemex.QuickLink.Permission.Interfaces;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// Layouts: a new layout is audited and announced to the users of its zones (administrators while
    /// it has none).
    /// </summary>
    public class LayoutManager : ILayoutManager
    {
        private readonly ILogService _logService;
        private readonly IAuditLogWriter _auditLog;
        private readonly ILayoutRepository _layoutRepository;
        private readonly ILayoutPermissionService _layoutPermissionService;
        private readonly INotificationManager _notificationManager;

        public LayoutManager(ILogService logService, IAuditLogWriter auditLog, ILayoutRepository layoutRepository,
            ILayoutPermissionService layoutPermissionService, INotificationManager notificationManager)
        {
            if (logService == null) throw new ArgumentNullException("logService");
            if (auditLog == null) throw new ArgumentNullException("auditLog");
            if (layoutRepository == null) throw new ArgumentNullException("layoutRepository");
            if (layoutPermissionService == null) throw new ArgumentNullException("layoutPermissionService");
            if (notificationManager == null) throw new ArgumentNullException("notificationManager");

            _logService = logService;
            _auditLog = auditLog;
            _layoutRepository = layoutRepository;
            _layoutPermissionService = layoutPermissionService;
            _notificationManager = notificationManager;
        }

        public bool AddLayout(Layout layout, string imageName, IRequestContext context)
        {
            if (layout == null) throw new ArgumentNullException("layout");
            if (context == null) throw new ArgumentNullException("context");
            if (string.IsNullOrWhiteSpace(layout.Name)) throw new ArgumentException("The layout must have a name.", "layout");

            try
            {
                layout.ImageName = imageName;
                _layoutRepository.AddLayout(layout);
                _auditLog.Write(context.UserName, AuditLogActionPerformed.Create, AuditLogSection.Layouts, layout.Name);
                _notificationManager.SendLayoutChange(context, layout.Id, layout.Name, ActionPerformed.Add);
                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), layout, imageName, context);
                throw;
            }
        }

        public Layout GetLayoutById(long layoutId)
        {
            var layout = _layoutRepository.GetLayoutById(layoutId);
            if (layout == null)
            {
                throw new LayoutNotFoundException(string.Format(CultureInfo.InvariantCulture, "Layout {0} does not exist.", layoutId));
            }

            return layout;
        }

        public bool HasPermission(IRequestContext context, GroupPermissionType permissionType, Layout layout)
        {
            return _layoutPermissionService.HasPermission(context, permissionType, layout);
        }
    }
}
