/*
 * Turns a bound string into an image. A path naming an existing file is loaded from disk, and any
 * other non-empty string is treated as a resource key. Null, empty or non-string values get the
 * image that AppImageHelper returns for 0.
 */
using System;
using System.IO;
using System.Windows.Data;
using Daltemex.Controls.Converters;
using Daltemex.Moxie.ImageResources;
using System.Windows.Media.Imaging;

namespace Daltemex.Controls.Dialogs
{
    public class ReferenceTypeToImageSourceConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (value != null)
            {
                string strValue = value as string;
                if (!string.IsNullOrEmpty(strValue))
                {
                    return GetResolvedThumbnail(strValue);
                }
            }

            return AppImageHelper.GetImageForKnownType(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion

        public static BitmapImage GetImageFromFileSystem(string path)
        {
            try
            {
                // Any exception from building the absolute Uri or the bitmap makes this return
                // null instead of throwing.
                Uri tmp = new Uri(path, UriKind.Absolute);
                return new BitmapImage(tmp);
            }
            catch (Exception)
            {

            }

            return null;
        }

        public static BitmapImage GetImageFromResources(string path)
        {
            return ImageDpiHelper.GetImageResourse(path);
        }

        private object GetResolvedThumbnail(string thumbnailPath)
        {
            // File.Exists returns false for null or invalid paths and resolves relative ones
            // against the current directory. Such strings go to the resource lookup.
            if (File.Exists(thumbnailPath))
            {
                return GetImageFromFileSystem(thumbnailPath);
            }
            else
            {
                return GetImageFromResources(thumbnailPath);
            }
        }
    }
}
