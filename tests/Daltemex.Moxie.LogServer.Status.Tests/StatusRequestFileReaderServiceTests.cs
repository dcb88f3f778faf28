/*
 * Puts a compressed status request file in one computer's folder under the root, as a client
 * upload would leave it, and runs the status request reader against a mocked repository. The
 * reader is expected to unpack the file, ask the archive for the requested log's status, record
 * that answer for the computer and remove the file. The service runs with a one-second processing
 * frequency, and the test polls until both the answer and the removal are seen before stopping it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Daltemex.Moxie.Compression.GZip;
using Daltemex.Moxie.ContentLogging.IO;
using Daltemex.Moxie.ContentLogging.Status.Request;
using Daltemex.Moxie.LogServer.Status.Database;
using Daltemex.Moxie.LogServer.Status.FileSystem;
using Moq;
using Xunit;

public class StatusRequestFileReaderServiceTests : IDisposable
{
    private readonly string _Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "request-tests-" + Guid.NewGuid().ToString("N"))).FullName;

    public void Dispose()
    {
        Directory.Delete(_Root, true);
    }

    [Fact]
    public void ClientsStatusRequestFileIsReadAnsweredAndRemoved()
    {
        // The file the upload service saved: root\forest\domain\computer\statusrequest.ovxgz.
        string forest, domain, computer;
        string[] errors;
        // FileSystemSafeNameConverter turns the three names into the folder path where the request
        // file goes; the mocked computer record keeps the raw names.
        Assert.True(new FileSystemSafeNameConverter().TryGetSafeActiveDirectoryFolderNames("forest.example", out forest, "DOMAIN", out domain, "CLIENT01", out computer, out errors));
        var folder = Directory.CreateDirectory(Path.Combine(_Root, forest, domain, computer)).FullName;
        var sources = Directory.CreateDirectory(Path.Combine(_Root, "sources")).FullName;
        Guid logId = Guid.NewGuid(), containerId = Guid.NewGuid();
        // The CSV is written with the request serializer into a separate sources folder, then
        // compressed into the computer's folder as statusrequest.ovxgz.
        File.WriteAllText(Path.Combine(sources, "statusrequest.csv"), new StatusRequestSerializer().GetCsvString(new[] { new StatusRequestRecord(logId, containerId) }));
        var requestFile = Path.Combine(folder, "statusrequest.ovxgz");
        Assert.True(new GZipFileCompressorService().TryCompress(new[] { Path.Combine(sources, "statusrequest.csv") }, requestFile, out errors));

        bool answered = false;
        var repository = new Mock<ILogServerStatusRepository>();
        repository.Setup(r => r.CanConnect()).Returns(true);
        repository.Setup(r => r.GetComputers()).Returns(new IClientLoggingAgentComputerRecord[] { new ClientLoggingAgentComputerRecord(1, "forest.example", "DOMAIN", "CLIENT01", DateTime.UtcNow) });
        repository.Setup(r => r.GetContentLogStatusFromArchive(logId)).Returns(ContentLogStatus.WrittenToPermanentStorage);
        // The callback only fires for this exact log id, container id, archived status and the
        // three names; any other arguments leave answered false.
        repository.Setup(r => r.AddRequestedContentLogStatus(logId, containerId, ContentLogStatus.WrittenToPermanentStorage, "forest.example", "DOMAIN", "CLIENT01"))
            .Callback(() => answered = true);
        // A one-second frequency keeps a processing pass well inside the 20-second wait below.
        var service = new StatusRequestFileReaderService(_Root, repository.Object, new StatusRequestFileReaderConfiguration { StatusRequestProcessingFrequencySeconds = 1 });

        service.StartService();
        var watch = Stopwatch.StartNew();
        while ((!answered || File.Exists(requestFile)) && watch.Elapsed < TimeSpan.FromSeconds(20)) Thread.Sleep(50);
        service.StopService();

        Assert.True(answered);
        // An empty folder shows the reader left neither the request file nor an unpacked CSV
        // behind.
        Assert.Empty(Directory.GetFiles(folder));
    }
}
