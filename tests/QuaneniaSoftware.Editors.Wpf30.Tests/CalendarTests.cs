/*
 * Checks that DateRangeCollection.FromMonthAndDayOfWeek, given a date and a weekday, yields every
 * day of that month falling on the weekday while the thread culture uses a non-Gregorian calendar;
 * here the five Thursdays seven days apart are expected.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using QuaneniaSoftware.Windows.Controls.Editors;
using Xunit;

namespace QuaneniaSoftware.Editors.Wpf30.Tests
{
    public class CalendarTests
    {
        [Fact]
        public void Every_weekday_of_the_month_is_selected_under_a_non_gregorian_culture()
        {
            // Thailand's calendar counts years from 543 BC; the dates given are Gregorian.
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("th-TH");
            try
            {
                var thursdays = DateRangeCollection.FromMonthAndDayOfWeek(new DateTime(2024, 2, 10), DayOfWeek.Thursday)
                    .SelectMany(range => range).ToList();
                Assert.Equal(new[] { 1, 8, 15, 22, 29 }, thursdays.Select(d => d.Day));
            }
            finally
            {
                // Restoring the culture in finally keeps later tests on this thread out of th-TH
                // even when the assertion fails.
                Thread.CurrentThread.CurrentCulture = old;
            }
        }
    }
}
