using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Web.Mvc;
using System.Web.Routing;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.WebSite.Helpers;

namespace Daltemex.QuickLink.WebSite.Controllers
{
    /// <summary>
    /// The base of the site's controllers: who the signed-in user is (the request context the managers take),
    /// the page visit of the request, and what every page shows (the user's name and level, the logo).
    /// </summary>
    public abstract class BaseController : Controller
    {
        private readonly IBrandingManager _brandingManager;
        private readonly IUserManager _userManager;

        protected BaseController(IBrandingManager brandingManager, IUserManager userManager)
        {
            _brandingManager = brandingManager;
            _userManager = userManager;
        }

        /// <summary>
        /// The signed-in user. Its ActionUri is the page a notice of the request links to: the action, controller
        /// and area (workflow) given, with the optional route values, or else the page asked for.
        /// </summary>
        protected IRequestContext GetCurrentRequestContext(IDictionary<string, object> optionalRequestValues = null, string actionName = null,
            string controllerName = null, string workflowType = null)
        {
            Uri actionUri = Request != null ? Request.Url : null;
            if (actionName != null && Url != null && Request != null && Request.Url != null)
            {
                var values = new RouteValueDictionary(optionalRequestValues ?? new Dictionary<string, object>());
                values["area"] = workflowType ?? string.Empty;
                actionUri = new Uri(Request.Url, Url.Action(actionName, controllerName, values));
            }

            return QuickLinkPrincipal.RequestContext(User as ClaimsPrincipal, actionUri);
        }

        /// <summary>A visit of the page asked for, titled by its controller.</summary>
        protected PageVisit GetPageVisitEntry()
        {
            return new PageVisit
            {
                UserId = GetCurrentRequestContext().UserId,
                PageTitle = (string)RouteData.Values["controller"],
                Url = Request.RawUrl,
                Visited = DateTime.UtcNow
            };
        }

        protected string GetCurrentUsername()
        {
            return User == null ? null : User.Identity.Name;
        }

        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            ViewBag.PrincipalRole = QuickLinkPrincipal.Level(User as ClaimsPrincipal);
            ViewData["CurrentUsername"] = GetCurrentUsername() ?? string.Empty;
            var logo = _brandingManager == null ? null : _brandingManager.GetBrandingLogo();
            ViewBag.BrandingLogo = logo == null ? null : Url.Content("~/Content/Branding/" + logo.LogoFileName);
            base.OnActionExecuting(filterContext);
        }
    }
}
