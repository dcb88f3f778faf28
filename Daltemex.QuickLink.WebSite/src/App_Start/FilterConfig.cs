using System.Web.Mvc;

namespace Daltemex.QuickLink.WebSite.App_Start
{
    public static class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new QuickLinkHandleErrorAttribute());
        }
    }
}
