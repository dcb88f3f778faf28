/*
 * Keeps the raw service's record layout but sends it through an Ionic.Zlib GZip stream on write
 * and read, overriding only the two storage hooks that the raw service calls.
 */
using System;
using System.IO;
using Ionic.Zlib;
using Daltemex.Moxie.Compression.Raw;

namespace Daltemex.Moxie.Compression.GZip 
{
    public class GZipFileCompressorService : RawFileCompressorService 
    {
        public override string FileExtension
        {
            get { return "ovxgz"; }
        }

        protected override void WriteBytesToFileSystem(string targetFileName, MemoryStream rawStream)
        {
            if (targetFileName == null) throw new ArgumentNullException("targetFileName");
            if (rawStream == null) throw new ArgumentNullException("rawStream");

            FileStream zippedStream = null;
            try
            {
                zippedStream = File.Create(targetFileName);
                // Once the GZipStream wraps the file stream, disposing the GZipStream closes the
                // file as well. Clearing zippedStream hands ownership over, so the finally
                // disposes the file only if the GZipStream constructor threw.
                using (var zipStream = new GZipStream(zippedStream, CompressionMode.Compress, CompressionLevel.Default))
                {
                    zippedStream = null;
                    // CopyTo starts at rawStream's current position, which is why the raw service
                    // rewinds the stream to 0 before calling.
                    rawStream.CopyTo(zipStream);
                }
            }
            finally
            {
                if (zippedStream != null) zippedStream.Dispose();
            }
        }

        protected override byte[] ReadRawBytesFromFileSystem(string sourceFileName)
        {
            if (sourceFileName == null) throw new ArgumentNullException("sourceFileName");

            FileStream zippedStream = null;
            try
            {
                // FileShare.Read lets other readers open the archive at the same time but blocks
                // writers.
                zippedStream = new FileStream(sourceFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                using (var rawStream = new MemoryStream())
                {
                    using (var zipStream = new GZipStream(zippedStream, CompressionMode.Decompress, CompressionLevel.Default))
                    {
                        zippedStream = null;
                        zipStream.CopyTo(rawStream);
                    }

                    // ToArray runs after the GZipStream is disposed, by which point all
                    // decompressed bytes are in rawStream.
                    return rawStream.ToArray();
                }
            }
            finally
            {
                if (zippedStream != null) zippedStream.Dispose();
            }
        }
    }
}
