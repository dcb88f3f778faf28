/*
 * Saves playlists to a data server run by DataServerFixture, then opens one again through a second
 * connection. It checks that the XML, settings, items and rules come back unchanged, and that a
 * PlaylistController fills in a linked playlist from the linked item. Publish and NewRoot repeat
 * the builder's way of storing a playlist and of making a new tab's root. The second test shows
 * that text which is not a playlist is refused while the open playlist keeps its items. Server
 * calls in these tests are made inside _Fixture.On.
 */
using System;
using System.Linq;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Playlists;
using Daltemex.Presentation.Zones.Resources;
using Xunit;

namespace Daltemex.Playlists.Builder.Tests
{
    /// <summary>
    /// A playlist saved to the data server and opened again, the way the builder's MainForm does both (SaveAsPlaylistView
    /// publishes the playlist's XML as a playlist item; LoadPlaylist reads an item's value into a playlist under the
    /// tree's holder and its controller reads the linked playlists): MainForm itself is a WPF control, which Mono cannot
    /// load.
    /// </summary>
    public sealed class PlaylistFileTests : IDisposable
    {
        /// <summary>
        /// Every playlist here is published into and read from this folder, and the link path to
        /// Ads is built from it.
        /// </summary>
        private const string Folder = "||Data|Content|Playlists";
        /// <summary>
        /// A fixture per test instance, disposed in Dispose.
        /// </summary>
        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public PlaylistFileTests()
        {
            WpfTypes.Register();
        }

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        /// <summary>What SaveAsPlaylistView does with a new name.</summary>
        private void Publish(BackboneConnection connection, string name, Playlist playlist)
        {
            _Fixture.On(() =>
            {
                // The folder is created if needed and the item, tagged with the play extension, is
                // appended to it. The folder is then published.
                var folder = connection.EnsureFullPath(Folder);
                var item = new BackboneDataItem(name, playlist.ToXmlString(), BackboneDataType.PlaylistDataType);
                item.SystemMetadata.Add("Extension", new MetaDataField("Extension", "play"));
                connection.AppendPublishItem(folder, item);
                connection.PublishFolder(folder);
            });
        }

        /// <summary>A new tab's playlist as AddNewPlaylistView makes it.</summary>
        private static Playlist NewRoot(BackboneConnection connection, string name)
        {
            // The root is added to the holder, so it has a parent just as a playlist opened from
            // the server does.
            var holder = new Playlist(null, connection.LocalServer);
            var root = new Playlist(holder, connection.LocalServer) { IsRoot = true, DataServer = connection, Name = name };
            holder.Add(root);
            return root;
        }

