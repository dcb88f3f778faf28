/*
 * Maps a bound connection flag to one of a few small status images for a WPF binding, and maps
 * localized Yes/No text back to a bool. Convert reads the value's text and picks the false, true,
 * empty or unknown image. Each image is loaded through ImageDpiHelper the first time it is needed
 * and kept in a field of this converter instance, so later conversions by the same instance reuse
 * that BitmapImage. The static ToString gives Yes/No text for a bool from the same YesNoEnum
 * values that ConvertBack tests against.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using static Daltemex.Controls.Localized;
using Localized = Daltemex.Controls.Localized;
using Daltemex.Moxie.ImageResources;
using System.Windows.Media.Imaging;

namespace Daltemex.PlayerView.Common
{
    public class LocalDataConnectionConverter : IValueConverter
    {
        /// <summary>
        /// Lazily filled caches, one per image. Each stays null until its getter first runs and
        /// then holds the loaded image for the life of the instance.
        /// </summary>
        private BitmapImage _connectedBmp;
        private BitmapImage _disconnectedBmp;
        private BitmapImage _unknownBmp;
        private BitmapImage _undefinedBmp;
        private BitmapImage _emptyBmp;

        #region IValueConvertor

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Matching is done on the text form and ignores case, so a bool true, the string
                // "TRUE" and the int 1 all give the connected image. Text such as "2" or "yes"
                // falls through to the unknown image.
                string val = value.ToString();
                if (val.Equals("false", StringComparison.OrdinalIgnoreCase) ||
                    val.Equals("0", StringComparison.OrdinalIgnoreCase))
                {
                    return GetFalseImage();
                }
                else if (val.Equals("true", StringComparison.OrdinalIgnoreCase) ||
                    val.Equals("1", StringComparison.OrdinalIgnoreCase))
                {
                    return GetTrueImage();
                }
                else if (val.Equals("undefined", StringComparison.OrdinalIgnoreCase) ||
                    string.IsNullOrEmpty(val))
                {
                    // Both the text "undefined" and an empty string give the blank image, not the
                    // unknown one.
                    return GetEmptyImage();
                }
            }   
            
            // Reached for a null value and for any text not matched above.
            return UnknownImage();

        }

        private object GetEmptyImage()
        {
            if (_emptyBmp == null)
                _emptyBmp = ImageDpiHelper.GetImageResourse("Common/Colors/EmptyImage.png");
            return _emptyBmp;
        }
        private object GetUndefinedImage()
        {
            if (_undefinedBmp == null)
                _undefinedBmp = ImageDpiHelper.GetImageResourse(@"Common/Connection/Undefined_Small");
            return _undefinedBmp;
        }
        private object UnknownImage()
        {
            if (_unknownBmp == null)
                _unknownBmp = ImageDpiHelper.GetImageResourse(@"Common/Connection/Unknown_Small");
            return _unknownBmp;
        }
        private object GetFalseImage()
        {
            if (_disconnectedBmp == null)
                _disconnectedBmp = ImageDpiHelper.GetImageResourse(@"Common/Connection/False_Small");
            return _disconnectedBmp;
        }
        private object GetTrueImage()
        {
            if (_connectedBmp == null)
                _connectedBmp = ImageDpiHelper.GetImageResourse(@"Common/Connection/True_Small");
            return _connectedBmp;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a non-empty string can convert back; any other value yields null.
            string convertedYesNo = value as string;
            if (!string.IsNullOrEmpty(convertedYesNo))
            {
                // The Yes test runs first, so text that maps to Yes returns true before the No
                // test is tried. Text that maps to neither falls through to null.
                if (Localized.GetEnumFromString(convertedYesNo, YesNoEnum.Yes) == YesNoEnum.Yes)
                    return true;

                if (Localized.GetEnumFromString(convertedYesNo, YesNoEnum.No) == YesNoEnum.No)
                    return false;
            }

            return null;
        }

        #endregion

        public static string ToString(bool value)
        {
            if (value)
                return Localized.GetStringFromEnum(YesNoEnum.Yes, "Yes");
            else
                return Localized.GetStringFromEnum(YesNoEnum.No, "No");
        }
    }
}
