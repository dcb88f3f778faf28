/*
 * Runs the status file writer against a mocked repository that reports one computer and two
 * content log statuses, then checks the file it writes and the deletions it asks for. The work
 * happens after StartService returns, so the test polls until the delete callback fires or 20
 * seconds pass, and only then stops the service and inspects the disk. The other per-computer
 * queries return empty arrays, so only the content log statuses reach the file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Daltemex.Moxie.Compression.GZip;
using Daltemex.Moxie.LogServer.Status.Database;
using Daltemex.Moxie.LogServer.Status.FileSystem;
using Moq;
using Xunit;

public class StatusFileWriterServiceTests : IDisposable
{
    /// <summary>
    /// Each instance gets its own uniquely named folder under the temp path, created at
    /// construction; xUnit makes a new instance per test, so runs never share files.
    /// </summary>
    private readonly string _Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "status-tests-" + Guid.NewGuid().ToString("N"))).FullName;

    public void Dispose()
    {
        // The recursive delete removes the written status file and the unpacked folder along with
        // the root.
        Directory.Delete(_Root, true);
    }

    /// <summary>
    /// Builds a Moq record that exposes only a log id and a status; any other member returns its
    /// default.
    /// </summary>
    private static IContentLogStatusRecord Record(Guid logId, ContentLogStatus status)
    {
        var record = new Mock<IContentLogStatusRecord>();
        record.Setup(r => r.LogId).Returns(logId);
        record.Setup(r => r.Status).Returns(status);
        return record.Object;
    }

    [Fact]
    public void StatusFileIsWrittenForEachComputerAndFinishedStatusesDeleted()
    {
        Guid stored = Guid.NewGuid(), unpackaged = Guid.NewGuid();
        // Stays null until the service calls DeleteContentLogStatuses; the wait loop below uses
        // that as its done signal.
        Guid[] deleted = null;
        var repository = new Mock<ILogServerStatusRepository>();
        repository.Setup(r => r.CanConnect()).Returns(true);
        repository.Setup(r => r.GetComputers()).Returns(new IClientLoggingAgentComputerRecord[] { new ClientLoggingAgentComputerRecord(1, "forest.example", "DOMAIN", "CLIENT01", DateTime.UtcNow) });
        // The last argument is matched with It.IsAny, so whatever int the service passes, the
        // empty array comes back.
        repository.Setup(r => r.GetRequestedContentLogStatusesForComputer("forest.example", "DOMAIN", "CLIENT01", It.IsAny<int>())).Returns(new IRequestedContentLogStatusRecord[0]);
        repository.Setup(r => r.GetContainerStatusesForComputer("forest.example", "DOMAIN", "CLIENT01", It.IsAny<int>())).Returns(new IContainerStatusRecord[0]);
        repository.Setup(r => r.GetContentLogStatusesForComputer("forest.example", "DOMAIN", "CLIENT01", It.IsAny<int>()))
            .Returns(new[] { Record(stored, ContentLogStatus.WrittenToPermanentStorage), Record(unpackaged, ContentLogStatus.Unpackaged) });
        repository.Setup(r => r.DeleteContentLogStatuses(It.IsAny<Guid[]>())).Callback<Guid[]>(ids => deleted = ids);
        var service = new StatusFileWriterService(_Root, repository.Object);

        service.StartService();
        var watch = Stopwatch.StartNew();
        while (deleted == null && watch.Elapsed < TimeSpan.FromSeconds(20)) Thread.Sleep(50);
        service.StopService();

        // root\forest\domain\computer\status.ovxgz holds status.csv: "<log id>,<status number>" lines.
        var folder = Directory.GetDirectories(_Root, "*", SearchOption.AllDirectories).Single(d => File.Exists(Path.Combine(d, "status.ovxgz")));
        // This folder is created after the search above has run, so Single sees only the status
        // folder; it also sits under the root that Dispose deletes.
        var unpacked = Directory.CreateDirectory(Path.Combine(_Root, "unpacked")).FullName;
        string[] files, errors;
        Daltemex.Moxie.Compression.FileDecompressionError error;
        Assert.True(new GZipFileCompressorService().TryDecompress(Path.Combine(folder, "status.ovxgz"), unpacked, out files, out errors, out error));
        // Rows keep the order the repository returned, e.g. the stored log comes first with 2.
        Assert.Equal(new[] { stored + ",2", unpackaged + ",1" }, File.ReadAllLines(Path.Combine(unpacked, "status.csv")));
        // Only final states leave the database; the others are reported again later.
        Assert.Equal(new[] { stored }, deleted);
    }
}
