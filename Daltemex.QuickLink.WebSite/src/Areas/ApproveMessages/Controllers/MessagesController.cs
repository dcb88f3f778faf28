/*
 * Backs the message approval screen for administrators and editors. Search loads the pending
 * approvals for the current request context and turns each one into a PendingApprovalModel. Each
 * model's content item metadata is decoded into a dictionary keyed by content item id, which is
 * passed through ViewBag. Each model's data pipe mappings become pairs of live and pending cell
 * values. The four POST actions approve or reject either a whole content item (file) or a cell
 * set. Each one puts layoutId and zoneId into the request context and answers with JSON: Result
 * "OK" on success, or an Error message if an exception is thrown.
 */
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.WebSite.Areas.ApproveMessages.Models;
using Daltemex.QuickLink.WebSite.App_Start;
using Daltemex.QuickLink.WebSite.Controllers;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.Notification.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Daltemex.QuickLink.DataPipe;
using Daltemex.QuickLink.Resources;

namespace Daltemex.QuickLink.WebSite.Areas.ApproveMessages.Controllers
{
    /// <summary>
    /// The role list "Administrator,Editor" is given to CustomAuthorise for every action of this
    /// controller.
    /// </summary>
    [CustomAuthorise(Roles = "Administrator,Editor")]
    public class MessagesController : BaseController
    {
        private ILogService _logService;
        private IPendingApprovalManager _pendingApprovalManager;
        private readonly IEmailSenderService _EmailSenderService;
        private IPageVisitManager _pageVisitManager;
        private IMetadataManager _metadataManager;
        private IDataPipeClient _dataPipeClient;
        private IDataPipeManager _dataPipeManager;

        /// <summary>
        /// The branding and user managers go to BaseController; the remaining services are kept in
        /// fields for the actions below.
        /// </summary>
        public MessagesController(ILogService logService, IPendingApprovalManager pendingApprovalManager, IDataPipeClient dataPipeClient, IDataPipeManager dataPipeManager,
            IEmailSenderService emailSenderService, IPageVisitManager pageVisit,
            IBrandingManager brandManager, IMetadataManager metadataManager, IUserManager userManager) : base(brandManager, userManager)
        {
            _logService = logService;
            _pendingApprovalManager = pendingApprovalManager;
            _EmailSenderService = emailSenderService;
            _pageVisitManager = pageVisit;
            _metadataManager = metadataManager;
            _dataPipeClient = dataPipeClient;
            _dataPipeManager = dataPipeManager;
        }

