/*
 * Turns feed date text into a UTC DateTime. A regular expression splits RFC 822 text into day,
 * month, year, time and zone; TryGetOffset turns the zone into an offset, and the parts are joined
 * and shifted to UTC. Text the pattern rejects is tried as ISO 8601, and every failure ends in
 * DateTime.MinValue rather than an exception.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Daltemex.QuickLink.Rss.Interfaces;

namespace Daltemex.QuickLink.Rss
{
    /// <summary>
    /// Reads RSS dates (RFC 822, e.g. "Tue, 10 Jun 2003 04:00:00 GMT"): the day name and seconds may be
    /// left out, the year may have two digits, and the zone is a name (UT, GMT, EST ... PDT, Z) or an
    /// offset such as +0200.
    /// </summary>
    public class FeedPublishDateTime : IFeedPublishDateTime
    {
        /// <summary>
        /// The zone group is optional, so "10 Jun 2003 04:00" matches with an empty zone, which
        /// TryGetOffset reads as UTC.
        /// </summary>
        private static readonly Regex Rfc822 = new Regex(
            @"^\s*(?:[A-Za-z]{3},\s*)?(?<day>\d{1,2})\s+(?<month>[A-Za-z]{3})\s+(?<year>\d{2}|\d{4})\s+(?<time>\d{1,2}:\d{2}(?::\d{2})?)\s*(?<zone>[A-Za-z]+|[+-]\d{4})?\s*$");

        private static readonly string[] Months = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

        public DateTime Parse(string publishDate)
        {
            if (string.IsNullOrWhiteSpace(publishDate))
            {
                return DateTime.MinValue;
            }

            var match = Rfc822.Match(publishDate);
            if (!match.Success)
            {
                // Feeds that write ISO 8601 dates instead.
                DateTimeOffset other;
                return DateTimeOffset.TryParse(publishDate, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out other) ? other.UtcDateTime : DateTime.MinValue;
            }

            // FindIndex gives -1 for an unknown month name, which becomes 0 and is rejected below;
            // "Jun" gives 6.
            int month = Array.FindIndex(Months, m => string.Equals(m, match.Groups["month"].Value, StringComparison.OrdinalIgnoreCase)) + 1;
            TimeSpan offset;
            TimeSpan time;
            if (month == 0 || !TryGetOffset(match.Groups["zone"].Value, out offset)
                || !TimeSpan.TryParse(match.Groups["time"].Value, CultureInfo.InvariantCulture, out time))
            {
                return DateTime.MinValue;
            }

            int year = int.Parse(match.Groups["year"].Value, CultureInfo.InvariantCulture);
            if (year < 100)
            {
                // Two-digit years pivot at 50: 03 becomes 2003, 49 becomes 2049, 50 becomes 1950
                // and 99 becomes 1999.
                year += year < 50 ? 2000 : 1900;
            }

            try
            {
                // A day the month lacks, such as 31 Feb, throws here and is caught below.
                var local = new DateTime(year, month, int.Parse(match.Groups["day"].Value, CultureInfo.InvariantCulture)).Add(time);
                // For example, "Tue, 10 Jun 2003 04:00:00 EDT" gives local 04:00 with an offset of
                // -4h, so the result is 08:00 UTC.
                return new DateTimeOffset(local, offset).UtcDateTime;
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
        }

        private static bool TryGetOffset(string zone, out TimeSpan offset)
        {
            offset = TimeSpan.Zero;
            // Numeric offsets are a sign, two hour digits and two minute digits, so "-0530"
            // becomes -5h30m.
            if (zone.Length == 5 && (zone[0] == '+' || zone[0] == '-'))
            {
                int hours = int.Parse(zone.Substring(1, 2), CultureInfo.InvariantCulture);
                int minutes = int.Parse(zone.Substring(3, 2), CultureInfo.InvariantCulture);
                offset = new TimeSpan(hours, minutes, 0);
                if (zone[0] == '-')
                {
                    offset = offset.Negate();
                }

                return true;
            }

            switch (zone.ToUpperInvariant())
            {
                // An empty zone, from a date written without one, counts as UTC.
                case "":
                case "UT":
                case "UTC":
                case "GMT":
                case "Z":
                    return true;
                case "EDT":
                    offset = TimeSpan.FromHours(-4);
                    return true;
                case "EST":
                case "CDT":
                    offset = TimeSpan.FromHours(-5);
                    return true;
                case "CST":
                case "MDT":
                    offset = TimeSpan.FromHours(-6);
                    return true;
                case "MST":
                case "PDT":
                    offset = TimeSpan.FromHours(-7);
                    return true;
                case "PST":
                    offset = TimeSpan.FromHours(-8);
                    return true;
                // Any other letters, including unlisted zone names, make the whole date fail.
                default:
                    return false;
            }
        }
    }
}
