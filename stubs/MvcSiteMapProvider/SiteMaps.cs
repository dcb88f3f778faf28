// Stand-in for MvcSiteMapProvider's site map: the nodes of ~/Mvc.sitemap, and those of the actions marked
// [MvcSiteMapNode], hung under their parent's key. The map is built once and shared by every request
// until ReleaseSiteMap; the current node is the one of the area, controller and action being served.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using System.Xml.Linq;

namespace MvcSiteMapProvider
{
    public interface ISiteMapNode
    {
        string Key { get; }

        string Title { get; set; }

        ISiteMapNode ParentNode { get; }

        IEnumerable<ISiteMapNode> ChildNodes { get; }

        /// <summary>The node's address, with its preserved route values taken from the current request.</summary>
        string Url { get; }
    }

    public interface ISiteMap
    {
        ISiteMapNode RootNode { get; }

        /// <summary>Null when the action being served is no node of the map.</summary>
        ISiteMapNode CurrentNode { get; }
    }

    public static class SiteMaps
    {
        private static readonly object Sync = new object();
        private static SiteMap _current;

        public static ISiteMap Current
        {
            get
            {
                lock (Sync)
                {
                    // The map built here is never rebuilt on its own; only ReleaseSiteMap drops
                    // it. The real MvcSiteMapProvider cache also lets the map expire after its
                    // configured cache duration and rebuilds it when Mvc.sitemap changes.
                    return _current ?? (_current = SiteMap.Build());
                }
            }
        }

        /// <summary>Drops the shared map, so the next use builds it again with the nodes' own titles.</summary>
        public static void ReleaseSiteMap()
        {
            lock (Sync)
            {
                _current = null;
            }
        }
    }

    internal sealed class SiteMap : ISiteMap
    {
        private readonly List<SiteMapNode> _nodes = new List<SiteMapNode>();

        public ISiteMapNode RootNode
        {
            get { return _nodes.FirstOrDefault(n => n.Parent == null); }
        }

        public ISiteMapNode CurrentNode
        {
            get
            {
                var context = HttpContext.Current;
                var route = context == null ? null : RouteTable.Routes.GetRouteData(new HttpContextWrapper(context));
                if (route == null)
                {
                    return null;
                }

                var area = route.DataTokens["area"] as string ?? string.Empty;
                return _nodes.FirstOrDefault(n => Same(n.Area, area) && Same(n.Controller, route.GetRequiredString("controller")) && Same(n.Action, route.GetRequiredString("action")));
            }
        }

        internal static SiteMap Build()
        {
            var map = new SiteMap();
            var file = HostingEnvironment.MapPath("~/Mvc.sitemap");
            if (file != null && File.Exists(file))
            {
                foreach (var element in XDocument.Load(file).Root.Elements())
                {
                    map.Read(element, null);
                }
            }

            foreach (var type in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(Types).Where(t => typeof(IController).IsAssignableFrom(t)))
            {
                foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    var attribute = method.GetCustomAttribute<MvcSiteMapNodeAttribute>();
                    if (attribute != null)
                    {
                        map.Add(attribute, type, method);
                    }
                }
            }

            return map;
        }

        private void Read(XElement element, SiteMapNode parent)
        {
            var node = new SiteMapNode
            {
                Key = (string)element.Attribute("key"),
                Title = (string)element.Attribute("title"),
                Area = (string)element.Attribute("area") ?? string.Empty,
                Controller = (string)element.Attribute("controller"),
                Action = (string)element.Attribute("action") ?? "Index",
                Preserved = Split((string)element.Attribute("preservedRouteParameters")),
                Parent = parent,
                Map = this
            };
            _nodes.Add(node);
            foreach (var child in element.Elements())
            {
                Read(child, node);
            }
        }

        /// <summary>An action that ~/Mvc.sitemap already names keeps that node.</summary>
        private void Add(MvcSiteMapNodeAttribute attribute, Type controller, MethodInfo action)
        {
            var area = AreaOf(controller);
            var name = controller.Name.Substring(0, controller.Name.Length - "Controller".Length);
            if (_nodes.Any(n => Same(n.Area, area) && Same(n.Controller, name) && Same(n.Action, action.Name)))
            {
                return;
            }

            _nodes.Add(new SiteMapNode
            {
                Key = attribute.Key,
                Title = attribute.Title,
                Area = area,
                Controller = name,
                Action = action.Name,
                Preserved = Split(attribute.PreservedRouteParameters),
                Parent = _nodes.FirstOrDefault(n => attribute.ParentKey != null && n.Key == attribute.ParentKey) ?? _nodes.FirstOrDefault(n => n.Parent == null),
                Map = this
            });
        }

        private IEnumerable<ISiteMapNode> ChildrenOf(SiteMapNode parent)
        {
            return _nodes.Where(n => n.Parent == parent);
        }

        private static string AreaOf(Type controller)
        {
            var parts = (controller.Namespace ?? string.Empty).Split('.');
            var index = Array.IndexOf(parts, "Areas");
            return index >= 0 && index + 1 < parts.Length ? parts[index + 1] : string.Empty;
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetExportedTypes();
            }
            catch (Exception)
            {
                return new Type[0];
            }
        }

        private static string[] Split(string names)
        {
            return (names ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).ToArray();
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a ?? string.Empty, b ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        private sealed class SiteMapNode : ISiteMapNode
        {
            public string Key { get; set; }

            public string Title { get; set; }

            public string Area { get; set; }

            public string Controller { get; set; }

            public string Action { get; set; }

            public string[] Preserved { get; set; }

            public SiteMapNode Parent { get; set; }

            public SiteMap Map { get; set; }

            public ISiteMapNode ParentNode
            {
                get { return Parent; }
            }

            public IEnumerable<ISiteMapNode> ChildNodes
            {
                get { return Map.ChildrenOf(this); }
            }

            public string Url
            {
                get
                {
                    var context = new HttpContextWrapper(HttpContext.Current);
                    var request = new RequestContext(context, RouteTable.Routes.GetRouteData(context) ?? new RouteData());
                    var values = new RouteValueDictionary { { "area", Area } };
                    foreach (var name in Preserved)
                    {
                        values[name] = request.RouteData.Values[name] ?? context.Request[name];
                    }

                    return new UrlHelper(request).Action(Action, Controller, values);
                }
            }
        }
    }
}
