/*
 * Exercises the gzip and zip compressor services on real files in a fresh temporary folder made
 * current for each test. The constructor writes a text file, a 5000-byte binary file and an "out"
 * target folder. The tests then compress, list and decompress, and check error reporting for
 * missing sources, bad targets, passwords and entries renamed outside the target. Dispose restores
 * the previous current directory before deleting the folder.
 */
using System;
using System.IO;
using System.Linq;
using Daltemex.Moxie.Compression;
using Daltemex.Moxie.Compression.GZip;
using Daltemex.Moxie.Compression.Zip;
using Xunit;

/// <summary>
/// The tests work in a temporary current directory with bare file names. One class, so its tests
/// never change the current directory at the same time.
/// </summary>
public class FileCompressorServiceTests : IDisposable
{
    /// <summary>
    /// Saved before the constructor changes the current directory, so Dispose can put it back.
    /// </summary>
    private readonly string _OldDirectory = Environment.CurrentDirectory;
    private readonly string _Folder = Path.Combine(Path.GetTempPath(), "compression-tests-" + Guid.NewGuid().ToString("N"));

    public FileCompressorServiceTests()
    {
        Directory.CreateDirectory(_Folder);
        Environment.CurrentDirectory = _Folder;
        File.WriteAllText("a.txt", "first file");
        // The byte cast wraps, so the 5000 bytes cycle through 0 to 255 and include every byte
        // value.
        File.WriteAllBytes("b.bin", Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray());
        Directory.CreateDirectory("out");
    }

    public void Dispose()
    {
        // The current directory is moved off the temporary folder before that folder is deleted,
        // so the folder is no longer in use.
        Environment.CurrentDirectory = _OldDirectory;
        Directory.Delete(_Folder, true);
    }

    [Fact]
    public void GZipPacksListsAndUnpacks()
    {
        IFileCompressorService service = new GZipFileCompressorService();
        string[] errors;
        // The archive is named from FileExtension; the following lines open it as "pack.ovxgz", so
        // the gzip service's extension must be "ovxgz".
        Assert.True(service.TryCompress(new[] { "a.txt", "b.bin" }, "pack." + service.FileExtension, out errors));
        // gzip magic number
        Assert.Equal(new byte[] { 0x1f, 0x8b }, File.ReadAllBytes("pack.ovxgz").Take(2).ToArray());

        string[] names;
        Assert.True(service.TryQueryContents("pack.ovxgz", out names, out errors));
        // The gzip listing must keep the order in which the files were given.
        Assert.Equal(new[] { "a.txt", "b.bin" }, names);

        FileDecompressionError error;
        Assert.True(service.TryDecompress("pack.ovxgz", "out", out names, out errors, out error));
        Assert.Equal(FileDecompressionError.None, error);
        // The returned names are the target folder joined with each entry name.
        Assert.Equal(new[] { Path.Combine("out", "a.txt"), Path.Combine("out", "b.bin") }, names);
        Assert.Equal("first file", File.ReadAllText(Path.Combine("out", "a.txt")));
        Assert.Equal(File.ReadAllBytes("b.bin"), File.ReadAllBytes(Path.Combine("out", "b.bin")));
    }

