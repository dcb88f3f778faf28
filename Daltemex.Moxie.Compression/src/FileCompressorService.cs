/*
 * Checks the arguments for three operations and traces each step: compressing files into an
 * archive, listing an archive's entries, and extracting an archive into a folder. After the checks
 * pass, the work goes to an abstract hook that a subclass implements. Each public Try method
 * follows the same sequence. It traces the attempt and rejects a password when the subclass
 * reports no password support. It then checks nulls, blanks, path characters and existence, calls
 * the matching On hook only when all of these pass, and traces the hook's outcome. Failures come
 * back as a false return with an errors array, not as exceptions. All path checks share one table
 * of forbidden characters, built when the instance is constructed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace Daltemex.Moxie.Compression 
{
    /// <summary>
    /// Subclasses supply the extension, the trace source, password support and the three On hooks.
    /// Each hook runs only after its public method's checks pass, so a hook may assume its source
    /// and target strings are non-null and free of forbidden characters, and that the files or
    /// folder it reads existed when checked.
    /// </summary>
    public abstract class FileCompressorService : IFileCompressorService 
    {
        /// <summary>
        /// Forbidden characters for any single path segment. Filled once per instance in the
        /// constructor and read only by IsPathValid.
        /// </summary>
        private readonly char[] _InvalidPathCharacters;

        /// <summary>
        /// Extension string a subclass reports for its archive format; nothing in this class reads
        /// it.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", 
            Justification = "We will standardize on 'File' rather than older terminology 'Zip'.")]
        public abstract string FileExtension { get; }

        /// <summary>
        /// Every message from this class goes here. The Try methods call TraceData on it before any
        /// argument check, so a subclass must never return null.
        /// </summary>
        protected abstract TraceSource TraceSource { get; }

        /// <summary>
        /// When false, each Try method refuses any non-null password, including an empty string,
        /// before it looks at its other arguments.
        /// </summary>
        protected abstract bool SupportsPassword { get; }

        /// <summary>
        /// Compression hook, called only when every source path has valid characters and exists and
        /// the target is non-blank with valid characters. Its errors output goes to the caller
        /// unchanged.
        /// </summary>
        protected abstract bool OnTryCompress(
            string[] sourceFileNames, string targetFileName, out string[] errors, 
            string password, Func<string, string> renameFile, CancellationToken? ct);

        /// <summary>
        /// Listing hook, called after the source path is non-blank, has valid characters and
        /// exists. Both its fileNames and errors outputs go to the caller unchanged.
        /// </summary>
        protected abstract bool OnTryQueryContents(
            string sourceFileName, out string[] fileNames, out string[] errors, 
            string password, Func<string, string> renameFile, CancellationToken? ct);

        /// <summary>
        /// Extraction hook, called after both the source file and the target folder pass their
        /// checks. Unlike the other hooks it also sets errorType, which the caller receives as is.
        /// </summary>
        protected abstract bool OnTryDecompress(
            string sourceFileName, string targetFolder, out string[] fileNames, out string[] errors, 
            out FileDecompressionError errorType,
            string password, Func<string, string> renameFile, CancellationToken? ct);

        public FileCompressorService()
        {
            // Built once here so that each IsPathValid call reuses the same array instead of
            // rebuilding the list.
            _InvalidPathCharacters = GetInvalidPathCharacters();
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failing group decides the result: password
        /// support, then a non-empty source list, then every source path, then the target's null,
        /// blank and character checks. Source errors are collected one per bad file rather than
        /// stopping at the first. For example, with two missing sources and a null target, errors
        /// holds the two 'does not exist' messages and the target is never examined. OnTryCompress
        /// is reached only when everything passes.
        /// </summary>
        public bool TryCompress(
            string[] sourceFileNames, string targetFileName, out string[] errors,
            string password = null, Func<string, string> renameFile = null, CancellationToken? ct = null)
        {
            var infoMessage = String.Format(CultureInfo.InvariantCulture,
                "Trying to compress source files to '{0}'.", targetFileName);
            TraceSource.TraceData(TraceEventType.Information, 0, infoMessage);

            if (!SupportsPassword && password != null)
            {
                var errorMessage = String.Format(CultureInfo.InvariantCulture,
                    "Password specified but implementation '{0}' does not support password protection.",
                    GetType().Name);
                errors = new[] { errorMessage };
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                return false;
            }

            // A null array and an empty array are treated alike and give the same single error.
            if (sourceFileNames == null || sourceFileNames.Length == 0)
            {
                const string errorMessage = "No source files specified";
                errors = new[] { errorMessage };
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                return false;
            }

            var pathErrors = new List<string>();
            foreach (var sourceFileName in sourceFileNames)
            {
                infoMessage = String.Format(CultureInfo.InvariantCulture, "Verifying source file '{0}'.", sourceFileName);
                TraceSource.TraceData(TraceEventType.Verbose, 0, infoMessage);

                // Characters are checked before existence, so a path such as 'a|b.txt' yields only
                // the character error and File.Exists is not called for it.
                if (!IsPathValid(sourceFileName))
                {
                    var error = String.Format(CultureInfo.InvariantCulture,
                        "Source filename '{0}' contains invalid characters in the path.",
                        sourceFileName);
                    pathErrors.Add(error);
                    TraceSource.TraceData(TraceEventType.Error, 0, error);
                }
                else if (!File.Exists(sourceFileName))
                {
                    var error = String.Format(CultureInfo.InvariantCulture,
                        "Source filename '{0}' does not exist.",
                        sourceFileName);
                    pathErrors.Add(error);
                    TraceSource.TraceData(TraceEventType.Error, 0, error);
                }
                else
                {
                    infoMessage = String.Format(CultureInfo.InvariantCulture,
                        "Source file '{0}' passed verification.",
                        sourceFileName);
                    TraceSource.TraceData(TraceEventType.Verbose, 0, infoMessage);
                }
            }

            // All per-source errors are returned together. The summary is traced at Information
            // level because each error was already traced at Error level inside the loop.
            if (pathErrors.Count > 0)
            {
                infoMessage = String.Format(CultureInfo.InvariantCulture,
                "Cannot zip to '{0}' due to one or more errors.", targetFileName);
                TraceSource.TraceData(TraceEventType.Information, 0, infoMessage);
                errors = pathErrors.ToArray();
                return false;
            }

            // The target is examined only after every source passes. The null test must come
            // before IsPathValid, which calls Split on the string. Whether the target already
            // exists is left to the hook.
            if (targetFileName == null)
            {
                const string errorMessage = "Target file name is null.";
                errors = new[] { errorMessage };
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                return false;
            }

            // Reached only for a non-null target, so this branch catches names that are empty or
            // contain only whitespace.
            if (String.IsNullOrWhiteSpace(targetFileName))
            {
                const string errorMessage = "Target file name is blank.";
                errors = new[] { errorMessage };
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                return false;
            }

            if (!IsPathValid(targetFileName))
            {
                var errorMessage = String.Format(CultureInfo.InvariantCulture,
                    "Target filename '{0}' contains invalid characters in the path.",
                    targetFileName);
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                errors = new[] { errorMessage };
                return false;
            }

            // The hook's errors output passes straight through. On failure only a summary line is
            // traced here; the detailed messages are the hook's.
            var result = OnTryCompress(sourceFileNames, targetFileName, out errors, password, renameFile, ct);
            if (result)
            {
                infoMessage = String.Format(CultureInfo.InvariantCulture,
                "Successfully zipped to '{0}'.", targetFileName);
                TraceSource.TraceData(TraceEventType.Information, 0, infoMessage);
            }
            else
            { 
                infoMessage = String.Format(CultureInfo.InvariantCulture,
                "Cannot zip to '{0}' due to one or more errors.", targetFileName);
                TraceSource.TraceData(TraceEventType.Error, 0, infoMessage);
            }

            return result;
        }

        /// <summary>
        /// Follows the TryCompress pattern for a single source: password support, null, blank,
        /// characters, existence. Each failure returns false with one error and a null fileNames;
        /// otherwise OnTryQueryContents sets both outputs.
        /// </summary>
        public bool TryQueryContents(
            string sourceFileName, out string[] fileNames, out string[] errors, 
            string password = null, Func<string, string> renameFile = null, CancellationToken? ct = null)
        {
            var infoMessage = String.Format(CultureInfo.InvariantCulture,
                "Trying to query contents of file '{0}'.", sourceFileName);
            TraceSource.TraceData(TraceEventType.Information, 0, infoMessage);

            if (!SupportsPassword && password != null)
            {
                var errorMessage = String.Format(CultureInfo.InvariantCulture,
                    "Password specified but implementation '{0}' does not support password protection.",
                    GetType().Name);
                errors = new[] { errorMessage };
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                fileNames = null;
                return false;
            }

            // Must come before IsPathValid, which splits the string and cannot take null.
            if (sourceFileName == null)
            {
                const string errorMessage = "Source filename is null.";
                errors = new[] { errorMessage };
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                fileNames = null;
                return false;
            }

            if (String.IsNullOrWhiteSpace(sourceFileName))
            {
                const string errorMessage = "Source filename is blank or whitespace.";
                errors = new[] { errorMessage };
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                fileNames = null;
                return false;
            }

            if (!IsPathValid(sourceFileName))
            {
                var errorMessage = String.Format(CultureInfo.InvariantCulture,
                    "Source filename '{0}' contains invalid characters in the path.", sourceFileName);
                errors = new[] { errorMessage };
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                fileNames = null;
                return false;
            }

            if (!File.Exists(sourceFileName))
            {
                var errorMessage = String.Format(CultureInfo.InvariantCulture,
                    "Source filename '{0}' does not exist.", sourceFileName);
                errors = new[] { errorMessage };
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                fileNames = null;
                return false;
            }

            // Whatever fileNames the hook sets on failure, possibly a partial list, reaches the
            // caller without being reset here.
            var result = OnTryQueryContents(sourceFileName, out fileNames, out errors, password, renameFile, ct);
            if (result)
            {
                infoMessage = String.Format(CultureInfo.InvariantCulture,
                "Successfully queried contents of '{0}'.", sourceFileName);
                TraceSource.TraceData(TraceEventType.Information, 0, infoMessage);
            }
            else
            {
                infoMessage = String.Format(CultureInfo.InvariantCulture,
                "Cannot query contents of '{0}' due to one or more errors.", sourceFileName);
                TraceSource.TraceData(TraceEventType.Error, 0, infoMessage);
            }

            return result;
        }

        /// <summary>
        /// Checks the source the way TryQueryContents does, then checks the target folder for null,
        /// blank, characters and existence. The folder is never created, so it must exist
        /// beforehand. Every early return sets errorType to name the check that failed, so callers
        /// can branch on it without parsing messages.
        /// </summary>
        public bool TryDecompress(
            string sourceFileName, string targetFolder, out string[] fileNames, out string[] errors,
            out FileDecompressionError errorType, string password = null, Func<string, string> renameFile = null,
            CancellationToken? ct = null)
        {
            var infoMessage = String.Format(CultureInfo.InvariantCulture,
                "Trying to decompress from source file '{0}'.", sourceFileName);
            TraceSource.TraceData(TraceEventType.Information, 0, infoMessage);

            if (!SupportsPassword && password != null)
            {
                var errorMessage = String.Format(CultureInfo.InvariantCulture,
                    "Password specified but implementation '{0}' does not support password protection.",
                    GetType().Name);
                errors = new[] { errorMessage };
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                fileNames = null;
                errorType = FileDecompressionError.PasswordSpecifiedButNotSupported;
                return false;
            }

            if (sourceFileName == null)
            {
                const string errorMessage = "Source filename is null.";
                errors = new[] { errorMessage };
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                fileNames = null;
                errorType = FileDecompressionError.SourceFileNameIsNull;
                return false;
            }

            // A whitespace-only source reports the same SourceFileNameIsNull type as a null one;
            // only the message text differs.
            if (String.IsNullOrWhiteSpace(sourceFileName))
            {
                const string errorMessage = "Source filename is blank or whitespace.";
                errors = new[] { errorMessage };
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                fileNames = null;
                errorType = FileDecompressionError.SourceFileNameIsNull;
                return false;
            }

            if (!IsPathValid(sourceFileName))
            {
                var errorMessage = String.Format(CultureInfo.InvariantCulture,
                    "Source filename '{0}' contains invalid characters in the path.", sourceFileName);
                errors = new[] { errorMessage };
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                fileNames = null;
                errorType = FileDecompressionError.SourceFileNameIsInvalid;
                return false;
            }

            if (!File.Exists(sourceFileName))
            {
                var errorMessage = String.Format(CultureInfo.InvariantCulture,
                    "Source filename '{0}' does not exist.", sourceFileName);
                errors = new[] { errorMessage };
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                fileNames = null;
                errorType = FileDecompressionError.SourceFileNameDoesNotExist;
                return false;
            }

            if (targetFolder == null)
            {
                const string errorMessage = "Target folder is null.";
                errors = new[] { errorMessage };
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                fileNames = null;
                errorType = FileDecompressionError.TargetFolderIsNull;
                return false;
            }

            // As with the source, a blank folder shares the TargetFolderIsNull type with a null
            // one.
            if (String.IsNullOrWhiteSpace(targetFolder))
            {
                const string errorMessage = "Target folder is blank or whitespace.";
                errors = new[] { errorMessage };
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                fileNames = null;
                errorType = FileDecompressionError.TargetFolderIsNull;
                return false;
            }

            if (!IsPathValid(targetFolder))
            {
                var errorMessage = String.Format(CultureInfo.InvariantCulture,
                    "Target folder '{0}' contains invalid characters in the path.", targetFolder);
                errors = new[] { errorMessage };
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                fileNames = null;
                errorType = FileDecompressionError.TargetFolderIsInvalid;
                return false;
            }

            // Directory.Exists is false for a path that names a file, so passing a file as
            // targetFolder fails here.
            if (!Directory.Exists(targetFolder))
            {
                var errorMessage = String.Format(CultureInfo.InvariantCulture,
                    "Target folder '{0}' does not exist.", targetFolder);
                errors = new[] { errorMessage };
                TraceSource.TraceData(TraceEventType.Error, 0, errorMessage);
                fileNames = null;
                errorType = FileDecompressionError.TargetFolderDoesNotExist;
                return false;
            }

            // On both success and failure, errorType comes entirely from the hook.
            var result = OnTryDecompress(sourceFileName, targetFolder, out fileNames, out errors, out errorType, password, 
                renameFile, ct);
            if (result)
            {
                infoMessage = String.Format(CultureInfo.InvariantCulture,
                "Successfully unzipped from '{0}'.", sourceFileName);
                TraceSource.TraceData(TraceEventType.Information, 0, infoMessage);
            }
            else
            {
                infoMessage = String.Format(CultureInfo.InvariantCulture,
                "Cannot unzip from '{0}' due to one or more errors.", sourceFileName);
                TraceSource.TraceData(TraceEventType.Error, 0, infoMessage);
            }

            return result;
        }

        // Reference: https://en.wikipedia.org/wiki/Comparison_of_filesystems

        private bool IsPathValid(string path)
        {
            // Splits on the platform's primary separator only, and rejects the path if any segment
            // holds a forbidden character. For example, on Windows 'C:\data\a.txt' splits into
            // 'C:', 'data' and 'a.txt' and passes, while 'C:\data\b:c' fails on the colon. Since
            // both slash characters are forbidden, a path written with the non-primary slash keeps
            // it inside a segment and is rejected. Empty segments from leading or doubled
            // separators contain nothing and pass.
            var parts = path.Split(System.IO.Path.DirectorySeparatorChar);
            for (var i = 0; i < parts.Length; i++) 
            {
                var part = parts[i];
                // The drive exemption is for index 0 only: one letter followed by a colon. A 'x:'
                // segment anywhere later still fails on the colon.
                if (i == 0 && Regex.IsMatch(part, @"^[A-Za-z][:]$"))
                {
                    continue;
                }

                if (part.Any(c => _InvalidPathCharacters.Contains(c)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns 41 characters: nine punctuation marks plus the 32 control codes 0x00 through
        /// 0x1F. The list is fixed in code, so the same set applies on every platform.
        /// </summary>
        private static char[] GetInvalidPathCharacters()
        {
            var invalidPathCharacters = new List<char>
            {
                '<',
                '>',
                ':',
                '"',
                '/',
                '\\',
                '|',
                '?', 
                '*'
            };
            // Inclusive upper bound, so this loop adds exactly 32 characters.
            for (var i = 0x00; i <= 0x1F; i++)
            {
                invalidPathCharacters.Add((char)i);
            }
            return invalidPathCharacters.ToArray();
        }
    }
}
