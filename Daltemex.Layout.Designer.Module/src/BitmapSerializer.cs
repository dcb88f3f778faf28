using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Daltemex.Presentation.Design
{
    /// <summary>Writes the designer's pictures (layout and zone thumbnails) as PNG.</summary>
    internal static class BitmapSerializer
    {
        /// <summary>The size of a layout's thumbnail.</summary>
        public static readonly Size StandardSize = new Size(256, 256);

        /// <summary>Writes the picture as PNG, scaled down to fit the size (a smaller picture keeps its size).</summary>
        public static void Serialize(Stream stream, BitmapSource image, Size size)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (image == null)
                throw new ArgumentNullException("image");
            BitmapSource frame = image;
            if (size.Width > 0 && size.Height > 0 && (image.PixelWidth > size.Width || image.PixelHeight > size.Height))
            {
                double scale = Math.Min(size.Width / image.PixelWidth, size.Height / image.PixelHeight);
                frame = new TransformedBitmap(image, new ScaleTransform(scale, scale));
            }
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(frame));
            encoder.Save(stream);
        }
    }
}
