/*
 * Tests the default-views model over the settings a local server keeps for the "Players"
 * identifier. An environment variable points the local server's cache at a folder for each test
 * instance. The tests cover adding, moving and removing views, rank numbering, saving and reading
 * back through a new server, Cancel, splitting a path, and refused arguments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daltemex.Controls;
using Daltemex.Data;
using Xunit;

namespace Daltemex.Controls.Tests
{
    /// <summary>
    /// The module default-views model over the settings a module keeps in its local server's private section, as
    /// 010, 040, 045 and 055 create it.
    /// </summary>
    public sealed class ModuleDefaultViewsTests : IDisposable
    {
        private readonly string _Cache = Path.Combine(Path.GetTempPath(), "defaultviews-" + Guid.NewGuid().ToString("N"));

        public ModuleDefaultViewsTests()
        {
            // Points every LocalBackboneServer created in the test at this folder.
            Environment.SetEnvironmentVariable("DALTEMEX_LOCALBACKBONE_CACHE", _Cache);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DALTEMEX_LOCALBACKBONE_CACHE", null);
            try { Directory.Delete(_Cache, true); } catch (IOException) { }
        }

        /// <summary>
        /// Builds the model over the "Players" settings of the given server.
        /// </summary>
        private static ModuleDefaultViewsModel Model(LocalBackboneServer server)
        {
            return new ModuleDefaultViewsModel(new ModuleDefaultViewsSettingsData(server, "Players"));
        }

        [Fact]
        public void AddedMovedAndRemovedViews_AreSavedInRankOrder_AndReadByTheNextStart()
        {
            var server = new LocalBackboneServer();
            var model = Model(server);
            Assert.Empty(model.ItemList);
            model.AddNewItem("||Data|Views|A");
            model.AddNewItem("||Data|Views|B");
            model.AddNewItem("||Data|Views|C");

            // Selecting C, the third item, and moving it up swaps it with B. Ranks are then
            // renumbered 0, 1, 2.
            model.SelectedItems = new List<ModuleDefaultViewItem> { model.ItemList[2] };
            model.MoveUpSelectedItems();
            Assert.Equal(new[] { "A", "C", "B" }, model.ItemList.Select(i => i.ViewName));
            Assert.Equal(new[] { 0, 1, 2 }, model.ItemList.Select(i => i.Rank));

            model.SelectedItems = new List<ModuleDefaultViewItem> { model.ItemList[0] };
            model.RemoveSelectedItems();
            // Lookup ignores case: "||data|views|c" matches the saved "||Data|Views|C".
            Assert.True(model.IsADefaultPath("||data|views|c"));
            Assert.False(model.IsADefaultPath("||Data|Views|A"));
            model.Save();
            // Shutting down after Save lets the next server read the saved views from the cache
            // folder.
            server.ShutdownServer();

            var next = Model(new LocalBackboneServer());
            // Only C and B remain, in rank order, and the first default is the top-ranked view.
            Assert.Equal(new[] { "||Data|Views|C", "||Data|Views|B" }, next.ItemList.Select(i => i.ViewFullPath));
            Assert.Equal("||Data|Views|C", next.GetFirstDefaultViewPath());
        }

        [Fact]
        public void Cancel_DropsUnsavedChanges()
        {
            var model = Model(new LocalBackboneServer());
            model.AddNewItem("||Data|Views|A");
            model.Save();
            model.AddNewItem("||Data|Views|B");

            // Cancel restores the last saved list, dropping B.
            model.CancelCommand.Execute(null);

            Assert.Equal(new[] { "||Data|Views|A" }, model.ItemList.Select(i => i.ViewFullPath));
        }

        [Fact]
        public void FullPath_IsSplitAtTheLastSeparator()
        {
            // The path splits at the last "|": "||Data|Views" and "A".
            var item = new ModuleDefaultViewItem("||Data|Views|A");

            Assert.Equal("||Data|Views", item.ViewPath);
            Assert.Equal("A", item.ViewName);
        }

        [Fact]
        public void SettingsWithoutAnIdentifier_AreRefused()
        {
            // A blank identifier and a null settings object are both refused.
            Assert.Throws<ArgumentException>(() => new ModuleDefaultViewsSettingsData(new LocalBackboneServer(), " "));
            Assert.Throws<ArgumentNullException>(() => new ModuleDefaultViewsModel(null));
        }
    }
}
