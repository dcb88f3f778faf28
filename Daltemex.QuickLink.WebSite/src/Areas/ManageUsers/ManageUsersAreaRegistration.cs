/*
 * Registers the ManageUsers area with a single controller/action/id route whose defaults send the
 * area root to the Groups controller's Index action.
 */
using System.Web.Mvc;

namespace Daltemex.QuickLink.WebSite.Areas.ManageUsers
{
    public class ManageUsersAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "ManageUsers";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Unlike EditMessages, no namespace list is given here to limit controller lookup.
            context.MapRoute(
                "ManageUsers_default",
                "ManageUsers/{controller}/{action}/{id}",
                new { controller = "Groups", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
