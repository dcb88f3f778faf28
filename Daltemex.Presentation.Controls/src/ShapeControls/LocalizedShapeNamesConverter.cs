/*
 * Converts ShapeGroupType and ShapeType values into localized display strings from
 * ShapeControlsResources. It uses CultureManager's UI culture rather than the binding's culture
 * argument.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using Daltemex.Presentation.Controls.Dialogs.Shapes;
using Infralution.Localization.Wpf;

using Daltemex.Presentation.Shapes;

namespace Daltemex.Presentation.Controls.ShapeControls
{
	public class LocalizedShapeNamesConverter : IValueConverter
	{
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ShapeGroupType)
            {
                ShapeGroupType groupType = (ShapeGroupType)value;

                return ShapeControlsResources.ResourceManager.GetString(string.Format("ShapeGroupType_{0}", groupType.ToString()),
                    CultureManager.UICulture);
            }

            // The key is a prefix plus the enum text. For a ShapeType, any non-null parameter
            // selects the description prefix: a value whose text is Line looks up
            // ShapeTypeDescr_Line, and without a parameter it looks up ShapeType_Line. A missing
            // key returns null.
            if (value is ShapeType)
            {
                ShapeType type = (ShapeType)value;

                if (parameter != null)
                {
                    return ShapeControlsResources.ResourceManager.GetString(string.Format("ShapeTypeDescr_{0}", type.ToString()),
                                CultureManager.UICulture);
                }
                else
                {
                    return ShapeControlsResources.ResourceManager.GetString(string.Format("ShapeType_{0}", type.ToString()),
                                CultureManager.UICulture);
                }
            }

            // Values of any other type pass through unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