        [HttpGet]
        public ActionResult Index()
        {
            // Records a page visit, using the entry built by the base controller, before the view
            // is rendered.
            _pageVisitManager.CreatePageVisit(GetPageVisitEntry());
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public ActionResult Search()
        {
            var pendingApprovals = _pendingApprovalManager.GetPendingApprovals(GetCurrentRequestContext());
            var model = new List<PendingApprovalModel>();

            // Keyed by ContentItem.Id, so the view can find each item's decoded metadata apart
            // from the model list.
            IDictionary<long, IEnumerable<MetadataField>> MetadataInformation = new Dictionary<long, IEnumerable<MetadataField>>();

            foreach (var pendingApprovalContent in pendingApprovals)
            {
                var pendingApproval = new PendingApprovalModel()
                {
                    ZoneDescription = pendingApprovalContent.ZoneDescription,
                    ZoneDestinationFolder = pendingApprovalContent.ZoneDestinationFolder,
                    ZoneId = pendingApprovalContent.ZoneId,
                    ZoneName = pendingApprovalContent.ZoneName,
                    ZoneType = pendingApprovalContent.ZoneType,
                    ContentItem = pendingApprovalContent.ContentItem,
                    CreatedDateTimeUtc = pendingApprovalContent.CreatedDateTimeUtc,
                    LayoutId = pendingApprovalContent.LayoutId,
                    LayoutName = pendingApprovalContent.LayoutName
                };

                if (pendingApprovalContent.ContentItem != null)
                {
                    IEnumerable<MetadataField> metadataFields = new List<MetadataField>().ToArray();
                    // TryDecode assigns metadataFields from the item's MetadataXml, and that value
                    // is what gets stored below.
                    _metadataManager.TryDecode(pendingApprovalContent.ContentItem.MetadataXml, out metadataFields);

                    // When two pending approvals share a content item id, the first one's metadata
                    // is kept and later ones are skipped; Dictionary.Add would throw on the
                    // duplicate key.
                    if (!MetadataInformation.ContainsKey(pendingApprovalContent.ContentItem.Id))
                        MetadataInformation.Add(new KeyValuePair<long, IEnumerable<MetadataField>>(pendingApprovalContent.ContentItem.Id, metadataFields));
                }

                // Without a mapping collection, PendingTextCollection and PendingApproval stay
                // unset on the model.
                if (pendingApprovalContent.ZoneDataPipeMappingCollection != null)
                {
                    var cellCollection = new List<PendingTextModel>();
                    {
                        foreach (var mapping in pendingApprovalContent.ZoneDataPipeMappingCollection)
                        {
                            // Takes the first pipe entry that belongs to this mapping; if none
                            // matches, the mapping is skipped.
                            var contentDataPipe = mapping.ContentDataPipe.Where(c => c.ZoneDataPipeMappingId == mapping.Id).FirstOrDefault();
                            if (contentDataPipe == null)
                                continue;
                            // This is overwritten for each matched mapping, so with matches A then
                            // B the model carries B's PendingApproval.
                            pendingApproval.PendingApproval = contentDataPipe.PendingApproval;
                            // The live value is read from the data pipe client at the mapping's
                            // cell location, while the pending value comes from the stored pipe
                            // entry.
                            var cell = new PendingTextModel()
                            {
                                LiveValue = _dataPipeClient.GetCellValue(mapping.CellLocation),
                                Name = _dataPipeManager.GetFriendlyCellName(mapping),
                                PendingValue = contentDataPipe.PendingValue,
                                Location = mapping.CellLocation
                            };
                            cellCollection.Add(cell);
                        }
                    }
                    // If no mapping had a matching pipe entry, this is an empty array rather than
                    // null.
                    pendingApproval.PendingTextCollection = cellCollection.ToArray();
                }

                model.Add(pendingApproval);
            }

            ViewBag.MetadataInformation = MetadataInformation;

            return View(model);
        }

        [HttpGet]
        public ActionResult Instructions()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public ActionResult ApproveFile(long contentItemId, long layoutId, long zoneId)
        {
            try
            {
                // Ids of zero or below are rejected before the manager is called; the exception is
                // caught below and returned as a JSON Error.
                if (contentItemId <= 0)
                    throw new ArgumentException("Content Id must be specified.", "pendingApprovalId");

                // layoutId and zoneId travel as optional request values, together with the literal
                // names passed to GetCurrentRequestContext.
                var optionalRequestValues = new Dictionary<string, object>();
                optionalRequestValues.Add("layoutId", layoutId);
                optionalRequestValues.Add("zoneId", zoneId);
                _pendingApprovalManager.ApprovePendingContentItem(GetCurrentRequestContext(optionalRequestValues, "Index", "Content", "EditMessages"), contentItemId);
                return Json(new { Result = "OK" });
            }
            catch (Exception ex)
            {
                // Any exception is logged, and its message is sent under the key Error instead of
                // Result, so callers tell failure apart by the key.
                _logService.LogError(ex);
                return Json(new { Error = ex.Message });
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public ActionResult ApproveCellSet(long pendingApprovalId, long layoutId, long zoneId)
        {
            try
            {
                if (pendingApprovalId <= 0)
                    throw new ArgumentException("Pending Approval Id must be specified.", "pendingApprovalId");

                var optionalRequestValues = new Dictionary<string, object>();
                optionalRequestValues.Add("layoutId", layoutId);
                optionalRequestValues.Add("zoneId", zoneId);
                // Unlike ApproveFile, the manager returns a bool here; false produces Result
                // "ERROR" with the localized ContentTextApproveError message.
                if(_pendingApprovalManager.ApprovePendingContentDataPipe(GetCurrentRequestContext(optionalRequestValues, "Index", "Text", "EditMessages"), pendingApprovalId))
                    return Json(new { Result = "OK" });
                else return Json(new { Result = "ERROR", Message = Daltemex.QuickLink.Resources.ApproveMessages.ContentTextApproveError });
            }
            catch (Exception ex)
            {
                _logService.LogError(ex);
                return Json(new { Error = ex.Message });
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public ActionResult RejectFile(long contentItemId, long layoutId, long zoneId, string reason)
        {
            try
            {
                if (contentItemId <= 0)
                    throw new ArgumentException("Content Id must be specified.", "pendingApprovalId");

                var optionalRequestValues = new Dictionary<string, object>();
                optionalRequestValues.Add("layoutId", layoutId);
                optionalRequestValues.Add("zoneId", zoneId);
                // The reason is passed on exactly as received; this action does not check it.
                _pendingApprovalManager.RejectPendingContentItem(GetCurrentRequestContext(optionalRequestValues, "Index", "Content", "EditMessages"), contentItemId, reason);
                return Json(new { Result = "OK" });
            }
            catch (Exception ex)
            {
                _logService.LogError(ex);
                return Json(new { Error = ex.Message });
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public ActionResult RejectCellSet(long pendingApprovalId, long layoutId, long zoneId, string reason)
        {
            try
            {
                if (pendingApprovalId <= 0)
                    throw new ArgumentException("Pending Approval Id must be specified.", "pendingApprovalId");

                var optionalRequestValues = new Dictionary<string, object>();
                optionalRequestValues.Add("layoutId", layoutId);
                optionalRequestValues.Add("zoneId", zoneId);
                // "OK" is returned whenever this call completes without throwing.
                _pendingApprovalManager.RejectPendingContentDataPipe(GetCurrentRequestContext(optionalRequestValues, "Index", "Text", "EditMessages"), pendingApprovalId, reason);
                return Json(new { Result = "OK" });
            }
            catch (Exception ex)
            {
                _logService.LogError(ex);
                return Json(new { Error = ex.Message });
            }
        }
    }
}
