/*
 * Converts shape enum values into bitmap icons for WPF bindings, loading each icon through
 * ImageDpiHelper from a fixed resource path. The binding parameter decides which enum the value is
 * cast to and which icon size family is used. The class has no fields, so one instance can serve
 * any number of bindings.
 */
using System;
using System.Globalization;
using System.Windows.Media.Imaging;
using Daltemex.Moxie.ImageResources;
using Daltemex.Presentation.Controls.Dialogs.Shapes;

using Daltemex.Presentation.Shapes;

namespace Daltemex.Presentation.Controls.ShapeControls
{
    public class ShapeTypeToImageConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// The parameter "groupImage" treats the value as a ShapeGroupType and returns a small
        /// icon; any other parameter, or none, treats it as a ShapeType and returns a medium icon.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string tag = parameter as string;
            BitmapImage result = null;
            ShapeGroupType shapeGroupType;
            ShapeType shapeType;

            // The string comparison is ordinal and case-sensitive, so "GroupImage" or a non-string
            // parameter falls to the ShapeType branch.
            if (tag == "groupImage")
            {
                // Casts without a check, so a value of another type throws instead of yielding
                // null.
                shapeGroupType = (ShapeGroupType)value;

                switch (shapeGroupType)
                {
                    case ShapeGroupType.Ellipse:
                        result = ImageDpiHelper.GetImageResourse(@"Modules/LayoutDesigner/Insert/Shapes/Ellipse_Small");
                        break;
                    case ShapeGroupType.Rectangle:
                        result = ImageDpiHelper.GetImageResourse(@"Modules/LayoutDesigner/Insert/Shapes/Rectangle_Small");
                        break;
                    case ShapeGroupType.Line:
                        result = ImageDpiHelper.GetImageResourse(@"Modules/LayoutDesigner/Insert/Shapes/Line_Small");
                        break;
                    case ShapeGroupType.Triangle:
                        result = ImageDpiHelper.GetImageResourse(@"Modules/LayoutDesigner/Insert/Shapes/Triangle_Small");
                        break;
                }

                // An enum value outside the listed cases returns null.
                return result;
            }
            else
            {
                // Unboxing a null value to an enum throws NullReferenceException, in either
                // branch.
                shapeType = (ShapeType)value;

                // Each listed shape maps to the Medium icon of the same name; for example,
                // ShapeType.Line loads Line_Medium.
                switch (shapeType)
                {
                    case ShapeType.Triangle:
                        result = ImageDpiHelper.GetImageResourse(@"Modules/LayoutDesigner/Insert/Shapes/Triangle_Medium");
                        break;
                    case ShapeType.Ellipse:
                        result = ImageDpiHelper.GetImageResourse(@"Modules/LayoutDesigner/Insert/Shapes/Ellipse_Medium");
                        break;
                    case ShapeType.Line:
                        result = ImageDpiHelper.GetImageResourse(@"Modules/LayoutDesigner/Insert/Shapes/Line_Medium");
                        break;
                    case ShapeType.Rectangle:
                        result = ImageDpiHelper.GetImageResourse(@"Modules/LayoutDesigner/Insert/Shapes/Rectangle_Medium");
                        break;
                }
            }

            // Only the ShapeType branch reaches this return, because the group branch returns
            // early, and an unlisted ShapeType arrives here as null.
            return result;
        }

        #endregion

        #region IValueConverter Members

        /// <summary>
        /// Only one-way bindings work; a TwoWay binding that pushes a value back from the target
        /// would throw here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
