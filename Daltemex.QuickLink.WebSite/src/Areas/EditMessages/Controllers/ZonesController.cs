using System.Web.Mvc;
using MvcSiteMapProvider;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.WebSite.App_Start;
using Daltemex.QuickLink.WebSite.Controllers;
using Daltemex.QuickLink.WebSite.Models;
using Daltemex.QuickLink.Notification.Service;
using Daltemex.QuickLink.Resources;

namespace Daltemex.QuickLink.WebSite.Areas.EditMessages.Controllers
{
    /// <summary>
    /// The zones controller.
    /// </summary>
    [CustomAuthorise]
    public class ZonesController : BaseController
    {
        private ILogService _logService;
        private ILayoutManager _layoutManager;
        private IZoneManager _zoneManager;
        private IDataPipeManager _dataPipeManager;
        private readonly IEmailSenderService _EmailSenderService;
        private IPageVisitManager _pageVisitManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZonesController" /> class.
        /// </summary>
        /// <param name="logService">The log service.</param>
        /// <param name="layoutManager">The layout manager.</param>
        /// <param name="zoneManager">
        /// The zone manager.
        /// </param>
        /// <param name="userManager">
        /// The user manager.
        /// </param>
        /// <param name="emailSenderService">
        /// The email sender service.
        /// </param>
        /// <param name="dataPipeManager">
        /// The data pipe manager.
        /// </param>
        public ZonesController(ILogService logService, ILayoutManager layoutManager, IZoneManager zoneManager,
            IUserManager userManager, IEmailSenderService emailSenderService, IDataPipeManager dataPipeManager,
            IPageVisitManager pageVisit, IBrandingManager brandManager)
            : base(brandManager,userManager)
        {
            _logService = logService;
            _zoneManager = zoneManager;
            _layoutManager = layoutManager;
            _dataPipeManager = dataPipeManager;
            _EmailSenderService = emailSenderService;
            _pageVisitManager = pageVisit;
        }

        /// <summary>
        /// The index.
        /// </summary>
        /// <param name="layoutId">
        /// The layout id.
        /// </param>
        /// <returns>
        /// The <see cref="ActionResult"/>.
        /// </returns>
        [MvcSiteMapNode(Title = "Zones", ParentKey = "EditMessageLayoutList",
            PreservedRouteParameters = "layoutId")]
        public ActionResult Index(long layoutId)
        {
            // Only users with read-write rights to this layout may edit its zones; anyone else
            // goes back to the layout list, and nothing is logged or recorded as a visit.
            if (!_layoutManager.HasPermission(GetCurrentRequestContext(), GroupPermissionType.ReadWrite, new Layout { Id = layoutId }))
            {
                return RedirectToAction("Index", "Layouts");
            }
            this.ViewBag.Title = ZoneResource.SelectZone;
// The sitemap is released before the current node is read, so the breadcrumb title set below is
// built for this request's layout rather than one kept from an earlier request.
SiteMaps.ReleaseSiteMap();
Layout layout;
            // The result is ignored on purpose: when the layout is not found, TryGetLayout
            // supplies an empty Layout, so the breadcrumb format below still gets a non-null
            // object.
            TryGetLayout(layoutId, out layout);
            this.ViewBag.LayoutId = layoutId;
            var currentNode = SiteMaps.Current.CurrentNode;
            if (currentNode != null)
            {
                currentNode.Title = string.Format(ZoneResource.ZoneListBreadcrumbLabel, layout.Name);
            }

            PageVisit page = GetPageVisitEntry();
            // The page title is rewritten through the EditMessagesTitle format before saving, so
            // the visit is recorded under the edit-messages wording rather than the raw page
            // title.
            page.PageTitle = string.Format(ZoneResource.EditMessagesTitle, page.PageTitle);
            _pageVisitManager.CreatePageVisit(page);

            return View();
        }



        /// <summary>
        /// The search.
        /// </summary>
        /// <param name="layoutId">
        /// The layout id.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="startIndex">
        /// The start index.
        /// </param>
        /// <param name="pageSize">
        /// The page size.
        /// </param>
        /// <returns>
        /// The <see cref="ActionResult"/>.
        /// </returns>
        public ActionResult Search(long layoutId, string name, long startIndex = 0, int pageSize = 25)
        {
            // startIndex is a record offset, not a page number: with pageSize 25, the third page
            // starts at 50.
            long totalRecordCount = 0;
            // totalRecordCount counts every match, not just this page, so the list can show how
            // many pages exist; it stays 0 unless the manager sets it.
            var zones = _zoneManager.SearchZoneByName(GetCurrentRequestContext(), layoutId,name, startIndex, pageSize, out totalRecordCount);
            var model = new ZoneCollection
            {
                Records = zones,
                Offset = startIndex,
                PageSize = pageSize,
                Result = "OK",
                TotalRecordCount = totalRecordCount
            };

            return PartialView(model);
        }

        /// <summary>
        /// Returns false and an empty Layout on LayoutNotFoundException; any other exception from
        /// the manager is not caught here.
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
                // A missing layout is logged at info level, since the page still renders.
                _logService.LogInfo(ex.Message);
                //Set empty layout. Note: We need this because MVC Sitemap cache requested layouts name. 
                layout = new Layout();
                return false;
            }
        }
    }
}
