using System.Security.Claims;
using System.Web;
using System.Web.Mvc;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.WebSite.Helpers;

namespace Daltemex.QuickLink.WebSite.App_Start
{
    /// <summary>
    /// Lets through users signed in with a QuickLink level, in one of the Roles when they are given
    /// (Administrator, Editor, Contributor). Anonymous users are sent to sign in; signed-in users without
    /// the role are refused (403).
    /// </summary>
    public class CustomAuthoriseAttribute : AuthorizeAttribute
    {
        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            var principal = httpContext.User as ClaimsPrincipal;
            return principal != null && principal.Identity.IsAuthenticated && QuickLinkPrincipal.Level(principal) != PermissionLevel.NoAccess
                && base.AuthorizeCore(httpContext);
        }

        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            if (filterContext.HttpContext.User != null && filterContext.HttpContext.User.Identity.IsAuthenticated)
            {
                filterContext.Result = new HttpStatusCodeResult(403);
                return;
            }

            filterContext.Result = new RedirectToRouteResult(new System.Web.Routing.RouteValueDictionary
            {
                { "area", string.Empty }, { "controller", "Account" }, { "action", "Login" }, { "returnUrl", filterContext.HttpContext.Request.RawUrl }
            });
        }
    }
}
