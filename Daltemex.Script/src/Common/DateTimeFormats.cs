/*
 * Holds a shared format string for a date with a 24-hour time and no time zone.
 */
namespace Daltemex.Script.Common
{
    public class DateTimeFormats
    {
        public const string Universal = "yyyy-MM-dd HH:mm:ss";
    }
}
