/*
 * Registers the EditMessages area's routes, mapping nested layout and zone URLs onto the Zones,
 * Content and Text controllers before the generic controller/action/id route. Every route is
 * limited to the area's controllers namespace, so controllers with the same name in other
 * namespaces are not matched.
 */
using System.Web.Mvc;

namespace Daltemex.QuickLink.WebSite.Areas.EditMessages
{
    public class EditMessagesAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "EditMessages";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // id may be omitted, so EditMessages/Layouts/5/Zones reaches Zones Index with layoutId
            // 5 and no id.
            context.MapRoute(
                "EditMessages_ListZonesByLayout",
                "EditMessages/Layouts/{layoutId}/Zones/{id}",
                new {area = "EditMessages", controller = "Zones", action = "Index", id = UrlParameter.Optional},
                new[] { "Daltemex.QuickLink.WebSite.Areas.EditMessages.Controllers" }
                );

            context.MapRoute(
                "EditMessages_LayoutZoneContent",
                "EditMessages/Layouts/{layoutId}/Zones/{zoneId}/Content/",
                new {area = "EditMessages", controller = "Content", action = "Index"},
                new[] { "Daltemex.QuickLink.WebSite.Areas.EditMessages.Controllers" }
                );

            // The Library route has one more segment than the Content route above, so the two
            // never match the same URL. The same holds for Text and Text/Cell below.
            context.MapRoute(
                "EditMessages_LayoutZoneContentLibrary",
                "EditMessages/Layouts/{layoutId}/Zones/{zoneId}/Content/Library",
                new { area = "EditMessages", controller = "Content", action = "Library"},
                new[] { "Daltemex.QuickLink.WebSite.Areas.EditMessages.Controllers" }
                );

            context.MapRoute(
                "EditMessages_LayoutZoneText",
                "EditMessages/Layouts/{layoutId}/Zones/{zoneId}/Text/",
                new { area = "EditMessages", controller = "Text", action = "Index" },
                new[] { "Daltemex.QuickLink.WebSite.Areas.EditMessages.Controllers" }
                );
            
            context.MapRoute(
                "EditMessages_LayoutZoneTextCell",
                "EditMessages/Layouts/{layoutId}/Zones/{zoneId}/Text/Cell",
                new { area = "EditMessages", controller = "Text", action = "Cell" },
                new[] { "Daltemex.QuickLink.WebSite.Areas.EditMessages.Controllers" }
                );

            // Registered last so that the specific layout and zone routes are tried first. Its
            // defaults send the area root to Home Index, which redirects to Layouts.
            context.MapRoute(
                "EditMessages_default",
                "EditMessages/{controller}/{action}/{id}",
                new {area = "EditMessages", controller = "Home", action = "Index", id = UrlParameter.Optional}
                , new[] { "Daltemex.QuickLink.WebSite.Areas.EditMessages.Controllers" }
                );
        }
    }
}
