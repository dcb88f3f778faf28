// Stand-in for the product's data server: not the real server. Renaming, and the files of file items
// ("<name>.item.file" beside the item), which the clients send and fetch.
using System;
using System.IO;
using System.Linq;

namespace DataServerStandIn
{
    public sealed partial class FileStore
    {
        private const string ContentSuffix = ".item.file";

        public void Rename(string[] names, string newName)
        {
            var target = names.Take(names.Length - 1).Concat(new[] { newName }).ToArray();
            if (names.Length == 0 || Names("||" + string.Join("|", target)) == null)
            {
                throw new InvalidOperationException("Not a name.");
            }
            if (Directory.Exists(FolderPath(target)) || File.Exists(ItemFile(target)))
            {
                throw new InvalidOperationException("The name is taken.");
            }
            if (Directory.Exists(FolderPath(names)))
            {
                Directory.Move(FolderPath(names), FolderPath(target));
                return;
            }
            LoadItem(names);
            File.Move(ItemFile(names), ItemFile(target));
            if (File.Exists(ContentFile(names)))
            {
                File.Move(ContentFile(names), ContentFile(target));
            }
        }

        public void PutContent(string[] names, byte[] content)
        {
            LoadItem(names);
            File.WriteAllBytes(ContentFile(names), content);
        }

        public byte[] GetContent(string[] names)
        {
            LoadItem(names);
            if (!File.Exists(ContentFile(names)))
            {
                throw new InvalidOperationException("The item has no file.");
            }
            return File.ReadAllBytes(ContentFile(names));
        }

        private string ContentFile(string[] names)
        {
            return Path.Combine(FolderPath(names.Take(names.Length - 1)), Escape(names.LastOrDefault() ?? string.Empty) + ContentSuffix);
        }
    }
}
