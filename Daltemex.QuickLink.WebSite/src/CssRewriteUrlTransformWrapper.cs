/*
 * Rewrites url() references in bundled CSS so they carry the application's virtual path, by
 * passing "~" plus the absolute path.
 */
using System.Web;
using System.Web.Optimization;

namespace Daltemex.QuickLink.WebSite
{
    public class CssRewriteUrlTransformWrapper : IItemTransform
    {
        public string Process(string includedVirtualPath, string input)
        {
            return new CssRewriteUrlTransform().Process("~" + VirtualPathUtility.ToAbsolute(includedVirtualPath), input);
        }
    }
}
