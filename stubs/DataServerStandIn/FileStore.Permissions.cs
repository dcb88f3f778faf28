// Stand-in for the product's data server: not the real server. The permissions of the tree: for each
// folder or item (by path), the users and groups of the server's directory holding rights on it, with
// their rights (AccessAttributes as a number), kept in ".permissions.xml" in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DataServerStandIn
{
    public sealed partial class FileStore
    {
        private const string PermissionsFile = ".permissions.xml";

        /// <summary>Whether the path names a folder or an item of the tree.</summary>
        public bool Exists(string[] names)
        {
            return Directory.Exists(FolderPath(names)) || (names.Length > 0 && File.Exists(ItemFile(names)));
        }

        /// <summary>The paths of the folders and items below the folder of the path (none for an item).</summary>
        public IEnumerable<string[]> Below(string[] names)
        {
            var directory = FolderPath(names);
            if (!Directory.Exists(directory))
            {
                yield break;
            }
            foreach (var file in Directory.GetFiles(directory, "*" + ItemSuffix))
            {
                var fileName = Path.GetFileName(file);
                yield return names.Concat(new[] { Unescape(fileName.Substring(0, fileName.Length - ItemSuffix.Length)) }).ToArray();
            }
            foreach (var sub in Directory.GetDirectories(directory))
            {
                var child = names.Concat(new[] { Unescape(Path.GetFileName(sub)) }).ToArray();
                yield return child;
                foreach (var below in Below(child))
                {
                    yield return below;
                }
            }
        }

        /// <summary>The permission entries of the object at the path, as stored ("entry" elements).</summary>
        public List<XElement> GetPermissions(string[] names)
        {
            var element = LoadPermissions().Elements("object").FirstOrDefault(o => (string)o.Attribute("path") == PathText(names));
            return element == null ? new List<XElement>() : element.Elements("entry").ToList();
        }

        /// <summary>
        /// Gives the identity the rights on each object of the paths; rights 0 take the identity's entry away.
        /// </summary>
        public void SetPermission(IEnumerable<string[]> paths, string name, string domain, string forest, string type, int access)
        {
            var root = LoadPermissions();
            foreach (var names in paths)
            {
                var path = PathText(names);
                var element = root.Elements("object").FirstOrDefault(o => (string)o.Attribute("path") == path);
                if (element == null)
                {
                    element = new XElement("object", new XAttribute("path", path));
                    root.Add(element);
                }
                element.Elements("entry").Where(e => SameIdentity(e, name, domain)).Remove();
                if (access != 0)
                {
                    element.Add(new XElement("entry", new XAttribute("name", name), new XAttribute("domain", domain ?? string.Empty),
                        new XAttribute("forest", forest ?? string.Empty), new XAttribute("type", type), new XAttribute("access", access)));
                }
                if (!element.HasElements)
                {
                    element.Remove();
                }
            }
            root.Save(Path.Combine(Root, PermissionsFile));
        }

        private static bool SameIdentity(XElement entry, string name, string domain)
        {
            return string.Equals((string)entry.Attribute("name"), name, StringComparison.OrdinalIgnoreCase)
                && string.Equals((string)entry.Attribute("domain"), domain ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        private XElement LoadPermissions()
        {
            var file = Path.Combine(Root, PermissionsFile);
            return File.Exists(file) ? XElement.Load(file) : new XElement("permissions");
        }

        private static string PathText(string[] names)
        {
            return "||" + string.Join("|", names);
        }
    }
}
