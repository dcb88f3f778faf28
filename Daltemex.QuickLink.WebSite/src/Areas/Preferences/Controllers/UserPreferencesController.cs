/*
 * Shows and saves the signed-in user's preferences. The GET action records a page visit, then
 * loads the preferences that match the request context's permission level and unique identifier.
 * The POST action hands the posted preferences to the user manager and answers with a JSON status
 * and message.
 */
using System;
using System.Reflection;
using System.Web.Mvc;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.WebSite.App_Start;
using Daltemex.QuickLink.WebSite.Controllers;
using Daltemex.QuickLink.Resources;

namespace Daltemex.QuickLink.WebSite.Areas.Preferences.Controllers
{
    [CustomAuthorise]
    public class UserPreferencesController : BaseController
    {
        private readonly ILogService _logService;
        private readonly IPageVisitManager _pageVisitManager;
        private readonly IUserManager _userManager;

        /// <summary>
        /// The user manager goes both to the base controller and to this class's own field.
        /// </summary>
        public UserPreferencesController(ILogService logService, 
            IPageVisitManager pageVisit, 
            IBrandingManager brandManager,
            IUserManager userManager):base(brandManager, userManager)
        {
            _logService = logService;
            _pageVisitManager = pageVisit;
            _userManager = userManager;
        }

        [HttpGet]
        public ActionResult Index()
        {
            // The title resource is a format string that is filled with the current username.
            ViewBag.Title = string.Format(UserPreferenceResource.PageTitle, GetCurrentUsername());
            _pageVisitManager.CreatePageVisit(GetPageVisitEntry());
            var requestContext = GetCurrentRequestContext();
            
            var userPreference = _userManager.GetUserPreferencesByUniqueIdentifier(requestContext.UserPermissionLevel, requestContext.UniqueIdentifier);

            return View(userPreference);
        }

        [ValidateAntiForgeryToken]
        [HttpPost]
        [GracefulAntiForgeryFail]
        public JsonResult Index(UserPreference userPreference)
        {
            try
            {
                _userManager.AddUserPreferences(userPreference);
                // The second argument sets the response content type to text/html rather than the
                // JSON default.
                return Json(new { Status = "OK", Message = UserPreferenceResource.UpdateCompete}, "text/html");
            }
            catch(Exception ex)
            {
                // Failures are logged together with the current method and reported as status
                // ERROR with a generic message, so the caller never receives the exception text.
                _logService.LogError(ex, MethodInfo.GetCurrentMethod());
                return Json(new { Status = "ERROR", Message = UserPreferenceResource.UpdateError }, "text/html");
            }

        }
    }
}
