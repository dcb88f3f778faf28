/*
 * Exposes endpoints that answer only with status codes. Index and Ping answer an authorised caller
 * with 204 and 202. SynchronizeActiveDirectory is open to anonymous callers; it runs a directory
 * synchronisation and reports the outcome through the status code alone. The constructor rejects a
 * null for any of its three services.
 */
using Daltemex.QuickLink.DataObjects;
using System;
using System.Web;
using System.Web.Mvc;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.WebSite.App_Start;
using Daltemex.QuickLink.Security.Interfaces;

namespace Daltemex.QuickLink.WebSite.Controllers
{
    public class CronController : Controller
    {
        private readonly ILogService _logService;
        private readonly IUserManager _userManager;
        private readonly IActiveDirectorySynchronizer _activeDirectorySync;

        public CronController(ILogService logService, IUserManager userManager, IActiveDirectorySynchronizer activeDirectorySync)
        {
            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }

            if (userManager == null)
            {
                throw new ArgumentNullException("userManager");
            }

            if (activeDirectorySync == null)
            {
                throw new ArgumentNullException("activeDirectorySync");
            }

            _logService = logService;
            _userManager = userManager;
            _activeDirectorySync = activeDirectorySync;
        }

        [CustomAuthorise]
        public ActionResult Index()
        {
            // 204 No Content: the response carries a status but no body.
            return new HttpStatusCodeResult(204);
        }

        [CustomAuthorise]
        public HttpStatusCodeResult Ping()
        {
            return new HttpStatusCodeResult(202);
        }

        [AllowAnonymous]
        public ActionResult SynchronizeActiveDirectory()
        {
            // Success gives 202, an InvalidOperationException from the synchroniser maps to 503,
            // and any other exception maps to 500, with no body in each case. The specific catch
            // must stay before the general one, because the general one would otherwise take every
            // exception.
            try
            {
                _activeDirectorySync.SynchronizeNow();
                return new HttpStatusCodeResult(202);
            }
            catch (InvalidOperationException)
            {
                return new HttpStatusCodeResult(503);
            }
            catch
            {
                return new HttpStatusCodeResult(500);
            }
        }

    }
}
