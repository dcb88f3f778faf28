using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Daltemex.Script.Module.Core
{
    /// <summary>
    /// Converts the values of an enumeration to their localized texts and back; the subclass maps
    /// each value to its resource string (GetResourceString) and each string to its value (GetEnum).
    /// GetResourceStrings lists the texts of all values, in the enumeration's order.
    /// </summary>
    public abstract class EnumToResourceStringConverter<T> : IValueConverter where T : struct
    {
        protected abstract T GetEnum(string resourceString);

        protected abstract string GetResourceString(T value);

        public string[] GetResourceStrings()
        {
            return Enum.GetValues(typeof(T)).Cast<T>().Select(GetResourceString).ToArray();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is T ? GetResourceString((T)value) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return GetEnum(value as string);
        }
    }
}
