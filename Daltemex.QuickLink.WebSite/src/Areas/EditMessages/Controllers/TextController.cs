/*
 * MVC controller, guarded by CustomAuthorise, for viewing and editing the values of data-pipe
 * cells mapped to a zone. Index loads the layout and zone, redirects to the Zones list for
 * Standard zones or users without Update access, and otherwise sets breadcrumb titles and returns
 * the page. Search then returns one page of the zone's cells with live and pending values as a
 * partial view, and Cell submits a new pending value that may go to approval. TryGetLayout and
 * TryGetZone log a LayoutNotFoundException and hand back an empty object instead of throwing.
 */
using System;
using System.Reflection;
using MvcSiteMapProvider;
using System.Web.Mvc;
using System.Collections.Generic;
using System.Linq;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataPipe;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.WebSite.App_Start;
using Daltemex.QuickLink.WebSite.Areas.EditMessages.Models;
using Daltemex.QuickLink.Resources;
using Daltemex.QuickLink.Notification.Service;
using Daltemex.QuickLink.WebSite.Controllers;

namespace Daltemex.QuickLink.WebSite.Areas.EditMessages.Controllers
{
    [CustomAuthorise]
    public class TextController : BaseController
    {
        private ILogService _logService;
        private ILayoutManager _layoutManager;
        private IZoneManager _zoneManager;
        private IDataPipeManager _dataPipeManager;
        private readonly IEmailSenderService _emailSenderService;
        private IDataPipeClient _dataPipeClient;

        /// <summary>
        /// The branding and user managers go to BaseController; the rest are kept for the actions.
        /// </summary>
        public TextController(ILogService logService, ILayoutManager layoutManager, IZoneManager zoneManager,
            IDataPipeManager contentManager, IEmailSenderService emailSenderService, IBrandingManager brandManager, IMetadataManager MetadataManager, IDataPipeClient dataPipeClient, IUserManager userManager) : base(brandManager, userManager)
        {
            _logService = logService;
            _zoneManager = zoneManager;
            _layoutManager = layoutManager;

            _dataPipeManager = contentManager;
            _emailSenderService = emailSenderService;

            _dataPipeClient = dataPipeClient;
            
        }

        /// <summary>
        /// Page shell for one zone's text cells; the cell rows themselves come from Search.
        /// </summary>
        [HttpGet]
        [MvcSiteMapNode(Title = "Text Content", ParentKey = "EditMessageLayoutListZone",
                        PreservedRouteParameters = "layoutId,zoneId")]
        public ActionResult Index(long layoutId, long zoneId)
        {
            try
            {
                Layout layout;
                // The boolean result is not checked; on LayoutNotFoundException layout is an empty
                // Layout, so the breadcrumb shows its default Name.
                TryGetLayout(layoutId, out layout);

                Zone zone;
                TryGetZone(zoneId, out zone);

                ViewBag.CurrentZoneId = zoneId;
                // Standard zones are sent back to the zone list of the same layout instead of this
                // page.
                if (zone.ZoneType == ZoneType.Standard)
                {
                    return RedirectToAction("Index", "Zones", new {layoutId});
                }
                // The access check needs only the zone id, so a new Zone carrying just that id is
                // passed.
                if (!_zoneManager.HasAccess(GetCurrentRequestContext(), GroupPermissionType.Update, new Zone() {Id = zoneId}))
                {
                    return RedirectToAction("Index", "Zones", new { layoutId });
                }

                // Releasing the cached site map lets the next access build a fresh one, so the
                // titles set below are not changed on a shared cached map.
                SiteMaps.ReleaseSiteMap();
                var node = SiteMaps.Current.CurrentNode;
                if (node != null && node.ParentNode != null)
                {
                    // The current node is titled with the zone name and its parent with the layout
                    // name, both through resource format strings.
                    node.Title = String.Format(TextControllerResource.BreadcrumbContent, zone.Name);
                    node.ParentNode.Title = String.Format(TextControllerResource.BreadcrumbZone, layout.Name);
                }

                return View();
            }
            catch (Exception ex)
            {
                // The ids are logged with the exception, which is then rethrown unchanged.
                _logService.LogError(ex, MethodInfo.GetCurrentMethod(), new object[] {layoutId, zoneId});
                throw;
            }
        }

        /// <summary>
        /// Stores one cell's new value as a pending ContentDataPipe entry; id is the zone data-pipe
        /// mapping id, not a content id.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public JsonResult Cell(long id, string value, long zoneId)
        {
            try
            {
                var needsApproval = false;
                var contentDataPipe = new List<ContentDataPipe>();
                contentDataPipe.Add(new ContentDataPipe
                {
                    ZoneId = zoneId,
                    PendingValue = value,
                    ZoneDataPipeMappingId = id
                });

                // The request context names Messages/Index and the ApproveMessages workflow;
                // AddContentDataPipe reports through needsApproval whether the value waits for
                // approval.
                if (_dataPipeManager.AddContentDataPipe(GetCurrentRequestContext(actionName: "Index", controllerName: "Messages", workflowType:"ApproveMessages"), contentDataPipe, out needsApproval))
                {
                    string message;

                    if (needsApproval)
                    {
                        message = TextControllerResource.SubmitToApprovalSuccessfully;
                    }
                    else
                    {
                        message = TextControllerResource.SubmitSuccessfully;
                    }

                    // The client reads result, needApproval and Message; the message differs for
                    // approved-pending versus direct submits.
                    return Json(new {result = "OK", needApproval = needsApproval, Message = message});
                }

                return Json(new {result = "ERROR", Message = TextControllerResource.SubmitError});
            }
            catch (Exception ex)
            {
                // Exceptions are not logged here; the client gets the exception's message in the
                // same JSON shape as other errors.
                return Json(new {result = "ERROR", Message = ex.Message});
            }
        }

