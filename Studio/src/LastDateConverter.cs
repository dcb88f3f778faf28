/*
 * Turns text with date and time fields at fixed positions into the UI culture's full date and
 * short time pattern ("f") for display in a binding. Empty text, text whose second character sorts
 * at or after 'a', text with no space and values that don't form a valid date all come back
 * unchanged. The year is read from characters 0–3, the month from 5–6 and the day from 8–9, then
 * after the first space the hour from 0–1 and the minute from 3–4.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Infralution.Localization.Wpf;

namespace Daltemex.Studio
{
    public sealed class LastDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string dateStr = (string)value;
            if (!string.IsNullOrEmpty(dateStr))
            {

                if (dateStr[1].CompareTo('a') >= 0)
                {
                    //Hand non-date text (such as n/a) back as it is...
                    return dateStr;
                }

                return LocalizedDataTimeString(dateStr);
            }

            return dateStr;
        }

        private string LocalizedDataTimeString(string dateStr)
        {
            if (dateStr.IndexOf(" ") < 0) return dateStr;
            var dateString = dateStr.Substring(0, dateStr.IndexOf(" "));
            var timeString = dateStr.Substring(dateStr.IndexOf(" ") + 1);

            int hour, minute, year, month, day;

            hour = DateTime.Now.Hour;
            // int.TryParse writes 0 when it fails, so a non-numeric field becomes 0 and does not
            // keep the current-time default. A month or day of 0 then makes the DateTime
            // constructor throw, and the input is returned as it was.
            int.TryParse(timeString.Substring(0, 2), out hour);

            minute = DateTime.Now.Minute;
            int.TryParse(timeString.Substring(3, 2), out minute);

            year = DateTime.Now.Year;
            int.TryParse(dateString.Substring(0, 4), out year);

            month = DateTime.Now.Month;
            int.TryParse(dateString.Substring(5, 2), out month);

            day = DateTime.Now.Year;
            int.TryParse(dateString.Substring(8, 2), out day);


            DateTime nDate;
            try
            {
                nDate = new DateTime(year, month, day, hour, minute, 0);

                // Neutral cultures carry no date formats, so for them the thread's current culture
                // formats the value instead.
                return CultureManager.UICulture.IsNeutralCulture ? nDate.ToString("f") : nDate.ToString("f", CultureManager.UICulture);
            }
            catch (Exception)
            {
            }

            return dateStr;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
