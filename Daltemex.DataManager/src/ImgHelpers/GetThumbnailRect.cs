/*
 * Converts a bound bitmap into a Rect at the origin with the bitmap's Width and Height, for
 * one-way bindings. A helper also encodes a System.Drawing image as PNG into a MemoryStream.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Daltemex.DataManager.ImgHelpers
{
    public class GetThumbnailRect : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            BitmapSource bitmap = value as BitmapSource;
            // Anything that is not a BitmapSource, null included, gets a 16 by 16 rectangle.
            Rect rect = new Rect(0, 0, 16, 16);

            if (bitmap != null)
                rect = new Rect(0, 0, bitmap.Width, bitmap.Height);

            return rect;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static MemoryStream ConvertImageToMemoryStream(Image img)
        {
            MemoryStream ms = new MemoryStream();
            // After Save the stream position is at its end, so a reader must rewind it first; the
            // caller owns the stream.
            img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            return ms;
        }
    }
}
