/*
 * Serves the general error page and the not-found page, each rendered from its default view with
 * no model.
 */
using System.Web;
using System.Web.Mvc;
using Daltemex.QuickLink.Logging.Interfaces;

namespace Daltemex.QuickLink.WebSite.Controllers
{
    public class ErrorController : Controller
    {
        #region Private Members

        private readonly ILogService _logService;

        #endregion

        #region Public Methods

        public ErrorController(ILogService logService)
        {
            _logService = logService;
        }

        public ActionResult Index()
        {
            return View();
        }

        public ActionResult NotFound()
        {
            return View();
        }

        #endregion
    }
}
