/*
 * Registers the Options area with one controller/action/id route, so the bare Options URL opens
 * the AppSetting controller's Index action.
 */
using System.Web.Mvc;

namespace Daltemex.QuickLink.WebSite.Areas.Options
{
    public class OptionsAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Options";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // As in ManageUsers, no namespace list is passed to limit controller lookup.
            context.MapRoute(
                "Options_default",
                "Options/{controller}/{action}/{id}",
                new { controller = "AppSetting", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
