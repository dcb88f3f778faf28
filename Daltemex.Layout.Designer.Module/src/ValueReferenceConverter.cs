/*
 * Shows a reference as text and turns edited text back into the object that Provider resolves it
 * to.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Design
{
    public sealed class ValueReferenceConverter : IValueConverter
    {
        public IDataSourceProvider Provider { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return String.Empty;
            else
                return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            String reference = value as String;
            // Null or empty text converts back to an empty string without using Provider; any
            // other text needs Provider to be set first.
            if (String.IsNullOrEmpty(reference))
                return String.Empty;
            else
                return Provider.ResolveReference(reference);
        }
    }
}
