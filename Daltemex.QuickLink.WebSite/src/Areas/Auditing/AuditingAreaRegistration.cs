/*
 * Registers the Auditing MVC area with one route, Auditing/{controller}/{action}/{id}, where
 * action defaults to Index and id may be left out.
 */
using System.Web.Mvc;

namespace Daltemex.QuickLink.WebSite.Areas.Auditing
{
    public class AuditingAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Auditing";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // No default controller is given, so the URL has to name one.
            context.MapRoute(
                "Auditing_default",
                "Auditing/{controller}/{action}/{id}",
                new { action = "Index",  id = UrlParameter.Optional }
            );
        }
    }
}
