/*
 * Entry controller for the EditMessages area: its Index action sends the browser straight to the
 * Layouts controller's Index, so the area root opens layout selection.
 */
using System.Web.Mvc;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.WebSite.Controllers;

namespace Daltemex.QuickLink.WebSite.Areas.EditMessages.Controllers
{
    public class HomeController : BaseController
    {
        /// <summary>
        /// Null fills the base constructor's first argument, the slot where LayoutsController
        /// passes its branding manager.
        /// </summary>
        public HomeController(IUserManager userManager)
            : base(null, userManager)
        {
        }

        public ActionResult Index()
        {
            return RedirectToAction("Index","Layouts");
        }
    }
}
