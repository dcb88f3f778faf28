/*
 * Runs the container repository service and the unpacker over a temporary cache root and checks
 * what one unpack leaves behind. WriteContainer gzips ContentLog files into a container under the
 * Containers tree, named through ActiveDirectoryFileNameConverter. The status repository and the
 * storage watcher are mocks, and the repository service is handed to the unpacker and started
 * before it. One test expects the logs unpacked beside the container, their statuses recorded in
 * one call and the container deleted. The other makes recording throw and expects the container to
 * remain.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Daltemex.Common.IO.Watching;
using Daltemex.Moxie.Compression.GZip;
using Daltemex.Moxie.ContentLogging.IO;
using Daltemex.Moxie.LogServer.FileSystem;
using Daltemex.Moxie.LogServer.Status.Database;
using Moq;
using Xunit;

public class ZipContainerUnpackagerServiceTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own root, and Dispose
    /// removes it recursively.
    /// </summary>
    private readonly string _Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "unpack-tests-" + Guid.NewGuid().ToString("N"))).FullName;

    public void Dispose()
    {
        Directory.Delete(_Root, true);
    }

    /// <summary>A container as the upload service leaves it: Containers\yyyy\...\(encoded name)_(guid).ovxgz.</summary>
    private string WriteContainer(Guid containerId, params Guid[] logIds)
    {
        // The container sits six folder levels below Containers. The first test expects each
        // recorded log path to be this same folder, relative to the root.
        var folder = Directory.CreateDirectory(Path.Combine(_Root, "Containers", "2024", "05", "06", "07", "08", "09")).FullName;
        // Source files go to a separate folder that is deleted after compression, so any
        // ContentLog files found later were written by the unpacker.
        var sources = Directory.CreateDirectory(Path.Combine(_Root, "sources")).FullName;
        var files = logIds.Select(id => Path.Combine(sources, id + ".ContentLog")).ToArray();
        foreach (var file in files) File.WriteAllText(file, "<ContentLog />");
        string name;
        string[] errors;
        // The converter encodes forest, domain and client into the file name. The first test
        // expects these three values back as the arguments of AddContentLogStatuses.
        Assert.True(new ActiveDirectoryFileNameConverter().TryConvert(containerId + ".ovxgz", "forest.example", "DOMAIN", "CLIENT01", out name, out errors));
        var container = Path.Combine(folder, name);
        Assert.True(new GZipFileCompressorService().TryCompress(files, container, out errors));
        Directory.Delete(sources, true);
        return container;
    }

    /// <summary>
    /// Polls every 50 ms for up to 20 seconds and returns without failing on timeout; the caller's
    /// assertions then report what did not happen.
    /// </summary>
    private static void WaitFor(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(20)) Thread.Sleep(50);
    }

    [Fact]
    public void ContainerIsUnpackedIntoItsFolderAndItsLogsRecorded()
    {
        var containerId = Guid.NewGuid();
        var logIds = new[] { Guid.NewGuid(), Guid.NewGuid() };
        var container = WriteContainer(containerId, logIds);
        // Filled by the mock's callback with the statuses passed on the first call; WaitFor
        // watches for it.
        ContentLogStatusType[] recorded = null;
        var statusRepository = new Mock<ILogServerStatusRepository>();
        statusRepository.Setup(r => r.CanConnect()).Returns(true);
        statusRepository.Setup(r => r.AddContentLogStatuses(It.IsAny<ContentLogStatusType[]>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()))
            .Callback<ContentLogStatusType[], string, string, string>((s, f, d, c) => recorded = s);
        var containers = new ZipContainerRepositoryService(_Root);
        var spaceWatcher = new Mock<IStorageSpaceWatcherService>();
        // Space is reported available and the status database reachable, so the container alone
        // decides the outcome.
        spaceWatcher.Setup(w => w.IsSpaceAvailable).Returns(true);
        var unpacker = new ZipContainerUnpackagerService(_Root, containers, statusRepository.Object, spaceWatcher.Object);

        containers.StartService();
        unpacker.StartService();
        WaitFor(() => recorded != null);
        unpacker.StopService();

        Assert.False(File.Exists(container));
        var folder = Path.GetDirectoryName(container);
        // The folder must hold exactly the unpacked logs, each named by its log id, and no longer
        // the container.
        Assert.Equal(logIds.Select(id => id + ".ContentLog").OrderBy(n => n), Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
        statusRepository.Verify(r => r.AddContentLogStatuses(It.IsAny<ContentLogStatusType[]>(), "forest.example", "DOMAIN", "CLIENT01"), Times.Once());
        Assert.All(recorded, s => Assert.Equal(containerId, s.ContainerId));
        Assert.Equal(logIds.OrderBy(g => g), recorded.Select(s => s.LogId).OrderBy(g => g));
        // Stored relative to the cache root, with the status Unpackaged.
        Assert.All(recorded, s => Assert.Equal(Path.Combine("Containers", "2024", "05", "06", "07", "08", "09", s.LogId + ".ContentLog"), s.LogFilePath));
        // The status is stored as the integer value of ContentLogStatus.Unpackaged.
        Assert.All(recorded, s => Assert.Equal((int)ContentLogStatus.Unpackaged, s.Status));
    }

    [Fact]
    public void ContainerStaysWhenItsLogsCannotBeRecorded()
    {
        var container = WriteContainer(Guid.NewGuid(), Guid.NewGuid());
        var attempts = 0;
        var statusRepository = new Mock<ILogServerStatusRepository>();
        statusRepository.Setup(r => r.CanConnect()).Returns(true);
        statusRepository.Setup(r => r.AddContentLogStatuses(It.IsAny<ContentLogStatusType[]>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()))
            .Callback(() => Interlocked.Increment(ref attempts)).Throws(new InvalidOperationException("status database down"));
        var containers = new ZipContainerRepositoryService(_Root);
        var spaceWatcher = new Mock<IStorageSpaceWatcherService>();
        spaceWatcher.Setup(w => w.IsSpaceAvailable).Returns(true);
        var unpacker = new ZipContainerUnpackagerService(_Root, containers, statusRepository.Object, spaceWatcher.Object);

        containers.StartService();
        unpacker.StartService();
        // Waits only for the first attempt, then stops the service before checking the file.
        WaitFor(() => attempts > 0);
        unpacker.StopService();

        Assert.True(attempts > 0);
        Assert.True(File.Exists(container));
    }
}
