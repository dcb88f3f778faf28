using System;
using Daltemex.Common;

namespace Daltemex.Data
{
    /// <summary>The names of the data server's top folders.</summary>
    public static class BackboneStrings
    {
        public const string System = "System";
    }

    /// <summary>
    /// What the designers save layouts through: folders and items appended where the user may write, the thumbnails shown
    /// for items, folders found by path, and locators resolved with the designer's own lookups.
    /// </summary>
    public partial class BackboneConnection
    {
        /// <summary>The folder thumbnails are kept in ("||System|Thumbnails").</summary>
        public const string ThumbnailsPath = "||System|Thumbnails";

        /// <summary>The connection as the source its data is found in by path.</summary>
        public IDataSource Data
        {
            get { return this; }
        }

        /// <summary>Resolves the locators the tree does not hold (called by ResolveTokens).</summary>
        public PropertyResolver PropertyResolver { get; set; }

        /// <summary>A pointer for the whole locator: one of the tree, else the data the PropertyResolver gives; null when neither knows it.</summary>
        public BackboneDataPointer ResolveTokens(LocatorTokenCollection tokens)
        {
            if (tokens == null || tokens.Count == 0)
            {
                return null;
            }
            var pointer = ResolveTokens(tokens, tokens.Count);
            if (pointer != null)
            {
                return pointer;
            }
            var resolver = PropertyResolver;
            var data = resolver == null ? null : resolver(tokens);
            return data == null ? null : data.Pointer;
        }

        /// <summary>The folder at the path, once (null when there is none), then completed.</summary>
        public IObservable<BackboneDataFolder> GetFolderFromPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("A path is needed.", "path");
            }
            return new SingleValueObservable<BackboneDataFolder>(() => GetFolder(new BackboneDataPointer(path)));
        }

        /// <summary>
        /// Keeps the PNG picture as the item's thumbnail: an image item under ThumbnailsPath named for the item's guid,
        /// whose locator the item's "Thumbnail" system metadata names. No picture removes the thumbnail.
        /// </summary>
        public void UpdateThumbnail(BackboneDataItem item, byte[] png)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (png == null)
            {
                if (item.SystemMetadata.ContainsKey("Thumbnail"))
                {
                    item.SystemMetadata.Remove("Thumbnail");
                }
                return;
            }
            var image = Convert.ToBase64String(png);
            if (item.Guid == Guid.Empty)
            {
                item.Guid = Guid.NewGuid();
            }
            var folder = EnsureFullPath(ThumbnailsPath);
            var name = item.Guid.ToString("N") + ".png";
            var thumbnailItem = folder.FindItem(name);
            if (thumbnailItem == null)
            {
                thumbnailItem = new BackboneDataItem(name, image, BackboneDataType.BitmapImageDataType);
                AppendPublishItem(folder, thumbnailItem);
            }
            else
            {
                thumbnailItem.Value = image;
            }
            MetaDataField field;
            if (item.SystemMetadata.TryGetValue("Thumbnail", out field))
            {
                field.Value = thumbnailItem.FullPath;
            }
            else
            {
                item.SystemMetadata.Add("Thumbnail", new MetaDataField("Thumbnail", thumbnailItem.FullPath));
            }
        }
    }

    public partial class BackboneDataFolder
    {
        /// <summary>Brings the folder and its children up to date with its data server.</summary>
        public void Refresh()
        {
            var connection = Store as BackboneConnection;
            if (connection != null)
            {
                connection.SnapShotServerFolderAndChildren(this);
            }
        }

        /// <summary>The folder holding this one (found in the source when it is not in memory); null at the root.</summary>
        public BackboneDataFolder GetParentFolder(IDataSource source)
        {
            if (Parent != null)
            {
                return Parent;
            }
            var path = FullPath;
            int separator = path == null ? -1 : path.LastIndexOf(BackboneDataPointer.Separator);
            if (source == null || separator < BackboneDataPointer.RootPath.Length)
            {
                return null;
            }
            var parentPath = path.Substring(0, separator);
            return source[source.ResolvePointer(parentPath)] as BackboneDataFolder;
        }
    }

    public partial class LocalBackboneServer
    {
        /// <summary>The folder or item the pointer points at (in the data server the pointer was resolved in); null when none.</summary>
        public BackboneData this[BackboneDataPointer pointer]
        {
            get { return pointer == null ? null : pointer.Data; }
        }
    }
}
