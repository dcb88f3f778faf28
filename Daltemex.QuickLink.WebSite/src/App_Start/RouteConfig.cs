using System.Web.Mvc;
using System.Web.Routing;

namespace Daltemex.QuickLink.WebSite.App_Start
{
    public static class RouteConfig
    {
        /// <summary>The site's own controllers answer outside the areas; the handlers (*.axd) are not routed.</summary>
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            routes.MapRoute(
                "Default",
                "{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = UrlParameter.Optional },
                new[] { "Daltemex.QuickLink.WebSite.Controllers" });
        }
    }
}
