/*
 * A WPF value converter that turns an image path string into an image. A path that exists on disk
 * is loaded as a BitmapImage from an absolute URI. Any other non-empty string is treated as a
 * resource name for ImageDpiHelper. Null, empty or non-string input falls back to AppImageHelper's
 * image for type 0.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using Daltemex.Data;
using Daltemex.Moxie.ImageResources;
using Daltemex.Controls.Converters;
using System.Windows.Media.Imaging;

namespace Daltemex.Controls.RelationshipLookup
{
    public class ReferenceTypeToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Non-string values become null here and fall through to the type 0 default image.
                string thumbnailPath = value as string;
                if (!string.IsNullOrEmpty(thumbnailPath))
                    return GetResolvedThumbnail(thumbnailPath);
            }

            int defaultType = 0;
            return AppImageHelper.GetImageForKnownType(defaultType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion is one-way; ConvertBack always returns null.
            return null;
        }

        public static BitmapImage GetImageFromFileSystem(string path)
        {
            try
            {
                // The URI must be absolute. A relative path that exists on disk makes this throw,
                // and the catch then returns null instead of an image.
                Uri uri = new Uri(path, UriKind.Absolute);
                return new BitmapImage(uri);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static BitmapImage GetImageFromResources(string path)
        {
            return ImageDpiHelper.GetImageResourse(path);
        }

        private object GetResolvedThumbnail(string thumbnailPath)
        {
            // still need to determine this is a thumbnail first, not an Omx->TN path.
            if (File.Exists(thumbnailPath))
                return GetImageFromFileSystem(thumbnailPath);
            else
                return GetImageFromResources(thumbnailPath);
        }

    }
}
