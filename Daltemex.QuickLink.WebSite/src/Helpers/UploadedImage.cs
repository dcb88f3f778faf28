using System;
using System.IO;

namespace Daltemex.QuickLink.WebSite.Helpers
{
    /// <summary>
    /// The file-name rule that the image uploads (the brand logo, layout and zone images) share.
    /// </summary>
    public static class UploadedImage
    {
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".ico", ".webp" };

        /// <summary>
        /// True when the file name ends in a known image extension, in any letter case.
        /// </summary>
        public static bool HasImageExtension(string fileName)
        {
            return Array.IndexOf(ImageExtensions, Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant()) >= 0;
        }
    }
}
