using System.Web.Optimization;

namespace Daltemex.QuickLink.WebSite.App_Start
{
    public static class BundleConfig
    {
        public static void RegisterBundles(BundleCollection bundles)
        {
            bundles.Add(new StyleBundle("~/Content/css").Include("~/Content/Site.css", new CssRewriteUrlTransformWrapper()));
            bundles.Add(new ScriptBundle("~/bundles/site").Include("~/Scripts/site.js"));
        }
    }
}
