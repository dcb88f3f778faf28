/*
 * Checks that SerialFlatContentLogFactory turns a ContentLog into a flat log with stable hashes
 * and XML, and that it refuses an invalid log with that log's errors. It also checks that the
 * source hasher validates its input and that FlatContentLogDataTableFactory lays flat logs out in
 * the FlatLog columns. NewLog builds one valid log, and each test changes a single field to see
 * which outputs move.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.ContentLogging.Factory;
using Daltemex.Moxie.LogServer.Flattening;
using Daltemex.Moxie.LogServer.Flattening.Data;
using Daltemex.Moxie.LogServer.Flattening.Hashing;
using Xunit;

public class FlatteningTests
{
    /// <summary>
    /// Duration is left unset here, which is why DurationTicks comes out as DBNull in the data
    /// table test.
    /// </summary>
    internal static ContentLog NewLog()
    {
        var log = (ContentLog)new ContentLogFactory().GetNewContentLog();
        log.Source = new ContentLogSource { Forest = "corp", Domain = "sales", ComputerName = "PC1", UserName = "bob", ApplicationName = "Player", ApplicationInstanceName = "1" };
        log.LogType = "PlayEvent";
        log.IncidentDateTime = new DateTime(2015, 3, 7, 14, 5, 0, DateTimeKind.Utc);
        log.Metadata.Add("Item", "clip.mp4", LogKeyValuePairDataType.Text);
        log.ApplicationMetadata.Add("Version", "7.8", LogKeyValuePairDataType.Text);
        log.DynamicValues.Add("Count", 3, LogKeyValuePairDataType.Integer);
        return log;
    }

    private static IFlatContentLog Flatten(IContentLog log)
    {
        // The ?? keeps the failure message buildable when no errors array is returned.
        Assert.True(new SerialFlatContentLogFactory().TryGetFlatContentLogs(log, out IFlatContentLog flat, out var errors), string.Join(";", errors ?? new string[0]));
        return flat;
    }

    [Fact]
    public void SameLogFlattensTwiceToTheSameHashes()
    {
        var log = NewLog();
        var first = Flatten(log);
        var second = Flatten(log);

        // The source hash is 32 bytes, the same length the hasher test passes to TryComputeHash.
        Assert.Equal(32, first.SourceHash.Length);
        Assert.Equal(first.SourceHash, second.SourceHash);
        Assert.Equal(first.DynamicValueHash, second.DynamicValueHash);
        Assert.Equal(first.ApplicationMetaDataHash, second.ApplicationMetaDataHash);
        Assert.Equal(first.ItemMetaDataHash, second.ItemMetaDataHash);
        // The flat log keeps the original log's Id as its Guid, so rows can be traced back to
        // logs.
        Assert.Equal(log.Id.Value, first.Guid);

        var pair = XElement.Parse(first.DynamicValueXml).Elements("KeyValuePair").Single();
        Assert.Equal("DynamicValues", XElement.Parse(first.DynamicValueXml).Name.LocalName);
        Assert.Equal("3", (string)pair.Element("Value"));
        Assert.Equal("Integer", (string)pair.Element("DataType"));
        // Each key-value pair in the XML carries its own 64-character hash next to its value and
        // data type name.
        Assert.Equal(64, ((string)pair.Element("Hash")).Length);
        Assert.Equal("Text", (string)XElement.Parse(first.ItemMetaDataXml).Element("KeyValuePair").Element("DataType"));
    }

    [Fact]
    public void HashesFollowTheirOwnInputsOnly()
    {
        var a = Flatten(NewLog());
        var other = NewLog();
        other.Source.ComputerName = "  pc1 ";  // trimmed and upper-cased before hashing
        // Changing only the dynamic value must move DynamicValueHash and leave the source and item
        // hashes alone.
        other.DynamicValues[0].Value = 4;
        var b = Flatten(other);
        Assert.Equal(a.SourceHash, b.SourceHash);
        Assert.NotEqual(a.DynamicValueHash, b.DynamicValueHash);
        Assert.Equal(a.ItemMetaDataHash, b.ItemMetaDataHash);

        other.LogType = "OtherEvent";  // the log type is the dynamic values' extra hash input
        other.DynamicValues[0].Value = 3;
        // The value is set back to 3, so the log type is now the only difference from a.
        Assert.NotEqual(a.DynamicValueHash, Flatten(other).DynamicValueHash);
    }

    [Fact]
    public void InvalidLogIsNotFlattenedAndItsErrorsAreReturned()
    {
        var log = NewLog();
        log.IncidentDateTime = null;
        Assert.False(new SerialFlatContentLogFactory().TryGetFlatContentLogs(log, out IFlatContentLog flat, out var errors));
        Assert.Null(flat);
        Assert.Contains("IncidentDateTime is null.", errors);
    }

    [Fact]
    public void HasherRejectsExtraInfoItDoesNotUseAndReportsInvalidSource()
    {
        using (var provider = new FlatContentLogFactoryServiceProvider())
        {
            var source = NewLog().Source;
            // An extra input that the source hasher does not use throws instead of being ignored.
            Assert.Throws<ArgumentException>(() => provider.SourceHasher.TryComputeHash(source, "extra", 32, out var r, out var e));
            source.UserName = "";
            Assert.False(provider.SourceHasher.TryComputeHash(source, 32, out var result, out var errors));
            // An empty UserName gives two errors in this order: the general invalid-object message
            // first, then the field's own message.
            Assert.Equal(new[] { "Object of type 'IContentLogSource' is invalid.", "Source UserName is null or empty." }, errors);
        }
    }

    [Fact]
    public void DataTableHoldsOneRowPerFlatLogInTheFlatLogColumns()
    {
        var flat = Flatten(NewLog());
        Assert.True(new FlatContentLogDataTableFactory().TryGetDataTable(new[] { flat }, out var table, out var errors));
        // The exact column names and order are asserted, including the FlatLog columns the stage 1
        // script test looks for.
        Assert.Equal(new[] { "Guid", "LogTypeName", "IncidentDateTimeUTC", "StartTimeUTC", "EndTimeUTC", "DurationTicks", "Forest", "Domain", "ComputerName",
            "ApplicationName", "ApplicationInstanceName", "LoggedUserName", "SourceHash", "DynamicValueXML", "DynamicValueHash", "ApplicationMetaDataXML",
            "ApplicationMetaDataHash", "ItemMetaDataXML", "ItemMetaDataHash" }, table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
        var row = table.Rows.Cast<System.Data.DataRow>().Single();
        Assert.Equal(flat.Guid, row["Guid"]);
        // An unset Duration becomes DBNull rather than zero ticks.
        Assert.Equal(DBNull.Value, row["DurationTicks"]);
        Assert.Equal(flat.SourceHash, (byte[])row["SourceHash"]);
    }
}
