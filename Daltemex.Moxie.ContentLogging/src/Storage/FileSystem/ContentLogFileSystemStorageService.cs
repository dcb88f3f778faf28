/*
 * Stores a content log as an XML file under the directory chosen for it. TryStore validates the
 * log, asks the directory service for a directory that exists, and serializes the log to an
 * XDocument. It saves the document under a name carrying the '~' writing prefix, then renames it
 * to its final name. A file therefore appears under its final name only once it has been fully
 * saved. Every failure, including exceptions, ends as false with error messages.
 */
using System;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Daltemex.Moxie.Serialization;
namespace Daltemex.Moxie.ContentLogging.Storage.FileSystem
{
    public class ContentLogFileSystemStorageService : IContentLogStorageService
    {
        private readonly IContentLogValidator _Validator = new ContentLogValidator();
        private readonly IContentLogDirectoryCreationService _DirectoryService;
        private readonly ISerializerService _SerializerService;

        /// <summary>
        /// Both collaborators are required, and the validator is created internally.
        /// </summary>
        public ContentLogFileSystemStorageService(IContentLogDirectoryCreationService directoryService,
            ISerializerService serializerService)
        {
            if (directoryService == null)
            {
                throw new System.ArgumentNullException("directoryService");
            }
            if (serializerService == null)
            {
                throw new System.ArgumentNullException("serializerService");
            }
            this._DirectoryService = directoryService;
            this._SerializerService = serializerService;
        }

        /// <summary>
        /// On success errors is null. On failure, errors starts with a summary line followed by the
        /// failing step's details, or holds only an exception's message.
        /// </summary>
        public bool TryStore(IContentLog contentLog, out string[] errors)
        {
            try
            {
                bool success = false;
                if (contentLog == null)
                {
                    errors = new string[]
                    {
                        "contentLog is null."
                    };
                    return false;
                }
                // Key Point
                // Even we the content log's validity hardly affects
                // storage, we should fail the operation if it is invalid.
                string[] validationErrors;
                if (!this._Validator.IsValid(contentLog, out validationErrors))
                {
                    errors = new[]
                    {
                        "Content log is is invalid."
                    }.Concat(validationErrors)
                        .ToArray();
                    return false;
                }
                string[] directoryErrors = null;
                string path;
                // The directory service also creates the directory, so path exists before the file
                // is saved into it.
                success = this._DirectoryService.TryGetDirectory(contentLog, out path, out directoryErrors);
                if (!success)
                {
                    errors = new[]
                    {
                        "Failed to get directory for content log."
                    }.Concat(directoryErrors)
                        .ToArray();
                    return false;
                }
                XDocument document;
                string[] serializationErrors = null;
                success = _SerializerService.TrySerialize(contentLog, out document, out serializationErrors);
                if (!success)
                {
                    errors = new[]
                    {
                        "Failed to get directory for content log."
                    }.Concat(serializationErrors)
                        .ToArray();
                    return false;
                }

                try
                {
                    // The name is the log's guid in hyphenated "D" form plus ".contentlog".
                    // Id.Value throws when the id is missing, and the catch below reports that.
                    var contentLogFileName = string.Format(CultureInfo.InvariantCulture, "{0}.contentlog",
                        contentLog.Id.Value.ToString("D"));
                    // Given a bare file name, this only prepends '~' and returns the result, for
                    // example guid.contentlog becomes ~guid.contentlog; nothing on disk changes
                    // yet.
                    FileStatusManager.MarkFileAsWritting(
                        contentLogFileName,
                        out contentLogFileName);

                    var filePathToSaveTo = System.IO.Path.Combine(
                        path,
                        contentLogFileName);
                    // Writes to the prefixed name. The '~' equals the WrittingToServer prefix, so
                    // StatusConverter reads an unfinished file as being in that stage.
                    document.Save(filePathToSaveTo);
                    // Removes the '~' by renaming the file. Because overwrite is passed as true,
                    // an existing file with the final name is deleted first.
                    FileStatusManager.MarkFileAsFinal(
                        filePathToSaveTo,
                        true);
                }
                catch (System.Exception ex)
                {
                    errors = new[]
                    {
                        ex.Message
                    };
                    return false;
                }

                errors = null;
                return true;
            }
            catch (System.Exception ex)
            {
                errors = new[]
                {
                    ex.Message
                };
                return false;
            }
        }
    }
}
