/*
 * Dims items the user may not view: a ReferenceItem without view permission gives an opacity of
 * 0.6. Null, other types and permitted items give 1.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Daltemex.Controls.RelationshipLookup
{
    public class ReferenceTypeToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is ReferenceItem)
            {
                ReferenceItem item = value as ReferenceItem;
                if (!item.HasViewPermission)
                    return 0.6;
            }

            // This returns a boxed int, while the dimmed case returns a boxed double.
            return 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

    }
}
