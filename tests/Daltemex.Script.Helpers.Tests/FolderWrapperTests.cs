/*
 * Tests the folder and item wrappers that map attributed properties to a folder's children.
 * SettingsFolder marks one child folder and one child item. In Find mode it fills them from
 * existing children; in Create mode it makes missing ones on the server and raises FolderCreated
 * and ItemCreated. Both modes fill the properties asynchronously, so the tests wait for them.
 * ItemWrapper passes on an item's value and its changes.
 */
using System;
using System.Threading;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Script.Helpers;
using Xunit;

namespace Daltemex.Script.Helpers.Tests
{
    public class SettingsFolder : FolderWrapper
    {
        public SettingsFolder(BackboneConnection connection, BackboneDataFolder folder, Mode mode)
            : base(connection, folder, mode)
        {
        }

        /// <summary>
        /// The attribute names the child folder that the base fills this property with.
        /// </summary>
        [ChildFolder("Rules")]
        public BackboneDataFolder Rules { get; set; }

        /// <summary>
        /// The child item is wrapped in TitleItem.
        /// </summary>
        [ChildItem("Title")]
        public TitleItem Title { get; set; }
    }

    public class TitleItem : ItemWrapper
    {
        public TitleItem(BackboneDataItem item)
            : base(item)
        {
        }
    }

    public class FolderWrapperTests : IDisposable
    {
        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        [Fact]
        public void FindMode_FindsExistingChildren()
        {
            var connection = _Fixture.Connect();
            var data = connection.Root.FindChild("Data");
            _Fixture.On(() =>
            {
                connection.AppendPublishFolder(data, "Rules");
                connection.AppendPublishItem(data, new BackboneDataItem("Title", "Lobby", BackboneDataType.StringDataType));
            });

            // Both children were published before the wrapper is built, so Find mode can fill both
            // properties.
            var wrapper = new SettingsFolder(connection, data, Mode.Find);

            DataServerFixture.WaitFor(() => wrapper.Rules != null && wrapper.Title != null);
            Assert.Equal("Lobby", wrapper.Title.Value);
        }

        [Fact]
        public void CreateMode_CreatesMissingChildrenOnServer()
        {
            var connection = _Fixture.Connect();
            var data = connection.Root.FindChild("Data");
            var created = 0;
            // Nothing named Rules or Title exists yet under Data, so both are created.
            var wrapper = new SettingsFolder(connection, data, Mode.Create);
            wrapper.FolderCreated += (s, e) => Interlocked.Increment(ref created);
            wrapper.ItemCreated += (s, e) => Interlocked.Increment(ref created);

            DataServerFixture.WaitFor(() => wrapper.Rules != null && wrapper.Title != null);
            // One folder plus one item make two creation events.
            Assert.Equal(2, created);
            var reader = _Fixture.Connect();
            Assert.NotNull(reader.Root.FindChild("Data").FindChild("Rules"));
            // A created item starts with an empty string value, seen from a second connection.
            Assert.Equal(string.Empty, reader.Root.FindChild("Data").FindItem("Title").Value);
        }

        [Fact]
        public void ItemWrapper_ForwardsItemChanges()
        {
            var item = new BackboneDataItem("Speed", 1, BackboneDataType.IntegerDataType);
            var wrapper = new ItemWrapper(item);
            var changes = 0;
            wrapper.ValueChanged += (s, e) => changes++;

            // Setting the value raises ValueChanged right away, so the count is checked without
            // waiting.
            item.Value = 2;

            Assert.Equal(1, changes);
            Assert.Equal(2, wrapper.Value);
        }

        [Fact]
        public void ItemWrapper_ReadsAFileItemsValue()
        {
            var file = new Uri("file:///media/logo.png");
            var wrapper = new ItemWrapper(new BackboneDataItem("Logo", file, BackboneDataType.UnknownFileDataType));

            // A file item's Uri value comes back unchanged.
            Assert.Equal(file, wrapper.Value);
        }
    }
}
