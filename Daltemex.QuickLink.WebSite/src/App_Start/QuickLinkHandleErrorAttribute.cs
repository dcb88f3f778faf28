using System.Web.Mvc;

namespace Daltemex.QuickLink.WebSite.App_Start
{
    /// <summary>
    /// Shows the site's error page for an exception an action did not handle; a request of the page's
    /// scripts gets the error as JSON with status 500 instead.
    /// </summary>
    public class QuickLinkHandleErrorAttribute : HandleErrorAttribute
    {
        public override void OnException(ExceptionContext filterContext)
        {
            if (filterContext.ExceptionHandled || filterContext.IsChildAction || !filterContext.HttpContext.Request.IsAjaxRequest())
            {
                base.OnException(filterContext);
                return;
            }

            filterContext.Result = new JsonResult { Data = new { Result = "ERROR", Message = filterContext.Exception.Message } };
            filterContext.ExceptionHandled = true;
            filterContext.HttpContext.Response.Clear();
            filterContext.HttpContext.Response.StatusCode = 500;
            filterContext.HttpContext.Response.TrySkipIisCustomErrors = true;
        }
    }
}
