// Stand-in for the layout engine's playlist helpers (Daltemex.Presentation.Playlists.PlaylistCommon): what kind of
// content a data-server item is (a layout, a PDF, media that plays to its end) by its data type and file name, and
// the root of a playlist.
using System;
using System.IO;
using System.Linq;
using Daltemex.Data;

namespace Daltemex.Presentation.Playlists
{
    public static class PlaylistCommon
    {
        static readonly string[] _TimedMediaExtensions = { ".avi", ".mov", ".mkv", ".h264", ".mp4", ".mpg", ".mpa", ".mpeg", ".m1v", ".mpe", ".ivf",
            ".wav", ".mp3", ".aif", ".aiff", ".aifc", ".au", ".mid", ".mp2", ".wma", ".wmv", ".asf", ".wm", ".swf" };
        static readonly string[] _ImageExtensions = { ".bmp", ".jpg", ".jpeg", ".gif", ".png", ".ico", ".hdp", ".tif", ".tiff" };

        /// <summary>The top playlist above (or being) the item (below the tree's holder, which no playlist holds).</summary>
        public static Playlist GetRootPlaylist(PlayItem item)
        {
            var root = item as Playlist ?? (item == null ? null : item.ParentPlaylist);
            while (root != null && !root.IsRoot && root.ParentPlaylist != null && root.ParentPlaylist.ParentPlaylist != null)
                root = root.ParentPlaylist;
            return root;
        }

        /// <summary>The out-of-range playlist of a playlist (one of its own playlists), or null.</summary>
        public static Playlist FindOutOfRangePlaylist(Playlist playlist)
        {
            return playlist == null ? null : playlist.Items.OfType<Playlist>().FirstOrDefault(p => p.PlayType == PlaylistType.OutOfRange);
        }

        public static bool HasPlayableItems(Playlist playlist)
        {
            return playlist != null && playlist.HasPlayableItems;
        }

        /// <summary>Video and audio play to their end; images, documents and layouts are shown for a duration.</summary>
        public static bool CanPlayToEnd(BackboneConnection connection, BackboneDataItem item)
        {
            return item != null && !IsLayout(connection, item) && HasExtension(item.Name, _TimedMediaExtensions);
        }

        public static bool CanPlayToEnd(BackboneConnection connection, PlayItem item)
        {
            return item != null && CanPlayToEnd(connection, Find(connection, item.DataServerItemPath));
        }

        public static bool IsLayout(BackboneConnection connection, BackboneDataItem item)
        {
            return item != null && (item.DataType == BackboneDataType.LayoutDataType || item.DataType == BackboneDataType.LayoutDesignerDataType
                || HasExtension(item.Name, ".layout"));
        }

        public static bool IsLayout(BackboneConnection connection, PlayItem item)
        {
            return item != null && IsLayout(connection, Find(connection, item.DataServerItemPath));
        }

        public static bool IsPdfFile(BackboneConnection connection, BackboneDataItem item)
        {
            return item != null && HasExtension(item.Name, ".pdf");
        }

        public static bool IsImageFile(string fileName)
        {
            return HasExtension(fileName, _ImageExtensions);
        }

        static BackboneDataItem Find(BackboneConnection connection, string path)
        {
            if (connection == null || string.IsNullOrEmpty(path))
                return null;
            var pointer = connection.ResolvePointer(path);
            return pointer == null || !pointer.IsValid ? null : connection[pointer] as BackboneDataItem;
        }

        static bool HasExtension(string name, params string[] extensions)
        {
            var extension = Path.GetExtension(name ?? string.Empty);
            return extensions.Any(e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase));
        }
    }
}
