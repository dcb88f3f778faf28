using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace Daltemex.Presentation.Design {
    /// <summary>
    /// An <see cref="IValueConverter"/> to convert <see cref="TimeSpan"/> values to string.
    /// </summary>
    /// <remarks>
    /// <para>When converting to a string, the TimeSpan will be displayed depending on its value as:</para>
    /// <list type="bullet">
    /// <item>h:mm:ss</item>
    /// <item>m:ss</item>
    /// <item>s</item>
    /// </list>
    /// </remarks>
    public sealed class TimelineTimeToStringConverter : IValueConverter {
        /// <summary>
        /// Converts a TimeSpan value to a string.
        /// </summary>
        /// <param name="value">The TimeSpan value</param>
        /// <param name="targetType">string</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>The TimeSpan formatted as a string</returns>
        public Object Convert(object value, Type targetType, Object parameter, CultureInfo culture) {
            // Only a boxed TimeSpan is accepted. Null or any other type throws rather than showing
            // empty text, so a binding to a wrong source type fails loudly.
            if (value is TimeSpan) {
                TimeSpan time = (TimeSpan)value;
                return BuildString(time);                
            }
            throw new ArgumentException("Value must be a TimeSpan.", "value");
        }

        /// <summary>
        /// This converter does not support converting the string value back to a TimeSpan value. This method will throw a <see cref="NotSupportedException"/>.
        /// </summary>
        /// <param name="value">string</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <exception cref="NotSupportedException">Always thrown by this method</exception>
        public Object ConvertBack(object value, Type targetType, Object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }

        
        /// <summary>
        /// Days are folded into the hour count, and the seconds part keeps up to three decimals.
        /// For example, 1d 2h 3m 4.5678s gives "26:03:04.568", 65s gives "1:05", and 4.25s gives
        /// "4.25".
        /// </summary>
        internal static string BuildString(TimeSpan time) {
            // Format the time
            int hours = (int)time.TotalHours;
            int minutes = time.Minutes;
            // The fraction comes from total milliseconds rounded to a whole millisecond, so
            // sub-millisecond ticks are rounded, not cut off.
            double secs = time.Seconds + (int)Math.Round(time.TotalMilliseconds) % 1000 / 1000.0;
            StringBuilder sb = new StringBuilder(12);
            // Minutes are shown only when non-zero or when hours are shown. Hours are shown only
            // when the whole hour count is positive.
            bool includesHours = (hours > 0);
            bool includesMinutes = (minutes > 0);
            if (includesHours) {
                sb.Append(hours.ToString("#0"));
                sb.Append(":");
                sb.Append(minutes.ToString("00"));
                sb.Append(":");
            }
            else if (includesMinutes) {
                sb.Append(minutes.ToString("#0"));
                sb.Append(":");
            }
            // Seconds are padded to two digits once a colon precedes them, and left bare when they
            // stand alone. The numbers are formatted with the current culture, so the decimal
            // separator may be a comma.
            if (includesHours || includesMinutes) {
                sb.Append(secs.ToString("00.###"));
            }
            else {
                sb.Append(secs.ToString("#0.###"));
            }
            return sb.ToString();
        }

    }

}
