/*
 * Holds the file-backed parts of the thumbnail pipeline: a store of PNGs in one fixed folder, a
 * namer that turns a path and its write time into a store name, an icon service that draws generic
 * extension icons and recognises them again by length and CRC, and a task that asks fetchers in
 * order. The namer's output is the key the store reads and writes. IsSystemIcon can match an
 * extension only after GetIcon has drawn that extension once and recorded its signature.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Thumbnail.Interfaces;

namespace Daltemex.QuickLink.Thumbnail
{
    /// <summary>
    /// Keeps thumbnails as PNG files in App_Data/Thumbnails under the application's folder.
    /// </summary>
    public class ThumbnailFileService : IThumbnailFileService
    {
        /// <summary>
        /// Fixed once per process from the application's base directory.
        /// </summary>
        private static readonly string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Thumbnails");

        public bool TryRead(string name, out byte[] png)
        {
            var path = Path.Combine(Folder, name);
            // A missing file reads as no thumbnail rather than as an error.
            png = File.Exists(path) ? File.ReadAllBytes(path) : null;
            return png != null;
        }

        public void Save(string name, byte[] png)
        {
            // Creates the folder on the first save; a file already stored under the same name is
            // overwritten.
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(Path.Combine(Folder, name), png);
        }
    }

    /// <summary>
    /// Names a thumbnail by a hash of the file's full path and the time it was last written.
    /// </summary>
    public class ThumbnailNameProvider : IFileNameProvider
    {
        public string GetFileName(string path)
        {
            // The key is the absolute path, a bar, then the UTC write time in ticks, so a relative
            // and an absolute path to the same file give the same name, and any rewrite of the
            // file changes it.
            var key = Path.GetFullPath(path) + "|" + File.GetLastWriteTimeUtc(path).Ticks.ToString(CultureInfo.InvariantCulture);
            using (var sha = SHA1.Create())
            {
                // The 20-byte SHA-1 digest is written as 40 lowercase hex characters followed by
                // ".png".
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(key)).Select(b => b.ToString("x2", CultureInfo.InvariantCulture))) + ".png";
            }
        }
    }

    /// <summary>
    /// The generic icon of an extension: a page with the extension written on it. The length and CRC of each
    /// extension's icon are recorded the first time it is drawn, and a picture is that icon when they match.
    /// </summary>
    public class SystemIconService : ISystemIconService
    {
        private const int Size = 96;

        private readonly ISystemIconSignatureRepository _signatureRepository;

        public SystemIconService(ISystemIconSignatureRepository signatureRepository)
        {
            if (signatureRepository == null) throw new ArgumentNullException("signatureRepository");

            _signatureRepository = signatureRepository;
        }

        public byte[] GetIcon(string extension)
        {
            // ".jpg", "jpg" and "JPG" all give the label "JPG", and null gives an empty label;
            // IsSystemIcon normalises the extension the same way, so both look up the same
            // signature.
            var label = (extension ?? string.Empty).TrimStart('.').ToUpperInvariant();
            byte[] png;
            using (var bitmap = new Bitmap(Size, Size))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(Color.Transparent);
                // A white page inset 16 pixels at the sides and 4 at top and bottom; the outline
                // is one pixel narrower and shorter because DrawRectangle covers width plus one
                // pixel, which keeps it on the page.
                graphics.FillRectangle(Brushes.White, 16, 4, Size - 32, Size - 8);
                graphics.DrawRectangle(Pens.Gray, 16, 4, Size - 33, Size - 9);
                graphics.DrawString(label, font, Brushes.DimGray, new RectangleF(16, 36, Size - 32, 30), new StringFormat { Alignment = StringAlignment.Center });
                bitmap.Save(stream, ImageFormat.Png);
                png = stream.ToArray();
            }

            // Only the first drawing of a label records a signature; later drawings leave the
            // recorded one as it is.
            if (_signatureRepository.GetIconSignature(label) == null)
            {
                _signatureRepository.CreateIconSignature(new SystemIconSignature { Extension = label, ByteLength = png.Length, Crc = Crc32(png) });
            }

            return png;
        }

        public bool IsSystemIcon(string extension, byte[] png)
        {
            var signature = _signatureRepository.GetIconSignature((extension ?? string.Empty).TrimStart('.').ToUpperInvariant());
            // A missing signature or picture gives false; the lengths are compared first, so the
            // CRC is computed only for a picture of the same length.
            return signature != null && png != null && signature.ByteLength == png.Length && signature.Crc == Crc32(png);
        }

        /// <summary>
        /// The standard reflected CRC-32 computed bit by bit and returned as eight uppercase hex
        /// digits; empty data leaves crc at 0xFFFFFFFF, whose complement gives "00000000".
        /// </summary>
        private static string Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (var i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }

            return (~crc).ToString("X8", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Makes a thumbnail with the first fetcher that takes the file.
    /// </summary>
    public class ThumbnailTask : IThumbnailTask
    {
        private readonly IThumbnailFetcher[] _fetchers;

        public ThumbnailTask(IThumbnailFetcher[] fetchers)
        {
            if (fetchers == null) throw new ArgumentNullException("fetchers");

            _fetchers = fetchers;
        }

        public byte[] CreateThumbnail(string path)
        {
            // The array's order is its priority: the first fetcher that takes the file wins and
            // later ones are not asked.
            foreach (var fetcher in _fetchers)
            {
                byte[] png;
                if (fetcher.TryFetch(path, out png))
                {
                    return png;
                }
            }

            // Also null when the fetcher array is empty.
            return null;
        }
    }
}
