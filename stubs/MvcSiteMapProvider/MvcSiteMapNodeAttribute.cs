// Stand-in for MvcSiteMapProvider's MvcSiteMapNodeAttribute: declares the action it marks as a node of
// the site map, under the node whose key is ParentKey.
using System;

namespace MvcSiteMapProvider
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class MvcSiteMapNodeAttribute : Attribute
    {
        public string Title { get; set; }

        public string Key { get; set; }

        public string ParentKey { get; set; }

        /// <summary>Comma-separated route values the node's link takes over from the current request.</summary>
        public string PreservedRouteParameters { get; set; }
    }
}
