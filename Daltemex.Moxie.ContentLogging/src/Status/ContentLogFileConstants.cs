/*
 * Defines the single-character prefixes that mark a content log file's processing stage in its
 * file name, and converts between those characters and ContentLogStatus values. A file named by a
 * bare guid is a new log and has no prefix, so NewContentLog has no character. Every other stage
 * puts one character before the guid. StatusConverter uses these mappings to read and rewrite
 * names. The '~' used for WrittingToServer is the same character FileStatusManager puts in front
 * of a file while it is being saved.
 */
using System.Web;
namespace Daltemex.Moxie.ContentLogging.Status
{
    public static class ContentLogFileConstants
    {
        /// <summary>
        /// Holds the six prefix characters. The constants below are compile-time values, so the
        /// array gets the right characters even though it is declared before them.
        /// </summary>
        public static readonly char[] Prefixes = new char[]
        {
            ContentLogFileConstants.WrittingToServer, ContentLogFileConstants.SuccessfulBatchUnpack,
            ContentLogFileConstants.UnsuccessfulBatchUnpack, ContentLogFileConstants.SuccessfulUploadToDB,
            ContentLogFileConstants.UnsuccessfulUploadToDB, ContentLogFileConstants.ReadContentLog
        };

        public const char WrittingToServer = '~';

        public const char SuccessfulBatchUnpack = '{';
        public const char UnsuccessfulBatchUnpack = '}';

        public const char SuccessfulUploadToDB = ']';
        public const char UnsuccessfulUploadToDB = '[';

        public const char ReadContentLog = '$';

        /// <summary>
        /// Returns null for NewContentLog and for any value not listed, which callers read as "no
        /// prefix". StatusConverter.ModifyAppendPrefix relies on that null to strip an existing
        /// prefix.
        /// </summary>
        public static char? GetExtensionCharacter(ContentLogStatus status)
        {
            switch (status)
            {
                case ContentLogStatus.WrittingToServer:
                    return WrittingToServer;
                case ContentLogStatus.NewContentLog:
                    return null;
                case ContentLogStatus.SuccessfulBatchUnpack:
                    return SuccessfulBatchUnpack;
                case ContentLogStatus.UnsuccessfulBatchUnpack:
                    return UnsuccessfulBatchUnpack;
                case ContentLogStatus.SuccessfulUploadToDB:
                    return SuccessfulUploadToDB;
                case ContentLogStatus.UnsuccessfulUploadToDB:
                    return UnsuccessfulUploadToDB;
                case ContentLogStatus.ReadContentLog:
                    return ReadContentLog;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Reverses GetExtensionCharacter for the six prefixed stages, and any other character maps
        /// to None. NewContentLog is never returned here, because a new log has no prefix character
        /// to pass in.
        /// </summary>
        public static ContentLogStatus GetExtensionStatus(char extension)
        {
            switch (extension)
            {
                case WrittingToServer:
                    return ContentLogStatus.WrittingToServer;

                case SuccessfulBatchUnpack:
                    return ContentLogStatus.SuccessfulBatchUnpack;
                case UnsuccessfulBatchUnpack:
                    return ContentLogStatus.UnsuccessfulBatchUnpack;
                case ReadContentLog:
                    return ContentLogStatus.ReadContentLog;

                case SuccessfulUploadToDB:
                    return ContentLogStatus.SuccessfulUploadToDB;
                case UnsuccessfulUploadToDB:
                    return ContentLogStatus.UnsuccessfulUploadToDB;
                default:
                    return ContentLogStatus.None;
            }
        }

        public static string GetContentLogExtension()
        {
            return ".ContentLog";
        }

        public static string GetCompressionExtension()
        {
            return ".Zip";
        }
    }
}
