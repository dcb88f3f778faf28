/*
 * Drives the stage 1 bulk SQL writer against a loopback address and port where nothing answers, so
 * a write that gets past its own checks fails at the connection. The tests tell the failures apart
 * by where they happen: a bad configuration throws in the constructor, an unflattenable log fails
 * before any connection attempt, and an unreachable server fails every log in the batch. The last
 * test wraps the writer in a DatabaseConnectionMonitor and checks that its change event survives a
 * stop and restart.
 */
using System;
using System.Linq;
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.Factory;
using Daltemex.Moxie.LogServer.Database;
using Daltemex.Moxie.LogServer.Database.Monitoring;
using Daltemex.Moxie.LogServer.Database.SqlClient;
using Xunit;

// SQL Server does not run here: the writer is followed up to the connection it would open
// (a closed port on this machine).
public class BulkWriterTests
{
    /// <summary>
    /// Every field is filled so the constructor's checks pass. A test changes one field to trip a
    /// single check, as DatabaseName = " " does below.
    /// </summary>
    private static LogServerDatabaseConfiguration Stage1() => new LogServerDatabaseConfiguration
    {
        DatabaseName = "MoxieStage1", DataSource = "127.0.0.1", UserName = "moxie", EncryptedPassword = "secret", TcpPort = 1,
    };

    /// <summary>
    /// A log with every field flattening needs; tests clear one field to make it fail.
    /// </summary>
    private static ContentLog NewLog()
    {
        var log = (ContentLog)new ContentLogFactory().GetNewContentLog();
        log.Source = new ContentLogSource { Forest = "corp", Domain = "sales", ComputerName = "PC1", UserName = "bob", ApplicationName = "Player", ApplicationInstanceName = "1" };
        log.LogType = "PlayEvent";
        log.IncidentDateTime = new DateTime(2015, 3, 7, 14, 5, 0, DateTimeKind.Utc);
        log.Duration = TimeSpan.FromMilliseconds(1500);
        log.Metadata.Add("Item", "clip.mp4", LogKeyValuePairDataType.Text);
        log.ApplicationMetadata.Add("Version", "7.8", LogKeyValuePairDataType.Text);
        log.DynamicValues.Add("Count", 3, LogKeyValuePairDataType.Integer);
        return log;
    }

    [Fact]
    public void UnreachableDatabaseFailsEveryLogAsConnectionFailed()
    {
        var writer = new BulkSqlClientFlatContentLoggingService(Stage1());
        var failedEvents = 0;
        writer.LogWriteFailed += (s, e) => failedEvents++;
        var logs = new IContentLog[] { NewLog() };

        var result = writer.TryWriteLogs(logs, out var written, out var failed, out var errors);

        // With ConnectionFailed, written is null and the one log lands in failed. LogWriteFailed
        // is raised once, matching the one failed log.
        Assert.Equal(WriteLogResut.ConnectionFailed, result);
        Assert.Null(written);
        Assert.Same(logs[0], failed.Single());
        Assert.Equal(1, failedEvents);
    }

    /// <summary>
    /// A null LogType stops flattening, so the result is Fail with the flattening error, and
    /// EstablishConnectionFailed is never raised because no connection is tried.
    /// </summary>
    [Fact]
    public void UnflattenableLogFailsWithoutConnecting()
    {
        var writer = new BulkSqlClientFlatContentLoggingService(Stage1());
        var connectionAttempts = 0;
        writer.EstablishConnectionFailed += (s, e) => connectionAttempts++;
        var log = NewLog();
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

    [Fact]
    public void ConnectionMonitorStillReportsAfterARestart()
    {
        var writer = new BulkSqlClientFlatContentLoggingService(Stage1());
        var changed = new System.Threading.ManualResetEventSlim();
        using (var monitor = new DatabaseConnectionMonitor(writer, "available", "unavailable"))
        {
            monitor.LastWriteSucceededChanged += (s, e) => changed.Set();
            monitor.StartService();
            monitor.StopService();
            // Starting again after StopService must attach the monitor to the writer once more.
            // The failed write must then raise LastWriteSucceededChanged within ten seconds and
            // leave LastWriteSucceeded false.
            monitor.StartService();

            writer.TryWriteLogs(new IContentLog[] { NewLog() }, out var written, out var failed, out var errors);

            Assert.True(changed.Wait(TimeSpan.FromSeconds(10)));
            Assert.False(monitor.LastWriteSucceeded);
            monitor.StopService();
        }
    }
}
