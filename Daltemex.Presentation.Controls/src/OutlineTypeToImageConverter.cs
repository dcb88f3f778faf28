/*
 * Maps a bound value to one of four large outline images in two steps. The value's type name, its
 * text and the converter parameter form a key, which is looked up as a string in the inherited
 * resource manager. That string then picks an image path. Conversion runs one way only, and a
 * missing manager, a missing key or an unmatched string yields null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using Daltemex.Moxie.ImageResources;


using Daltemex.Presentation.Shapes;

namespace Daltemex.Presentation.Controls
{
    public class OutlineTypeToImageConverter : ResourceConverter, System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            string tag = parameter as string;            
            string blob = null;

            BitmapImage result = null;
            if (value != null && TryGetResource(value.GetType().Name, value.ToString(), tag, culture, out blob))
            {
                // Only the resource strings "0" to "3" pick an image; any other text leaves result
                // null.
                switch (blob)
                {
                    case "0":
                        result = ImageDpiHelper.GetImageResourse(@"Modules/LayoutDesigner/Insert/Shapes/Outline_Solid_Large");
                        break;
                    case "1":
                        result = ImageDpiHelper.GetImageResourse(@"Modules/LayoutDesigner/Insert/Shapes/Outline_Dash_Large");
                        break;
                    case "2":
                        result = ImageDpiHelper.GetImageResourse(@"Modules/LayoutDesigner/Insert/Shapes/Outline_Dot_Large");
                        break;
                    case "3":
                        result = ImageDpiHelper.GetImageResourse(@"Modules/LayoutDesigner/Insert/Shapes/Outline_DashDot_Large");
                        break;
                }
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Builds the key from the non-empty parts joined by underscores. A value of type Foo whose
        /// text is Bar, with tag Img, looks up "Foo_Bar_Img"; with no tag it looks up "Foo_Bar".
        /// Returns false with a null result when no manager was found or the key has no string.
        /// </summary>
        private bool TryGetResource(string name, string value, string tag, CultureInfo culture, out string result)
        {
            if (this.ResourceManagerInstance != null)
            {
                StringBuilder builder = new StringBuilder(name);

                if (!string.IsNullOrEmpty(value))
                {
                    builder.Append("_");
                    builder.Append(value);
                }

                if (!string.IsNullOrEmpty(tag))
                {
                    builder.Append("_");
                    builder.Append(tag);
                }

                string resourceName = builder.ToString();
                result = this.ResourceManagerInstance.GetString(resourceName, culture);
                return object.ReferenceEquals(result, null) == false;
            }
            else
            {
                result = null;
                return false;
            }
        }




        #region IValueConverter Members

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
