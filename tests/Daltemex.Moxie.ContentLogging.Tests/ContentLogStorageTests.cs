/*
 * Tests the content log pipeline with real files under a fresh temporary folder: a sample log is
 * validated, serialized to XML and written into a folder path built from its source fields and its
 * hour, then read back and compared, while an invalid log is refused with one message per problem.
 * The second class checks the validators and comparers on their own, then the directory watchdogs,
 * which raise their events on other threads, so those tests wait on ManualResetEventSlim with a
 * 15-second limit. NewLog supplies the one sample log every test starts from.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.ContentLogging.Collections;
using Daltemex.Moxie.ContentLogging.Factory;
using Daltemex.Moxie.ContentLogging.Logger;
using Daltemex.Moxie.ContentLogging.Serialization;
using Daltemex.Moxie.ContentLogging.Storage.FileSystem;
using Daltemex.Moxie.ContentLogging.Validation;
using Daltemex.Moxie.ContentLogging.Watchdog.FileSystem;
using Daltemex.Moxie.Serialization;
using Xunit;

public class ContentLogStorageTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own folder and no files are
    /// shared.
    /// </summary>
    private readonly string _Root = Path.Combine(Path.GetTempPath(), "cl-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        // The folder may never have been created when the logger refused to store anything.
        if (Directory.Exists(_Root)) Directory.Delete(_Root, true);
    }

    internal static ContentLog NewLog()
    {
        // The factory returns the interface type; the cast gives access to settable members such
        // as Source and Id.
        var log = (ContentLog)new ContentLogFactory().GetNewContentLog();
        log.Source = new ContentLogSource { Forest = "corp", Domain = "sales", ComputerName = "PC1", UserName = "bob", ApplicationName = "Player", ApplicationInstanceName = "1" };
        log.LogType = "PlayEvent";
        // A fixed UTC time makes the year, month, day and hour folders known in advance.
        log.IncidentDateTime = new DateTime(2015, 3, 7, 14, 5, 0, DateTimeKind.Utc);
        log.Duration = TimeSpan.FromSeconds(12);
        log.Metadata.Add("Item", "clip.mp4", LogKeyValuePairDataType.Text);
        log.ApplicationMetadata.Add("Version", "7.8", LogKeyValuePairDataType.Text);
        // An Integer pair, later read back as the int 3, checks that typed values survive
        // serialization.
        log.DynamicValues.Add("Count", 3, LogKeyValuePairDataType.Integer);
        return log;
    }

    /// <summary>
    /// Serializers for the log, a single key-value pair and a pair collection; the same set is used
    /// to read stored files back.
    /// </summary>
    private static ISerializerService Serializers() => new SerializerService(new ISerializer[]
    {
        new ContentLogSerializer(), new ContentLogKeyValuePairXmlSerializer(), new ContentLogKeyValuePairCollectionXmlSerializer(),
    });

    /// <summary>
    /// FullSource puts every source field into the path ahead of the time folders.
    /// </summary>
    private ContentLoggingService NewLogger() => new ContentLoggingService(new ContentLogFileSystemStorageService(
        new ContentLogDirectoryCreationService(new ContentLogDirectoryPathCalculationService(_Root, ContentLogDirectoryHierarchyLevel.FullSource)),
        Serializers()));

    [Fact]
    public void StoredLogIsReadBackFromItsSourceAndHourFolder()
    {
        var log = NewLog();
        // errors may be null on success, hence the empty-array fallback for the failure message.
        Assert.True(NewLogger().TryLog(log, out var errors), string.Join(";", errors ?? new string[0]));

        var file = Directory.GetFiles(_Root, "*.contentlog", SearchOption.AllDirectories).Single();
        Assert.Equal(log.Id.Value.ToString("D") + ".contentlog", Path.GetFileName(file));
        // Root, then Forest, Domain, ComputerName, UserName, ApplicationName and
        // ApplicationInstanceName, then year, month, day and hour, each padded to two digits where
        // shorter.
        Assert.Equal(Path.Combine(_Root, "corp", "sales", "PC1", "bob", "Player", "1", "2015", "03", "07", "14"), Path.GetDirectoryName(file));

        Assert.True(Serializers().TryDeserialize<ContentLog>(XDocument.Load(file), out var read, out errors), string.Join(";", errors ?? new string[0]));
        // Compare returns 0 only when the compared fields agree, so this checks the log survived
        // the round trip.
        Assert.Equal(0, new ContentLogComparer().Compare(log, read));
        Assert.Equal(3, read.DynamicValues[0].Value);
    }

    [Fact]
    public void InvalidLogIsNotStoredAndEveryProblemIsListed()
    {
        var log = NewLog();
        // A whitespace-only log type is expected to count as missing.
        log.LogType = " ";
        ((ContentLogSource)log.Source).UserName = null;

        Assert.False(NewLogger().TryLog(log, out var errors));
        Assert.Contains(errors, e => e.Contains("LogType"));
        Assert.Contains(errors, e => e.Contains("UserName"));
        // Passes both when the root was never created and when it exists but holds no files.
        Assert.False(Directory.Exists(_Root) && Directory.GetFiles(_Root, "*", SearchOption.AllDirectories).Any());
    }
}

public class ContentLogRulesTests
{
    [Fact]
    public void PairWithUnknownDataTypeIsInvalidAndCollectionNamesItsIndex()
    {
        var log = ContentLogStorageTests.NewLog();
        log.Metadata.Add("Bad", "x", LogKeyValuePairDataType.Unknown);

        // Metadata[1] is the pair just added; index 0 is the valid Item pair that NewLog puts
        // first.
        Assert.False(new ContentLogKeyValuePairValidator().IsValid(log.Metadata[1], out var errors));
        Assert.Contains("DataType property has a value of 'Unknown'.", errors);
        Assert.False(new ContentLogKeyValuePairCollectionValidator().IsValid(log.Metadata, out errors));
        // The collection validator names the failing pair by its index.
        Assert.Contains("IContentLogKeyValuePair object at index '1' is invalid.", errors);
    }

    [Fact]
    public void LogsDifferingOnlyInAMetadataValueDoNotCompareEqual()
    {
        var a = ContentLogStorageTests.NewLog();
        var b = ContentLogStorageTests.NewLog();
        // The Id is copied so that only the fields under test can differ.
        b.Id = a.Id;
        Assert.Equal(0, new ContentLogComparer().Compare(a, b));

        b.Metadata[0].Value = "other.mp4";
        Assert.NotEqual(0, new ContentLogComparer().Compare(a, b));
        b.Metadata.Add("Extra", "1", LogKeyValuePairDataType.Text);
        // a now differs from b in its first value and has one pair fewer; the collection comparer
        // is expected to order a first.
        Assert.True(new ContentLogKeyValuePairCollectionComparer().Compare(a.Metadata, b.Metadata) < 0);
    }

    [Fact]
    public void LogsWithoutIdsAreComparedByTheirOtherFields()
    {
        var a = ContentLogStorageTests.NewLog();
        var b = ContentLogStorageTests.NewLog();
        // With no Id on either log, only their other fields, here LogType, can tell them apart.
        a.Id = null;
        b.Id = null;
        b.LogType = "StopEvent";

        Assert.NotEqual(0, new ContentLogComparer().Compare(a, b));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WatchingGoesOnAfterAHandlerThrows(bool singleDirectory)
    {
        var folder = Path.Combine(Path.GetTempPath(), "watch-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            // The same test runs against both watchdog kinds.
            using (IDirectoryWatchdog watchdog = singleDirectory ? (IDirectoryWatchdog)new OldSingleDirectoryWatchdog(folder, ".contentlog") : new MultipleDirectoryWatchdog(folder, ".contentlog", SearchOption.AllDirectories))
            {
                var first = new ManualResetEventSlim();
                var second = new ManualResetEventSlim();
                watchdog.FilesAdded += (s, e) =>
                {
                    // The first event sets first and throws; any later event sets second, which
                    // shows the watchdog kept delivering after the throw.
                    if (first.IsSet) { second.Set(); return; }
                    first.Set();
                    throw new IOException("handler failed");
                };
                watchdog.StartWatching();
                File.WriteAllText(Path.Combine(folder, Guid.NewGuid().ToString("D") + ".contentlog"), "<ContentLog/>");
                // Waiting here ensures the second file is written only after the handler has
                // thrown.
                Assert.True(first.Wait(15000));
                File.WriteAllText(Path.Combine(folder, Guid.NewGuid().ToString("D") + ".contentlog"), "<ContentLog/>");

                Assert.True(second.Wait(15000));
                watchdog.StopWatching();
            }
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void ARenameToANameTheOldOneHoldsIsReportedAsNewFromOld()
    {
        var folder = Path.Combine(Path.GetTempPath(), "watch-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // The old name begins with the new name, the case this test is named for.
        var oldPath = Path.Combine(folder, "clip copy.contentlog");
        var newPath = Path.Combine(folder, "clip.contentlog");
        File.WriteAllText(oldPath, "<ContentLog/>");
        string[] renamed = null;
        try
        {
            using (var watchdog = new OldSingleDirectoryWatchdog(folder, ".contentlog"))
            {
                var added = new ManualResetEventSlim();
                var renamedSeen = new ManualResetEventSlim();
                watchdog.FilesAdded += (s, e) => added.Set();
                watchdog.FilesRenamed += (s, e) => { renamed = e.FileChanges; renamedSeen.Set(); };
                watchdog.StartWatching();
                // The existing file is reported as added once watching starts, which marks the
                // point after which the rename is surely watched.
                Assert.True(added.Wait(15000));
                File.Move(oldPath, newPath);

                Assert.True(renamedSeen.Wait(15000));
                watchdog.StopWatching();
            }
        }
        finally
        {
            Directory.Delete(folder, true);
        }
        // Each rename is reported as one string: the new path, two spaces, From, two spaces and
        // the old path.
        Assert.Equal(new[] { newPath + "  From  " + oldPath }, renamed);
    }

    [Fact]
    public void WatchingResumesAfterAStop()
    {
        var folder = Path.Combine(Path.GetTempPath(), "watch-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            using (var watchdog = new MultipleDirectoryWatchdog(folder, ".contentlog", SearchOption.AllDirectories))
            {
                var added = new ManualResetEventSlim();
                watchdog.FilesAdded += (s, e) => added.Set();
                watchdog.StartWatching();
                // Stops and starts again; a file written after the restart must still raise
                // FilesAdded.
                watchdog.StopWatching();
                watchdog.StartWatching();
                File.WriteAllText(Path.Combine(folder, Guid.NewGuid().ToString("D") + ".contentlog"), "<ContentLog/>");

                Assert.True(added.Wait(15000));
                watchdog.StopWatching();
            }
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
