// Stand-in for the product's data server: not the real server. The tree on disk: a folder is a
// directory (metadata in ".folder-meta.xml"), an item is "<name>.item.xml" holding its type,
// value and metadata. Names are escaped (%XX) where the file system would not take them.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace DataServerStandIn
{
    public sealed partial class FileStore
    {
        private const string ItemSuffix = ".item.xml";
        private const string FolderMetaFile = ".folder-meta.xml";

        public FileStore(string root)
        {
            Root = Path.GetFullPath(root);
            if (!Directory.Exists(Root))
            {
                Directory.CreateDirectory(Root);
                // The standard top folders of a data server.
                Directory.CreateDirectory(Path.Combine(Root, "Data"));
                Directory.CreateDirectory(Path.Combine(Root, "System", "Installed"));
            }
        }

        public string Root { get; private set; }

        /// <summary>The names of a pointer "||A|B"; null when it is not one.</summary>
        public static string[] Names(string path)
        {
            if (path == null || !path.StartsWith("||", StringComparison.Ordinal) || path.IndexOf('!') >= 0)
            {
                return null;
            }
            var rest = path.Substring(2);
            var names = rest.Length == 0 ? new string[0] : rest.Split('|');
            return names.Any(n => n.Trim().Length == 0) ? null : names;
        }

        public XElement Tree()
        {
            return FolderXml(Root, string.Empty);
        }

        public void MakeFolder(string[] names)
        {
            var parent = FolderPath(names.Take(names.Length - 1));
            if (names.Length == 0 || !Directory.Exists(parent))
            {
                throw new InvalidOperationException("No folder to create it in.");
            }
            if (File.Exists(ItemFile(names)))
            {
                throw new InvalidOperationException("An item of that name is there.");
            }
            Directory.CreateDirectory(FolderPath(names));
        }

        public void PutItem(string[] names, int type, string value)
        {
            if (names.Length == 0 || !Directory.Exists(FolderPath(names.Take(names.Length - 1))))
            {
                throw new InvalidOperationException("No folder to create it in.");
            }
            if (Directory.Exists(FolderPath(names)))
            {
                throw new InvalidOperationException("A folder of that name is there.");
            }
            new XElement("item", new XAttribute("type", type), new XElement("value", value),
                new XElement("system"), new XElement("user")).Save(ItemFile(names));
        }

        public string GetValue(string[] names)
        {
            return (string)LoadItem(names).Element("value");
        }

        public void SetValue(string[] names, string value)
        {
            var item = LoadItem(names);
            item.SetElementValue("value", value);
            item.Save(ItemFile(names));
        }

        public void SetMetadata(string[] names, string kind, string xml)
        {
            var element = kind == "user" ? "user" : "system";
            if (Directory.Exists(FolderPath(names)))
            {
                var file = Path.Combine(FolderPath(names), FolderMetaFile);
                var meta = File.Exists(file) ? XElement.Load(file) : new XElement("folder", new XElement("system"), new XElement("user"));
                meta.SetElementValue(element, xml);
                meta.Save(file);
                return;
            }
            var item = LoadItem(names);
            item.SetElementValue(element, xml);
            item.Save(ItemFile(names));
        }

        public void Delete(string[] names)
        {
            if (names.Length > 0 && Directory.Exists(FolderPath(names)))
            {
                Directory.Delete(FolderPath(names), true);
            }
            else if (File.Exists(ItemFile(names)))
            {
                File.Delete(ItemFile(names));
                File.Delete(ContentFile(names));
            }
            else
            {
                throw new InvalidOperationException("Nothing is there.");
            }
        }

        private XElement LoadItem(string[] names)
        {
            var file = ItemFile(names);
            if (names.Length == 0 || !File.Exists(file))
            {
                throw new InvalidOperationException("No item is there.");
            }
            return XElement.Load(file);
        }

        private XElement FolderXml(string directory, string name)
        {
            var metaFile = Path.Combine(directory, FolderMetaFile);
            var meta = File.Exists(metaFile) ? XElement.Load(metaFile) : null;
            var folder = new XElement("folder", new XAttribute("name", name),
                new XElement("system", meta == null ? string.Empty : (string)meta.Element("system")),
                new XElement("user", meta == null ? string.Empty : (string)meta.Element("user")));
            foreach (var sub in Directory.GetDirectories(directory).OrderBy(d => d, StringComparer.Ordinal))
            {
                folder.Add(FolderXml(sub, Unescape(Path.GetFileName(sub))));
            }
            foreach (var file in Directory.GetFiles(directory, "*" + ItemSuffix).OrderBy(f => f, StringComparer.Ordinal))
            {
                var item = XElement.Load(file);
                var fileName = Path.GetFileName(file);
                folder.Add(new XElement("item",
                    new XAttribute("name", Unescape(fileName.Substring(0, fileName.Length - ItemSuffix.Length))),
                    new XAttribute("type", (string)item.Attribute("type")),
                    new XElement("value", (string)item.Element("value")),
                    new XElement("system", (string)item.Element("system")),
                    new XElement("user", (string)item.Element("user"))));
            }
            return folder;
        }

        private string FolderPath(System.Collections.Generic.IEnumerable<string> names)
        {
            return names.Aggregate(Root, (path, name) => Path.Combine(path, Escape(name)));
        }

        private string ItemFile(string[] names)
        {
            return Path.Combine(FolderPath(names.Take(names.Length - 1)), Escape(names.LastOrDefault() ?? string.Empty) + ItemSuffix);
        }

        private static string Escape(string name)
        {
            var sb = new StringBuilder();
            foreach (var ch in name)
            {
                if (ch == '%' || ch == '/' || ch == '\\' || ch == ':' || ch == '*' || ch == '?' || ch == '"' || ch == '<' || ch == '>' || ch < ' ' || (sb.Length == 0 && ch == '.'))
                {
                    sb.AppendFormat("%{0:X2}", (int)ch);
                }
                else
                {
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }

        private static string Unescape(string name)
        {
            return Uri.UnescapeDataString(name);
        }
    }
}
