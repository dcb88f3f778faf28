using System;
using System.Threading;

namespace Daltemex.Moxie.Compression
{
    /// <summary>
    /// Packs files into one container file, lists a container's contents and unpacks it. Failures
    /// come back as false with errors, never thrown.
    /// </summary>
    public interface IFileCompressorService
    {
        string FileExtension { get; }

        bool TryCompress(
            string[] sourceFileNames, string targetFileName, out string[] errors,
            string password = null, Func<string, string> renameFile = null, CancellationToken? ct = null);

        bool TryQueryContents(
            string sourceFileName, out string[] fileNames, out string[] errors,
            string password = null, Func<string, string> renameFile = null, CancellationToken? ct = null);

        bool TryDecompress(
            string sourceFileName, string targetFolder, out string[] fileNames, out string[] errors,
            out FileDecompressionError errorType, string password = null, Func<string, string> renameFile = null,
            CancellationToken? ct = null);
    }
}
