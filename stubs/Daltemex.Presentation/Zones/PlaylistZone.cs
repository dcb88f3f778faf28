// Stand-in for the layout engine's playlist zone (Daltemex.Presentation.Zones.PlaylistZone) as the Playlist Builder's
// preview (065) runs it: the zone plays a playlist through the playlist's controller and shows the name of the item
// playing (the player renders the item itself), over a timeline a time manager runs.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Daltemex.Data;
using Daltemex.Presentation.Playlists;

namespace Daltemex.Presentation.Zones
{
    public partial class PlaylistZone
    {
        public static readonly DependencyProperty IsLoggingProperty = PropertyManager.Register<bool>("IsLogging", typeof(PlaylistZone));

        readonly ParallelTimeline _Timeline = new ParallelTimeline();
        PlaylistController _Hooked;

        public PlaylistZone()
        {
        }

        public PlaylistZone(Playlist playlist)
        {
            Playlist = playlist;
            _Hooked = PlaylistController;
            if (_Hooked != null)
                _Hooked.PlayItemEvent += Controller_PlayItemEvent;
        }

        /// <summary>Whether the player logs what the zone plays.</summary>
        public bool IsLogging { get { return (bool)GetValue(IsLoggingProperty); } set { SetValue(IsLoggingProperty, value); } }

        /// <summary>The controller of the playlist played (null without a playlist or controller).</summary>
        public PlaylistController PlaylistController
        {
            get
            {
                var playlist = Playlist as Playlist;
                return playlist == null ? null : playlist.Controller;
            }
        }

        /// <summary>Finds the player's own properties the playlist's items name in their locators.</summary>
        public PropertyResolver PlayerPropertyResolver { get; set; }

        public Timeline Timeline
        {
            get { return _Timeline; }
        }

        /// <summary>Stops the playlist and lets the zone go.</summary>
        public void Close()
        {
            if (_Hooked != null)
            {
                _Hooked.PlayItemEvent -= Controller_PlayItemEvent;
                _Hooked.Stop();
                _Hooked = null;
            }
            Content = null;
        }

        void Controller_PlayItemEvent(object sender, PlaylistPlayItemEventArgs e)
        {
            Content = e.PlayItem == null ? null : new TextBlock
            {
                Text = e.PlayItem.Name,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
        }
    }
}
