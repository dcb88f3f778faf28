/*
 * Tests that the container service packs pending content logs into one compressed container,
 * renames each packed log with a "$" prefix and records it in the status repository. It then holds
 * any later log until the container is gone. Each test instance works in its own temporary root,
 * which Dispose deletes. The static helpers NewLog and WaitFor are shared with the broker tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Daltemex.Moxie.ClientLoggingAgent.Status.Client.SqlCE;
using Daltemex.Moxie.Compression.GZip;
using Daltemex.Moxie.ContentLogging.CommClient;
using Daltemex.Moxie.ContentLogging.IO;
using Daltemex.Moxie.ContentLogging.Packaging;
using Daltemex.Moxie.ContentLogging.Status;
using Xunit;

public class ContentLogContainerServiceTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own root and runs cannot
    /// share files.
    /// </summary>
    private readonly string _Root = Path.Combine(Path.GetTempPath(), "cla-containers-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        // Only IOException is swallowed, so a leftover lock cannot fail a passed test.
        // DirectoryNotFoundException derives from it, so a root that was never created is also
        // fine.
        try { Directory.Delete(_Root, true); } catch (IOException) { }
    }

    /// <summary>
    /// Creates the folder if needed and writes a minimal "&lt;ContentLog /&gt;" file named by a new
    /// Guid. The Guid is returned so the test can later find the file, or its "$"-prefixed form.
    /// </summary>
    internal static Guid NewLog(string folder)
    {
        var id = Guid.NewGuid();
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, id + ".contentlog"), "<ContentLog />");
        return id;
    }

    internal static void WaitFor(Func<bool> condition, string folder = null)
    {
        // Polls every 100 ms with a 40-second deadline.
        var end = DateTime.UtcNow + TimeSpan.FromSeconds(40);
        while (!condition())
        {
            // Fails only once the deadline has passed. When a folder is given, the message lists
            // every file under it to show how far the pipeline got.
            Assert.True(DateTime.UtcNow < end, "The condition was not met in time." + (folder == null ? string.Empty : " Files: " + string.Join(", ", Directory.GetFiles(folder, "*", SearchOption.AllDirectories))));
            Thread.Sleep(100);
        }
    }

    [Fact]
    public void NewLogsArePackedIntoOneContainerAtATimeAndMarkedSentWhenItIsDelivered()
    {
        // The logs sit in a "sub" folder below the root given to the repository service, so they
        // are only found if it scans nested folders.
        var logs = Path.Combine(_Root, "logs", "sub");
        var ids = Enumerable.Range(0, 3).Select(i => NewLog(logs)).ToArray();
        var statusManager = new ContentLogFileStatusManager(true);
        var repository = new SqlCEContentLogStatusRepository(Path.Combine(_Root, "db", "Repository.db"));
        var service = new ContentLogContainerService(new ContentLogFileSystemRepositoryService(Path.Combine(_Root, "logs"), statusManager), new GZipFileCompressorService(),
            Path.Combine(_Root, "containers"), null, 1, 1, 500, repository, statusManager, null, null, CancellationToken.None, "CLIENT01");
        service.Start();
        try
        {
            // NextContainer gives string.Empty until a container exists.
            WaitFor(() => service.NextContainer() != string.Empty);
            var container = service.NextContainer();

            // Named for this computer, holding the logs; the logs are now in process ("$").
            string forest, domain, computer, original;
            string[] errors, names;
            // The container name encodes forest, domain, computer and an original name. The
            // computer must be the client name passed to the constructor.
            Assert.True(new ActiveDirectoryFileNameConverter().TryDeconvert(Path.GetFileName(container), out forest, out domain, out computer, out original, out errors));
            Assert.Equal("CLIENT01", computer);
            Assert.True(new GZipFileCompressorService().TryQueryContents(container, out names, out errors));
            Assert.Equal(ids.Select(id => id + ".contentlog").OrderBy(n => n), names.OrderBy(n => n));
            Assert.All(ids, id => Assert.True(File.Exists(Path.Combine(logs, "$" + id + ".contentlog"))));
            Assert.Equal(3, service.LogFileProcessed);
            // The stem of the original name is the container's Guid, which keys the repository
            // lookup below.
            var containerId = Guid.Parse(Path.GetFileNameWithoutExtension(original));
            ContentLogRecord[] records;
            Assert.True(repository.TryGetContentLogRecordsForContainer(containerId, out records, out errors));
            Assert.Equal(ids.OrderBy(i => i), records.Select(r => r.Guid).OrderBy(i => i));

            // A buffer of one: a new log waits while the container does.
            var late = NewLog(logs);
            // Gives the service 2.5 s in which it could pack the late log. The asserts below check
            // that it did not.
            Thread.Sleep(2500);
            Assert.Equal(container, service.NextContainer());
            Assert.True(File.Exists(Path.Combine(logs, late + ".contentlog")));

            // Delivered (the agent deletes it): its logs are sent, and the waiting log gets its container.
            File.Delete(container);
            Assert.Equal(3, service.ContainerSentFilesSuccessfully(container));
            ContentLogRecord record;
            Assert.True(repository.TryGetContentLogRecord(ids[0], out record, out errors));
            Assert.Equal(ContentLogStatus.Sent, record.Status);
            // Once the held container is gone, the late log is packed into a new one.
            WaitFor(() => File.Exists(Path.Combine(logs, "$" + late + ".contentlog")));
            Assert.NotEqual(string.Empty, service.NextContainer());
        }
        finally
        {
            // Stop sits in finally so the service's worker does not outlive a failing test.
            service.Stop();
        }
    }
}