    [Fact]
    public void GZipReadsAnArchiveAnotherReaderHoldsOpen()
    {
        var service = new GZipFileCompressorService();
        string[] names, errors;
        Assert.True(service.TryCompress(new[] { "a.txt" }, "pack.ovxgz", out errors));

        // This reader holds the archive with FileShare.Read, so the service can open it only if it
        // asks for read access alone and allows others to read.
        using (new FileStream("pack.ovxgz", FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            Assert.True(service.TryQueryContents("pack.ovxgz", out names, out errors));
        }
        // The names are set inside the using block and checked after the reader is closed.
        Assert.Equal(new[] { "a.txt" }, names);
    }

    [Fact]
    public void GZipRefusesEntryOutsideTargetFolder()
    {
        var service = new GZipFileCompressorService();
        string[] errors;
        // renameFile stores the entry under "../escaped.txt"; compression accepts that name.
        Assert.True(service.TryCompress(new[] { "a.txt" }, "evil.ovxgz", out errors, renameFile: name => "../escaped.txt"));

        string[] names; FileDecompressionError error;
        // Decompression must fail rather than write above "out". The current directory is the
        // parent of "out", where the escaped file would land, so the last check looks there.
        Assert.False(service.TryDecompress("evil.ovxgz", "out", out names, out errors, out error));
        Assert.Contains("outside the target folder", errors[0]);
        Assert.Equal(FileDecompressionError.Undefined, error);
        Assert.False(File.Exists("escaped.txt"));
    }

    [Fact]
    public void DecompressReportsWhyInputWasRefused()
    {
        var service = new GZipFileCompressorService();
        string[] names, errors; FileDecompressionError error;

        // The checks run in order: a missing source, then a missing target folder, then a
        // password.
        Assert.False(service.TryDecompress("missing.ovxgz", "out", out names, out errors, out error));
        Assert.Equal(FileDecompressionError.SourceFileNameDoesNotExist, error);

        Assert.False(service.TryDecompress("a.txt", "nofolder", out names, out errors, out error));
        Assert.Equal(FileDecompressionError.TargetFolderDoesNotExist, error);

        // The source and target are both valid here, so the password is refused before the file's
        // content is read as gzip.
        Assert.False(service.TryDecompress("a.txt", "out", out names, out errors, out error, password: "secret"));
        Assert.Equal(FileDecompressionError.PasswordSpecifiedButNotSupported, error);

        // Not a gzip container.
        Assert.False(service.TryDecompress("a.txt", "out", out names, out errors, out error));
        // A file that is not gzip only has to yield an errors array; no particular error code is
        // required.
        Assert.NotNull(errors);
    }

    [Fact]
    public void CompressRefusesMissingSourcesAndInvalidTarget()
    {
        var service = new GZipFileCompressorService();
        string[] errors;
        Assert.False(service.TryCompress(new[] { "a.txt", "missing.txt" }, "x.ovxgz", out errors));
        // Only the missing file is reported, with this exact text, and the existing a.txt produces
        // no error.
        Assert.Equal(new[] { "Source filename 'missing.txt' does not exist." }, errors);

        Assert.False(service.TryCompress(new[] { "a.txt" }, "x|y.ovxgz", out errors));
        // Neither refused call may leave x.ovxgz behind, including the earlier call with a missing
        // source.
        Assert.False(File.Exists("x.ovxgz"));
    }

    [Fact]
    public void ZipRoundTripWithPassword()
    {
        IFileCompressorService service = new ZipFileCompressorService();
        string[] errors;
        // The zip service accepts a password and encrypts the archive with it.
        Assert.True(service.TryCompress(new[] { "a.txt", "b.bin" }, "pack.zip", out errors, password: "secret"));

        string[] names;
        Assert.True(service.TryQueryContents("pack.zip", out names, out errors));
        // The zip listing must return the entries in reverse of the order given.
        Assert.Equal(new[] { "b.bin", "a.txt" }, names);

        FileDecompressionError error;
        // A wrong password must make decompression return false; the right one then extracts both
        // files intact into the same folder.
        Assert.False(service.TryDecompress("pack.zip", "out", out names, out errors, out error, password: "wrong"));
        Assert.True(service.TryDecompress("pack.zip", "out", out names, out errors, out error, password: "secret"));
        Assert.Equal("first file", File.ReadAllText(Path.Combine("out", "a.txt")));
        Assert.Equal(File.ReadAllBytes("b.bin"), File.ReadAllBytes(Path.Combine("out", "b.bin")));
    }

    [Fact]
    public void ZipRefusesEntryOutsideTargetFolder()
    {
        var service = new ZipFileCompressorService();
        string[] names, errors; FileDecompressionError error;
        Assert.True(service.TryCompress(new[] { "a.txt" }, "pack.zip", out errors));

        // For zip, the rename is applied while extracting. An escaping name is reported as
        // FileDecompressionError.Exception, unlike gzip's Undefined, and no file may appear above
        // "out".
        Assert.False(service.TryDecompress("pack.zip", "out", out names, out errors, out error, renameFile: name => "../escaped.txt"));
        Assert.Equal(FileDecompressionError.Exception, error);
        Assert.False(File.Exists("escaped.txt"));
    }
}
