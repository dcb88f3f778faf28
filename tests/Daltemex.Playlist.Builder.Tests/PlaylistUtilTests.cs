/*
 * Checks PlaylistUtil's rules on playlist trees built in memory: how a changed play type is passed
 * down, and how items under a playlist are found. It also checks which playlists can be edited or
 * have a blank name, and how remembered values such as the default playlist path are kept in a
 * LocalBackboneServer's private section. The last test points the cache variable at its own temp
 * folder and restores the previous value in finally.
 */
using System;
using System.IO;
using Daltemex.Data;
using Daltemex.Presentation.Playlists;
using Xunit;

namespace Daltemex.Playlists.Builder.Tests
{
    /// <summary>PlaylistUtil, the builder's shared rules over playlists and its remembered settings.</summary>
    public class PlaylistUtilTests
    {
        public PlaylistUtilTests()
        {
            WpfTypes.Register();
        }

        [Fact]
        public void A_playlist_whose_kind_changes_hands_it_to_its_items_but_not_to_its_playlists()
        {
            var playlist = new Playlist(null, PlaylistType.DataDriven, null);
            var item = new PlayItem(playlist);
            var hybrid = new Playlist(playlist, PlaylistType.HybridRuleBased, null);
            var gallery = new Playlist(playlist, PlaylistType.Gallery, null);
            playlist.Add(item);
            playlist.Add(hybrid);
            playlist.Add(gallery);
            Assert.Equal(PlaylistType.DataDriven, item.PlayType);

            playlist.PlayType = PlaylistType.NonRuleBased;
            // The plain item becomes TimeBased, the hybrid child gets NonRuleBased, and the
            // gallery stays Gallery.
            PlaylistUtil.ChangeItemTypes(playlist, playlist.PlayType);

            Assert.Equal(PlaylistType.TimeBased, item.PlayType);
            Assert.Equal(PlaylistType.NonRuleBased, hybrid.PlayType);
            Assert.Equal(PlaylistType.Gallery, gallery.PlayType);
        }

        [Fact]
        public void Items_below_a_copied_playlist_are_found_after_its_own_playlists()
        {
            var parent = new Playlist(null, null);
            var nested = new Playlist(parent, null);
            var inNested = new PlayItem(nested);
            var after = new PlayItem(parent);
            parent.Add(nested);
            nested.Add(inNested);
            parent.Add(after);

            // IsChildOf looks inside nested playlists as well as at direct items. An item placed
            // after the nested playlist is not under it.
            Assert.True(PlaylistUtil.IsChildOf(parent, inNested));
            Assert.True(PlaylistUtil.IsChildOf(parent, after));
            Assert.False(PlaylistUtil.IsChildOf(nested, after));
        }

        [Fact]
        public void Galleries_linked_playlists_and_unnamed_playlists_are_told_apart()
        {
            var root = new Playlist(null, null);
            Assert.True(PlaylistUtil.CanBeModified(root));
            // A fresh root can be modified; a gallery child, a linked playlist and null cannot.
            Assert.False(PlaylistUtil.CanBeModified(new Playlist(root, PlaylistType.Gallery, null)));
            Assert.False(PlaylistUtil.CanBeModified(new Playlist(root, null) { LinkPath = "||Data|Content|Playlists|Ads" }));
            Assert.False(PlaylistUtil.CanBeModified(null));

            root.Add(new PlayItem(root));
            // A play item does not count as a blank name; a playlist whose Name is empty does.
            Assert.False(PlaylistUtil.PlaylistContainsBlankPlaylistName(root.Items));
            root.Add(new Playlist(root, null) { Name = string.Empty });
            Assert.True(PlaylistUtil.PlaylistContainsBlankPlaylistName(root.Items));
        }

        [Fact]
        public void Remembered_paths_are_kept_in_the_local_servers_private_section()
        {
            var folder = Path.Combine(Path.GetTempPath(), "pltest-" + Guid.NewGuid().ToString("N"));
            var previous = Environment.GetEnvironmentVariable("DALTEMEX_LOCALBACKBONE_CACHE");
            Environment.SetEnvironmentVariable("DALTEMEX_LOCALBACKBONE_CACHE", folder);
            try
            {
                var local = new LocalBackboneServer();
                // Before any value has been kept, SetupParam gives back the default it was passed.
                Assert.Equal("||Data|Content", PlaylistUtil.SetupParam(local, PlaylistUtil.DefaultPlaylistPathId, "||Data|Content"));
                PlaylistUtil.UpdateBackboneValue(local, PlaylistUtil.DefaultPlaylistPathId, "||Data|Content|Playlists");
                // Updating a key that was never set up creates no item for it.
                PlaylistUtil.UpdateBackboneValue(local, "Never Set Up", "ignored");

                Assert.Equal("||Data|Content|Playlists", PlaylistUtil.SetupParam(local, PlaylistUtil.DefaultPlaylistPathId, "||Data|Content"));
                Assert.Null(local.Private.FindItem("Never Set Up"));
                // With no server the default is returned.
                Assert.Equal("default", PlaylistUtil.SetupParam(null, PlaylistUtil.DefaultPlaylistPathId, "default"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("DALTEMEX_LOCALBACKBONE_CACHE", previous);
                try { Directory.Delete(folder, true); } catch (IOException) { }
            }
        }
    }
}
