// Stand-in for the ComponentArt XAML type converters (ComponentArt.Win.UI.Utils) that part 003's axis
// properties name: a date and time, and comma-separated lists of numbers or items, read from XAML
// attribute text in the invariant culture.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;

namespace ComponentArt.Win.UI.Utils
{
    public class DateTimeTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            return base.ConvertFrom(context, culture, value);
        }
    }

    public class DoubleCollectionTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            ObservableCollection<double> values = new ObservableCollection<double>();
            foreach (string part in text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                values.Add(double.Parse(part.Trim(), CultureInfo.InvariantCulture));
            return values;
        }
    }

    public class ObjectCollectionTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            ObservableCollection<object> items = new ObservableCollection<object>();
            foreach (string part in text.Split(','))
                items.Add(part.Trim());
            return items;
        }
    }
}
