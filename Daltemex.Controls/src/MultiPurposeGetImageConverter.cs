/*
 * Turns an image request into one of four output forms chosen by ConverterTargetImageType: the
 * bitmap itself, a bitmap decoded 16 pixels high, an Image control, or an Image control sized 16
 * by 16. The single-value form reads the form from the bound value and picks a named image from
 * the converter parameter. The multi-value form reads the form from its first value and, with no
 * parameter, asks GetTreeViewItemImageConverter for a folder icon built from the second and third
 * values. Both forms finish in ConvertToTargetType, and both ConvertBack forms throw.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Daltemex.Controls.BreadcrumbBar;
using Daltemex.Moxie.ImageResources;
using Daltemex.Data;

namespace Daltemex.Controls
{
    public class MultiPurposeGetImageConverter : IValueConverter, IMultiValueConverter
    {
        #region Convert Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Kept as the result when the parameter names none of the cases below; the three
            // recognised names are matched without case.
            BitmapImage defaultImage = ImageDpiHelper.GetImageResourse("Common/ModuleImages/DataManager_Small");
            ConverterTargetImageType requestedImageType;
            string name = parameter as string;

            // value is the conversion type
            if (value is ConverterTargetImageType)
            {
                requestedImageType = (ConverterTargetImageType)value;
            }
            else
            {
                // Without a ConverterTargetImageType there is no output form to choose, so nothing
                // is returned.
                return null;
            }

            // An empty or missing parameter yields null; any other text, known or not, yields an
            // image.
            if (!string.IsNullOrEmpty(name))
            {
                switch (name.ToUpper())
                {
                    case "COMPUTER16":
                        defaultImage = TreeImages.Computer;
                        break;
                    case "FAVORITES16":
                        defaultImage = BreadcrumbWrapper.Favorites16;
                        break;
                    case "HISTORY16":
                        defaultImage = BreadcrumbWrapper.History16;
                        break;
                }

                return ConvertToTargetType(defaultImage, requestedImageType);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Each branch returns one object; a form value matching no branch falls to the end and
        /// gets the bitmap unchanged.
        /// </summary>
        private object ConvertToTargetType(BitmapImage bitmap, ConverterTargetImageType targetType)
        {
            if (targetType == ConverterTargetImageType.ImageSource)
            {
                return bitmap;
            }
            else if (targetType == ConverterTargetImageType.ImageSource16)
            {
                // A relative source is turned into an application pack URI and reloaded; a source
                // that already contains pack keeps the original bitmap.
                string uri = string.Format("{0}{1}", "pack://application:,,,", bitmap.UriSource);
                if (!bitmap.UriSource.ToString().Contains("pack"))
                {
                    bitmap = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                }
                
                // A bitmap already 16 by 16 needs no rescaling; if reading its size throws, the
                // bitmap is returned as it is.
                try
                {
                    if (bitmap.Height == 16 && bitmap.Width == 16)
                    {
                        return bitmap;
                    }
                }
                catch (Exception)
                {
                    return bitmap;
                }

                // Decodes a fresh bitmap from the same source at 16 pixels high; with only the
                // height set the width keeps the aspect ratio, so a source 32 high and 64 wide
                // decodes to 16 high and 32 wide.
                BitmapImage scaledImage = new BitmapImage();
                try
                {
                    scaledImage.BeginInit();
                    scaledImage.DecodePixelHeight = 16;
                    scaledImage.UriSource = bitmap.UriSource;
                    scaledImage.EndInit();
                    return scaledImage;
                }
                catch (Exception)
                {
                    scaledImage.EndInit();
                    // If decoding fails, the earlier bitmap is returned instead of the scaled one.
                    return bitmap;
                }
            }
            else if (targetType == ConverterTargetImageType.Image)
            {
                // Each call builds a new Image control, so no control instance is shared between
                // bindings.
                Image image = new Image();
                image.Source = bitmap;
                return image;
            }
            else if (targetType == ConverterTargetImageType.Image16)
            {
                Image image = new Image();
                image.Source = bitmap;
                // Only the control is sized; the bitmap keeps its own pixel size and is scaled to
                // fit the 16 by 16 box.
                image.Width = 16;
                image.Height = 16;
                return image;
            }

            return bitmap;
        }

        #endregion

        #region MultiValueConverter Methods

        /// <summary>
        /// Expects values[0] as the output form, values[1] as the folder and values[2] as the
        /// folder to compare it with.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            BitmapImage defaultImage = ImageDpiHelper.GetImageResourse("Common/ModuleImages/DataManager_Small");
            ConverterTargetImageType requestedImageType;

            // check values[0] for a TreeViewShell image type
            if (values[0] is ConverterTargetImageType)
            {
                requestedImageType = (ConverterTargetImageType)values[0];
            }
            else
            {
                return null;
            }

            // Use the regular converter that just converts a folder to the correct image
            if (parameter is string && !string.IsNullOrEmpty(parameter as string))
            {
                // With a named parameter the folder values are ignored and the single-value form
                // handles the request.
                return Convert(values[0], targetType, parameter, culture);
            }

            // Parameter Null or Empty
            {
                bool isExpanded;

                GetTreeViewItemImageConverter converter = new GetTreeViewItemImageConverter();
                BackboneDataFolder backboneFolder = values[1] as BackboneDataFolder;

                if (backboneFolder != null)
                {
                    BackboneDataFolder childFolder = values[2] as BackboneDataFolder;
                    // For example, when the second and third values are the same folder,
                    // isExpanded is true and the open-folder icon is chosen; a different or null
                    // third value gives the closed icon.
                    if (childFolder != null && backboneFolder.Equals(childFolder))
                    {
                        isExpanded = true;
                    }
                    else
                    {
                        isExpanded = false;
                    }

                    // The parameter is null or empty here, and GetTreeViewItemImageConverter does
                    // not read it.
                    defaultImage = converter.Convert(new object[] { isExpanded, values[1] }, targetType, parameter, culture) as BitmapImage;
                }
                else
                {
                    // When values[1] is not a folder the inner converter returns null, so this
                    // path ends at the final null.
                    defaultImage = converter.Convert(new object[] { false, values[1] }, targetType, parameter, culture) as BitmapImage;
                }
                
                // Only a found icon is converted to the requested form; otherwise the method
                // returns null.
                if (defaultImage != null)
                {
                    return ConvertToTargetType(defaultImage, requestedImageType);
                }
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
