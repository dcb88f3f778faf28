// Stand-in for the layout engine's services a player's or designer's zones are given (Daltemex.Presentation,
// Daltemex.Presentation.Data): where the zones run (design or play, and the data server), the formatter of bound values,
// and the converter of bound values to the type of the property they are bound to.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Data;

namespace Daltemex.Presentation
{
    public interface IEnvironmentService
    {
        /// <summary>True in a designer, false in a player (or a preview).</summary>
        bool InDesignMode { get; }

        BackboneConnection DataServer { get; }
    }

    public class EnvironmentService : IEnvironmentService
    {
        public EnvironmentService(bool inDesignMode)
        {
            InDesignMode = inDesignMode;
        }

        public bool InDesignMode { get; private set; }

        public BackboneConnection DataServer { get; set; }
    }
}

namespace Daltemex.Presentation.Data
{
    public interface IDataFormatterService
    {
        /// <summary>The value as the descriptor formats it (as it is, when the descriptor cannot format it).</summary>
        string Format(string value, FormatDescriptor descriptor);
    }

    public class DataFormaterService : IDataFormatterService
    {
        public string Format(string value, FormatDescriptor descriptor)
        {
            string formatted;
            return Formatter.TryFormat(value, descriptor, out formatted) ? formatted : value;
        }
    }

    /// <summary>Converts a bound value to the type of its property (through the type's converter); null when it cannot.</summary>
    public class DataConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || targetType == null || targetType.IsInstanceOfType(value))
                return value;
            if (targetType == typeof(string))
                return System.Convert.ToString(value, culture);
            try
            {
                var converter = TypeDescriptor.GetConverter(targetType);
                if (converter.CanConvertFrom(value.GetType()))
                    return converter.ConvertFrom(null, culture, value);
                return System.Convert.ChangeType(value, targetType, culture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is NotSupportedException || e is OverflowException)
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }

    public static class DataSourceProviderText
    {
        /// <summary>
        /// The reference a path written as text names (as a reference shows itself): a data-server locator ("||...") on
        /// the data server, an internet address on the internet, any other path on this machine; bound to the
        /// provider's source of that kind. Null for no text.
        /// </summary>
        public static IDataReference ResolveReference(this IDataSourceProvider provider, string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            string source;
            if (path.StartsWith(BackboneDataPointer.RootPath, StringComparison.Ordinal))
                source = ValueReference.BackboneSourceName;
            else if (Uri.IsWellFormedUriString(path, UriKind.Absolute) && !new Uri(path).IsFile)
                source = ValueReference.InternetSourceName;
            else
                source = ValueReference.LocalSourceName;
            return provider.ResolveReference(new ValueReference(source, path));
        }
    }
}
