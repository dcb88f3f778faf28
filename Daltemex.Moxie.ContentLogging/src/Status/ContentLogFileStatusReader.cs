/*
 * Reads a content log's stage and guid from its file path, by removing the directory and extension
 * and passing the rest to StatusConverter. QueryStatus returns None for blank paths and
 * unrecognised names. TryGetItemGuid turns the converter's exceptions into a false result.
 */
using System;
using System.IO;
namespace Daltemex.Moxie.ContentLogging.Status
{
    public class ContentLogFileStatusReader : IContentLogFileStatusReader
    {
        private readonly IStatusConverter _StatusConverter = new StatusConverter();

        public ContentLogStatus QueryStatus(string itemPath)
        {
            if (string.IsNullOrWhiteSpace(itemPath))
            {
                return ContentLogStatus.None;
            }
            var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(itemPath);
            return _StatusConverter.IdentifyStatusOfLogName(fileNameWithoutExtension);
        }

        /// <summary>
        /// Succeeds for a bare guid name, or for any 37-character name whose last 36 characters
        /// parse as a guid, whatever the first character is. On failure itemBaseName is a default
        /// Guid. Whitespace-only paths are not stopped by the checks below, but fail in the
        /// converter and end in the catch.
        /// </summary>
        public bool TryGetItemGuid(string itemPath, out System.Guid itemBaseName)
        {
            try
            {
                if (itemPath == null)
                {
                    itemBaseName = new System.Guid();
                    return false;
                }
                if (string.IsNullOrEmpty(itemPath))
                {
                    itemBaseName = new System.Guid();
                    return false;
                }
                var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(itemPath);
                var output = _StatusConverter.GetLogGuid(fileNameWithoutExtension);
                itemBaseName = output;
                return true;
            }
            catch (Exception)
            {
                itemBaseName = new Guid();
                return false;
            }
        }
    }
}
