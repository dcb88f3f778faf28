/*
 * Dims rows: a ReferenceItem that is view-denied or missing gets opacity 0.5, and everything else
 * gets 1, including values that are not a ReferenceItem. It expects the whole row item, as a
 * path-less binding supplies.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Daltemex.Controls.Dialogs
{
    public class ReferenceTypeToOpacityConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ReferenceItem item = value as ReferenceItem;
            if (item != null && (item.ViewPermissionDenied || item.ItemMissing))
            {
                return .5;
            }
            else
            {
                return 1;
            }

        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