        [Fact]
        public void A_playlist_saved_to_the_data_server_opens_again_as_it_was_with_its_linked_playlist()
        {
            var writer = _Fixture.Connect();
            var ads = NewRoot(writer, "Ads");
            ads.Add(new PlayItem(ads) { Name = "Sale.mp4", DataServerItemPath = "||Data|Media|Sale.mp4", ItemType = PlaylistItemType.Media, DurationType = PlaylistItemDurationType.PlayToEnd });
            ads.Add(new PlayItem(ads) { Name = "Logo.png", DataServerItemPath = "||Data|Media|Logo.png", ItemType = PlaylistItemType.Image });
            // Ads is published before Lobby so that Lobby's link to it can be resolved later.
            Publish(writer, "Ads", ads);

            var lobby = NewRoot(writer, "Lobby");
            // Lobby carries settings at playlist, item and nested-playlist level, two rules joined
            // by And, a data-driven child with an out-of-range fallback, and a link to Ads. One
            // round trip therefore checks all of them.
            lobby.DefaultDuration = TimeSpan.FromSeconds(15);
            lobby.LogChildContent = true;
            lobby.DefaultPlaybackRules.Add(new LogicExpression { VariableA = "DayOfTheWeek", VariableB = "1" });
            var welcome = new PlayItem(lobby)
            {
                Name = "Welcome.jpg", DataServerItemPath = "||Data|Media|Welcome.jpg", ItemType = PlaylistItemType.Image,
                Duration = TimeSpan.FromSeconds(20), RuleMode = RuleUsageType.UserDefined, AudioVolume = 0.8, PDFDisplayPages = "1-3"
            };
            welcome.PlaybackRules.Add(new LogicExpression { VariableA = "Weather:Sunny", VariableB = "True", ContinuationANDOR = "And" });
            welcome.PlaybackRules.Add(new LogicExpression { VariableA = "Store:Open", Evaluator = "!=", VariableB = "False" });
            lobby.Add(welcome);
            var byWeather = new Playlist(lobby, PlaylistType.DataDriven, null)
            {
                Name = "By Weather", DataTriggerSource = "||Data|Weather|Sky", InterruptMode = Playlist.InterruptPlayback.PlayLo,
                InactivityTimeout = TimeSpan.FromSeconds(30)
            };
            lobby.Add(byWeather);
            byWeather.Add(new PlayItem(byWeather) { Name = "Sun.mp4", DataTriggerValue = "Sunny", MediaPlayerType = MediaPlayerTypes.LibVLC, AudioMute = true });
            var fallback = new Playlist(byWeather, PlaylistType.OutOfRange, null) { Name = "Fallback" };
            byWeather.Add(fallback);
            fallback.Add(new PlayItem(fallback) { Name = "Clock.layout", ItemType = PlaylistItemType.Layout });
            // Only the link path is stored for Ads; its items belong to the Ads item.
            lobby.Add(new Playlist(lobby, null) { Name = "Ads", LinkPath = Folder + "|Ads" });
            Publish(writer, "Lobby", lobby);

            // LoadPlaylist, from another Studio.
            var reader = _Fixture.Connect();
            var xml = _Fixture.On(() => (string)reader[reader.ResolvePointer(Folder + "|Lobby", false, true)].Value);
            var holder = new Playlist(null, reader.LocalServer);
            // The name is the full server path. The playlist joins the holder only after its XML
            // is loaded.
            var opened = new Playlist(holder, reader.LocalServer) { DataServer = reader, Name = Folder + "|Lobby" };
            opened.LoadPlaylistFromXml(xml);
            holder.Add(opened);
            // Writing the loaded playlist out again must give exactly the saved XML. IsRoot is not
            // set here, so loading is what marks the playlist as root.
            Assert.Equal(lobby.ToXmlString(), opened.ToXmlString());
            Assert.True(opened.IsRoot);
            Assert.Equal(Folder + "|Lobby", opened.Name);

            var item = opened.Items[0];
            Assert.Equal(new object[] { "Welcome.jpg", PlaylistItemType.Image, TimeSpan.FromSeconds(20), RuleUsageType.UserDefined, 0.8, "1-3" },
                new object[] { item.Name, item.ItemType, item.Duration, item.RuleMode, item.AudioVolume, item.PDFDisplayPages });
            // The two rules read back joined by And, with the second rule's != kept.
            Assert.Equal("Weather:Sunny = True And Store:Open != False", LogicExpressionHelper.ToString(item.PlaybackRules));
            Assert.Same(opened, item.ParentPlaylist);
            var weather = (Playlist)opened.Items[1];
            Assert.Equal(new object[] { PlaylistType.DataDriven, "||Data|Weather|Sky", Playlist.InterruptPlayback.PlayLo, TimeSpan.FromSeconds(30) },
                new object[] { weather.PlayType, weather.DataTriggerSource, weather.InterruptMode, weather.InactivityTimeout });
            Assert.Equal("Sunny", weather.Items[0].DataTriggerValue);
            // The out-of-range child is found as the data-driven playlist's second item.
            Assert.Same(weather.Items[1], PlaylistCommon.FindOutOfRangePlaylist(weather));
            // The default rule's stored 1 stays 1 in the text form and is not turned into a day
            // name.
            Assert.Equal("DayOfTheWeek = 1", LogicExpressionHelper.ToString(opened.DefaultPlaybackRules));

            // The controller reads the linked playlist's items from its own playlist item; they are edited there.
            var resolved = false;
            // The controller is set on the playlist before its event is hooked and the lookup is
            // started. The test waits for the resolved event before reading the linked items.
            var controller = new PlaylistController(opened, true, true);
            opened.Controller = controller;
            controller.PlaylistResolvedAllItemsEvent += (s, e) => resolved = true;
            _Fixture.On(() => controller.LookForAllLinkedPlaylistsAndStartSubscriptions(false));
            DataServerFixture.WaitFor(() => resolved);
            var linked = (Playlist)opened.Items[2];
            Assert.True(linked.IsLinkedPlaylist);
            Assert.Equal(new[] { "Sale.mp4", "Logo.png" }, linked.Items.Select(i => i.Name));
            // Linked items are read-only and the linked playlist cannot be modified. Their names
            // do not appear in Lobby's XML.
            Assert.True(linked.Items[0].IsReadOnly);
            Assert.False(PlaylistUtil.CanBeModified(linked));
            Assert.DoesNotContain("Sale.mp4", opened.ToXmlString());
        }

        [Fact]
        public void Text_that_is_not_a_playlist_is_refused_and_the_open_playlist_keeps_its_items()
        {
            var playlist = new Playlist(null, null);
            playlist.Add(new PlayItem(playlist) { Name = "Kept.png" });

            // A Layout root and text that is not XML both throw PresentationLoadException, and the
            // item already loaded is still there afterwards.
            Assert.Throws<PresentationLoadException>(() => playlist.LoadPlaylistFromXml("<Layout />"));
            Assert.Throws<PresentationLoadException>(() => playlist.LoadPlaylistFromXml("not xml"));
            Assert.Equal("Kept.png", playlist.Items.Single().Name);

            // What a paste or drop brings (SelectedToXml): a bare Playlist element holding the copied items.
            playlist.LoadPlaylistFromXml("<MoxiePlaylist Version=\"1.0\"><Playlist><PlayItem Name=\"Copied.png\" ItemType=\"Image\" /></Playlist></MoxiePlaylist>");
            // Loading replaces Kept.png instead of adding to it.
            Assert.Equal("Copied.png", playlist.Items.Single().Name);
            // The copied item has no Duration attribute and comes back with 10 seconds.
            Assert.Equal(TimeSpan.FromSeconds(10), playlist.Items[0].Duration);
        }
    }
}
