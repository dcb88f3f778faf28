/*
 * Turns an anti-forgery token failure on a decorated controller or action into a plain 404
 * response, marking the exception as handled. Child actions, other exceptions and any error whose
 * HTTP code is not 500 are left to normal handling.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Net;

namespace Daltemex.QuickLink.WebSite
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class GracefulAntiForgeryFailAttribute : FilterAttribute, IExceptionFilter
    {
        public void OnException(ExceptionContext filterContext)
        {
            if (filterContext == null) throw new ArgumentNullException("filterContext");
            if (filterContext.IsChildAction) return;
            var exception = filterContext.Exception;

            //check if its a 500 error
            var httpException = new HttpException(null, exception);
            // Wrapping the exception makes a plain exception count as 500, while an HttpException
            // keeps its own code.
            var httpCode = httpException.GetHttpCode();
            if (httpCode != 500) return;

            //Process the Anti Forgery exception
            if (exception is HttpAntiForgeryException)
            {
                filterContext.Result = new HttpStatusCodeResult(HttpStatusCode.NotFound);
                filterContext.ExceptionHandled = true;
            }
        }
    }
}
