/*
 * Maps a file name to a media type by its extension, looking it up in a fixed case-insensitive
 * table and falling back to application/octet-stream for anything not listed.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Daltemex.QuickLink.MimeTypes
{
    /// <summary>
    /// The media types of the files signs show (images, video, audio, documents, web pages), by extension;
    /// any other file is application/octet-stream.
    /// </summary>
    public class MimeTypeProvider : IMimeTypeProvider
    {
        /// <summary>
        /// Keys include the leading dot because Path.GetExtension returns it, and OrdinalIgnoreCase
        /// lets "CLIP.MP4" find video/mp4.
        /// </summary>
        private static readonly IDictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".gif", "image/gif" }, { ".bmp", "image/bmp" },
            { ".tif", "image/tiff" }, { ".tiff", "image/tiff" }, { ".svg", "image/svg+xml" },
            { ".mp4", "video/mp4" }, { ".m4v", "video/mp4" }, { ".avi", "video/x-msvideo" }, { ".wmv", "video/x-ms-wmv" }, { ".mov", "video/quicktime" },
            { ".mpg", "video/mpeg" }, { ".mpeg", "video/mpeg" }, { ".webm", "video/webm" },
            { ".mp3", "audio/mpeg" }, { ".wav", "audio/wav" }, { ".wma", "audio/x-ms-wma" },
            { ".pdf", "application/pdf" }, { ".ppt", "application/vnd.ms-powerpoint" }, { ".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
            { ".swf", "application/x-shockwave-flash" }, { ".txt", "text/plain" }, { ".htm", "text/html" }, { ".html", "text/html" }, { ".xml", "text/xml" }
        };

        public string GetMimeType(string fileName)
        {
            string type;
            // Only the last extension counts, so "site.tar.gz" gives ".gz", which is not listed
            // and gets octet-stream; a null name becomes empty, has no extension and also gets
            // octet-stream.
            return Types.TryGetValue(Path.GetExtension(fileName ?? string.Empty), out type) ? type : "application/octet-stream";
        }
    }
}
