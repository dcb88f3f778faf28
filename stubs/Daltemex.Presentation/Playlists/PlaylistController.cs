// Stand-in for the layout engine's playlist controller (Daltemex.Presentation.Playlists.PlaylistController): it steps
// through the items of a playlist (play, pause, next, previous, first, stop) and tells which item plays, and it reads
// the items of the linked playlists from their files (on the data server or on disk), following later changes of
// those files. The player decides for real what plays when (rules, data triggers, schedules); the stand-in plays the
// items in their order, and renders nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daltemex.Data;

namespace Daltemex.Presentation.Playlists
{
    public class PlaylistController
    {
        public enum ControllerState
        {
            Stopped,
            Playing,
            Paused,
            Previewing,

            STOP = Stopped,
            PLAY = Playing,
            PAUSED = Paused
        }

        public delegate void PlaylistPlayItemEventHandler(object sender, PlaylistPlayItemEventArgs e);

        readonly List<BackboneDataItem> _LinkedFiles = new List<BackboneDataItem>();
        int _PendingLinks;
        int _Index = -1;

        public PlaylistController(Playlist playlist, bool designMode)
            : this(playlist, designMode, false)
        {
        }

        public PlaylistController(Playlist playlist, bool designMode, bool openedFromFile)
        {
            Playlist = playlist;
            DesignMode = designMode;
            OpenedFromFile = openedFromFile;
        }

        /// <summary>An item starts playing.</summary>
        public event PlaylistPlayItemEventHandler PlayItemEvent;

        /// <summary>A linked playlist's file changed and its items were read again (sender: the controller's playlist).</summary>
        public event EventHandler PlaylistDynamicallyChangedEvent;

        /// <summary>Every linked playlist's items were read.</summary>
        public event EventHandler PlaylistResolvedAllItemsEvent;

        public Playlist Playlist { get; private set; }

        public bool DesignMode { get; private set; }

        public bool OpenedFromFile { get; private set; }

        /// <summary>Whether the items get their thumbnails once the linked playlists are read.</summary>
        public bool NeedThumbnails { get; set; }

        public ControllerState CurrentState { get; private set; }

        public PlayItem CurrentlySelectedItem { get; private set; }

        public bool ButtonFirstEnabled
        {
            get { return CurrentState != ControllerState.Stopped && _Index > 0; }
        }

        public bool ButtonPreviousEnabled
        {
            get { return ButtonFirstEnabled; }
        }

        public bool ButtonNextEnabled
        {
            get { return CurrentState != ControllerState.Stopped && _Index < PlayableItems().Count - 1; }
        }

        public bool ButtonLastEnabled
        {
            get { return ButtonNextEnabled; }
        }

        public bool ButtonPauseEnabled
        {
            get { return CurrentState == ControllerState.Playing || CurrentState == ControllerState.Previewing; }
        }

        /// <summary>The items played, in order: those of the playlist and of the playlists below it.</summary>
        public IList<PlayItem> PlayableItems()
        {
            var items = new List<PlayItem>();
            if (Playlist != null)
                Collect(Playlist, items);
            return items;
        }

        static void Collect(Playlist playlist, List<PlayItem> items)
        {
            foreach (var item in playlist.Items)
            {
                if (item.IsPlaylist)
                    Collect((Playlist)item, items);
                else
                    items.Add(item);
            }
        }

        /// <summary>Starts (or goes on) playing; previewing plays without counting as the running playlist.</summary>
        public void Play(bool preview)
        {
            var wasPaused = CurrentState == ControllerState.Paused;
            CurrentState = preview ? ControllerState.Previewing : ControllerState.Playing;
            if (!wasPaused || CurrentlySelectedItem == null)
                MoveTo(Math.Max(_Index, 0));
        }

        public void Pause()
        {
            if (CurrentState != ControllerState.Stopped)
                CurrentState = ControllerState.Paused;
        }

        public void Continue()
        {
            if (CurrentState == ControllerState.Paused)
                CurrentState = ControllerState.Playing;
        }

        /// <summary>Goes on with a playlist that was paused.</summary>
        public void StartupRunningPlaylist()
        {
            Continue();
        }

        public PlayItem Next()
        {
            var count = PlayableItems().Count;
            return count == 0 ? null : MoveTo((_Index + 1) % count);
        }

        public PlayItem Previous()
        {
            var count = PlayableItems().Count;
            return count == 0 ? null : MoveTo((_Index - 1 + count) % count);
        }

        /// <summary>Plays the first item again.</summary>
        public PlayItem Restart()
        {
            return MoveTo(0);
        }

        public void Stop()
        {
            CurrentState = ControllerState.Stopped;
            CurrentlySelectedItem = null;
            _Index = -1;
        }

        /// <summary>Stops; the linked playlists' items stay read.</summary>
        public void StopButKeepLinkedItems()
        {
            Stop();
        }

