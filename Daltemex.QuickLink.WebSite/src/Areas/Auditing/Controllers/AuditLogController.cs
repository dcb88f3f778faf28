/*
 * Serves the administrator audit log screens: an instructions page, a search page whose filter
 * dropdowns list two enums, a paged search that returns either a view or a CSV download, and a
 * purge action that returns JSON. Search and Purge both take dates as milliseconds since the Unix
 * epoch and turn them into UTC DateTime values through the shared UnixEpoch field. Searching goes
 * through the querier. Purging goes through the cleaner and then the notification manager, in that
 * order, so a notice is sent only after the clear call returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Notification;
using Daltemex.QuickLink.Notification.Service;
using Daltemex.QuickLink.WebSite.App_Start;
using Daltemex.QuickLink.WebSite.Areas.Auditing.Models;
using Daltemex.QuickLink.WebSite.Controllers;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.WebSite.Areas.Auditing.Controllers
{
    /// <summary>
    /// The role check applies to every action in the class, so only Administrator users reach any
    /// of them.
    /// </summary>
    [CustomAuthorise(Roles = "Administrator")]
    public class AuditLogController : BaseController
    {
        private ILogService _logService;
        private IAuditLogQuerier _auditLogQuerier;
        private IAuditLogCleaner _auditLogCleaner;
        private IAuditLogWriter _auditLogWriter;
        private readonly INotificationManager _notificationManager;
        private IPageVisitManager _pageVisitManager;
        private readonly IEmailSenderService _emailSenderService;

        /// <summary>
        /// Both Search and Purge add client timestamps to this value; for example, 86400000
        /// milliseconds gives 1970-01-02 00:00 UTC.
        /// </summary>
        private readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public AuditLogController(ILogService logService, 
            IAuditLogQuerier auditLogQuerier,
            IAuditLogCleaner auditLogCleaner,
            IAuditLogWriter auditLogWriter, 
            INotificationManager notificationManager,
            IPageVisitManager pageVisit, 
            IBrandingManager brandManager, 
            IEmailSenderService emailSenderService,
            IUserManager userManager)
            : base(brandManager, userManager)
        {
            // Only this dependency is checked here; a null one stops construction before any field
            // is set.
            if (emailSenderService == null) throw new ArgumentNullException("emailSenderService");

            _logService = logService;
            _auditLogQuerier = auditLogQuerier;
            _auditLogCleaner = auditLogCleaner;
            _auditLogWriter = auditLogWriter;
            _notificationManager = notificationManager;
            _pageVisitManager = pageVisit;
            _emailSenderService = emailSenderService;
        }

        [HttpGet]
        public ActionResult Instructions()
        {
            return View();
        }

        [HttpGet]
        public ActionResult Index()
        {
            // The visit is recorded before the dropdown data is built.
            _pageVisitManager.CreatePageVisit(GetPageVisitEntry());

            // Each list starts with a placeholder item whose Value is empty, followed by one item
            // per enum member.
            ViewBag.ActionPerformedItems = new List<SelectListItem>();
            ViewBag.SectionItems = new List<SelectListItem>();
            ViewBag.ActionPerformedItems.Add(new SelectListItem() { Text = Resources.AuditLogResource.PlaceholderActionPerformed + ":", Value = string.Empty });

            // Text and Value are both the member name, so the strings posted back to Search as
            // actionPerformed and section are these names. Items come in the order Enum.GetValues
            // gives, which is by underlying value.
            foreach (AuditLogActionPerformed action in Enum.GetValues(typeof(AuditLogActionPerformed)))
            {
                var value = Enum.GetName(typeof(AuditLogActionPerformed), action);
                ViewBag.ActionPerformedItems.Add(new SelectListItem() { Text = value, Value = value });
            }

            ViewBag.SectionItems.Add(new SelectListItem() { Text = Resources.AuditLogResource.PlaceholderSection + ":", Value = string.Empty });

            foreach (AuditLogSection section in Enum.GetValues(typeof(AuditLogSection)))
            {
                var value = Enum.GetName(typeof(AuditLogSection), section);
                ViewBag.SectionItems.Add(new SelectListItem() { Text = value, Value = value });
            }

            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public ActionResult Search(long? fromUtc = null, long? toUtc = null, string username = null, string actionPerformed = null, string objectName = null, string section = null, string property = null, string oldValue = null, string newValue = null, string comment = null, int csv = 0, int startIndex = 0, int pageSize = 25)
        {
            try
            {
                long total = 0;
                DateTime? from = null;
                DateTime? to = null;

                // A page size of zero or less falls back to 25; startIndex is passed on without
                // any check.
                if (pageSize <= 0)
                {
                    pageSize = 25;
                }

                var model = new AuditLogModel();

                if (fromUtc != null)
                {
                    // For example, fromUtc 1000 becomes 1970-01-01 00:00:01 UTC. A value too large
                    // to convert throws, and the catch block below handles it.
                    from = UnixEpoch + TimeSpan.FromMilliseconds(fromUtc.Value);
                }
                if (toUtc != null)
                {
                    to = UnixEpoch + TimeSpan.FromMilliseconds(toUtc.Value);
                }

                // validate date range input
                if (from != null && to != null && from > to)
                {
                    // When the range is reversed, an empty page marked ERROR is returned and the
                    // querier is never called.
                    model.PageSize = pageSize;
                    model.Offset = startIndex;
                    model.Records = new List<IAuditLogEntry>().ToArray();
                    model.Result = "ERROR";
                    model.TotalRecordCount = 0;
                    return View(model);
                }

                // Records come newest first by Id. total receives the full count of matches, while
                // records holds only the slice from startIndex of size pageSize.
                var records = _auditLogQuerier.Search(from, to, username, actionPerformed, section, objectName, property, oldValue, newValue, comment, out total, startIndex, pageSize, "Id DESC");

                model.PageSize = pageSize;
                model.Offset = startIndex;
                model.Records = records;
                model.Result = "OK";
                model.TotalRecordCount = total;

                // if CSV result requested, return directly
                if (csv > 0)
                {
                    // The CSV holds only the current page of records, not every match. The file
                    // name carries the UTC time of the request.
                    return new CsvActionResult<IAuditLogEntry>(model.Records.ToList(),
                        string.Format(CultureInfo.InvariantCulture, "QL-AuditLog-{0}.csv", DateTime.UtcNow.ToString("yyyy-MM-dd-HH-mm-ss")),
                        ',');
                }

                return View(model);

            // If an exception occurs, return an empty model
            }
            catch (Exception ex)
            {
                // Any exception renders the view with a default AuditLogModel instead of
                // propagating.
                return View(new AuditLogModel());
            }
        }

        [GracefulAntiForgeryFail]
        [ValidateAntiForgeryToken]
        [HttpPost]
        public JsonResult Purge(long? from, long? to)
        {
            try
            {
                // This context goes to both the cleaner and the notification manager.
                var ctx = GetCurrentRequestContext(null, "Index", "AuditLog", "Auditing");
                DateTime? fromDate = null;
                DateTime? toDate = null;

                if (!from.HasValue && !to.HasValue)
                {
                    // With no bounds given, the whole log is cleared. The notification then
                    // receives the current UTC time as both dates and true as its last argument.
                    _auditLogCleaner.ClearAll(ctx);
                    _notificationManager.SendAuditLogPurge(ctx, DateTime.UtcNow, DateTime.UtcNow, true);
                }
                else
                {
                    // This uses the same epoch conversion as Search; a missing bound stays null.
                    if (from.HasValue)
                        fromDate = UnixEpoch + TimeSpan.FromMilliseconds(from.Value);
                    if (to.HasValue)
                        toDate = UnixEpoch + TimeSpan.FromMilliseconds(to.Value);

                    // validate date range input
                    if (fromDate != null && toDate != null && fromDate > toDate)
                        return base.Json(new { Result = "ERROR", Message = Resources.AuditLogResource.ErrorDateRange });

                    // A single missing bound is passed to ClearRange as null.
                    _auditLogCleaner.ClearRange(ctx, fromDate, toDate);
                    // Reached when exactly one bound is given or both are; a missing lower bound
                    // is reported as the earliest date and a missing upper bound as now.
                    _notificationManager.SendAuditLogPurge(ctx, fromDate ?? DateTime.MinValue, toDate ?? DateTime.UtcNow, false);
                }

                // On success the reply is a CustomMessage with a Status field, while the
                // reversed-range reply above is an anonymous object with a Result field.
                return base.Json(new Daltemex.QuickLink.DataObjects.CustomMessage() { Message = Resources.AuditLogResource.NotificationLogCleaned, Status = "OK" });
            }
            catch (Exception ex)
            {
                // The error is logged with this method and the raw millisecond bounds, and then
                // rethrown with throw, which keeps the original stack trace.
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), new Object[] { from, to });
                throw;
            }
        }
    }
}
