// Stand-in for the layout engine's data formats (Daltemex.Presentation.Data: FormatDescriptor and its kinds, Formatter):
// how a text zone shows a value read from the data (general, number, currency, percentage, scientific, text, date and
// time, custom patterns), read in the source locale and written in the display locale.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Daltemex.Presentation.Data
{
    public abstract class FormatDescriptor : INotifyPropertyChanged
    {
        string _SourceLocaleName;
        string _DisplayLocaleName;

        public event PropertyChangedEventHandler PropertyChanged;

        public abstract DataFormatDescriptorKind Kind { get; }

        public string SourceLocaleName { get { return _SourceLocaleName; } set { Set(ref _SourceLocaleName, value); } }

        public string DisplayLocaleName { get { return _DisplayLocaleName; } set { Set(ref _DisplayLocaleName, value); } }

        internal CultureInfo SourceCulture { get { return Formatter.Culture(SourceLocaleName); } }

        internal CultureInfo DisplayCulture { get { return Formatter.Culture(DisplayLocaleName); } }

        /// <summary>The display text of the value, or false when the value cannot be read as this kind.</summary>
        public abstract bool TryFormat(string value, out string formatted);

        protected void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public class GeneralFormatDescriptor : FormatDescriptor
    {
        public override DataFormatDescriptorKind Kind { get { return DataFormatDescriptorKind.General; } }

        public override bool TryFormat(string value, out string formatted)
        {
            formatted = value ?? string.Empty;
            return true;
        }
    }

    public class TextFormatDescriptor : FormatDescriptor
    {
        public override DataFormatDescriptorKind Kind { get { return DataFormatDescriptorKind.Text; } }

        public override bool TryFormat(string value, out string formatted)
        {
            formatted = value ?? string.Empty;
            return true;
        }
    }

    /// <summary>A number with a count of decimals (the base of the numeric kinds).</summary>
    public abstract class NumberFormatDescriptorBase : FormatDescriptor
    {
        int _NumberOfDecimals = 2;

        public int NumberOfDecimals { get { return _NumberOfDecimals; } set { Set(ref _NumberOfDecimals, value); } }

        public override bool TryFormat(string value, out string formatted)
        {
            double number;
            if (!double.TryParse(value, NumberStyles.Any, SourceCulture, out number))
            {
                formatted = null;
                return false;
            }
            formatted = Format(number, DisplayCulture);
            return true;
        }

        protected abstract string Format(double number, CultureInfo culture);
    }

    public class NumericFormatDescriptor : NumberFormatDescriptorBase
    {
        int _NumberNegativePattern = 1;
        bool _UseThousandsSeparator;
        string _CustomFormat;
        bool _IsCustom;

        public override DataFormatDescriptorKind Kind { get { return _IsCustom ? DataFormatDescriptorKind.CustomNumeric : DataFormatDescriptorKind.Numeric; } }

        public int NumberNegativePattern { get { return _NumberNegativePattern; } set { Set(ref _NumberNegativePattern, value); } }

        public bool UseThousandsSeparator { get { return _UseThousandsSeparator; } set { Set(ref _UseThousandsSeparator, value); } }

        public string CustomFormat { get { return _CustomFormat; } set { Set(ref _CustomFormat, value); } }

        public static NumericFormatDescriptor GetCustomNumericFormatDescriptor()
        {
            return new NumericFormatDescriptor { _IsCustom = true, CustomFormat = "0.00" };
        }

        protected override string Format(double number, CultureInfo culture)
        {
            if (_IsCustom)
                return number.ToString(CustomFormat, culture);
            var format = (NumberFormatInfo)culture.NumberFormat.Clone();
            format.NumberNegativePattern = NumberNegativePattern;
            format.NumberDecimalDigits = NumberOfDecimals;
            if (!UseThousandsSeparator)
                format.NumberGroupSeparator = string.Empty;
            return number.ToString("N", format);
        }
    }

    public class CurrencyFormatDescriptor : NumberFormatDescriptorBase
    {
        int _NegativeCurrencyPattern = 1;
        string _CurrencySymbol;

        public override DataFormatDescriptorKind Kind { get { return DataFormatDescriptorKind.Currency; } }

        public int NegativeCurrencyPattern { get { return _NegativeCurrencyPattern; } set { Set(ref _NegativeCurrencyPattern, value); } }

        public string CurrencySymbol { get { return _CurrencySymbol; } set { Set(ref _CurrencySymbol, value); } }

        protected override string Format(double number, CultureInfo culture)
        {
            var format = (NumberFormatInfo)culture.NumberFormat.Clone();
            format.CurrencyNegativePattern = NegativeCurrencyPattern;
            format.CurrencyDecimalDigits = NumberOfDecimals;
            if (CurrencySymbol != null)
                format.CurrencySymbol = CurrencySymbol;
            return number.ToString("C", format);
        }
    }

    public class PercentageFormatDescriptor : NumberFormatDescriptorBase
    {
        public override DataFormatDescriptorKind Kind { get { return DataFormatDescriptorKind.Percentage; } }

        protected override string Format(double number, CultureInfo culture)
        {
            return number.ToString("P" + NumberOfDecimals.ToString(CultureInfo.InvariantCulture), culture);
        }
    }

    public class ScientificFormatDescriptor : NumberFormatDescriptorBase
    {
        public override DataFormatDescriptorKind Kind { get { return DataFormatDescriptorKind.Scientific; } }

        protected override string Format(double number, CultureInfo culture)
        {
            return number.ToString("E" + NumberOfDecimals.ToString(CultureInfo.InvariantCulture), culture);
        }
    }

    public class DateTimeFormatDescriptor : FormatDescriptor
    {
        string _DisplayFormat = "G";
        bool _IsCustom;
        readonly List<string> _AcceptedSourceFormats = new List<string>();

        public override DataFormatDescriptorKind Kind { get { return _IsCustom ? DataFormatDescriptorKind.CustomDateTime : DataFormatDescriptorKind.DateTime; } }

        public string DisplayFormat { get { return _DisplayFormat; } set { Set(ref _DisplayFormat, value); } }

        /// <summary>Exact formats the source value is read by (empty: any the source locale reads).</summary>
        public IList<string> AcceptedSourceFormats { get { return _AcceptedSourceFormats; } }

        public static DateTimeFormatDescriptor GetCustomDateTimeFormatDescriptor()
        {
            return new DateTimeFormatDescriptor { _IsCustom = true, DisplayFormat = "yyyy-MM-dd HH:mm" };
        }

        public override bool TryFormat(string value, out string formatted)
        {
            DateTime date;
            bool read = _AcceptedSourceFormats.Count > 0
                ? DateTime.TryParseExact(value, _AcceptedSourceFormats.ToArray(), SourceCulture, DateTimeStyles.AllowWhiteSpaces, out date)
                : DateTime.TryParse(value, SourceCulture, DateTimeStyles.AllowWhiteSpaces, out date);
            formatted = read ? date.ToString(DisplayFormat, DisplayCulture) : null;
            return read;
        }
    }

    /// <summary>Formats values by a descriptor.</summary>
    public static class Formatter
    {
        public static bool TryFormat(string value, FormatDescriptor descriptor, out string formatted)
        {
            if (descriptor == null)
            {
                formatted = value ?? string.Empty;
                return true;
            }
            return descriptor.TryFormat(value, out formatted);
        }

        /// <summary>The culture's standard date and time patterns.</summary>
        public static IList<string> GetStandardDateTimeFormats(CultureInfo culture)
        {
            var formats = new List<string>();
            foreach (char standard in "dDfFgGmMtTyY")
                foreach (var pattern in (culture ?? CultureInfo.CurrentCulture).DateTimeFormat.GetAllDateTimePatterns(standard))
                    if (!formats.Contains(pattern))
                        formats.Add(pattern);
            return formats;
        }

        internal static CultureInfo Culture(string name)
        {
            if (string.IsNullOrEmpty(name))
                return CultureInfo.CurrentCulture;
            try
            {
                return CultureInfo.GetCultureInfo(name);
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.CurrentCulture;
            }
        }
    }
}
