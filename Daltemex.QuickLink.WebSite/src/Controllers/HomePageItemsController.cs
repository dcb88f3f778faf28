/*
 * Serves the partial views behind the home page panels: recent page visits, items pending
 * approval, rejected edits, items waiting for approval and RSS feeds. Each read action takes the
 * current request context from the base controller and passes it, or its user id, to the matching
 * manager. ClearRejectedEdit is the only POST action; it dismisses the user's rejected-edit
 * notifications and answers with a JSON status. RssFeed picks a feed by type and, when that feed
 * has no items, gives the view a fallback title and error message.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.WebSite.App_Start;
using Daltemex.QuickLink.Resources;

namespace Daltemex.QuickLink.WebSite.Controllers
{
    [CustomAuthorise]
    public class HomePageItemsController : BaseController
    {
        private readonly ILogService _logService;
        private readonly IPageVisitManager _pageVisitManager;
        private readonly IPendingApprovalManager _pendingApprovalManager;
        private readonly IPendingApprovalNotificationManager _pendingApprovalNotificationManager;
        private readonly IRssFeedManager _rssFeeManager;

        public HomePageItemsController(ILogService logService, IPageVisitManager pageVisitManager, IPendingApprovalManager pendingApprovalManager, IPendingApprovalNotificationManager pendingApprovalNotificationManager, IRssFeedManager rssFeedManager, IBrandingManager brandManager, IUserManager userManager) 
            : base(brandManager, userManager)
        {
            _logService = logService;
            _pageVisitManager = pageVisitManager;
            _pendingApprovalManager = pendingApprovalManager;
            _pendingApprovalNotificationManager = pendingApprovalNotificationManager;
            _rssFeeManager = rssFeedManager;
        }

        [HttpGet]
        public ActionResult RecentItem()
        {
            var requestContext = GetCurrentRequestContext();
            var pageVisits = _pageVisitManager.GetPageVisitByUserId(requestContext);
            return PartialView(pageVisits);
        }

        [HttpGet]
        public ActionResult PendingApproval()
        {
            var requestContext = GetCurrentRequestContext();
            var pendingApprovalContents = _pendingApprovalManager.GetPendingApprovalsByUserId(requestContext);
            return PartialView(pendingApprovalContents);
        }

        [HttpGet]
        public ActionResult RejectedEdit()
        {
            var requestContext = GetCurrentRequestContext();
            // Only the user id is passed here, not the whole request context.
            var pendingApprovalNotificationData = _pendingApprovalNotificationManager.GetRejectedPendingApprovalNotificationByUserId(requestContext.UserId);
            return PartialView(pendingApprovalNotificationData);
        }

        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        [HttpPost]
        public JsonResult ClearRejectedEdit()
        {
            try
            {
                var requestContext = GetCurrentRequestContext();
                _pendingApprovalNotificationManager.UpdateUserNotificationDismissedByUserId(requestContext.UserId);
                // Like the other JSON answers in this area, this one is sent with content type
                // text/html.
                return Json(new { Status = "OK" }, "text/html");
            }
            catch (Exception ex)
            {
                // On failure the exception's own message is returned as the Status value in place
                // of OK.
                return Json(new { Status = ex.Message }, "text/html");
            }
        }

        [HttpGet]
        public ActionResult WaitingApproval()
        {
            var requestContext = GetCurrentRequestContext();
            // Calls GetPendingApprovals, not the GetPendingApprovalsByUserId call that
            // PendingApproval makes, and passes the same request context.
            var pendingApprovalContents = _pendingApprovalManager.GetPendingApprovals(requestContext);
            return PartialView(pendingApprovalContents);
        }


        [HttpGet]
        public ActionResult RssFeed(RssFeedType rssFeedType)
        {
            RssFeed rssFeed = null;

            // News comes from the manager's own news feed, while Admin, Editor and Contributor
            // each fetch a fixed feed address.
            switch (rssFeedType)
            {
                case RssFeedType.News:
                    rssFeed = _rssFeeManager.GetNewsRssFeed();
                    break;
                case RssFeedType.Admin:
                    rssFeed =
                        _rssFeeManager.GetRssFeed(
                            new Uri("https://feeds.example/rss/quicklink-administrator-reference-material"));
                    break;
                case RssFeedType.Editor:
                    rssFeed =
                        _rssFeeManager.GetRssFeed(
                            new Uri("https://feeds.example/rss/quicklink-editor-reference-material"));
                    break;
                case RssFeedType.Contributor:
                    rssFeed =
                        _rssFeeManager.GetRssFeed(
                            new Uri("https://feeds.example/rss/quicklink-contributor-reference-material"));
                    break;
            }

            // When the feed has no items, the view gets a fallback title and ViewBag.ErrorMessage.
            // For example, Admin with zero items gets the instructional videos title and error,
            // while News with zero items gets the news and announcements ones. A feed that has
            // items keeps its own title and sets no error message. Count() enumerates the item
            // sequence, and it runs twice when the first test fails.
            if (rssFeed.RssFeedItem.Count() == 0 && (rssFeedType != RssFeedType.News))
            {
                rssFeed.FeedTitle = Home.HomePanelTitleQuickLinkInstructionalVideos;
                ViewBag.ErrorMessage = Home.HomePanelErrorQuickLinkInstructionalVideos;

            }
            else if (rssFeed.RssFeedItem.Count() == 0 &&  (rssFeedType == RssFeedType.News))
            {
                rssFeed.FeedTitle = Home.HomePanelTitleNewsAndAnnouncements;
                ViewBag.ErrorMessage = Home.HomePanelErrorNewsAndAnnouncements;
            }

            return PartialView(rssFeed);
        }
    }
}
