/*
 * Converts nullable Int32Rect values to and from text holding four numbers, and merges edited
 * components into a rectangle. Parse and ToString both use Int32Helper.NumberDecimalSeparator
 * between X, Y, Width and Height, so ToString output has the shape Parse expects. ApplyPart copies
 * only the components chosen by a RectEditableParts mask.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Diagnostics.CodeAnalysis;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives
{
	internal static partial class Int32RectHelper
	{
		public static Int32Rect? Parse(string text, string propertyName)
		{
			// Use a regex to find 4 numbers
			String pattern = @"^\s*(-?(?:\d+(?:" + Int32Helper.NumberDecimalSeparator + @"\d+)?))[\s" + Int32Helper.NumberDecimalSeparator + @"]+(-?(?:\d+(?:" + Int32Helper.NumberDecimalSeparator + @"\d+)?))[\s" + Int32Helper.NumberDecimalSeparator + @"]+(-?(?:\d+(?:" + Int32Helper.NumberDecimalSeparator + @"\d+)?))[\s" + Int32Helper.NumberDecimalSeparator + @"]+(-?(?:\d+(?:" + Int32Helper.NumberDecimalSeparator + @"\d+)?))\s*$";

			// Null or empty text skips matching and yields null, as does text that fails the
			// pattern.
			if (!String.IsNullOrEmpty(text)) {
				// Parse
				Regex regEx = new Regex(pattern, RegexOptions.Singleline);
				Match match = regEx.Match(text);

				if (match.Success) {
					// Groups 1 to 4 hold X, Y, Width and Height in that order, each converted by
					// Int32Helper.ParseRequired.
					int x = Int32Helper.ParseRequired(match.Groups[1].Value, propertyName).Value;
					int y = Int32Helper.ParseRequired(match.Groups[2].Value, propertyName).Value;
					int width = Int32Helper.ParseRequired(match.Groups[3].Value, propertyName).Value;
					int height = Int32Helper.ParseRequired(match.Groups[4].Value, propertyName).Value;
					return new Int32Rect(x, y, width, height);
				}
			}

			// NOTE: Do not throw exception here
			return null;
		}

		public static string ToString(Int32Rect? value, string propertyName)
		{
			if (value.HasValue) {
				String separator = Int32Helper.NumberDecimalSeparator + " ";
				return new StringBuilder()
					.Append(Int32Helper.ToString(value.Value.X, propertyName))
					.Append(separator)
					.Append(Int32Helper.ToString(value.Value.Y, propertyName))
					.Append(separator)
					.Append(Int32Helper.ToString(value.Value.Width, propertyName))
					.Append(separator)
					.Append(Int32Helper.ToString(value.Value.Height, propertyName))
					.ToString();
			}

			return null;
		}

		public static Int32Rect? ApplyPart(RectEditableParts parts, Int32Rect? oldValue, Int32Rect? newValue)
		{
			if (RectEditableParts.All == parts) {
				return newValue;
			}

			// A null new value is returned as it is, whatever the mask.
			if (!newValue.HasValue) {
				return newValue;
			}

			Int32Rect n = newValue.Value;
			// A missing old value counts as all zeros, so unselected components become 0.
			Int32Rect o = oldValue.HasValue ? oldValue.Value : new Int32Rect(0, 0, 0, 0);

			// With parts X|Width, old (1,2,3,4) and new (5,6,7,8), the result is (5,2,7,4).
			return new Int32Rect(
				(parts & RectEditableParts.X) != 0 ? n.X : o.X,
				(parts & RectEditableParts.Y) != 0 ? n.Y : o.Y,
				(parts & RectEditableParts.Width) != 0 ? n.Width : o.Width,
				(parts & RectEditableParts.Height) != 0 ? n.Height : o.Height);
		}
	}
}
