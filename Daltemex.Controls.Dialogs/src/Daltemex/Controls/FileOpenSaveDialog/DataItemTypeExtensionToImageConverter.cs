/*
 * Maps a data item's type extension string to the URI of an icon embedded in this assembly, for
 * use as a one-way WPF binding converter. Convert hands the bound value to
 * GetImageUriForExtention. That method tests the extension against fixed names and two lists in a
 * fixed order. GetImageUriFromLocalResource then turns the chosen image path into a component
 * resource URI.
 */
using System;
using System.Reflection;
using System.Windows.Data;

namespace Daltemex.Controls.FileOpenSaveDialog
{
   public class DataItemTypeExtensionToImageConverter : IValueConverter
   {
      #region Private data

      private const string DataServer96 = "images/Data Server96.png";
      private const string Flash96 = "images/Flash96.png";
      private const string Image96 = "images/Image96.png";
      private const string Media96 = "images/Media96.png";
      private const string Playlist96 = "images/Playlist96.png";
      private const string Schedule96 = "images/Schedule96.png";
      private const string Script96 = "images/Script96.png";
      private const string Video96 = "images/Video96.png";
      private const string Wayfinding96 = "images/Wayfinding96.png";
      private const string Layout96 = "images/Designer64.png";
      private const string Sheet96 = "images/Sheet.png";

      /// <summary>
      /// Comma-separated extension lists, tested with a case-insensitive substring search rather
      /// than a split, so "jpg" matches because it appears inside the text.
      /// </summary>
      private const string ImageTypes = "BMP,JPG,JPEG,JPE,GIF,PNG,ICO,HDP,TIF";
      private const string VideoTypes = "AVI,MPG,MPA,MPEG,M1V,MPE,IVF,WMV,ASF,WM,WMA";

      private const string DataConverters = "images/Data 16x16.png";
      #endregion

      /// <summary>
      /// Builds a relative resource URI by prefixing the image path with the executing assembly's
      /// simple name. For an assembly named X and "images/Image96.png", the result is
      /// "/X;Component/images/Image96.png".
      /// </summary>
      public static Uri GetImageUriFromLocalResource(string imgFileName)
      {
         // FullName has the form "Name, Version=..., Culture=..., PublicKeyToken=...", so the
         // first piece of the split is the simple name.
         string[] names = Assembly.GetExecutingAssembly().FullName.Split(new char[] { ',' });
         Uri _imageUri = null;

         if (names.Length != 0)
         {
            string fileLoc = string.Format("/{0};Component/{1}", names[0], imgFileName);
            _imageUri = new Uri(fileLoc, UriKind.Relative);
         }

         return _imageUri;
      }

      /// <summary>
      /// This function returns an image uri that corresponds to the file extension that has been passed in
      /// </summary>
      /// <param name="extension">extension whose image is sought</param>
      /// <returns>Uri of the image</returns>
      private Uri GetImageUriForExtention(string extension)
      {
         Uri _imageUri = null;

         // A null or empty extension falls through to the data server icon.
         if (!string.IsNullOrEmpty(extension))
         {
            // Branches are tested top to bottom and the first match wins. Exact names are checked
            // before the substring lists, and "convert" is checked after them.
            if (string.Compare(extension, "LAYOUT", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
               _imageUri = GetImageUriFromLocalResource(Layout96);
            }
            else if (string.Compare(extension, "MMAP", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
               _imageUri = GetImageUriFromLocalResource(Wayfinding96);
            }
            else if (string.Compare(extension, "SCHED", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
               _imageUri = GetImageUriFromLocalResource(Schedule96);
            }
            else if (string.Compare(extension, "PLAY", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
               _imageUri = GetImageUriFromLocalResource(Playlist96);
            }
            else if (string.Compare(extension, "SCRIPT", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
               _imageUri = GetImageUriFromLocalResource(Script96);
            }
            else if (string.Compare(extension, "SWF", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
               _imageUri = GetImageUriFromLocalResource(Flash96);
            }
            else if (string.Compare(extension, "sheet", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
               _imageUri = GetImageUriFromLocalResource(Sheet96);
            }
            else if (ImageTypes.IndexOf(extension, StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
               _imageUri = GetImageUriFromLocalResource(Image96);
            }
            else if (VideoTypes.IndexOf(extension, StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
               _imageUri = GetImageUriFromLocalResource(Media96);
            }
            else if (string.Compare(extension, "convert", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
               _imageUri = GetImageUriFromLocalResource(DataConverters);
            }
            else
            {
               // Any extension not matched above gets the data server icon as the default.
               _imageUri = GetImageUriFromLocalResource(DataServer96);
            }
         }
         else
         {
            _imageUri = GetImageUriFromLocalResource(DataServer96);
         }

         return _imageUri;
      }
      #region IValueConverter Members

      /// <summary>
      /// A value that is not a string becomes null through the cast and therefore yields the
      /// default data server icon.
      /// </summary>
      public object Convert(object value, Type targetType, object parameter,
                                System.Globalization.CultureInfo culture)
      {
         return GetImageUriForExtention(value as string);
      }

      /// <summary>
      /// Only source-to-target conversion is supported, so a two-way binding on this converter
      /// throws here.
      /// </summary>
      public object ConvertBack(object value, Type targetType, object parameter,
                                    System.Globalization.CultureInfo culture)
      {
         throw new NotSupportedException();
      }
      #endregion
   }
}
