/*
 * Serves the EditMessages layout-selection screen and its AJAX helpers, all behind the custom
 * authorisation filter. Index records a page visit and renders the selection view. Search returns
 * one page of layouts matching a name as a partial view. ZoneCount reports as JSON how many zones
 * a layout has. Both POST actions require an anti-forgery token and pass the current request
 * context to the business managers.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Resources;
using Daltemex.QuickLink.WebSite.App_Start;
using Daltemex.QuickLink.WebSite.Controllers;
using Daltemex.QuickLink.WebSite.Models;

namespace Daltemex.QuickLink.WebSite.Areas.EditMessages.Controllers
{
    [CustomAuthorise]
    public class LayoutsController : BaseController
    {
        private ILogService _logService;
        private ILayoutManager _layoutManager;
        private IPageVisitManager _pageVisitManager;
        private IZoneManager _zoneManager;

        public LayoutsController(ILogService logService,
                                 ILayoutManager layoutManager,
                                 IPageVisitManager pageVisit,
                                 IBrandingManager brandManager,
                                 IZoneManager zoneManager,
                                 IUserManager userManager)
            : base(brandManager, userManager)
        {
            _logService = logService;
            _layoutManager = layoutManager;
            _pageVisitManager = pageVisit;
            _zoneManager = zoneManager;
        }

        [HttpGet]
        public ActionResult Index()
        {
            // The visit entry built by the base controller has its title wrapped in the
            // EditMessages resource format before it is saved.
            PageVisit pageVisit = GetPageVisitEntry();
            pageVisit.PageTitle = string.Format(LayoutResources.EditMessages, pageVisit.PageTitle);
            _pageVisitManager.CreatePageVisit(pageVisit);

            ViewBag.Title = LayoutResources.SelectLayout;
            return View();
        }

        [GracefulAntiForgeryFail]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Search(string name, long startIndex = 0, int pageSize = 25)
        {
            long totalRecordCount;
            // startIndex is a record offset, not a page number. With the defaults 0 and 25 the
            // first 25 matches come back, and the total number of matches is returned through the
            // out parameter for paging.
            IEnumerable<Layout> layouts = _layoutManager.SearchLayoutByName(GetCurrentRequestContext(), name, startIndex, pageSize, out totalRecordCount);

            var result = new LayoutCollection
                {
                    Records = layouts,
                    Offset = startIndex,
                    PageSize = pageSize,
                    Result = "OK",
                    TotalRecordCount = totalRecordCount,
                };
            return PartialView(result);
        }

        [GracefulAntiForgeryFail]
        [ValidateAntiForgeryToken]
        [HttpPost]
        public JsonResult ZoneCount(long layoutId)
        {
            try
            {
                long zoneCount = _zoneManager.GetZoneCountByLayoutId(GetCurrentRequestContext(), layoutId);
                var result = new { Result = "OK", LayoutId = layoutId, Count = zoneCount };
                return Json(result);
            }
            catch (Exception)
            {
                // Any failure while reading the count becomes a JSON ERROR result with Count 0
                // instead of an exception, and it still echoes the requested layoutId.
                var result = new { Result = "ERROR", LayoutId = layoutId, Count = 0 };
                return Json(result);
            }
        }

        [HttpGet]
        public ActionResult Instructions()
        {
            return View();
        }
    }
}
