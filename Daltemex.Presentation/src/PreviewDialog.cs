using System;
using System.Windows;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Presentation.Playlists;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation
{
    public static partial class PreviewDialogManager
    {
        /// <summary>The data server and local server the preview plays from; the module becomes the one the preview works for.</summary>
        public static void InitializePreviewDialog(BackboneConnection dataServer, LocalBackboneServer localServer, AddInBase module)
        {
            PreviewDialog.DataServer = dataServer;
            PreviewDialog.LocalServer = localServer;
            SetModule(module);
        }

        /// <summary>The open preview window, or a new one when none is open.</summary>
        public static PreviewDialog GetPreviewDialog()
        {
            return PreviewDialog.Current ?? (PreviewDialog.Current = new PreviewDialog());
        }

        public static bool PreviewWidowIsShowing()
        {
            return PreviewDialog.Current != null && PreviewDialog.Current.IsVisible;
        }
    }

    /// <summary>
    /// The Studio's preview window: it plays a copy of what a module previews (a playlist through its controller in a
    /// playlist zone) until it is closed.
    /// </summary>
    public class PreviewDialog : Window
    {
        PlaylistZone _Zone;
        TimeManager _TimeManager;

        public PreviewDialog()
        {
            Title = "Preview";
            Width = 640;
            Height = 400;
            Closed += PreviewDialog_Closed;
        }

        internal static PreviewDialog Current { get; set; }

        internal static BackboneConnection DataServer { get; set; }

        internal static LocalBackboneServer LocalServer { get; set; }

        /// <summary>Plays the playlist from its first item (its linked playlists read first), in place of what played.</summary>
        public void PlayPlaylist(Playlist playlist)
        {
            StopPlaying();
            if (playlist == null)
                return;
            if (playlist.DataServer == null)
                playlist.DataServer = DataServer;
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

        void StopPlaying()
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
            }
            Content = null;
        }

        void PreviewDialog_Closed(object sender, EventArgs e)
        {
            StopPlaying();
            if (ReferenceEquals(Current, this))
                Current = null;
        }
    }
}
