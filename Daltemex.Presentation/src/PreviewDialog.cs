using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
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
    /// window is closed. PlaybackLayout plays a layout (044) the way a player shows it: the layout's content at its size,
    /// on a black background.
    /// </summary>
    public class PreviewDialog : Window
    {
        private readonly TextBlock _Text = new TextBlock { Margin = new Thickness(12), TextWrapping = TextWrapping.Wrap };
        private PlaylistZone _Zone;
        private TimeManager _TimeManager;
        private readonly Viewbox _Stage = new Viewbox { Stretch = Stretch.Uniform };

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

        /// <summary>The layout playing (null while none is).</summary>
        public PresentationFile CurrentLayout { get; private set; }

        /// <summary>Plays the layout (a copy loaded for the preview), titled with its name, in place of what played.</summary>
        public void PlaybackLayout(PresentationFile file, string xml, string name)
        {
            if (file == null)
                throw new ArgumentNullException("file");
            StopPlaying();
            CurrentLayout = file;
            Title = string.IsNullOrEmpty(name) ? Title : name;
            Width = 800;
            Height = 600;
            Background = Brushes.Black;
            _Stage.Child = file.Content;
            Content = _Stage;
        }

        private void StopPlaying()
        {
            if (CurrentLayout != null)
            {
                _Stage.Child = null;
                Content = _Text;
                CurrentLayout.Close();
                CurrentLayout = null;
            }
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
        private static BackboneConnection _Connection;
        private static LocalBackboneServer _LocalServer;

        /// <summary>Creates the preview window on the connection for the module, unless one is open on it already.</summary>
        public static void InitializePreviewDialog(BackboneConnection connection, LocalBackboneServer localServer, AddInBase module)
        {
            _Connection = connection;
            _LocalServer = localServer;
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

        /// <summary>
        /// The preview window; after one was closed, a new one on the connection InitializePreviewDialog set last (null
        /// before InitializePreviewDialog).
        /// </summary>
        public static PreviewDialog GetPreviewDialog()
        {
            if (_Dialog == null && _Connection != null)
            {
                InitializePreviewDialog(_Connection, _LocalServer, _module);
            }
            return _Dialog;
        }
    }
}
