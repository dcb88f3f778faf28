/*
 * Serves the signed-in home page, the instructions page and a language switch. The home page fills
 * the view bag with the title, the user's role text, whether either data-pipe link is connected
 * and the running assembly's version. Changing culture stores the chosen culture in session and
 * sends the user back to a local page or Home.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Web.Mvc;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.WebSite.App_Start;

namespace Daltemex.QuickLink.WebSite.Controllers
{
    [CustomAuthorise]
    public class HomeController : BaseController
    {
        #region Private Members

        private readonly ILogService _logService;
        private readonly Daltemex.QuickLink.DataPipe.IDataPipeService _dataPipeService;

        #endregion

        #region Public Methods

        public HomeController(ILogService logService, IBrandingManager brandManager, DataPipe.IDataPipeService dataPipeService, IUserManager userManager)
            : base(brandManager, userManager)
        {
            _logService = logService;
            _dataPipeService = dataPipeService;
        }

        [HttpGet]
        public ActionResult Index()
        {
            ViewBag.Title = Resources.Home.PageTitle;

            ViewBag.LocalizedCurrentAreaName = Resources.Home.MenuPreferences;
            // ViewBag.PrincipalRole is read here but not set in this action, so it must already
            // hold a value; if it is null, the dynamic call throws at runtime.
            ViewBag.PartialRoleName = ViewBag.PrincipalRole.ToString("F");

            // Either link being up counts as connected.
            if (_dataPipeService.IsPrimaryConnected || _dataPipeService.IsBackupConnected)
            {
                ViewBag.DataPipeConnection = true;
            }
            else
            {
                ViewBag.DataPipeConnection = false;
            }
            var assembly = Assembly.GetExecutingAssembly();
            var version = assembly.GetName().Version;
            var versionFormat = "{0}.{1}.{2}";
            string quicklinkVersion = string.Format(System.Globalization.CultureInfo.InvariantCulture, versionFormat, version.Major, version.Minor.ToString("00"), version.Build);
            ViewBag.Version = quicklinkVersion;
            return View("Index");
        }

        /// <summary>
        /// Get instructions for the current user
        /// </summary>
        /// <returns>Instructions in HTML format</returns>
        [HttpGet]
        public ActionResult Instructions()
        {
            return View();
        }

        [AllowAnonymous]
        [HttpGet]
        public ActionResult ChangeCulture(string lang, string returnUrl)
        {
            try
            {
                // An unknown or null lang makes the CultureInfo constructor throw, which is logged
                // and rethrown; the stored culture applies to later requests in this session.
                Session["Culture"] = new CultureInfo(lang);
                if (Url.IsLocalUrl(returnUrl))
                {
                    return Redirect(returnUrl);
                }

                return RedirectToAction("Index", "Home");
            }
            catch (Exception ex)
            {
                _logService.LogError(String.Format(System.Globalization.CultureInfo.InvariantCulture, Resources.ErrorLogResources.LogMessagesAndStackTrace, ex.Message, ex.StackTrace));
                throw;
            }
        }
        #endregion
    }
}
