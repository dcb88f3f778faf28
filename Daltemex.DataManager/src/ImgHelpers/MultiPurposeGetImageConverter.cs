/*
 * Picks a tree or menu image and returns it in the form named by a ConverterTargetType: the bitmap
 * itself, a 16-pixel image source, or an Image control. The single-value Convert chooses the image
 * from the parameter string. The multi-value Convert defers to it when a parameter is given;
 * otherwise it asks GetTreeViewItemImageConverter for the image of a bound object, saying whether
 * that object equals the bound current folder. Both routes end in ConvertToTargetType, which
 * shapes the bitmap into the requested form.
 */
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.Moxie.ImageResources;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Daltemex.DataManager.ImgHelpers
{
    public class MultiPurposeGetImageConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapImage bitmapImage = Daltemex.Controls.TreeImages.Dataserver;

            ConverterTargetType convertTargetType;
            string imgName = parameter as string;

            // The bound value carries the wanted output form, not the image; any other value
            // yields null.
            if (value is ConverterTargetType)
                convertTargetType = (ConverterTargetType)value;
            else
                return null;


            if (!string.IsNullOrEmpty(imgName))
            {
                // The name is upper-cased, so matching ignores case. A non-empty name outside
                // these three keeps the Dataserver default, and an empty name yields null.
                switch (imgName.ToUpper())
                {
                    case "COMPUTER16":
                        bitmapImage = Daltemex.Controls.TreeImages.Computer;
                        break;
                    case "FAVORITES16":
                        bitmapImage = DataManagerImages.Favorites16;
                        break;
                    case "HISTORY16":
                        bitmapImage = DataManagerImages.History16;
                        break;
                        
                }
                return ConvertToTargetType(bitmapImage, convertTargetType);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private object ConvertToTargetType(BitmapImage bitmap, ConverterTargetType targetType)
        {
            
            if (targetType == ConverterTargetType.BitmapImage)
                return bitmap;

            else if (targetType == ConverterTargetType.ImageSource16)
            {
                string uriSourceString = string.Format("{0}{1}","pack://application:,,,", bitmap.UriSource);

                if (!bitmap.UriSource.ToString().Contains("pack"))
                    bitmap = new BitmapImage(new Uri(uriSourceString, UriKind.RelativeOrAbsolute));

                try
                {
                    // An image that is already 16 by 16 is returned as is; if reading its size
                    // throws, the bitmap is returned without resizing.
                    if (bitmap.Height == 16 && bitmap.Width == 16)
                        return bitmap;
                }
                catch (Exception)
                {
                    return bitmap;
                }
                BitmapImage Image16 = new BitmapImage();
                try
                {
                    Image16.BeginInit();
                    // Only the height is set, so WPF keeps the aspect ratio and scales the width.
                    // On failure the half-built copy is closed and the bitmap is returned without
                    // resizing.
                    Image16.DecodePixelHeight = 16;
                    Image16.UriSource = bitmap.UriSource;
                    Image16.EndInit();
                    return Image16;
                }
                catch (Exception)
                {
                    Image16.EndInit();
                    return bitmap;
                }
            }
            else if (targetType == ConverterTargetType.Image)
                return new System.Windows.Controls.Image() { Source = bitmap };
            else if (targetType == ConverterTargetType.Image16)
                return new System.Windows.Controls.Image() { Source = bitmap, Width = 16, Height = 16 };
            else
                return bitmap;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapImage bitmapImage = Daltemex.Controls.TreeImages.Dataserver;

            ConverterTargetType convertTargetType;

            // values[0] holds the output form, values[1] the object to draw and values[2] the
            // current folder; values[2] is read only when values[1] is a folder.
            if (values[0] is ConverterTargetType)
                convertTargetType = (ConverterTargetType)values[0];
            else
                return null;

            // A non-empty string parameter passes values[0] to the single-value Convert, so the
            // parameter name takes precedence over the bound object.
            if (parameter is string && !string.IsNullOrEmpty(parameter as string))
                return this.Convert(values[0], targetType, parameter, culture);

            bool current;
            GetTreeViewItemImageConverter converter = new GetTreeViewItemImageConverter();

            if (values[1] is BackboneDataFolder)
            {
                // The object counts as current only when both values are folders and Equals
                // returns true; an object that is not a folder is always passed as not current.
                if (values[2] is BackboneDataFolder && (values[1] as BackboneDataFolder).Equals(values[2] as BackboneDataFolder))
                    current = true;
                else
                    current = false;

                bitmapImage = converter.Convert(new object[] { current, values[1] }, targetType, parameter, culture) as BitmapImage;
            }
            else
                bitmapImage = converter.Convert(new object[] { false, values[1] }, targetType, parameter, culture) as BitmapImage;

            // A result that is not a BitmapImage yields null instead of being converted.
            if (bitmapImage != null)
                return ConvertToTargetType(bitmapImage, convertTargetType);

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }               
    }
}
