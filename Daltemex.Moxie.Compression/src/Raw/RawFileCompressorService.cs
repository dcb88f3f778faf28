/*
 * Serializes several files into one binary archive and reads it back, with no password support.
 * Compression reads every source file into memory and writes a record count, then one
 * name/length/bytes record per file, into a MemoryStream, which it passes to
 * WriteBytesToFileSystem. Listing and extraction get the whole archive as bytes from
 * ReadRawBytesFromFileSystem and walk the same records. Subclasses change only the storage step by
 * overriding those two virtual methods; the record layout is fixed here. Each hook rethrows
 * OutOfMemoryException and turns any other exception into a false return with one error message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Daltemex.Moxie.Compression.Raw 
{
    public class RawFileCompressorService : FileCompressorService 
    {
        /// <summary>
        /// Compared with the HRESULT of a caught IOException to separate sharing violations from
        /// other I/O failures.
        /// </summary>
        private const int ERROR_SHARING_VIOLATION = unchecked((int)0x80070020);
        /// <summary>
        /// Encoding for entry names, used by both the BinaryWriter and the BinaryReader. An archive
        /// read with a different encoding than it was written with decodes its names differently.
        /// </summary>
        private readonly Encoding _StringEncoding;

        public override string FileExtension
        {
            get { return "ovxraw"; }
        }

        /// <summary>
        /// Name under which this class traces; the base class writes to the same instance through
        /// the TraceSource property.
        /// </summary>
        private readonly TraceSource _TraceSource = new TraceSource("Daltemex Moxie Raw File Compression");
        protected override TraceSource TraceSource
        {
            get { return _TraceSource; }
        }

        protected override bool SupportsPassword
        {
            get { return false; }
        }

        public RawFileCompressorService()
            : this(Encoding.Unicode)
        { 
            // All potentially null parameters will have a default value.
        }

        /// <summary>
        /// Rejects null here, so _StringEncoding is non-null for the life of the instance.
        /// </summary>
        public RawFileCompressorService(Encoding stringEncoding)
        {
            if (stringEncoding == null) throw new ArgumentNullException("stringEncoding");

            _StringEncoding = stringEncoding;
        }

        /// <summary>
        /// Writes an Int64 record count, then for each file a BinaryWriter length-prefixed name, an
        /// Int32 byte count and the bytes. Example with the default UTF-16 encoding and one 3-byte
        /// file named 'a.txt': 8 bytes of count, 1 prefix byte and 10 name bytes, 4 bytes of length
        /// and 3 of content, 26 bytes in all. Only the file-name part of each source path is
        /// stored, so two sources with the same name in different folders become two records with
        /// one name.
        /// </summary>
        protected override bool OnTryCompress(
            string[] sourceFileNames, string targetFileName, out string[] errors, 
            string password, Func<string, string> renameFile, CancellationToken? ct)
        {
            try
            {
                if (sourceFileNames == null) throw new ArgumentNullException("sourceFileNames");
                if (targetFileName == null) throw new ArgumentNullException("targetFileName");

                string infoMessage;
                infoMessage = String.Format(CultureInfo.InvariantCulture,
                    "Retrieving file names and binary contents.");
                _TraceSource.TraceData(TraceEventType.Verbose, 0, infoMessage);

                // Reference: https://msdn.microsoft.com/en-us/library/hh156528.aspx
                var fileRecords = sourceFileNames.Select(fn => new FileRecord
                {
                    FileName = Path.GetFileName(fn),
                    Contents = File.ReadAllBytes(fn)
                }).ToArray();
                // The token is first checked only after every source file has been read fully into
                // memory.
                if (ct != null) ct.Value.ThrowIfCancellationRequested();

                // http://stackoverflow.com/questions/22427878/using-a-byte-array-as-the-backing-store-of-a-memorystream/22428239#22428239
                MemoryStream rawStream = null;
                BinaryWriter writer = null;
                try
                {
                    rawStream = new MemoryStream();
                    writer = new BinaryWriter(rawStream, _StringEncoding);
                    // LongLength writes the count as an Int64, matching ReadInt64 on the reading
                    // side.
                    writer.Write(fileRecords.LongLength);
                    for (var i = 0; i < fileRecords.Length; i++)
                    {
                        if (ct != null) ct.Value.ThrowIfCancellationRequested();

                        var fileRecord = fileRecords[i];
                        var fileName = fileRecord.FileName;
                        if (renameFile != null)
                        {
                            // renameFile changes only the stored name; the bytes still come from
                            // the original source file.
                            fileName = renameFile(fileName);
                        }
                        writer.Write(fileName);
                        // The Int32 length lets readers take or skip exactly this file's bytes and
                        // land on the next record.
                        writer.Write(fileRecord.Contents.Length);
                        writer.Write(fileRecord.Contents);
                    }
                    // @requirement: 'Cannot force disposal by calling writer.Dispose() because it'll close rawStream too.'
                    writer.Flush();
                    // Rewinds so that storage overrides copying from the current position begin at
                    // the record count.
                    rawStream.Position = 0;
                    if (ct != null) ct.Value.ThrowIfCancellationRequested();
                    // An existing target is replaced. File.WriteAllBytes here, and File.Create in
                    // the GZip override, both overwrite.
                    WriteBytesToFileSystem(targetFileName, rawStream);
                }
                finally
                {
                    // Disposing the writer also disposes rawStream. rawStream is disposed directly
                    // only when the writer was never created.
                    if (writer != null) writer.Dispose();
                    else if (rawStream != null) rawStream.Dispose();
                }
                errors = null;
                return true;
            }
            catch (OutOfMemoryException)
            {
                // Out-of-memory propagates. Every other exception, including
                // OperationCanceledException from the token, becomes a false return with one error
                // built from the exception type name and message.
                throw;
            }
            catch (Exception ex)
            {
                var errorMessage = String.Format(CultureInfo.InvariantCulture,
                    "{0} exception occurred. {1}", ex.GetType().Name, ex.Message);
                errors = new[] { errorMessage };
                _TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                return false;
            }
        }

        /// <summary>
        /// Reads the whole archive, walks each record to collect its name, and consumes the content
        /// bytes without keeping them. Names pass through renameFile, so the list holds the renamed
        /// names. On failure, names read before the error are still returned, or null if there were
        /// none.
        /// </summary>
        protected override bool OnTryQueryContents(
            string sourceFileName, out string[] fileNames, out string[] errors,
            string password, Func<string, string> renameFile, CancellationToken? ct)
        {
            var fileNamesList = new List<string>();

            try
            {
                if (sourceFileName == null) throw new ArgumentNullException("sourceFileName");

                if (ct != null) ct.Value.ThrowIfCancellationRequested();
                var rawBytes = ReadRawBytesFromFileSystem(sourceFileName);
                if (ct != null) ct.Value.ThrowIfCancellationRequested();
                MemoryStream rawStream = null;
                BinaryReader reader = null;
                try
                {
                    rawStream = new MemoryStream(rawBytes);
                    reader = new BinaryReader(rawStream, _StringEncoding);
                    // The count is taken from the file as is. If the archive is truncated, a later
                    // ReadString or ReadInt32 throws and the method returns false with the names
                    // gathered so far.
                    var numFileRecords = reader.ReadInt64();
                    fileNames = new string[numFileRecords];
                    for (var i = 0; i < numFileRecords; i++)
                    {
                        if (ct != null) ct.Value.ThrowIfCancellationRequested();

                        var fileName = reader.ReadString();
                        if (renameFile != null)
                        {
                            fileName = renameFile(fileName);
                        }
                        var contentLength = reader.ReadInt32();
                        // The content must be read to reach the next record's name; the returned
                        // array is discarded.
                        reader.ReadBytes(contentLength);

                        fileNamesList.Add(fileName);
                    }
                }
                finally
                {
                    if (reader != null) reader.Dispose();
                    else if (rawStream != null) rawStream.Dispose();
                }
                fileNames = fileNamesList.ToArray();

                errors = null;
                return true;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var errorMessage = String.Format(CultureInfo.InvariantCulture,
                    "{0} exception occurred. {1}", ex.GetType().Name, ex.Message);
                errors = new[] { errorMessage };
                _TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                if (fileNamesList.Count != 0)
                {
                    fileNames = fileNamesList.ToArray();
                }
                else
                {
                    fileNames = null;
                }
                return false;
            }
        }

        /// <summary>
        /// Walks the records like OnTryQueryContents, but writes each entry into targetFolder and
        /// returns full combined paths rather than bare names. An entry whose renamed name resolves
        /// outside the folder ends the whole extraction with InvalidDataException. Files already
        /// written stay on disk and are listed in fileNames.
        /// </summary>
        protected override bool OnTryDecompress(
            string sourceFileName, string targetFolder, out string[] fileNames, out string[] errors,
            out FileDecompressionError errorType, string password, Func<string, string> renameFile, CancellationToken? ct)
        {
            var fileNamesList = new List<string>();

            try
            {
                if (sourceFileName == null) throw new ArgumentNullException("sourceFileName");
                if (targetFolder == null) throw new ArgumentNullException("targetFolder");

                if (ct != null) ct.Value.ThrowIfCancellationRequested();
                var rawBytes = ReadRawBytesFromFileSystem(sourceFileName);
                if (ct != null) ct.Value.ThrowIfCancellationRequested();
                MemoryStream rawStream = null;
                BinaryReader reader = null;
                try
                {
                    rawStream = new MemoryStream(rawBytes);
                    reader = new BinaryReader(rawStream, _StringEncoding);
                    var numFileRecords = reader.ReadInt64();
                    fileNames = new string[numFileRecords];
                    for (var i = 0; i < numFileRecords; i++)
                    {
                        if (ct != null) ct.Value.ThrowIfCancellationRequested();
                        var fileName = reader.ReadString();
                        if (renameFile != null)
                        {
                            fileName = renameFile(fileName);
                        }
                        var contentLength = reader.ReadInt32();
                        var content = reader.ReadBytes(contentLength);

                        // Path.Combine returns the second argument alone when it is rooted, so an
                        // absolute entry name also reaches the containment check below.
                        var combinedPath = Path.Combine(targetFolder, fileName);
                        if (!IsWithinFolder(targetFolder, combinedPath))
                        {
                            throw new InvalidDataException(String.Format(CultureInfo.InvariantCulture,
                                "Archive entry '{0}' resolves to a path outside the target folder.", fileName));
                        }
                        // An existing file keeps its current contents, and its path is still added
                        // to the result.
                        if (!File.Exists(combinedPath))
                        {
                            File.WriteAllBytes(combinedPath, content);
                        }
                        fileNamesList.Add(combinedPath);
                    }
                }
                finally
                {
                    if (reader != null) reader.Dispose();
                    else if (rawStream != null) rawStream.Dispose();
                }
                fileNames = fileNamesList.ToArray();

                errors = null;
                errorType = FileDecompressionError.None;
                return true;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var errorMessage = String.Format(CultureInfo.InvariantCulture,
                    "{0} exception occurred. {1}", ex.GetType().Name, ex.Message);
                errors = new[] { errorMessage };
                _TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                if (fileNamesList.Count != 0)
                {
                    fileNames = fileNamesList.ToArray();
                }
                else
                {
                    fileNames = null;
                }
                // Only IOException and its subclasses get an I/O error type. Every other failure,
                // cancellation included, is reported as Undefined.
                var ioException = ex as IOException;
                if (ioException != null)
                {
                    // Reference: http://blogs.msdn.com/b/oldnewthing/archive/2012/10/04/10355641.aspx
                    var hResult = Marshal.GetHRForException(ioException);
                    if (hResult == ERROR_SHARING_VIOLATION)
                    {
                        errorType = FileDecompressionError.IOExceptionSharingViolation;
                    }
                    else
                    {
                        errorType = FileDecompressionError.IOException;
                    }
                }
                else
                {
                    errorType = FileDecompressionError.Undefined;
                }
                return false;
            }
        }

        /// <summary>
        /// Resolves both paths to absolute form, then requires the target to start with the folder
        /// plus a trailing separator and to be strictly longer. With folder 'C:\out':
        /// 'C:\out\a.txt' passes; 'C:\out\..\a.txt' resolves to 'C:\a.txt' and fails;
        /// 'C:\outside\a.txt' fails because the required prefix is 'C:\out\', not 'C:\out'.
        /// </summary>
        private static bool IsWithinFolder(string folder, string path)
        {
            var fullFolder = Path.GetFullPath(folder);
            if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                fullFolder += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(path);
            // Case is ignored in the comparison. The length test rejects a path that resolves to
            // exactly the folder with its trailing separator.
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase)
                && fullPath.Length > fullFolder.Length;
        }

        /// <summary>
        /// Default storage writes the record stream uncompressed. ToArray copies the whole buffer
        /// regardless of Position.
        /// </summary>
        protected virtual void WriteBytesToFileSystem(string targetFileName, MemoryStream rawStream)
        {
            if (targetFileName == null) throw new ArgumentNullException("targetFileName");
            if (rawStream == null) throw new ArgumentNullException("rawStream");
            
            var outputBytes = rawStream.ToArray();
            File.WriteAllBytes(targetFileName, outputBytes);
        }

        /// <summary>
        /// Default read returns the file's bytes unchanged, since they already are the record
        /// stream.
        /// </summary>
        protected virtual byte[] ReadRawBytesFromFileSystem(string sourceFileName)
        {
            if (sourceFileName == null) throw new ArgumentNullException("sourceFileName");

            return File.ReadAllBytes(sourceFileName);
        }
    }

    /// <summary>
    /// Holds one source file's stored name and full contents between reading the sources and
    /// writing the archive.
    /// </summary>
    internal class FileRecord
    {
        public string FileName { get; set; }
        public byte[] Contents { get; set; }
    }
}
