/*
 * Makes PNG thumbnails for a path through two IThumbnailFetcher types that split files by the
 * shared Extensions list. ImageFetcher accepts exactly those extensions and scales the picture,
 * and FileFetcher accepts every other extension and returns the system icon for it, so exactly one
 * of them accepts any given path.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Daltemex.QuickLink.Thumbnail.Interfaces;

namespace Daltemex.QuickLink.Thumbnail.Generator
{
    /// <summary>
    /// Thumbnails of images: the picture scaled to fit 160 pixels, as PNG.
    /// </summary>
    public class ImageFetcher : IThumbnailFetcher
    {
        internal static readonly string[] Extensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".tif", ".tiff" };

        private const int Size = 160;

        public bool TryFetch(string path, out byte[] png)
        {
            png = null;
            if (!Extensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase))
            {
                return false;
            }

            using (var image = Image.FromFile(path))
            {
                // Fits the longer side to 160 without enlarging: 800x600 gives a scale of 0.2 and
                // 160x120, while 100x50 keeps a scale of 1.
                var scale = Math.Min(1.0, Math.Min((double)Size / image.Width, (double)Size / image.Height));
                // Math.Max keeps each side at least 1 pixel, so 2000x10 scales by 0.08 to 160x1
                // instead of 160x0.
                using (var thumbnail = new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale))))
                using (var stream = new MemoryStream())
                {
                    thumbnail.Save(stream, ImageFormat.Png);
                    png = stream.ToArray();
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Thumbnails of the other files: the generic icon of their extension.
    /// </summary>
    public class FileFetcher : IThumbnailFetcher
    {
        private readonly ISystemIconService _systemIconService;

        public FileFetcher(ISystemIconService systemIconService)
        {
            if (systemIconService == null) throw new ArgumentNullException("systemIconService");

            _systemIconService = systemIconService;
        }

        public bool TryFetch(string path, out byte[] png)
        {
            png = null;
            if (ImageFetcher.Extensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase))
            {
                return false;
            }

            // The extension keeps its dot, e.g. ".docx", and a name without one passes an empty
            // string.
            png = _systemIconService.GetIcon(Path.GetExtension(path));
            return true;
        }
    }
}
