/*
 * Parses and rewrites content log file names, given without directory or extension. A valid name
 * is either a 36-character guid (a new log) or one prefix character followed by such a guid.
 * GetLogGuid extracts the guid and throws for any other shape. IdentifyStatusOfLogName maps the
 * shape and prefix to a ContentLogStatus, with None for anything unrecognised. ModifyAppendPrefix
 * uses that result to add, replace or drop the prefix.
 */
using System;
using System.Globalization;
namespace Daltemex.Moxie.ContentLogging.Status
{
    public class StatusConverter : IStatusConverter
    {
        /// <summary>
        /// Length alone picks the branch. A 36-character name is parsed whole; a 37-character name
        /// loses its first character, which is not checked against the known prefixes. Every other
        /// length throws ArgumentException.
        /// </summary>
        public System.Guid GetLogGuid(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("fileName is empty or white space");
            }
            if (fileName.Length == 36)
            {
                System.Guid guid;
                var success = System.Guid.TryParse(fileName, out guid);
                if (!success)
                {
                    throw new ArgumentException("is not of a guid type");
                }
                return guid;
            }
            if (fileName.Length == 37)
            {
                var guidWithoutPrefix = fileName.Substring(1);
                System.Guid guid;
                var success = System.Guid.TryParse(guidWithoutPrefix, out guid);
                if (!success)
                {
                    throw new ArgumentException("is not of a guid type");
                }
                return guid;
            }
            throw new ArgumentException("is not of a guid type");
        }

        public ContentLogStatus IdentifyStatusOfLogName(string fileName)
        {
            if (fileName == null)
            {
                return ContentLogStatus.None;
            }
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return ContentLogStatus.None;
            }
            // 36 characters matches a guid written with hyphens and no braces, so a valid parse
            // here means no prefix is present.
            if (fileName.Length == 36)
            {
                System.Guid guidWithoutPrefix;
                var success = System.Guid.TryParse(fileName, out guidWithoutPrefix);
                if (!success)
                {
                    return ContentLogStatus.None;
                }
                return ContentLogStatus.NewContentLog;
            }
            if (fileName.Length == 37)
            {
                var guidWithoutPrefix = fileName.Substring(1);
                System.Guid guid;
                var success = System.Guid.TryParse(guidWithoutPrefix, out guid);
                if (!success)
                {
                    return ContentLogStatus.None;
                }
                // The guid has already parsed, so the status now depends only on this first
                // character; an unknown character gives None.
                var prefix = fileName[0];
                return ContentLogFileConstants.GetExtensionStatus(prefix);
            }
            return ContentLogStatus.None;
        }

        /// <summary>
        /// Returns the new name without extension, or null when the input is blank or not a
        /// recognised name. A bare guid with toStatus WrittingToServer becomes "~" plus the guid.
        /// "~" plus a guid with toStatus SuccessfulUploadToDB becomes "]" plus the guid. With
        /// toStatus NewContentLog the prefix is null, and string.Format writes nothing for it, so
        /// "~" plus a guid becomes the bare guid.
        /// </summary>
        public string ModifyAppendPrefix(string fileName, ContentLogStatus toStatus)
        {
            if (fileName == null)
            {
                return null;
            }
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return null;
            }
            var requestedPrefix = ContentLogFileConstants.GetExtensionCharacter(toStatus);
            var currentStatus = IdentifyStatusOfLogName(fileName);
            if (currentStatus == ContentLogStatus.NewContentLog)
            {
                if (requestedPrefix == null)
                {
                    // A new log asked to stay new, or given a status that has no character, keeps
                    // its name unchanged.
                    return string.Format(CultureInfo.InvariantCulture, "{0}", fileName);
                }
                return string.Format(CultureInfo.InvariantCulture, "{0}{1}", requestedPrefix, fileName);
            }
            // Covers any recognised prefixed name, so the first character is the prefix to
            // replace.
            if (currentStatus != ContentLogStatus.None)
            {
                var guidWithoutPrefix = fileName.Substring(1);
                return string.Format(CultureInfo.InvariantCulture, "{0}{1}", requestedPrefix, guidWithoutPrefix);
            }
            return null;
        }
    }
}
