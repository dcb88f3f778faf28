/*
 * Maps a bound value's text to a status image. "true" or "0" gives the true image; "false", "1",
 * "undefined" or empty text gives the undefined image; anything else, and null, gives the unknown
 * image. Comparisons ignore case, so a bool true, whose text is "True", matches. Each bitmap is
 * loaded from resources on first use and then reused by this converter instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using static Daltemex.Controls.Localized;
using Daltemex.Moxie.ImageResources;

namespace Daltemex.Controls.Dialogs
{
    public class SelectedToImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// Cache fields filled lazily by the image getters. A single shared converter, like the
        /// static one GridControlHelper keeps, loads each bitmap only once.
        /// </summary>
        private BitmapImage _connectedBmp;
        private BitmapImage _disconnectedBmp;
        private BitmapImage _unknownBmp;
        private BitmapImage _undefinedBmp;
        private BitmapImage _emptyBmp;

        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                string valueString = value.ToString();
                // Calling value.ToString() lets strings, bools and numbers pass through the same
                // text comparison.
                if ((string.Compare(valueString, "true", StringComparison.OrdinalIgnoreCase) == 0) || //im not sure why this comes as true string insead of being actually bool but
                    (string.Compare(valueString, "0", StringComparison.OrdinalIgnoreCase) == 0))
                {
                    return GetTrueImage();
                }
                if ((string.Compare(valueString, "false", StringComparison.OrdinalIgnoreCase) == 0) ||
                    (string.Compare(valueString, "1", StringComparison.OrdinalIgnoreCase) == 0))
                {
                    return GetUndefinedImage();
                }

                // Empty text, such as an empty string value, lands here.
                if ((string.Compare(valueString, "undefined", StringComparison.OrdinalIgnoreCase) == 0) ||
                    (string.Compare(valueString, string.Empty, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    return GetUndefinedImage();
                }
            }


            // Reached for null and for any text not matched above.
            return UnknownImage();
        }

        //I would really like to have this in Daltemex.Resources.Image but they are creating image on demand which is not friendlt for converters. 
        private object GetEmptyImage()
        {
            if (_emptyBmp == null)
            {
                _emptyBmp = ImageDpiHelper.GetImageResourse("Common/Colors/EmptyImage.png");
            }

            return _emptyBmp;
        }

        private object GetUndefinedImage()
        {
            if (_undefinedBmp == null)
            {
                // If the resource lookup returns null, the field stays null and the lookup is
                // repeated on the next call.
                _undefinedBmp = ImageDpiHelper.GetImageResourse("Common/Connection/Undefined_FC_Small");
            }

            return _undefinedBmp;
        }

        private object UnknownImage()
        {
            if (_unknownBmp == null)
            {
                _unknownBmp = ImageDpiHelper.GetImageResourse("Common/Connection/Unknown_Small");
            }

            return _unknownBmp;
        }

        private object GetFalseImage()
        {
            if (_disconnectedBmp == null)
            {
                _disconnectedBmp = ImageDpiHelper.GetImageResourse("Common/Connection/False_Small");
            }

            return _disconnectedBmp;
        }

        private object GetTrueImage()
        {
            if (_connectedBmp == null)
            {
                _connectedBmp = ImageDpiHelper.GetImageResourse("Common/Connection/True_FC_Small");
            }

            return _connectedBmp;
        }

        /// <summary>
        /// Reads a non-empty string as a localized YesNoEnum through Localized.GetEnumFromString:
        /// Yes gives true and No gives false. Null or empty input gives null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string valueString = value as string;
            if (!string.IsNullOrEmpty(valueString))
            {
                if (Localized.GetEnumFromString<YesNoEnum>(valueString, YesNoEnum.Yes) == YesNoEnum.Yes)
                {
                    return true;
                }
                if (Localized.GetEnumFromString<YesNoEnum>(valueString, YesNoEnum.No) == YesNoEnum.No)
                {
                    return false;
                }
            }

            return null;
        }
        #endregion
    }
}
