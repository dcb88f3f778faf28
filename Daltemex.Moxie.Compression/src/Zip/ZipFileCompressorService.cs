/*
 * Builds, lists and unpacks zip archives with the DotNetZip library, behind the
 * FileCompressorService overrides. Each operation opens its own ZipFile, applies the configured
 * compression level or the optional password, and walks the files or entries, checking the
 * optional cancellation token between items. The ZipFile is disposed in a finally block. The only
 * state kept between calls is the readonly compression level chosen at construction and the trace
 * source, so no archive stays open between calls. Failures other than OutOfMemoryException are
 * caught, traced, and reported through the errors array and a false return rather than thrown;
 * decompression also sorts the failure into sharing violation, other I/O error or general
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using Daltemex.Moxie.Compression;

using Ionic.Zip;
using Ionic.Zlib;

namespace Daltemex.Moxie.Compression.Zip
{
    /// <summary>
    /// Mirrors Ionic.Zlib.CompressionLevel member for member, so that GetCompressionLevel can
    /// convert by casting the integer value; pairs such as Level0 and None take their values from
    /// the library's own aliases, so ToString on a value may show either name.
    /// </summary>
    public enum ZipCompressionLevel
    {
        Level0 = CompressionLevel.Level0,
        None = CompressionLevel.None,

        Level1 = CompressionLevel.Level1,
        BestSpeed = CompressionLevel.BestSpeed,

        Level2 = CompressionLevel.Level2,
        Level3 = CompressionLevel.Level3,
        Level4 = CompressionLevel.Level4,
        Level5 = CompressionLevel.Level5,
        Level6 = CompressionLevel.Level6,
        Default = CompressionLevel.Default,
        Level7 = CompressionLevel.Level7,
        Level8 = CompressionLevel.Level8,

        BestCompression = CompressionLevel.BestCompression,
        Level9 = CompressionLevel.Level9,
    }

    public class ZipFileCompressorService
        : FileCompressorService
    {
        /// <summary>
        /// HRESULT that Marshal.GetHRForException returns for a sharing-violation IOException, used
        /// in OnTryDecompress to choose IOExceptionSharingViolation; unchecked is required because
        /// the hex literal exceeds Int32.MaxValue and only converts to the negative Int32 without
        /// overflow checking.
        /// </summary>
        private const Int32 ERROR_SHARING_VIOLATION = unchecked((Int32)0x80070020);

        /// <summary>
        /// Level applied to every archive that OnTryCompress builds; it is readonly, so a different
        /// level needs a new instance.
        /// </summary>
        private readonly Ionic.Zlib.CompressionLevel _CompressionLevel;

        public override String FileExtension
        {
            get
            {
                return "zip";
            }
        }

        protected override TraceSource TraceSource
        {
            get
            {
                return _TraceSource;
            }
        }

        protected override Boolean SupportsPassword
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// Default constructor. Uses ZipCompressionLevel.BestCompression for 
        /// <see cref="ZipFileCompressorService.ZipFileCompressorService(ZipCompressionLevel)"/>.
        /// </summary>
        public ZipFileCompressorService()
            :this(ZipCompressionLevel.BestCompression)
        {
        }

        /// <summary>
        /// Receives the Verbose progress messages and the Error messages from all three operations;
        /// listeners are attached to it by this source name through standard System.Diagnostics
        /// configuration.
        /// </summary>
        private readonly TraceSource _TraceSource = new TraceSource("Daltemex Moxie Zip File Compression");

        /// <summary>
        /// Initializes instance of <see cref="ZipFileCompressorService"/> using given compression
        /// level.
        /// </summary>
        /// <param name="compressionLevel">
        /// Compression level.
        /// </param>
        public ZipFileCompressorService(ZipCompressionLevel compressionLevel)
        {
            // Converted once here so that each compression call reads the library value directly.
            _CompressionLevel = GetCompressionLevel(compressionLevel);
        }

        /// <summary>
        /// Guards extraction against entry names that climb out of the target folder: both paths
        /// are made absolute and the entry must resolve under the folder. Example: folder "C:\out"
        /// and entry "..\x.txt" give "C:\x.txt", which does not start with "C:\out\", so the result
        /// is false. A rooted entry name replaces the base in Path.Combine and is judged the same
        /// way.
        /// </summary>
        private static Boolean IsInsideFolder(String folder, String entryName)
        {
            // A null or empty folder means the current directory, which matches where a relative
            // extraction would land.
            var baseFolder = Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder);
            // The trailing separator keeps a sibling such as "C:\output\a.txt" from passing a
            // prefix check against "C:\out".
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                baseFolder += Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(baseFolder, entryName));
            // The comparison ignores case, so a differently cased path under the same folder still
            // counts as inside.
            return fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }

        private Ionic.Zlib.CompressionLevel GetCompressionLevel(ZipCompressionLevel compressionLevel)
        {
            // Valid only because ZipCompressionLevel copies the library's numeric values; an added
            // enum member without a matching library value would pass through unchecked.
            return (Ionic.Zlib.CompressionLevel)(Int32)compressionLevel;
        }

        /// <summary>
        /// Adds each source file at the archive root, renames entries on request, and saves to
        /// targetFileName only after every file was added. On cancellation, an empty list or an
        /// exception, Save is never reached and errors carries one message.
        /// </summary>
        protected override Boolean OnTryCompress(String[] sourceFileNames, 
            String targetFileName, 
            out String[] errors, 
            String password = null, 
            Func<String,String> renameFile = null, 
            CancellationToken? ct = null)
        {
            ZipFile zipFile = null;

            try
            {
                #region Validation
                // These throws are caught by the general catch below, so a null argument becomes a
                // false return with an error message rather than an exception for the caller.
                if (sourceFileNames == null)
                    throw new ArgumentNullException("sourceFileNames");

                if (targetFileName == null)
                    throw new ArgumentNullException("targetFileName");
                #endregion

                zipFile = new ZipFile();

                CompressionLevel compressionLevel = _CompressionLevel;

                {
                    var message = String
                        .Format(CultureInfo.InvariantCulture,
                            "Setting compression level to '{0}'.",
                                compressionLevel);
                    _TraceSource
                        .TraceData(TraceEventType.Verbose, 0, message);
                }

                zipFile.CompressionLevel = compressionLevel;

                // Set before any file is added, so the entries added below are created with the
                // password; null or empty leaves the archive unencrypted.
                if (!String.IsNullOrEmpty(password))
                    zipFile.Password = password;

                foreach (var sourceFileName in sourceFileNames)
                {
                    // Checked before each file; because nothing has been written to disk yet,
                    // returning here leaves no partial target file.
                    if(ct.HasValue)
                    {
                        if(ct.Value.IsCancellationRequested)
                        {
                            var message = String
                                        .Format(CultureInfo.InvariantCulture,
                                            "Compression cancel from token is triggered");

                            _TraceSource
                                .TraceData(TraceEventType.Verbose, 0, message);

                            errors = new[] { "Compression cancellation requested from cancellation token" };

                            return false;
                        }
                    }

                    {
                        var message = String
                                .Format(CultureInfo.InvariantCulture,
                                    "Adding source file '{0}'.",
                                        sourceFileName);
                        _TraceSource
                            .TraceData(TraceEventType.Verbose, 0, message);
                    }

                    // The empty directory path puts the entry at the archive root, dropping the
                    // source folders.
                    var zipEntry = zipFile.AddFile(sourceFileName, "");

                    if (renameFile != null)
                    {
                        // The rename callback receives only the file name part, for example
                        // "report.txt" for "C:\data\report.txt", and its result becomes the whole
                        // entry name.
                        var sourceFile = Path.GetFileName(sourceFileName);
                        var renamedFile = renameFile(sourceFile);
                        if(string.IsNullOrWhiteSpace(renamedFile))
                        {
                            var message = String
                                .Format(CultureInfo.InvariantCulture,
                                    "Rename Function returned whitespace or null");
                            _TraceSource
                            .TraceData(TraceEventType.Error, 0, message);
                            // Caught by the general catch below, which turns it into a false
                            // return with this message in errors.
                            throw new InvalidOperationException("Rename Func returned null or white space");
                        }

                        {
                            var message = String
                                .Format(CultureInfo.InvariantCulture,
                                    "File name '{0}', changed to new fileName '{1}' in zip container.",
                                    sourceFileName,renamedFile);
                            _TraceSource
                            .TraceData(TraceEventType.Verbose, 0, message);
                        }

                        zipEntry.FileName = renamedFile;
                    }

                    {
                        var message = String
                                .Format(CultureInfo.InvariantCulture,
                                    "Source file '{0}' added.",
                                        sourceFileName);
                        _TraceSource
                            .TraceData(TraceEventType.Verbose, 0,
                                message);
                    }

                }

                // Reached with zero entries when sourceFileNames is empty; returning here avoids
                // writing an empty archive.
                if (zipFile.Count == 0)
                {
                    var message = "No files to compress.";

                    errors = new[] { message };

                    _TraceSource
                        .TraceData(TraceEventType.Error, 0, message);

                    return false;
                }

                {
                    var message = String
                        .Format(CultureInfo.InvariantCulture,
                            "Saving to target file '{0}'.", 
                                targetFileName);
                    _TraceSource
                        .TraceData(TraceEventType.Verbose, 0, message);
                }

                // The single point where the target file is written; an exception here is reported
                // like any other failure.
                zipFile.Save(targetFileName);

                {
                    var message = String
                        .Format(CultureInfo.InvariantCulture,
                            "Successfully saved to target file '{0}'.", 
                                targetFileName);
                    _TraceSource
                        .TraceData(TraceEventType.Verbose, 0, message);
                }

                errors = null;

                return true;
            }
            catch (OutOfMemoryException)
            {
                // Rethrown so that memory exhaustion reaches the caller instead of being reduced
                // to an error string.
                throw;
            }
            catch (Exception ex)
            {
                // Produces text such as "FileNotFoundException exception occurred." followed by
                // the exception message, which is the only detail the caller receives.
                var message = String
                    .Format(CultureInfo.InvariantCulture,
                            "{0} exception occurred. {1}", 
                                ex.GetType().Name, ex.Message);

                errors = new[] { message };

                _TraceSource
                    .TraceData(TraceEventType.Error, 0, message);

                return false;
            }
            finally
            {
                if (zipFile != null)
                {
                    // Runs on success, failure and cancellation alike, releasing the archive and
                    // any source file handles it holds.
                    zipFile.Dispose();
                    zipFile = null;
                }
            }
        }

        /// <summary>
        /// Lists the names of the file entries in an archive without extracting them. Directory
        /// entries are left out, and the names come back in reverse archive order because the loop
        /// walks from the last entry to the first.
        /// </summary>
        protected override Boolean OnTryQueryContents(String sourceFileName, 
            out String[] fileNames, 
            out String[] errors, 
            String password, 
            Func<String, String> renameFile, 
            CancellationToken? ct)
        {
            ZipFile zipFile = null;

            var lstFileNames = new List<String>();

            try
            {
                #region Validation
                if (sourceFileName == null)
                    throw new ArgumentNullException("sourceFileName");
                #endregion

                {
                    var message = String
                        .Format(CultureInfo.InvariantCulture,
                            "Reading source file '{0}'.", 
                                sourceFileName);

                    _TraceSource
                        .TraceData(TraceEventType.Verbose, 0, message);
                }

                zipFile = ZipFile.Read(sourceFileName);

                {
                    var message = String
                        .Format(CultureInfo.InvariantCulture,
                            "Successfully read source file '{0}'.", 
                                sourceFileName);

                    _TraceSource
                        .TraceData(TraceEventType.Verbose, 0, message);
                }

                if (!String.IsNullOrEmpty(password))
                {
                    var message = String
                        .Format(CultureInfo.InvariantCulture, "Setting password.");

                    _TraceSource
                        .TraceData(TraceEventType.Verbose, 0, message);

                    zipFile.Password = password;
                }

                // Walks backwards by index, so an archive holding a.txt then b.txt yields {
                // "b.txt", "a.txt" }.
                for (var index = zipFile.Count() - 1; index >= 0; index--)
                {
                    if (ct.HasValue)
                    {
                        if (ct.Value.IsCancellationRequested)
                        {
                            // Cancellation here sets both outputs to null and returns false, so a
                            // caller must tell it from a failure by errors being null.
                            fileNames = null;
                            errors = null;

                            return false;
                        }
                    }

                    var zipEntry = zipFile[index];

                    // Only file entries are listed; an archive with nothing but folders returns
                    // true with an empty array.
                    if (!zipEntry.IsDirectory)
                        lstFileNames.Add(zipEntry.FileName);

                }

                fileNames = lstFileNames.ToArray();

                errors = null;

                return true;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var message = String
                    .Format(CultureInfo.InvariantCulture, "{0} exception occurred. {1}",
                            ex.GetType().Name, ex.Message);

                errors = new[] { message };

                _TraceSource
                    .TraceData(TraceEventType.Error, 0, message);

                // Names gathered before the failure are still handed back; with none, fileNames is
                // null.
                if(lstFileNames.Count!=0)
                    fileNames = lstFileNames.ToArray();
                else
                    fileNames = null;

                return false;
            }
            finally
            {
                if (zipFile != null)
                {
                    zipFile.Dispose();
                    zipFile = null;
                }
            }

        }

        /// <summary>
        /// Extracts every file entry into targetFolder after the optional rename and a containment
        /// check, returning the full paths written and an error category. Entries are processed
        /// from last to first, and those already extracted stay on disk when a later entry fails or
        /// cancellation is requested.
        /// </summary>
        protected override Boolean OnTryDecompress(String sourceFileName,
            String targetFolder,
            out String[] fileNames,
            out String[] errors,
            out FileDecompressionError errorType,
            String password = null,
            Func<String, String> renameFile = null,
            CancellationToken? ct = null)
        {
            ZipFile zipFile = null;

            var lstFileNames = new List<String>();

            try
            {
                #region Validation
                if (sourceFileName == null)
                    throw new ArgumentNullException("sourceFileName");

                if (targetFolder == null)
                    throw new ArgumentNullException("targetFolder");
                #endregion

                {
                    var message = String
                        .Format(CultureInfo.InvariantCulture,
                            "Reading source file '{0}'.", 
                                sourceFileName);

                    _TraceSource
                        .TraceData(TraceEventType.Verbose, 0, message);
                }

                zipFile = ZipFile.Read(sourceFileName);

                {
                    var message = String
                        .Format(CultureInfo.InvariantCulture,
                            "Successfully read source file '{0}'.", 
                                sourceFileName);

                    _TraceSource
                        .TraceData(TraceEventType.Verbose, 0, message);
                }

                if (!String.IsNullOrEmpty(password))
                {
                    {
                        var message = String
                            .Format(CultureInfo.InvariantCulture, "Setting password.");

                        _TraceSource
                            .TraceData(TraceEventType.Verbose, 0, message);
                    }

                    zipFile.Password = password;
                }

                // Same reverse walk as OnTryQueryContents, so fileNames lists the last archive
                // entry first.
                for (var index = zipFile.Count() - 1; index >= 0; index--)
                {
                    var zipEntry = zipFile[index];

                    if (ct.HasValue)
                    {
                        if (ct.Value.IsCancellationRequested)
                        {
                            var message = String.Format(CultureInfo.InvariantCulture,
                                    "Decompresion cancellation requested from cancellation token");
                            _TraceSource
                                    .TraceData(TraceEventType.Verbose, 0, message);

                            // Cancellation keeps the paths extracted so far, or null when none
                            // were, and marks the result as a cancellation rather than an
                            // exception.
                            if (lstFileNames.Count() != 0)
                                fileNames = lstFileNames.ToArray();
                            else
                                fileNames = null;

                            errors = new[] { "Decompresion cancellation requested from cancellation token" };
                            errorType = FileDecompressionError.FileCompressionCancelationRequested;
                            return false;
                        }
                    }

                    if (zipEntry.IsDirectory)
                    {
                        {
                            var message = String
                                .Format(CultureInfo.InvariantCulture,
                                    "Skipping zip entry '{0}' because it is a directory.", 
                                        zipEntry.FileName);

                            _TraceSource
                                .TraceData(TraceEventType.Verbose, 0, message);
                        }
                    }
                    else
                    {
                        {
                            var message = String
                                .Format(CultureInfo.InvariantCulture,
                                    "Evaluating zip entry '{0}'.", 
                                        zipEntry.FileName);

                            _TraceSource
                                .TraceData(TraceEventType.Verbose, 0, message);
                        }

                        // Existing files in the target folder are not overwritten.
                        var extractExistingFileAction = ExtractExistingFileAction.DoNotOverwrite;

                        {
                            var message = String
                                .Format(CultureInfo.InvariantCulture,
                                    "Extracting zip entry '{0}'.", 
                                        zipEntry.FileName);

                            _TraceSource
                                .TraceData(TraceEventType.Verbose, 0, message);
                        }

                        // Unlike compression, the callback here receives the full entry name,
                        // including any folder path stored in the archive.
                        if (renameFile != null)
                        {
                            var sourceFile = zipEntry.FileName;
                            var renamedFile = renameFile(sourceFile);

                            if(string.IsNullOrWhiteSpace(renamedFile))
                            {
                                var message = String
                                    .Format(CultureInfo.InvariantCulture,
                                        "Rename Func returned null or white space");
                                _TraceSource
                                .TraceData(TraceEventType.Error, 0, message);
                                throw new InvalidOperationException("Rename Func returned null or white space");
                            }

                            zipEntry.FileName = renamedFile;

                            {
                                var message = String
                                    .Format(CultureInfo.InvariantCulture,
                                        "Renamed file in Zip from '{0}' to '{1}'",sourceFile,renamedFile);
                                _TraceSource
                                .TraceData(TraceEventType.Verbose, 0, message);
                            }

                        }

                        // Runs after the rename, so a callback that returns a name such as
                        // "..\evil.txt" is rejected as well; the throw ends the whole extraction,
                        // not just this entry.
                        if (!IsInsideFolder(targetFolder, zipEntry.FileName))
                        {
                            var message = String
                                .Format(CultureInfo.InvariantCulture,
                                    "Zip entry '{0}' resolves to a location outside of target folder '{1}'.",
                                        zipEntry.FileName, targetFolder);
                            _TraceSource
                                .TraceData(TraceEventType.Error, 0, message);
                            throw new InvalidOperationException(message);
                        }

                        // Extraction follows the entry's FileName beneath targetFolder, which is
                        // why the path check above must pass first.
                        zipEntry.Extract(targetFolder, extractExistingFileAction);

                        {
                            var message = String
                                .Format(CultureInfo.InvariantCulture,
                                    "Successfully extracted zip entry '{0}'.", 
                                        zipEntry.FileName);

                            _TraceSource
                                .TraceData(TraceEventType.Verbose, 0, message);
                        }

                        // Recorded only after Extract returns, so a failed entry is not listed.
                        lstFileNames.Add(Path.Combine(targetFolder, zipEntry.FileName));
                    }
                }

                // An archive with no file entries yields null here rather than an empty array,
                // even on success.
                if (lstFileNames.Count() != 0)
                    fileNames = lstFileNames.ToArray();
                else
                    fileNames = null;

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
                var message = String
                    .Format(CultureInfo.InvariantCulture,
                        "{0} exception occurred. {1}",
                            ex.GetType().Name, ex.Message);

                errors = new[] { message };

                _TraceSource
                    .TraceData(TraceEventType.Error, 0, message);

                if(lstFileNames.Count()!=0)
                    fileNames = lstFileNames.ToArray();
                else
                    fileNames = null;

                // Only IOException is split further; any other type, including the
                // InvalidOperationException thrown above, is reported as
                // FileDecompressionError.Exception.
                var internalIOException = ex as IOException;

                if (internalIOException != null)
                {
                    // The HRESULT identifies the kind of I/O failure, letting a locked target file
                    // be told apart from other I/O errors.
                    var hr = Marshal.GetHRForException(internalIOException);

                    if (hr == ERROR_SHARING_VIOLATION)
                        errorType = FileDecompressionError.IOExceptionSharingViolation;
                    else
                        errorType = FileDecompressionError.IOException;
                }
                else
                    errorType = FileDecompressionError.Exception;

                return false;
            }
            finally
            {
                if (zipFile != null)
                {
                    zipFile.Dispose();
                    zipFile = null;
                }
            }

        }

    }
}