        /// <summary>Puts the playlist back to its start (stopped, nothing selected).</summary>
        public void ResetEntirePlaylist(Playlist playlist)
        {
            Stop();
        }

        /// <summary>Stops and no longer follows the linked playlists' files.</summary>
        public void Close()
        {
            Stop();
            foreach (var file in _LinkedFiles)
                file.ValueChanged -= LinkedFileChanged;
            _LinkedFiles.Clear();
        }

        PlayItem MoveTo(int index)
        {
            var items = PlayableItems();
            if (items.Count == 0)
            {
                _Index = -1;
                CurrentlySelectedItem = null;
                return null;
            }
            _Index = Math.Min(index, items.Count - 1);
            CurrentlySelectedItem = items[_Index];
            var handler = PlayItemEvent;
            if (handler != null && CurrentState != ControllerState.Stopped)
                handler(this, new PlaylistPlayItemEventArgs(CurrentlySelectedItem));
            return CurrentlySelectedItem;
        }

        /// <summary>
        /// Reads the items of every linked playlist below the playlist from its file and follows the file's changes;
        /// tells when all are read (at once when none waits for its locator to resolve).
        /// </summary>
        public void LookForAllLinkedPlaylistsAndStartSubscriptions(bool reload)
        {
            if (Playlist == null)
                return;
            foreach (var linked in LinkedPlaylists(Playlist).ToList())
                ReadLinkedPlaylist(linked, reload);
            if (_PendingLinks == 0)
                AllResolved();
        }

        static IEnumerable<Playlist> LinkedPlaylists(Playlist playlist)
        {
            foreach (var item in playlist.Items.OfType<Playlist>())
            {
                if (item.IsLinkedPlaylist)
                    yield return item;
                else
                {
                    foreach (var linked in LinkedPlaylists(item))
                        yield return linked;
                }
            }
        }

        void ReadLinkedPlaylist(Playlist linked, bool reload)
        {
            if (linked.Items.Count > 0 && !reload)
                return;
            if (!LocatorTokenizer.IsLocator(linked.LinkPath))
            {
                if (File.Exists(linked.LinkPath))
                    Fill(linked, File.ReadAllText(linked.LinkPath));
                return;
            }
            var server = Playlist.DataServer;
            var pointer = server == null ? null : server.ResolvePointer(linked.LinkPath);
            if (pointer == null)
                return;
            if (pointer.IsValid)
            {
                Follow(linked, server[pointer] as BackboneDataItem);
                return;
            }
            _PendingLinks++;
            EventHandler<PointerResolvedEventArgs> resolved = null;
            resolved = (sender, e) =>
            {
                pointer.PointerResolved -= resolved;
                Follow(linked, server[pointer] as BackboneDataItem);
                if (--_PendingLinks == 0)
                    AllResolved();
            };
            pointer.PointerResolved += resolved;
        }

        void Follow(Playlist linked, BackboneDataItem file)
        {
            if (file == null)
                return;
            Fill(linked, file.Value as string);
            if (!_LinkedFiles.Contains(file))
            {
                _LinkedFiles.Add(file);
                file.ValueChanged += LinkedFileChanged;
            }
        }

        void LinkedFileChanged(object sender, EventArgs e)
        {
            var file = (BackboneDataItem)sender;
            foreach (var linked in LinkedPlaylists(Playlist).Where(l => string.Equals(l.LinkPath, file.Pointer.ToString(), StringComparison.OrdinalIgnoreCase)).ToList())
                Fill(linked, file.Value as string);
            var handler = PlaylistDynamicallyChangedEvent;
            if (handler != null)
                handler(Playlist, EventArgs.Empty);
        }

        /// <summary>
        /// The linked playlist's items become those of the file (read only); its settings too, unless it overrides them. A
        /// file that is not a playlist leaves the linked playlist as it is.
        /// </summary>
        static void Fill(Playlist linked, string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return;
            var file = new Playlist(null, linked.LocalServer);
            try
            {
                file.LoadPlaylistFromXml(xml);
            }
            catch (Daltemex.Presentation.Data.PresentationLoadException)
            {
                return;
            }
            if (!linked.OverrideLinkProperties)
                linked.TransferLinkedPlaylistProperties(file);
            linked.Items.Clear();
            foreach (var item in file.Items.ToList())
                linked.Add(item);
        }

        void AllResolved()
        {
            if (NeedThumbnails)
                Playlist.GetAllThumbnails(Playlist);
            var handler = PlaylistResolvedAllItemsEvent;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }

    public class PlaylistPlayItemEventArgs : EventArgs
    {
        public PlaylistPlayItemEventArgs(PlayItem playItem)
        {
            PlayItem = playItem;
        }

        public PlayItem PlayItem { get; private set; }
    }
}
