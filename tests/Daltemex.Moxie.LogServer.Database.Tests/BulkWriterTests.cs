using System;
using System.Data;
using System.Linq;
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.Factory;
using Daltemex.Moxie.LogServer.Database;
using Daltemex.Moxie.LogServer.Database.SqlClient;
using Daltemex.Moxie.LogServer.Flattening;
using Daltemex.Moxie.LogServer.Flattening.Data;
using Xunit;

// SQL Server does not run here: the writer is followed up to the connection it would open
// (a closed port on this machine) and the rows it would bulk-copy are built the same way.
public class BulkWriterTests
{
    private static LogServerDatabaseConfiguration Stage1() => new LogServerDatabaseConfiguration
    {
        DatabaseName = "MoxieStage1", DataSource = "127.0.0.1", UserName = "moxie", EncryptedPassword = "secret", TcpPort = 1,
    };

    private static ContentLog NewLog(string logType)
    {
        var log = (ContentLog)new ContentLogFactory().GetNewContentLog();
        log.Source = new ContentLogSource { Forest = "corp", Domain = "sales", ComputerName = "PC1", UserName = "bob", ApplicationName = "Player", ApplicationInstanceName = "1" };
        log.LogType = logType;
        log.IncidentDateTime = new DateTime(2015, 3, 7, 14, 5, 0, DateTimeKind.Utc);
        log.Duration = TimeSpan.FromMilliseconds(1500);
        log.Metadata.Add("Item", "clip.mp4", LogKeyValuePairDataType.Text);
        log.ApplicationMetadata.Add("Version", "7.8", LogKeyValuePairDataType.Text);
        log.DynamicValues.Add("Count", 3, LogKeyValuePairDataType.Integer);
        return log;
    }

    [Fact]
    public void RowsForTheFlatLogTableCarryEachLogAndItsHashes()
    {
        var logs = new IContentLog[] { NewLog("PlayEvent"), NewLog("Error") };
        Assert.True(new SerialFlatContentLogFactory().TryGetFlatContentLogs(logs, out var flat, out var errors));
        Assert.True(new FlatContentLogDataTableFactory().TryGetDataTable(flat, out DataTable table, out errors));

        Assert.Equal(2, table.Rows.Count);
        Assert.Equal(logs.Select(l => (object)l.Id.Value), table.Rows.Cast<DataRow>().Select(r => r["Guid"]));
        Assert.Equal("Error", table.Rows[1]["LogTypeName"]);
        Assert.Equal(TimeSpan.FromMilliseconds(1500).Ticks, table.Rows[0]["DurationTicks"]);
        Assert.Equal((byte[])table.Rows[0]["SourceHash"], (byte[])table.Rows[1]["SourceHash"]);
        Assert.NotEqual((byte[])table.Rows[0]["DynamicValueHash"], (byte[])table.Rows[1]["DynamicValueHash"]);
    }

    [Fact]
    public void UnreachableDatabaseFailsEveryLogAsConnectionFailed()
    {
        var writer = new BulkSqlClientFlatContentLoggingService(Stage1());
        var failedEvents = 0;
        writer.LogWriteFailed += (s, e) => failedEvents++;
        var logs = new IContentLog[] { NewLog("PlayEvent") };

        var result = writer.TryWriteLogs(logs, out var written, out var failed, out var errors);

        Assert.Equal(WriteLogResut.ConnectionFailed, result);
        Assert.Null(written);
        Assert.Same(logs[0], failed.Single());
        Assert.Equal(1, failedEvents);
    }

    [Fact]
    public void UnflattenableLogFailsWithoutConnecting()
    {
        var writer = new BulkSqlClientFlatContentLoggingService(Stage1());
        var connectionAttempts = 0;
        writer.EstablishConnectionFailed += (s, e) => connectionAttempts++;
        var log = NewLog("PlayEvent");
        log.LogType = null;

        Assert.Equal(WriteLogResut.Fail, writer.TryWriteLogs(new IContentLog[] { log }, out var written, out var failed, out var errors));
        Assert.Contains("LogType is null or empty.", errors);
        Assert.Equal(0, connectionAttempts);
    }

    [Fact]
    public void InvalidDatabaseConfigurationIsRefusedAtConstruction()
    {
        var config = Stage1();
        config.DatabaseName = " ";
        var ex = Assert.Throws<ArgumentException>(() => new BulkSqlClientFlatContentLoggingService(config));
        Assert.Contains("DatabaseName is blank.", ex.Message);
    }
}
