// Stand-in for System.Web.Optimization (not served here): bundles name a group of script or style files
// under one virtual path; Scripts.Render and Styles.Render write one tag per file of the bundle, as the
// library does while optimizations are off (a debug build). Each style file is served through its
// bundle's transforms (the CSS url rewrite) by BundleHandler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;

namespace System.Web.Optimization
{
    public interface IItemTransform
    {
        string Process(string includedVirtualPath, string input);
    }

    /// <summary>Rewrites the relative url(...) references of a style file to absolute paths, from the file's folder.</summary>
    public class CssRewriteUrlTransform : IItemTransform
    {
        private static readonly Regex Url = new Regex(@"url\(\s*(['""]?)(?<url>[^)'""]+)\1\s*\)", RegexOptions.IgnoreCase);

        public string Process(string includedVirtualPath, string input)
        {
            var folder = VirtualPathUtility.GetDirectory(includedVirtualPath);
            return Url.Replace(input, match =>
            {
                var url = match.Groups["url"].Value;
                if (url.StartsWith("/", StringComparison.Ordinal) || url.StartsWith("data:", StringComparison.OrdinalIgnoreCase) || url.Contains("://"))
                {
                    return match.Value;
                }

                return "url(" + VirtualPathUtility.ToAbsolute(VirtualPathUtility.Combine(folder, url)) + ")";
            });
        }
    }

    public class Bundle
    {
        private readonly List<KeyValuePair<string, IItemTransform[]>> _items = new List<KeyValuePair<string, IItemTransform[]>>();

        public Bundle(string virtualPath)
        {
            Path = virtualPath;
        }

        public string Path { get; private set; }

        internal IEnumerable<string> Files
        {
            get { return _items.Select(i => i.Key); }
        }

        public Bundle Include(params string[] virtualPaths)
        {
            foreach (var path in virtualPaths)
            {
                // Each path is stored exactly as written, so the {version} and * wildcards that
                // the library expands against the folder's files are not expanded here and must
                // name a real file.
                _items.Add(new KeyValuePair<string, IItemTransform[]>(path, new IItemTransform[0]));
            }

            return this;
        }

        public Bundle Include(string virtualPath, params IItemTransform[] transforms)
        {
            _items.Add(new KeyValuePair<string, IItemTransform[]>(virtualPath, transforms));
            return this;
        }

        /// <summary>The file's text after the transforms it was included with.</summary>
        internal string Read(string virtualPath)
        {
            var item = _items.First(i => string.Equals(i.Key, virtualPath, StringComparison.OrdinalIgnoreCase));
            return item.Value.Aggregate(File.ReadAllText(HostingEnvironment.MapPath(item.Key)), (text, transform) => transform.Process(item.Key, text));
        }
    }

    public class ScriptBundle : Bundle
    {
        public ScriptBundle(string virtualPath)
            : base(virtualPath)
        {
        }
    }

    public class StyleBundle : Bundle
    {
        public StyleBundle(string virtualPath)
            : base(virtualPath)
        {
        }
    }

    public class BundleCollection : List<Bundle>
    {
        public Bundle GetBundleFor(string virtualPath)
        {
            return this.FirstOrDefault(b => string.Equals(b.Path, virtualPath, StringComparison.OrdinalIgnoreCase));
        }
    }

    public static class BundleTable
    {
        private static readonly BundleCollection AllBundles = new BundleCollection();

        public static BundleCollection Bundles
        {
            get { return AllBundles; }
        }
    }

    /// <summary>Serves one file of a style bundle, ?bundle=&amp;file=, through the bundle's transforms.</summary>
    public class BundleHandler : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            var bundle = BundleTable.Bundles.GetBundleFor(context.Request.QueryString["bundle"]);
            var file = context.Request.QueryString["file"];
            if (bundle == null || file == null || !bundle.Files.Contains(file, StringComparer.OrdinalIgnoreCase))
            {
                throw new HttpException(404, "No such bundle file.");
            }

            context.Response.ContentType = bundle is StyleBundle ? "text/css" : "text/javascript";
            context.Response.Write(bundle.Read(file));
        }
    }

    public static class Scripts
    {
        public static IHtmlString Render(params string[] paths)
        {
            return Tags.Render(paths, "<script src=\"{0}\"></script>");
        }
    }

    public static class Styles
    {
        public static IHtmlString Render(params string[] paths)
        {
            return Tags.Render(paths, "<link href=\"{0}\" rel=\"stylesheet\"/>");
        }
    }

    internal static class Tags
    {
        internal static IHtmlString Render(IEnumerable<string> paths, string format)
        {
            var html = new StringBuilder();
            foreach (var path in paths)
            {
                var bundle = BundleTable.Bundles.GetBundleFor(path);
                // A bundle's files are linked through ~/bundle.axd, with the bundle and file in
                // the query string, rather than by each file's own path as the library does with
                // optimizations off. BundleHandler must therefore be mapped at that path, or every
                // bundled tag fails to load.
                var urls = bundle == null
                    ? new[] { VirtualPathUtility.ToAbsolute(path) }
                    : bundle.Files.Select(f => VirtualPathUtility.ToAbsolute("~/bundle.axd") + "?bundle=" + HttpUtility.UrlEncode(bundle.Path) + "&file=" + HttpUtility.UrlEncode(f));
                foreach (var url in urls)
                {
                    html.AppendFormat(format, HttpUtility.HtmlAttributeEncode(url)).AppendLine();
                }
            }

            return new HtmlString(html.ToString());
        }
    }
}
