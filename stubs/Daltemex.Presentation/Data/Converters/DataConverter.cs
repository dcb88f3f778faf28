// Stand-in for the layout engine's data converter (Daltemex.Presentation.Data.DataConverter): the converter a designer
// hands its zones to turn bound data (a cell's text, a number) into the value of the property it is bound to.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.Presentation.Data
{
    public class DataConverter : IValueConverter
    {
        /// <summary>The value as the target type: as it is when it already is one, else through the type's converter or Convert; null when it cannot be.</summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || targetType == null || targetType.IsInstanceOfType(value))
                return value;
            var converter = TypeDescriptor.GetConverter(targetType);
            try
            {
                if (converter != null && converter.CanConvertFrom(value.GetType()))
                    return converter.ConvertFrom(null, culture ?? CultureInfo.CurrentCulture, value);
                return System.Convert.ChangeType(value, Nullable.GetUnderlyingType(targetType) ?? targetType, culture ?? CultureInfo.CurrentCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is NotSupportedException || e is OverflowException || e is ArgumentException)
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
