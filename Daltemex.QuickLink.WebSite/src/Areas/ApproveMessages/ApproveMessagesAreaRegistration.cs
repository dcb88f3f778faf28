using System.Web.Mvc;

namespace Daltemex.QuickLink.WebSite.Areas.ApproveMessages
{
    public class ApproveMessagesAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "ApproveMessages";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.MapRoute(
                "ApproveMessages_default",
                "ApproveMessages/{controller}/{action}/{id}",
                new { controller = "Messages", action = "Index", id = UrlParameter.Optional },
                new[] { "Daltemex.QuickLink.WebSite.Areas.ApproveMessages.Controllers" }
            );
        }
    }
}