        /// <summary>
        /// Returns one page of the zone's cells; startIndex and pageSize default to 0 and 25.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public ActionResult Search(long zoneId, string name, int startIndex = 0, int pageSize = 25)
        {
            try
            {
                Zone zone;
                TryGetZone(zoneId, out zone);
                ViewBag.CurrentZoneId = zoneId;

                // Access is computed before paging but only checked later; without Update access
                // the response is 401.
                var hasAccess = _zoneManager.HasAccess(GetCurrentRequestContext(), GroupPermissionType.Update, new Zone() {Id = zoneId});

                var dataTypeDictionary = _zoneManager.GetCellDataType();
                var collection = new MessageCollection<TextModel>();
                var records = new List<TextModel>();

                var dataPipeMappingCollection = zone.ZoneTypeDetail.DataPipeMappingCollection;
                // The total is taken before paging so the client sees the full count.
                var totalRecords = dataPipeMappingCollection.Count();
                // Paging applies only when there are more mappings than pageSize: with 30
                // mappings, startIndex 25 and pageSize 25 gives Skip(25).Take(25), 5 rows; with 20
                // mappings all 20 are returned whatever startIndex is.
                if (dataPipeMappingCollection.Count() > pageSize)
                {
                    dataPipeMappingCollection = dataPipeMappingCollection.Skip(startIndex).Take(pageSize);
                }

                if (hasAccess)
                {
                    foreach (var dataPipeCell in dataPipeMappingCollection)
                    {
                        // The live value is read from the data pipe by cell location for each row.
                        var cellValue = _dataPipeClient.GetCellValue(dataPipeCell.CellLocation);

                        // Pending entries are attached to the mapping object so the check below
                        // can read them.
                        dataPipeCell.ContentDataPipe = _dataPipeManager.GetContentDataPipeByZoneDataPipeMappingId(dataPipeCell.Id);

                        // The type dictionary is keyed by the enum's numeric value as a string;
                        // First throws if the key is absent, which is logged and rethrown.
                        var cellTypeKey = ((int)dataPipeCell.CellDataType).ToString();
                        var recordModel = new TextModel()
                        {
                            Id = dataPipeCell.Id,
                            CellDataType = dataPipeCell.CellDataType,
                            DataTypeDisplay = dataTypeDictionary.First(k => k.Key == cellTypeKey).Value,
                            Location = dataPipeCell.CellLocation,
                            Name = _dataPipeManager.GetFriendlyCellName(dataPipeCell),
                            Value = cellValue ?? string.Empty,
                        };
                        if (dataPipeCell.ContentDataPipe.Count() > 0)
                        {
                            // The first entry for this mapping id marks the row as pending and
                            // supplies its pending value and approval.
                            var pendingEntry =
                                dataPipeCell.ContentDataPipe.Where(
                                    c => c.ZoneDataPipeMappingId == dataPipeCell.Id)
                                    .FirstOrDefault();
                            if (pendingEntry != null)
                            {
                                recordModel.IsPendingApproval = true;
                                recordModel.PendingApproval = pendingEntry.PendingApproval;
                                recordModel.PendingValue = pendingEntry.PendingValue;
                            }
                        }

                        records.Add(recordModel);
                    }

                    collection.Records = records.ToArray();
                    collection.Result = "OK";
                    collection.TotalRecordCount = totalRecords;
                    collection.PageSize = pageSize;
                    collection.Offset = startIndex;

                    return PartialView(collection);
                }
                return new HttpStatusCodeResult(401);
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodInfo.GetCurrentMethod(), new object[] { zoneId });
                throw;
            }
        }
        /// <summary>
        /// Loads a layout, returning false with an empty Layout when LayoutNotFoundException is
        /// thrown.
        /// </summary>
        private bool TryGetLayout(long layoutId, out Layout layout)
        {
            try
            {
                layout = _layoutManager.GetLayoutById(layoutId);
                return true;
            }
            catch (LayoutNotFoundException ex)
            {
                _logService.LogInfo(ex.Message);
                layout = new Layout();

                return false;
            }
        }

        /// <summary>
        /// Loads a zone; on LayoutNotFoundException it logs, sets an empty Zone and returns false,
        /// and other exceptions propagate.
        /// </summary>
        private bool TryGetZone(long zoneId, out Zone zone)
        {
            try
            {
                zone = _zoneManager.GetZoneById(zoneId);
                
                return true;
            }
            catch (LayoutNotFoundException ex)
            {
                _logService.LogInfo(ex.Message);
                zone = new Zone();
                return false;
            }
        }
    }
}
