/*
 * Tests the data connection against a data server run by DataServerFixture. The tests run from the
 * connection state events through writing and reading folders, items of each value type, sheet
 * cells and metadata. They end with pointers, refusals and starting a local server. Most tests
 * write through one connection and read through a second, so the reader sees values that came back
 * from the server. Calls on connection objects go through the fixture's On. Results driven by
 * events are awaited with a ManualResetEvent or DataServerFixture.WaitFor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Daltemex.BackboneShared;
using Daltemex.Data;
using Xunit;

namespace Daltemex.Data.Tests
{
    public class BackboneConnectionTests : IDisposable
    {
        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        [Fact]
        public void ConnectThenDisconnect_RaisesStateEvents()
        {
            // The handler adds to states under a lock on the list, and the WaitFor check below
            // takes the same lock.
            var states = new List<ConnectionState>();
            var initialized = new ManualResetEvent(false);
            var connection = _Fixture.On(() =>
            {
                var local = new LocalBackboneServer();
                var c = local.Connect(local.DataServers[0]);
                c.StateChanged += (s, e) => { lock (states) states.Add(e.StateChange); };
                c.Initialized += (s, e) => initialized.Set();
                return c;
            });
            Assert.True(initialized.WaitOne(TimeSpan.FromSeconds(20)));
            Assert.True(connection.IsInitialized);
            // ConnectionState is combined as flags. When Initialized fires, the last state carries
            // every step from Connecting through Initializing at once.
            Assert.Equal(ConnectionState.Connecting | ConnectionState.Connected | ConnectionState.Pairing | ConnectionState.Paired | ConnectionState.Initializing, states.Last());

            connection.Disconnect();
            // After Disconnect, the last state is the single Disconnected value.
            DataServerFixture.WaitFor(() => { lock (states) return states.Last() == ConnectionState.Disconnected; });
            Assert.False(connection.IsConnected);
        }

        [Fact]
        public void ConnectToNoServer_EndsDisconnected()
        {
            // With the port set to 1 the connect fails. The last state must be Disconnected, and
            // the connection never initializes.
            Environment.SetEnvironmentVariable("DALTEMEX_DATASERVER_PORT", "1");
            var states = new List<ConnectionState>();
            var connection = _Fixture.On(() =>
            {
                var local = new LocalBackboneServer();
                var c = local.Connect(local.DataServers[0]);
                c.StateChanged += (s, e) => { lock (states) states.Add(e.StateChange); };
                return c;
            });
            DataServerFixture.WaitFor(() => { lock (states) return states.Count > 0 && states.Last() == ConnectionState.Disconnected; });
            Assert.False(connection.IsInitialized);
        }

        [Fact]
        public void CreatedFolderAndItems_ReadBackThroughPointerAndTree()
        {
            var writer = _Fixture.Connect();
            var created = DateTime.UtcNow;
            _Fixture.On(() =>
            {
                // The writer publishes ||Data|Kinds with six items, one for each value type.
                var folder = writer.AppendPublishFolder(writer.Root.FindChild("Data"), "Kinds");
                writer.AppendPublishItem(folder, new BackboneDataItem("S", "text", BackboneDataType.StringDataType));
                writer.AppendPublishItem(folder, new BackboneDataItem("I", 7, BackboneDataType.IntegerDataType));
                writer.AppendPublishItem(folder, new BackboneDataItem("D", 2.5, BackboneDataType.DoubleDataType));
                writer.AppendPublishItem(folder, new BackboneDataItem("B", true, BackboneDataType.BooleanDataType));
                writer.AppendPublishItem(folder, new BackboneDataItem("T", created, BackboneDataType.DateTimeDataType));
                writer.AppendPublishItem(folder, new BackboneDataItem("P", TimeSpan.FromMinutes(3), BackboneDataType.TimeSpanDataType));
            });

            var reader = _Fixture.Connect();
            var pointer = _Fixture.On(() => reader.ResolvePointer("||Data|Kinds|I"));
            Assert.True(pointer.IsValid);
            Assert.Equal(PointerType.Item, pointer.Type);
            Assert.Equal(7, reader[pointer].Value);

            var folderRead = reader.Root.FindChild("Data").FindChild("Kinds");
            // Assert.Equal compares boxed values with their own Equals, so each value must come
            // back with its CLR type. That means 7 as int, 2.5 as double, and the DateTime and
            // TimeSpan unchanged.
            Assert.Equal(new object[] { "text", 7, 2.5, true, created, TimeSpan.FromMinutes(3) },
                new[] { "S", "I", "D", "B", "T", "P" }.Select(n => folderRead.FindItem(n).Value).ToArray());
            Assert.Equal(BackboneDataType.DoubleDataType, folderRead.FindItem("D").DataType);
        }

        [Fact]
        public void ChangedValue_RaisesValueChangedOnOtherConnection()
        {
            var writer = _Fixture.Connect();
            var item = new BackboneDataItem("Counter", 1, BackboneDataType.IntegerDataType);
            _Fixture.On(() => writer.AppendPublishItem(writer.Root.FindChild("Data"), item));
            var reader = _Fixture.Connect();
            var seen = reader.Root.FindChild("Data").FindItem("Counter");
            var changed = new ManualResetEvent(false);
            seen.ValueChanged += (s, e) => changed.Set();

            // A string set on an integer item is converted, so Value reads as the int 5. The
            // change also reaches the reader's copy and raises ValueChanged there.
            item.Value = "5";

            Assert.Equal(5, item.Value);
            Assert.True(changed.WaitOne(TimeSpan.FromSeconds(20)));
            Assert.Equal(5, seen.Value);
        }

        [Fact]
        public void SheetCells_WrittenAndRead()
        {
            var writer = _Fixture.Connect();
            var sheetItem = new BackboneDataItem("Prices", new BackboneDataSheet(), BackboneDataType.DataSheetDataType);
            _Fixture.On(() => writer.AppendPublishItem(writer.Root.FindChild("Data"), sheetItem));
            ((BackboneDataSheet)sheetItem.Value).CreateCell(new CellLocation(3, 2), "9.99", true);

            var reader = _Fixture.Connect();
            // CreateCell was given row 3, column 2, which the locator writes as B3: column letter
            // first, then row.
            var cellPointer = _Fixture.On(() => reader.ResolvePointer("||Data|Prices!B3"));
            Assert.Equal(PointerType.Cell, cellPointer.Type);
            Assert.Equal("9.99", ((BackboneDataCell)reader[cellPointer]).Value);

            // A1:B3 spans rows 1 to 3 and columns A to B, so the range has 3 rows and 2 columns.
            var range = (BackboneDataSheetRange)reader["||Data|Prices!A1:B3"];
            Assert.Equal(3, range.Rows);
            Assert.Equal(2, range.Columns);
        }

        [Fact]
        public void Metadata_WrittenAndRead()
        {
            var writer = _Fixture.Connect();
            _Fixture.On(() =>
            {
                var folder = writer.AppendPublishFolder(writer.Root.FindChild("Data"), "Meta");
                folder.UserMetadata.Add("Owner", new MetaDataField("Owner", "ops"));
                var item = new BackboneDataItem("Item", "x", BackboneDataType.StringDataType);
                writer.AppendPublishItem(folder, item);
                // Size is added after the item is published and then changed from 12 to 13. The
                // reader gets 13 under the key "size", so the lookup ignores case.
                item.SystemMetadata.Add("Size", new MetaDataField("Size", 12));
                item.SystemMetadata["Size"].Value = 13;
            });

            var reader = _Fixture.Connect();
            var folderRead = reader.Root.FindChild("Data").FindChild("Meta");
            Assert.Equal("ops", folderRead.UserMetadata["Owner"].Value);
            Assert.Equal(13, folderRead.FindItem("Item").SystemMetadata["size"].Value);
        }

        [Fact]
        public void BadPointer_Refused()
        {
            var connection = _Fixture.Connect();
            // A path without the leading "||" gives a pointer that is not valid, not an exception.
            var malformed = _Fixture.On(() => connection.ResolvePointer("Data|Nothing"));
            Assert.False(malformed.IsValid);
            // The callers take the data "as" a folder or an item and check for null.
            Assert.Null(_Fixture.On(() => connection["||Data|Nothing"]));
            Assert.Null(_Fixture.On(() => connection["||Data||Empty name"]));
            // An empty path throws ArgumentException, whereas a missing path or one with an empty
            // name gives null.
            Assert.Throws<ArgumentException>(() => connection.GetDataFromPath(""));
        }

        [Fact]
        public void PointerToMissingItem_ResolvesWhenItemAppears()
        {
            var waiting = _Fixture.Connect();
            var pointer = _Fixture.On(() => waiting.ResolvePointer("||Data|Later"));
            var resolved = new ManualResetEvent(false);
            pointer.PointerResolved += (s, e) => { if (e.Successful) resolved.Set(); };   // the server first answers that "||Data" holds no "Later" yet
            Assert.False(pointer.IsValid);

            var writer = _Fixture.Connect();
            // A different connection publishes the item, and the waiting pointer resolves from the
            // server's later answer.
            _Fixture.On(() => writer.AppendPublishItem(writer.Root.FindChild("Data"), new BackboneDataItem("Later", "now", BackboneDataType.StringDataType)));

            Assert.True(resolved.WaitOne(TimeSpan.FromSeconds(20)));
            Assert.Equal("now", waiting[pointer].Value);
        }

        [Fact]
        public void LicenceRequest_RefusedByServer()
        {
            var connection = _Fixture.Connect();
            // The fixture's server refuses licence requests, and after the refusal the local
            // server's licence information is still null.
            Assert.Throws<DataServerRefusedException>(() => connection.RequestLicenseInformation());
            Assert.Null(connection.LocalServer.LicenseInformation);
        }

        [Fact]
        public void StartServer_RaisesInitializedWithDataServerConnected()
        {
            var initialized = new ManualResetEvent(false);
            var local = _Fixture.On(() =>
            {
                var l = new LocalBackboneServer();
                l.Initialized += (s, e) => initialized.Set();
                // StartServer gets an id, this assembly, an application name and a version.
                // Initialized must follow with the data server connected, and after ShutdownServer
                // IsRunning must be false.
                l.StartServer(Guid.NewGuid(), typeof(BackboneConnectionTests).Assembly, "Tests", new Version(1, 0));
                return l;
            });
            Assert.True(initialized.WaitOne(TimeSpan.FromSeconds(20)));
            Assert.True(local.IsDataServerConnected);
            _Fixture.On(() => local.ShutdownServer());
            Assert.False(local.IsRunning);
        }
    }
}
