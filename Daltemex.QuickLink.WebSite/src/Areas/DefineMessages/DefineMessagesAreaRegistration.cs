/*
 * Registers the "DefineMessages" MVC area with two routes, each limited to controllers in the
 * area's Controllers namespace. The specific Layout/{layoutId}/Zone/{id} route is mapped before
 * the generic default because routes are tried in registration order, so such URLs reach the Zone
 * controller's Index with layoutId and an optional id.
 */
using System.Web.Mvc;

namespace Daltemex.QuickLink.WebSite.Areas.DefineMessages
{
    public class DefineMessagesAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "DefineMessages";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "DefineMessages_ListZonesByLayout",
                "DefineMessages/Layout/{layoutId}/Zone/{id}", 
                new { area = "DefineMessages", controller = "Zone", action = "Index", id = UrlParameter.Optional },
                namespaces: new[] { "Daltemex.QuickLink.WebSite.Areas.DefineMessages.Controllers" }
            );

            context.MapRoute(
                "DefineMessages_default",
                "DefineMessages/{controller}/{action}/{id}",
                new { area = "DefineMessages", action = "Index", id = UrlParameter.Optional },
                namespaces: new[] { "Daltemex.QuickLink.WebSite.Areas.DefineMessages.Controllers" }
            );
        }
    }
}
