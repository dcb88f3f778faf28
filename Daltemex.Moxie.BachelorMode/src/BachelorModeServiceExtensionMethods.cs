/*
 * Lets callers store and read typed values through a service that holds only strings. Values are
 * turned into culture-invariant text on the way in and parsed back on the way out. Guid and
 * TimeSpan are parsed with their own TryParse; every other type goes through Convert.ChangeType. A
 * read never throws on bad text and reports false with the default value instead.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Daltemex.Moxie.BachelorMode
{
    public static class BachelorModeServiceExtensionMethods
    {
        public static void SetValue<T>(
           this IBachelorModeService service, string key, T value)
        {
            string serialized = "";

            // A DateTime is written with a fixed pattern that keeps seven fractional-second
            // digits, so the stored text does not depend on the current culture.
            if (typeof(T) == typeof(DateTime))
            {
                DateTime dateValue = (DateTime)(object)value;

                serialized = dateValue.ToString(
                    "yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture);
            }
            else
            {
                serialized = Convert.ToString(
                    value, CultureInfo.InvariantCulture);
            }

            service.SetValue(key, serialized);
        }

        public static bool TryGetValue<T>(this IBachelorModeService service,
            string key, [System.Runtime.InteropServices.Out()] out T value)
        {
            if (service.TryGetValue(key, out string serialized) == false)
            {
                value = default;
                return false;
            }

            try
            {
                // Guid and TimeSpan need their own TryParse because Convert.ChangeType cannot
                // convert a string to these types.
                if (typeof(T) == typeof(Guid))
                {
                    if (Guid.TryParse(serialized, out Guid guidValue))
                    {
                        value = (T)(object)guidValue;

                        return true;
                    }
                }
                else if (typeof(T) == typeof(TimeSpan))
                {
                    if (TimeSpan.TryParse(serialized, out TimeSpan timeSpan))
                    {
                        value = (T)(object)timeSpan;

                        return true;
                    }
                }
                else
                {
                    value = (T)Convert.ChangeType(
                        serialized, typeof(T), CultureInfo.InvariantCulture);

                    return true;
                }

                // This is reached only when the Guid or TimeSpan text failed to parse.
                value = default;

                return false;
            }
            catch (Exception)
            {
                value = default;
                return false;
            }
        }

    }
}
