/*
 * Exercises the script-side data extensions against a real data server. Each test gets its own
 * fixture because xunit creates one class instance per test, and Dispose stops that server
 * afterwards. A test publishes a sheet or item under the Data folder and acts on it through one
 * connection. It then opens a second connection to read the results, which shows the change
 * reached the server and was not only held locally.
 */
using System;
using Daltemex.BackboneShared;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Script.Common.Synchronous;
using Daltemex.Script.Extensions;
using Xunit;

namespace Daltemex.Script.Tests
{
    public class ScriptDataTests : IDisposable
    {
        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        /// <summary>
        /// Publishes the sheet through the fixture's On call and returns the sheet object the item
        /// holds, so cells created on it later are published with it.
        /// </summary>
        private BackboneDataSheet PublishSheet(BackboneConnection connection)
        {
            var item = new BackboneDataItem("Sheet", new BackboneDataSheet(), BackboneDataType.DataSheetDataType);
            _Fixture.On(() => connection.AppendPublishItem(connection.Root.FindChild("Data"), item));
            return (BackboneDataSheet)item.Value;
        }

        [Fact]
        public void CopyRangeToNeighbor_CreatesAndFillsCells_SeenByOtherClients()
        {
            var connection = _Fixture.Connect();
            var sheet = PublishSheet(connection);
            sheet.CreateCell(new CellLocation(1, 1), "a", true);
            sheet.CreateCell(new CellLocation(2, 1), "b", true);

            // The cells at rows 1 and 2 of the first column are copied two columns to the right.
            // The reader then finds C1 and C2 holding "a" and "b", even though neither cell
            // existed before the copy.
            sheet[1, 1].CopyRangeToNeighbor(0, 1, 2, 0);

            var reader = _Fixture.Connect();
            Assert.Equal("a", reader["||Data|Sheet!C1"].Value);
            Assert.Equal("b", reader["||Data|Sheet!C2"].Value);
        }

        [Fact]
        public void GetNeighbor_OutsideSheet_Refused()
        {
            var sheet = PublishSheet(_Fixture.Connect());
            var cell = sheet.CreateCell(new CellLocation(1, 1), "a", true);
            // A negative offset throws ArgumentOutOfRangeException. An offset of 999 throws
            // exactly ArgumentException, because Assert.Throws accepts no derived type.
            Assert.Throws<ArgumentOutOfRangeException>(() => cell.GetNeighbor(-1, 0));
            Assert.Throws<ArgumentException>(() => cell.GetNeighbor(0, 999));
        }

        [Fact]
        public void MetaDataAddUpdate_KeepsFieldAndWritesIt()
        {
            var connection = _Fixture.Connect();
            var item = new BackboneDataItem("Tagged", "x", BackboneDataType.StringDataType);
            _Fixture.On(() => connection.AppendPublishItem(connection.Root.FindChild("Data"), item));
            // The first AddUpdate adds the field; the second call on the same key must update it.
            item.UserMetadata.AddUpdate("Tag", "one");
            var field = item.UserMetadata["Tag"];
            item.UserMetadata.AddUpdate("Tag", "two");

            // The field object is the same after the second call, so AddUpdate changes an existing
            // field in place instead of replacing it.
            Assert.Same(field, item.UserMetadata["Tag"]);
            var reader = _Fixture.Connect();
            Assert.Equal("two", reader["||Data|Tagged"].UserMetadata.ValueOrDefault("Tag", null));
            // ValueOrDefault returns the supplied default when the key is absent.
            Assert.Equal("none", reader["||Data|Tagged"].UserMetadata.ValueOrDefault("Missing", "none"));
        }

    }
}
