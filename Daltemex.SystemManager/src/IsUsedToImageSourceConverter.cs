/*
 * Maps a boolean-like bound value to an image for grid cells. Text equal to "True" in any case
 * gets the used-state image, and anything else, including null, gets a blank image. Both images
 * are loaded through ImageDpiHelper on first use and cached per converter instance. ConvertBack
 * turns localized yes/no text back into a bool. The static helpers build a relative resource URI
 * for this assembly and format a bool as localized Yes or No.
 */
using System;
using System.Windows.Data;
using System.Reflection;
using System.Windows.Media.Imaging;
using System.Globalization;
using static Daltemex.Controls.Localized;
using Daltemex.Moxie.ImageResources;

namespace Daltemex.SystemManager
{
    public class IsUsedToImageSourceConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                string text = value.ToString();
                // true.ToString() is "True". With the ignore-case flag, "true" and "TRUE" match as
                // well.
                if (string.Compare(text, true.ToString(), true) == 0)
                {
                    return GetIsUSedImage();
                }
            }

            return GetBlankImage();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Input that is not a string, or is empty, returns null rather than a bool.
            string text = value as string;

            if (!string.IsNullOrEmpty(text))
            {
                // The text is checked first with Yes as the fallback argument, then with No.
                if (text.GetEnumFromString(YesNoEnum.Yes) == YesNoEnum.Yes)
                {
                    return true;
                }

                if (text.GetEnumFromString(YesNoEnum.No) == YesNoEnum.No)
                {
                    return false;
                }
            }

            return null;
        }

 
        #endregion
        
        public static BitmapImage GetImageFromLocalResource(string imageFileName)
        {
            // The first comma-separated part of the assembly's full name is its simple name. For
            // "image.png" this gives a path like "/Daltemex.SystemManager;Component/image.png".
            string[] aNames = Assembly.GetExecutingAssembly().FullName.Split(',');

            if (aNames.Length > 0)
                return new BitmapImage(new Uri(string.Format("/{0};Component/{1}", aNames[0], imageFileName), UriKind.Relative));

            return null;
        }

        public static string ToString(bool value)
        {
	        if (value == true)
            {
		        // The literal string is passed as the fallback text for GetStringFromEnum.
		        return YesNoEnum.Yes.GetStringFromEnum("Yes");
            }

	        return YesNoEnum.No.GetStringFromEnum("No");
	    }
        
      /// <summary>
      /// Created on the first blank result and reused after that; the used-state image below is
      /// cached the same way.
      /// </summary>
      private BitmapImage _EmptyBmp; 
      private object GetBlankImage()
      {
        if (_EmptyBmp == null)
        {
          _EmptyBmp = ImageDpiHelper.GetImageResourse("Common/Colors/EmptyImage.png");
        }
        return _EmptyBmp;
      }

      private BitmapImage _IsUsedBmp;
      private object GetIsUSedImage()
      {
          if(_IsUsedBmp == null)
          {
              _IsUsedBmp = ImageDpiHelper.GetImageResourse("Common/Connection/True_Small");
          }
          return _IsUsedBmp;
      }

      
    }
}
