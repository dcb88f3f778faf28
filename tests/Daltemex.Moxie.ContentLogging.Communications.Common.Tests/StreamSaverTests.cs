/*
 * Saves in-memory streams to disk through two saver types and checks the bytes each leaves under a
 * temporary root. Each test builds its saver over a MemoryStream, calls DoSaveOperation and reads
 * the written file back. For the status-request case, ActiveDirectoryFileNameConverter first turns
 * a plain name plus forest, domain and client into an encoded name. The status-request saver
 * splits that name into nested folders.
 */
using System;
using System.IO;
using Daltemex.Moxie.ContentLogging.Communications.Common;
using Daltemex.Moxie.ContentLogging.IO;
using Xunit;

public class StreamSaverTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test writes into its own GUID-named
    /// folder, which Dispose deletes with everything in it.
    /// </summary>
    private readonly string _Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "saver-tests-" + Guid.NewGuid().ToString("N"))).FullName;

    public void Dispose()
    {
        Directory.Delete(_Root, true);
    }

    [Fact]
    public void FileStreamSaverCopiesTheStreamOnce()
    {
        var content = new byte[150000];
        // The fixed seed gives the same 150000 bytes on every run, so a failing comparison
        // reproduces.
        new Random(1).NextBytes(content);
        var saver = new FileStreamSaver(_Root, "container.ovxgz", new MemoryStream(content));

        Assert.True(saver.DoSaveOperation());

        Assert.Equal(content, File.ReadAllBytes(Path.Combine(_Root, "container.ovxgz")));
        Assert.Equal(content.Length, saver.TotalBytesRead);
        // A second call throws, so a saver copies its stream only once.
        Assert.Throws<InvalidOperationException>(() => saver.DoSaveOperation());
    }

    [Fact]
    public void StatusRequestIsSavedUnderTheFoldersItsNameEncodes()
    {
        string name;
        string[] errors;
        Assert.True(new ActiveDirectoryFileNameConverter().TryConvert("statusrequest.ovxgz", "forest.example", "DOMAIN", "CLIENT01", out name, out errors));

        Assert.True(new StatusRequestStreamSaver(_Root, name, new MemoryStream(new byte[] { 1, 2 })).DoSaveOperation());

        Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(Path.Combine(_Root, "forest.example", "DOMAIN", "CLIENT01", "statusrequest.ovxgz")));
    }

    [Fact]
    public void StatusRequestWithAnUndecodableNameIsNotSaved()
    {
        // A name that did not come from the converter yields no folders, so the save returns false
        // and nothing is created under the root.
        Assert.False(new StatusRequestStreamSaver(_Root, "statusrequest.ovxgz", new MemoryStream(new byte[] { 1 })).DoSaveOperation());

        Assert.Empty(Directory.GetFileSystemEntries(_Root));
    }
}
