// Stand-in for the layout engine's playlist thumbnails: a playlist looks its items up on its data server, marks those
// whose locator finds nothing, and gives an image item a small picture of its file (once the file is in the data
// server's cache); an item whose locator resolves later gets it then.
using System;
using System.IO;
using Daltemex.Data;

namespace Daltemex.Presentation.Playlists
{
    public partial class PlayItem
    {
        BackboneDataPointer _ThumbnailPointer;

        /// <summary>Stops waiting for the item's locator to resolve (before it is looked up again).</summary>
        public void UnSubscribeToThumbnail()
        {
            if (_ThumbnailPointer != null)
            {
                _ThumbnailPointer.PointerResolved -= ThumbnailPointerResolved;
                _ThumbnailPointer = null;
            }
        }

        internal void WaitForThumbnail(BackboneConnection server, BackboneDataPointer pointer)
        {
            UnSubscribeToThumbnail();
            _ThumbnailServer = server;
            _ThumbnailPointer = pointer;
            pointer.PointerResolved += ThumbnailPointerResolved;
        }

        BackboneConnection _ThumbnailServer;

        void ThumbnailPointerResolved(object sender, PointerResolvedEventArgs e)
        {
            var server = _ThumbnailServer;
            UnSubscribeToThumbnail();
            ShowThumbnailOf(server, (BackboneDataPointer)sender);
        }

        internal void ShowThumbnailOf(BackboneConnection server, BackboneDataPointer pointer)
        {
            var data = server[pointer] as BackboneDataItem;
            BackboneDataPointerExists = data != null;
            var file = data == null ? null : data.Value as Uri;
            if (file != null && file.IsFile && File.Exists(file.LocalPath) && PlaylistCommon.IsImageFile(file.LocalPath))
                Thumbnail = LoadThumbnail(file);
        }

        static System.Windows.Media.ImageSource LoadThumbnail(Uri file)
        {
            var image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            image.DecodePixelHeight = 32;
            image.UriSource = file;
            image.EndInit();
            image.Freeze();
            return image;
        }
    }

    public partial class Playlist
    {
        /// <summary>Looks the item up on the playlist's data server and gives it its thumbnail (now, or once it resolves).</summary>
        public void GetThumbnail(PlayItem item)
        {
            var server = DataServer;
            if (item == null || item.IsPlaylist || server == null || string.IsNullOrEmpty(item.DataServerItemPath))
                return;
            var pointer = server.ResolvePointer(item.DataServerItemPath);
            if (pointer == null)
                item.BackboneDataPointerExists = false;
            else if (pointer.IsValid)
                item.ShowThumbnailOf(server, pointer);
            else
                item.WaitForThumbnail(server, pointer);
        }

        /// <summary>GetThumbnail for every item below the playlist.</summary>
        public void GetAllThumbnails(Playlist playlist)
        {
            foreach (var item in playlist.Items)
            {
                if (item.IsPlaylist)
                    GetAllThumbnails((Playlist)item);
                else
                    GetThumbnail(item);
            }
        }
    }
}
