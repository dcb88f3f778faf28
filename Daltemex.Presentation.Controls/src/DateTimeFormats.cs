/*
 * Builds one fixed list of date/time format entries when the type is first used, and exposes it in
 * several forms: the whole list, a copy of it, and date, time and combined subsets picked out by
 * position. The first entry comes from ClockZone for the current UI culture, and empty strings
 * mark the breaks between categories.
 */
using System.Collections.Generic;
using System.Linq;
using Daltemex.Presentation.Zones;
using System.Globalization;
using Infralution.Localization.Wpf;

namespace Daltemex.Presentation.Controls
{
  public static class DateTimeFormats
  {
    public static IEnumerable<object> AllFormats { get; private set; }
    public static IEnumerable<object> UserDefinedFormats { get; private set; }

    public static IEnumerable<object> DefaultFormats { get; private set; }
    public static IEnumerable<object> DateFormats { get; private set; }
    public static IEnumerable<object> TimeFormats { get; private set; }
    public static IEnumerable<object> DateAndTimeFormats { get; private set; }

    static DateTimeFormats()
    {
      var formats = _Formats = new List<object>
        {
          
          ClockZone.GetDefaultFormat(CultureInfo.CurrentUICulture),
          "",
          "d", "D", "f", "F", // Standard date/time formats
          "", // Category seperator
          "\"Date:\" MMMM d, yyyy",
          "d-MMM-yy",
          "d MMMM, yyyy",
          "dddd, d MMMM, yyyy",
          "M/d/yy",
          "M/d/yyyy",
          "yyyy/MM/dd",
          "", // Category seperator
          "\"Time:\" h:mm:ss", "h:mm", "h:mm:ss", "H:mm:ss", "h:mm:ss tt", "h:mm:ss z", "hh:mm:ss.ff", "h\"h\" m\"m\" s\"s\""
        };

      AllFormats = formats;
      UserDefinedFormats = new object[] { };
      // ToArray takes a snapshot, so DefaultFormats keeps the initial entries even if the live
      // list behind AllFormats is changed later.
      DefaultFormats = formats.ToArray();
      // The indices are hard-coded against the list above. Slot 0 is the clock default, 2 to 5
      // hold d, D, f and F, 7 to 13 the custom date patterns and 15 to 22 the time patterns, so
      // inserting or removing any entry shifts every subset.
      TimeFormats = new object[] {formats[15], formats[16], formats[17], formats[18], formats[19], formats[20], formats[21], 
          formats[22], };
      DateFormats = new object[] {formats[2], formats[3], formats[7], formats[8], formats[9], formats[10], 
          formats[11], formats[12], formats[13]};
      // f and F sit here rather than in DateFormats because each of them includes both a date and
      // a time.
      DateAndTimeFormats = new object[] { formats[0], formats[4], formats[5] };
    }

    private static List<object> _Formats = null;
  }



}
