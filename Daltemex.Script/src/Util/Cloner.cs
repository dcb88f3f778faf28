/*
 * Copies a source object's public readable and writable non-indexed properties of primitive,
 * string, decimal or Guid type onto the destination's properties of the same name.
 */
using System;
using System.Linq;

namespace Daltemex.Script.Util
{
    public static class Cloner {
        public static void CopyTo(object source, object destination, bool onlyCopyWhenDifferent) {
            // DateTime and enum properties are left out, because neither counts as primitive.
            var properties = source.GetType().GetProperties()
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && (p.PropertyType.IsPrimitive || p.PropertyType == typeof(string) || p.PropertyType == typeof(decimal) || p.PropertyType == typeof(Guid)));

            foreach (var pi in properties) {
                var sVal = pi.GetValue(source, null);
                var dpi = destination.GetType().GetProperty(pi.Name);
                var dVal = dpi.GetValue(destination, null);
                // Equals compares the boxed values, so boxed 3 and 3 count as equal and the write
                // is skipped.
                if (onlyCopyWhenDifferent == false || !Equals(sVal, dVal)) {
                    dpi.SetValue(destination, sVal, null);
                }
            }
        }
    }
}
