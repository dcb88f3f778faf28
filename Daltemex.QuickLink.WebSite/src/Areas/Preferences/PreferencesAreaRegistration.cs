/*
 * Registers the Preferences area with a single route, so a bare Preferences request falls through
 * the defaults to UserPreferences.Index, and the id segment may be left off.
 */
using System.Web.Mvc;


namespace Daltemex.QuickLink.WebSite.Areas.Preferences
{
    public class PreferencesAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Preferences";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "Preferences_default",
                "Preferences/{controller}/{action}/{id}",
                new { controller = "UserPreferences", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
