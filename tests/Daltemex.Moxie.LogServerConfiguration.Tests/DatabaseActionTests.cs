/*
 * Covers the database page's workers in three ways. DbActionWorker.UpdateNextAction maps each
 * status check result to the next action recorded on a trail. DbDiscoveryWorker runs against a
 * loopback port with nothing listening, and its failure and completion events are collected from
 * whatever threads raise them. LogServerDbSchemaHandler must throw when it cannot connect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.Configuration.Database;
using Daltemex.Moxie.ContentLogging.Configuration.Enums;
using Daltemex.Moxie.ContentLogging.Configuration.Model;
using Xunit;

/// <summary>The databases page's workers: what each status asks for, and discovery that cannot reach the server.</summary>
public class DatabaseActionTests : IDisposable
{
    public DatabaseActionTests()
    {
        // Setting the shared options to null before and after each test keeps the server name and
        // port set by one test from reaching another.
        ConfigOptions.ConfigurationOptions = null;
    }

    public void Dispose()
    {
        ConfigOptions.ConfigurationOptions = null;
    }

    [Theory]
    [InlineData(DatabaseStatusCheckResult.DatabaseNotFound, DatabaseAction.CreateDbAndSchema)]
    [InlineData(DatabaseStatusCheckResult.DatabaseFoundAndNeedsSchema, DatabaseAction.CreateSchema)]
    [InlineData(DatabaseStatusCheckResult.DatabaseFoundAndNeedsSchemaUpgrade, DatabaseAction.UpgradeSchema)]
    [InlineData(DatabaseStatusCheckResult.DatabaseFoundAndCurrent, DatabaseAction.None)]
    [InlineData(DatabaseStatusCheckResult.DatabaseFoundAndNotCompatible, DatabaseAction.NoFurtherActionIsAllowed)]
    [InlineData(DatabaseStatusCheckResult.Discovering, DatabaseAction.NotCompleted)]
    public void EachStatusLeadsToItsAction(DatabaseStatusCheckResult status, DatabaseAction action)
    {
        var trail = new DatabaseConfigurationActionTrail(LogServerDatabaseType.Stage1Database, "MoxieStage1");
        // UpdateNextAction writes both the status it is given and the action it chooses onto the
        // trail.
        DbActionWorker.UpdateNextAction(status, trail);
        Assert.Equal(status, trail.DatabaseStatusCheckResult);
        Assert.Equal(action, trail.NextAction);
    }

    [Fact]
    public void DiscoveryThatCannotReachTheServerStopsAtTheFirstDatabaseAndAllowsNoAction()
    {
        // A port that was free and has been released makes every connection attempt fail.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        ConfigOptions.ConfigurationOptions.DatabaseServerName = "127.0.0.1";
        ConfigOptions.ConfigurationOptions.DatabasePortNumber = closedPort;

        var failed = new List<DbActionWorkerEventArgs>();
        var done = new ManualResetEventSlim();
        using (var worker = new DbDiscoveryWorker())
        {
            // Events may arrive on worker threads, so the list is only touched under a lock, which
            // Count takes too.
            worker.DatabaseDiscoveryFailed += (sender, e) => { lock (failed) { failed.Add(e); } };
            // Only the completion with no trail marks the end of the whole discovery; completions
            // that carry a trail are not treated as the end.
            worker.DatabaseDiscoveryCompleted += (sender, e) => { if (e.ActionRecordTrail == null) { done.Set(); } };
            worker.StartDiscovery();
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
            // The failed check's own report comes from its task's continuation, which may follow the end of discovery.
            var end = DateTime.UtcNow.AddSeconds(10);
            // Polls for up to 10 more seconds until the second failure report arrives.
            while (Count(failed) < 2 && DateTime.UtcNow < end)
            {
                Thread.Sleep(50);
            }
        }

        // There are exactly two reports. One carries the trail of the StatusDatabase, the first
        // database checked, marked as failed with no further action. The other has no trail and
        // carries the exception.
        Assert.Equal(2, failed.Count);
        var database = failed.Single(e => e.ActionRecordTrail != null).ActionRecordTrail;
        Assert.Equal(LogServerDatabaseType.StatusDatabase, database.DatabaseType);
        Assert.Equal(DatabaseStatusCheckResult.UnexpectedErrorStatusCheckFailed, database.DatabaseStatusCheckResult);
        Assert.Equal(DatabaseAction.NoFurtherActionIsAllowed, database.NextAction);
        Assert.NotNull(failed.Single(e => e.ActionRecordTrail == null).ExceptionEncountered);
    }

    [Fact]
    public void ApplyingOrUpgradingASchemaOnAServerThatCannotBeReachedThrows()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var config = new LogServerDatabaseConfiguration { DataSource = "127.0.0.1", TcpPort = closedPort, DatabaseName = "MoxieStatus", UserName = "sa", EncryptedPassword = "secret" };
        var handler = new LogServerDbSchemaHandler(LogServerDatabaseType.StatusDatabase);

        // ThrowsAny accepts any exception type, so the test does not depend on which exception the
        // failed connection raises.
        Assert.ThrowsAny<Exception>(() => handler.ApplyCurrentSchema(config));
        Assert.ThrowsAny<Exception>(() => handler.UpgradeToCurrentSchema(config));
    }

    private static int Count(List<DbActionWorkerEventArgs> failed)
    {
        lock (failed)
        {
            return failed.Count;
        }
    }
}
