using System;
using System.Windows;
using System.Windows.Controls;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Presentation.Playlists;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation
{
    /// <summary>
    /// The preview window the modules' Preview command opens on the item selected (045's data manager): PlayItem shows
    /// the item in it. The layout renderer that plays layouts and media is not in the suite: the window names the item
    /// and its path. A playlist (065) plays through its controller in a playlist zone until another is shown or the
    /// window is closed.
    /// </summary>
    public class PreviewDialog : Window
    {
        private readonly TextBlock _Text = new TextBlock { Margin = new Thickness(12), TextWrapping = TextWrapping.Wrap };
        private PlaylistZone _Zone;
        private TimeManager _TimeManager;

        public PreviewDialog(BackboneConnection connection, LocalBackboneServer localServer, AddInBase module)
        {
            Connection = connection;
            LocalServer = localServer;
            Module = module;
            Width = 480;
            Height = 320;
            Content = _Text;
            Closed += PreviewDialog_Closed;
            if (module != null && module.Host != null && module.Host.ApplicationMainForm != null && module.Host.ApplicationMainForm.IsVisible)
            {
                Owner = module.Host.ApplicationMainForm;
            }
        }

        public BackboneConnection Connection { get; private set; }

        public LocalBackboneServer LocalServer { get; private set; }

        public AddInBase Module { get; private set; }

        /// <summary>The item played last; null before the first.</summary>
        public BackboneDataItem Item { get; private set; }

        /// <summary>Plays the item in the window.</summary>
        public void PlayItem(BackboneDataItem item)
        {
            StopPlaying();
            Item = item;
            Title = item == null ? string.Empty : item.Name;
            _Text.Text = item == null ? string.Empty : item.Pointer.FullPath;
            Content = _Text;
        }

        /// <summary>Plays the playlist from its first item (its linked playlists read first), in place of what played.</summary>
        public void PlayPlaylist(Playlist playlist)
        {
            StopPlaying();
            if (playlist == null)
                return;
            if (playlist.DataServer == null)
                playlist.DataServer = Connection;
            var controller = new PlaylistController(playlist, false);
            playlist.Controller = controller;
            controller.LookForAllLinkedPlaylistsAndStartSubscriptions(false);
            _Zone = new PlaylistZone(playlist) { IsLogging = false };
            Content = _Zone;
            Title = playlist.Name;
            _TimeManager = new TimeManager(_Zone.Timeline);
            _TimeManager.Run();
            controller.Play(true);
        }

        private void StopPlaying()
        {
            if (_TimeManager != null)
            {
                _TimeManager.Stop();
                _TimeManager = null;
            }
            if (_Zone != null)
            {
                _Zone.Close();
                _Zone = null;
                Content = _Text;
            }
        }

        private void PreviewDialog_Closed(object sender, EventArgs e)
        {
            StopPlaying();
        }
    }

    public static partial class PreviewDialogManager
    {
        private static PreviewDialog _Dialog;

        /// <summary>Creates the preview window on the connection for the module, unless one is open on it already.</summary>
        public static void InitializePreviewDialog(BackboneConnection connection, LocalBackboneServer localServer, AddInBase module)
        {
            if (_Dialog != null && _Dialog.Connection == connection)
            {
                return;
            }
            if (_Dialog != null)
            {
                _Dialog.Close();
            }
            _module = module ?? _module;
            var dialog = new PreviewDialog(connection, localServer, _module);
            dialog.Closed += (sender, e) => { if (_Dialog == sender) _Dialog = null; };
            _Dialog = dialog;
        }

        /// <summary>Whether the preview window is open and shown.</summary>
        public static bool PreviewWidowIsShowing()
        {
            return _Dialog != null && _Dialog.IsVisible;
        }

        /// <summary>The preview window; null before InitializePreviewDialog.</summary>
        public static PreviewDialog GetPreviewDialog()
        {
            return _Dialog;
        }
    }
}
