#region Using Directives

using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

#endregion

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

	/// <summary>
	/// Provides helpful methods for working with <see cref="Rect"/> instances.
	/// </summary>
	internal static partial class RectHelper {

		/// <summary>
		/// Creates and returns a new <see cref="Rect"/> by attempting to parse the specified string.
		/// </summary>
		/// <param name="text">The string to parse.</param>
		/// <param name="numberDecimalSeparatorText">
		/// The text to recognize as the default number decimal separator.  If <c>null</c> or empty,
		/// all three separators (period, comma, and <see cref="NumberFormatInfo.NumberDecimalSeparator"/>) will be checked.
		/// </param>
		/// <returns>The newly created <see cref="Rect"/> if the parse was successful; otherwise, <c>null</c>.</returns>
		public static Rect? Parse(string text, string numberDecimalSeparatorText) {
			if (!string.IsNullOrEmpty(text)) {
				string pattern = string.Format(
					CultureInfo.InvariantCulture,
					@"^\s*([^\s{0}]+)[\s{0}]+?([^\s{0}]+)[\s{0}]+?([^\s{0}]+)[\s{0}]+?([^\s{0}]+)\s*$",
					DoubleHelper.NumberDecimalSeparator
				);
				Regex regex = new Regex(pattern, RegexOptions.Singleline);
				Match match = regex.Match(text);
				if (match.Success) {
					// Check each group
					double x = DoubleHelper.Parse(match.Groups[1].Value, numberDecimalSeparatorText).Value;
					double y = DoubleHelper.Parse(match.Groups[2].Value, numberDecimalSeparatorText).Value;
					double width = DoubleHelper.Parse(match.Groups[3].Value, numberDecimalSeparatorText).Value;
					double height = DoubleHelper.Parse(match.Groups[4].Value, numberDecimalSeparatorText).Value;
					return new Rect(x, y, width, height);
				}
				else {
					// Not a match
					return null;
				}
			}
			else {
				// No string to test
				return null;
			}
		}

		/// <summary>
		/// Returns a string representation of the specified <see cref="Rect"/>.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="numberDecimalSeparatorText">The text to recognize as the default number decimal separator.</param>
		/// <returns>
		/// A string representation of the specified <see cref="Rect"/> or <c>null</c> if the
		/// <paramref name="value"/> is null.
		/// </returns>
		public static string Format(Rect? value, string numberDecimalSeparatorText) {
			if (value.HasValue) {
				string textSeparator = string.Concat(DoubleHelper.NumberDecimalSeparator, " ");

				StringBuilder builder = new StringBuilder();
				builder.Append(DoubleHelper.Format(value.Value.X, numberDecimalSeparatorText));
				builder.Append(textSeparator);
				builder.Append(DoubleHelper.Format(value.Value.Y, numberDecimalSeparatorText));
				builder.Append(textSeparator);
				builder.Append(DoubleHelper.Format(value.Value.Width, numberDecimalSeparatorText));
				builder.Append(textSeparator);
				builder.Append(DoubleHelper.Format(value.Value.Height, numberDecimalSeparatorText));
				return builder.ToString();
			}

			return null;
		}

		/// <summary>
		/// Converts the <paramref name="oldValue"/> based on the values of the <paramref name="parts"/> specified.
		/// </summary>
		/// <param name="parts">The editable parts that were changed.</param>
		/// <param name="newValue">The new value.</param>
		/// <param name="oldValue">The old value.</param>
		/// <returns>An updated <see cref="Nullable{Rect}"/> value.</returns>
		public static Rect? Update(RectEditableParts parts, Rect? oldValue, Rect? newValue) {
			// Return with no changes if all parts were changed
			if (parts == RectEditableParts.All) return newValue;

			// Return with no changes if there is no new value
			if (!newValue.HasValue) return newValue;

			double left, top, width, height;
			
			// Process X
			if ((parts & RectEditableParts.X) == RectEditableParts.X) {
				left = (newValue.HasValue ? newValue.Value.X : 0);
			}
			else {
				// Use the old value
				left = (oldValue.HasValue ? oldValue.Value.X : 0);
			}

			// Process Y
			if ((parts & RectEditableParts.Y) == RectEditableParts.Y) {
				top = (newValue.HasValue ? newValue.Value.Y : 0);
			}
			else {
				// Use the old value
				top = (oldValue.HasValue ? oldValue.Value.Y : 0);
			}

			// Process Width
			if ((parts & RectEditableParts.Width) == RectEditableParts.Width) {
				width = (newValue.HasValue ? newValue.Value.Width : 0);
			}
			else {
				// Use the old value
				width = (oldValue.HasValue ? oldValue.Value.Width : 0);
			}

			// Process Height
			if ((parts & RectEditableParts.Height) == RectEditableParts.Height) {
				height = (newValue.HasValue ? newValue.Value.Height : 0);
			}
			else {
				// Use the old value
				height = (oldValue.HasValue ? oldValue.Value.Height : 0);
			}

			// Return the updated value
			return new Rect(left, top, width, height);
		}

	}
}
