/*
 * Tests DateTimeHelper in three ways: which drop-down a format calls for, how its private format
 * regex cuts a format string into named pieces, and how UpdateDateTime merges a typed value with
 * the previous one when only some parts are editable.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using QuaneniaSoftware.Windows.Controls.Editors;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using Xunit;

namespace QuaneniaSoftware.Editors.Wpf30.Tests
{
    // A date/time part group is built from its format: DateTimeHelper splits the format into named pieces
    // (day, hour, literal, time separator...) and makes one part or text block per piece.
    public class DateTimeFormatTests
    {
        [Fact]
        public void Time_parts_of_a_format_are_found()
        {
            // "h:mm tt" has only time parts and gets a time editor, while adding "yyyy-MM-dd"
            // brings in date parts and a date-time editor.
            Assert.Equal(DateTimeEditBoxDefaultDropDownContentType.TimeEditor, DateTimeHelper.GetDefaultDropDownContentType("h:mm tt"));
            Assert.Equal(DateTimeEditBoxDefaultDropDownContentType.DateTimeEditor, DateTimeHelper.GetDefaultDropDownContentType("yyyy-MM-dd HH:mm"));
        }

        [Fact]
        public void Format_is_split_into_the_pieces_the_part_group_is_built_from()
        {
            // The parser is a private static field reached by reflection, so renaming it breaks
            // this test.
            var parser = (Regex)typeof(DateTimeHelper).GetField("formatPatternParser", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

            // Group 0 is the whole match and is skipped, and of the other groups only those that
            // succeeded are kept, giving one name=value entry per piece.
            var pieces = parser.Matches("dddd d/M 'at' H:mm:ss.fff tt")
                .Cast<Match>()
                .SelectMany(m => m.Groups.Cast<Group>().Select((g, i) => new { g, i }).Where(x => x.i > 0 && x.g.Success))
                .Select(x => parser.GroupNameFromNumber(x.i) + "=" + x.g.Value);

            // Spaces, the quoted 'at' (without its quotes) and '.' come out as literal pieces,
            // while '/' and ':' get their own separator names.
            Assert.Equal(new[] {
                "dayOfWeek=dddd", "literal= ", "day=d", "dateSeparator=/", "month=M", "literal= ", "literal=at", "literal= ",
                "hour=H", "timeSeparator=:", "minute=mm", "timeSeparator=:", "second=ss", "literal=.", "ticks=fff", "literal= ", "ampm=tt",
            }, pieces);
        }

        [Fact]
        public void A_time_typed_with_no_previous_value_keeps_the_time_on_the_first_day()
        {
            // Only the time is editable and there is no value to take the date from.
            var result = DateTimeHelper.UpdateDateTime(DateTimeEditableParts.Hour | DateTimeEditableParts.Minute, null, new DateTime(2024, 5, 6, 14, 30, 0));

            // With no previous value the date falls to 1 January of year 1, and the editable hour
            // and minute 14:30 come from the new value.
            Assert.Equal(new DateTime(1, 1, 1, 14, 30, 0), result);
        }

        [Fact]
        public void A_month_typed_where_the_day_is_not_editable_keeps_the_day_in_that_month()
        {
            var result = DateTimeHelper.UpdateDateTime(DateTimeEditableParts.Year | DateTimeEditableParts.Month, new DateTime(2024, 1, 31), new DateTime(2024, 2, 1));

            // Year and month come from the new value (2024-02) and day 31 from the old one, but
            // February 2024 has only 29 days, so the day becomes 29.
            Assert.Equal(new DateTime(2024, 2, 29), result);
        }
    }
}
