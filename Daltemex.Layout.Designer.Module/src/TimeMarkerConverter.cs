using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace Daltemex.Presentation.Design {
    /// <summary>
    /// An <see cref="IValueConverter"/> for <see cref="TimeSpan"/> time marker values.
    /// </summary>
    public sealed class TimeMarkerConverter : IValueConverter {
        /// <summary>
        /// Converts a TimeSpan value by parsing it back from its "c" formatted text.
        /// </summary>
        /// <param name="value">The TimeSpan value</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>The parsed TimeSpan</returns>
        public Object Convert(object value, Type targetType, Object parameter, CultureInfo culture) {
            if (value is TimeSpan) {
                // The result is a TimeSpan rebuilt from text, so it is a new value, not the bound
                // one.
                return TimeSpan.Parse(((TimeSpan)value).ToString(@"c"), CultureInfo.InvariantCulture);

            }
            throw new ArgumentException("Value must be a TimeSpan.", "value");
        }

        /// <summary>
        /// Converts a TimeSpan value back by parsing it from its "c" formatted text.
        /// </summary>
        /// <param name="value">The TimeSpan value</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <exception cref="ArgumentException">Thrown when the value is not a TimeSpan</exception>
        public Object ConvertBack(object value, Type targetType, Object parameter, CultureInfo culture) {
            if (value is TimeSpan) {
                // This is the same round trip as Convert, so source and target hold the same kind
                // of value.
                return TimeSpan.Parse(((TimeSpan)value).ToString(@"c"), CultureInfo.InvariantCulture);
            } throw new ArgumentException("Value must be a TimeSpan.", "value");
        }

        /// <summary>
        /// A format is tried first as typed, then again with commas turned into dots. This lets
        /// "2,5" parse as 2.5 seconds, as well as "2.5". The provider is null, so current culture
        /// rules apply. Only one fraction digit is allowed by the "f" patterns.
        /// </summary>
        public static bool TryParseTimeSpan(string stringValue, out TimeSpan timeSpan) {
            if (TimeSpan.TryParseExact(stringValue, new string[] {
                "d\\.hh\\:mm\\:ss\\.f",
                "d\\.HH\\:mm\\:ss\\.f",
                "hh\\:mm\\:ss\\.f",
                "HH\\:mm\\:ss\\.f",
                
                "d\\.hh\\:mm\\:ss",
                "d\\.HH\\:mm\\:ss",
                "hh\\:mm\\:ss",
                "HH\\:mm\\:ss",

                "mm\\:ss",
                "m\\:s",
                "m\\:ss",
                "mm\\:s",

                "ss\\.f",
                "s\\.f",

                "ss",
                "s",

                }, null, out timeSpan)) {
                return true;
            }

            // The dot in every pattern is an escaped literal, so input that used a dot already
            // matched above. This pass only helps comma input.
            stringValue = stringValue.Replace(",", ".");
            // The same formats are tried in a slightly different order. The first matching format
            // wins.
            if (TimeSpan.TryParseExact(stringValue, new string[] {
                "d\\.hh\\:mm\\:ss\\.f",
                "d\\.HH\\:mm\\:ss\\.f",
                "hh\\:mm\\:ss\\.f",
                "HH\\:mm\\:ss\\.f",
                
                "d\\.hh\\:mm\\:ss",
                "d\\.HH\\:mm\\:ss",
                "hh\\:mm\\:ss",
                "HH\\:mm\\:ss",

                "mm\\:ss",
                "m\\:s",
                "m\\:ss",
                "mm\\:s",

                "ss",
                "ss\\.f",
                "s\\.f",
                "s",

                 }, null, out timeSpan)) {
                return true;
            }
            
            // On failure, timeSpan holds the value TryParseExact left in it, which is
            // TimeSpan.Zero.
            return false;
        }
        /// <summary>
        /// This is identical to TimelineTimeToStringConverter.BuildString. Keep the two in step if
        /// either changes.
        /// </summary>
        internal static string BuildString(TimeSpan time) {
            // Format the time
            int hours = (int)time.TotalHours;
            int minutes = time.Minutes;
            double secs = time.Seconds + (int)Math.Round(time.TotalMilliseconds) % 1000 / 1000.0;
            StringBuilder sb = new StringBuilder(12);
            bool includesHours = (hours > 0);
            bool includesMinutes = (minutes > 0);
            if (includesHours) {
                sb.Append(hours.ToString("#0"));
                sb.Append(":");
                sb.Append(minutes.ToString("00"));
                sb.Append(":");
            } else if (includesMinutes) {
                sb.Append(minutes.ToString("#0"));
                sb.Append(":");
            }
            if (includesHours || includesMinutes) {
                sb.Append(secs.ToString("00.###"));
            } else {
                sb.Append(secs.ToString("#0.###"));
            }
            return sb.ToString();
        }

    }

}
