using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;

namespace Daltemex.Common {
    /// <summary>
    /// A type converter that allows implicit color conversion from/to the standard RGB color to 
    /// an ARGB HSB color and vice-versa.
    /// </summary>
    public sealed class HSBColorConverter : TypeConverter {
        /// <summary>
        /// This class can convert from a Color object (aka source->destination).
        /// </summary>
        /// <param name="context">ITypeDescriptorContext interface.</param>
        /// <param name="sourceType">The type of the object that is being asked of if we can convert to a destination type from it.</param>
        /// <returns>True if it is possible to convert from a Color object.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            // Only Color can be converted from, matching the single type accepted by ConvertFrom.
            return sourceType == typeof(Color);
        }

        /// <summary>
        /// This class can convert back to a Color object (aka destination->source).
        /// </summary>
        /// <param name="context">ITypeDescriptorContext interface.</param>
        /// <param name="destinationType">The type of the object that is being asked of if we can convert to it.</param>
        /// <returns>True if it is possible to convert back to a Color object.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            // Only Color can be converted to; the source value must be an HSBColor.
            return destinationType == typeof(Color);
        }

        /// <summary>
        /// Converts this HSBColor object to a corresponding Color object.
        /// </summary>
        /// <param name="value">HSB ARGB color object.</param>
        /// <returns>The Color object corresponding to the passed HSB ARGB color.</returns>
        public Color ConvertTo(HSBColor value) {
            return HSBToRGB(value);
        }

        /// <summary>
        /// Converts a Color object to its corresponding HSB ARGB color representation.
        /// </summary>
        /// <param name="value">Color object to convert to HSB ARGB.</param>
        /// <returns>HSB ARGB color corresponding to the Color parameter.</returns>
        public HSBColor ConvertFrom(Color value) {
            return RGBToHSB(value);
        }

        /// <summary>
        /// Takes an object that is either is type Color or HSBColor and converts to the respective other.
        /// </summary>
        /// <param name="context">ITypeDescriptorContext interface.</param>
        /// <param name="culture">Culture info used to interpret string values.</param>
        /// <param name="value">Object to convert from.</param>
        /// <returns>The converted object if applicable, if not the internal TypeConverter will throw an exception.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            // Any other source type, including null, throws NotSupportedException via
            // GetConvertFromException.
            if (value is Color) {
                return RGBToHSB((Color)value);
            }

            throw GetConvertFromException(value);
        }

        /// <summary>
        /// Takes an object that is either is type Color or HSBColor and converts to the respective other type.
        /// </summary>
        /// <param name="context">ITypeDescriptorContext interface.</param>
        /// <param name="culture">Culture info used to interpret string values.</param>
        /// <param name="value">Object to convert.</param>
        /// <param name="destinationType">Destination type that we desire to convert the passed value into.</param>
        /// <returns>The converted object if applicable, if not the internal TypeConverter will throw an exception.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            // Both the destination type and the value type must match; otherwise
            // GetConvertToException throws.
            if (destinationType == typeof(Color) && value is HSBColor) {
                return HSBToRGB((HSBColor)value);
            }

            throw GetConvertToException(value, destinationType);
        }

        /// <summary>
        /// Converts a standard RGB value (as a color) to its respective HSB/HSV representation.
        /// </summary>
        /// <param name="color">An ARGB color object.</param>
        /// <returns>An ARGB HSB color object.</returns>
        static HSBColor RGBToHSB(Color color) {
            // HSB components
            double hue, saturation, brightness;

            // Minimum/maximum between R, G, and B, and the difference with the maximum
            double min = Math.Min(color.R, Math.Min(color.G, color.B));
            // min and max are byte values 0 to 255, stored as double.
            double max = Math.Max(color.R, Math.Max(color.G, color.B));
            // Delta is the chroma; example R=255,G=128,B=0 gives max 255, min 0, delta 255.
            double delta = max - min;

            // Brightness (value)
            // Scaling: (0.0f,1.0f)
            brightness = max / 255.0d;

            // Delta of zero would divide by zero in the hue formulas, so greys skip them.
            if (max == 0 || delta == 0) {
                // Black or a shade of grey, so hue and saturation are 0
                hue = 0.0d;
                saturation = 0.0d;
            }
            else {
                // Calculate saturation
                if (min == 0) {
                    // With min 0 delta equals max, so this equals delta / max; it avoids the
                    // division only.
                    saturation = 1.0d;
                }
                else {
                    // Example R=200,G=100,B=50: delta 150, saturation 150/200 = 0.75.
                    saturation = delta / max;
                }

                // Scale hue from max/min and graph it onto the cylinder to determine it
                // We can represent hue as a color wheel
                // See: http://en.wikipedia.org/wiki/File:SmoothHSV.png
                // Scaling: (0.0f,359.9999999f)
                if (Math.Abs(color.R - max) < double.Epsilon) {
                    // Byte differences are promoted to int and divided by the double delta, so the
                    // result is fractional. Example R=255,G=128,B=0: (128-0)/255*60 is about 30.1.
                    hue = ((color.G - color.B) / delta) * 60;
                }
                else if (Math.Abs(color.G - max) < double.Epsilon) {
                    // Green sector centred on 120 degrees.
                    hue = 120 + (((color.B - color.R) / delta) * 60);
                }
                else {
                    // Blue sector centred on 240 degrees.
                    hue = 240 + (((color.R - color.G) / delta) * 60);
                }

                // Only the red sector can go negative when B is greater than G; adding 360 keeps
                // hue in 0 to 360.
                if (hue < 0) {
                    hue += 360;
                }
            }

            // Hue is in degrees 0 to 360, saturation and brightness in 0 to 1, and alpha is copied
            // unchanged.
            return new HSBColor(color.A, hue, saturation, brightness);
        }

        /// <summary>
        /// Converts an HSB color to its respective RGB representation.
        /// </summary>
        /// <param name="hsbColor">An ARGB HSB color with ranges (0-255), (0.0f-359.9999999f), (0.0f-1.0f), (0.0f-1.0f).</param>
        /// <returns>An ARGB color object.</returns>
        static Color HSBToRGB(HSBColor hsbColor) {
            double red = 0.0d;
            double green = 0.0d;
            double blue = 0.0d;

            // If saturation is 0, there should be no hue
            // Brightness is the only component we have to work with if saturation is 0
            if (hsbColor.Saturation == 0.0d) {
                // Grey: all three channels equal the brightness.
                red = hsbColor.Brightness;
                green = hsbColor.Brightness;
                blue = hsbColor.Brightness;
            }
            else {
                // Our extent is 6 wheel "notches"
                double h = hsbColor.Hue / 60.0d;
                // i selects one of six 60-degree sectors, and f is the position within it. Example
                // hue 90: h=1.5, i=1, f=0.5.
                int i = (int)Math.Floor(h);
                double f = h - i;

                // Calculate colors
                double p = hsbColor.Brightness * (1.0d - hsbColor.Saturation);
                // q falls and t rises across a sector, giving the moving channel.
                double q = hsbColor.Brightness * (1.0d - hsbColor.Saturation * f);
                double t = hsbColor.Brightness * (1.0d - (hsbColor.Saturation * (1.0d - f)));

                // A hue of 360 or more gives i=6 and a negative hue gives i below 0; no case
                // matches and the channels stay 0, so the result is black.
                switch (i) {
                    case 0:
                    red = hsbColor.Brightness;
                    green = t;
                    blue = p;
                    break;

                    case 1:
                    red = q;
                    green = hsbColor.Brightness;
                    blue = p;
                    break;

                    case 2:
                    red = p;
                    green = hsbColor.Brightness;
                    blue = t;
                    break;

                    case 3:
                    red = p;
                    green = q;
                    blue = hsbColor.Brightness;
                    break;

                    case 4:
                    red = t;
                    green = p;
                    blue = hsbColor.Brightness;
                    break;

                    case 5:
                    red = hsbColor.Brightness;
                    green = p;
                    blue = q;
                    break;
                }
            }

            // Channels are scaled from 0 to 1 up to 0 to 255 and rounded. Example 0.5*255 = 127.5
            // rounds to 128 by banker's rounding toward the even value.
            return Color.FromArgb(hsbColor.Alpha,
                                (byte)Math.Round(red * 255, 0),
                                (byte)Math.Round(green * 255, 0),
                                (byte)Math.Round(blue * 255, 0));
        }

        /// <summary>
        /// Converts a 6-character (RRGGBB) or 8-character (AARRGGBB) hex string to a color.
        /// </summary>
        /// <param name="hexString">A hex string of exactly 6 or 8 characters in the format RRGGBB or AARRGGBB.</param>
        /// <returns>An ARGB color object.</returns>
        static Color HexToRGB(string hexString) {
            // A null string throws NullReferenceException here. Invalid hex digits make
            // Convert.ToByte throw FormatException.
            if (hexString.Length == 6) {
                byte r = System.Convert.ToByte(hexString.Substring(0, 2), 16);
                byte g = System.Convert.ToByte(hexString.Substring(2, 2), 16);
                byte b = System.Convert.ToByte(hexString.Substring(4, 2), 16);

                return Color.FromRgb(r, g, b);
            }
            else if (hexString.Length == 8) {
                byte a = System.Convert.ToByte(hexString.Substring(0, 2), 16);
                byte r = System.Convert.ToByte(hexString.Substring(2, 2), 16);
                byte g = System.Convert.ToByte(hexString.Substring(4, 2), 16);
                byte b = System.Convert.ToByte(hexString.Substring(6, 2), 16);

                return Color.FromArgb(a, r, g, b);
            }

            throw new FormatException("Hex string must be of length 6 or 8");
        }

        /// <summary>
        /// Converts a color object back to a hex string
        /// </summary>
        /// <param name="color">An ARGB color object.</param>
        /// <returns>A hex string of exactly 8 characters in the format: AARRGGBB.</returns>
        static string RGBToHex(Color color) {
            // Always 8 characters with alpha first, so HexToRGB reads it back through its length 8
            // branch.
            return string.Format("{0:x2}{1:x2}{2:x2}{3:x2}", color.A, color.R, color.G, color.B).ToUpper();
        }
    }
}
