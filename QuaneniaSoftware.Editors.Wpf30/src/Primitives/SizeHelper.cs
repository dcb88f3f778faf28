#region Using Directives

using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

#endregion

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

	/// <summary>
	/// Provides helpful methods for working with <see cref="Size"/> instances.
	/// </summary>
	internal static partial class SizeHelper {

		/// <summary>
		/// Creates and returns a new <see cref="Size"/> by attempting to parse the specified string.
		/// </summary>
		/// <param name="text">The string to parse.</param>
		/// <param name="numberDecimalSeparatorText">
		/// The text to recognize as the default number decimal separator.  If <c>null</c> or empty,
		/// all three separators (period, comma, and <see cref="NumberFormatInfo.NumberDecimalSeparator"/>) will be checked.
		/// </param>
		/// <returns>The newly created <see cref="Size"/> if the parse was successful; otherwise, <c>null</c>.</returns>
		public static Size? Parse(string text, string numberDecimalSeparatorText) {
			if (!string.IsNullOrEmpty(text)) {
				string pattern = string.Format(
					CultureInfo.InvariantCulture,
					@"^\s*([^\s{0}]+)[\s{0}]+?([^\s{0}]+)\s*$",
					DoubleHelper.NumberDecimalSeparator
				);
				Regex regex = new Regex(pattern, RegexOptions.Singleline);
				Match match = regex.Match(text);
				if (match.Success) {
					// Check each group
					double width = DoubleHelper.Parse(match.Groups[1].Value, numberDecimalSeparatorText).Value;
					double height = DoubleHelper.Parse(match.Groups[2].Value, numberDecimalSeparatorText).Value;
					return new Size(width, height);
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
		/// Returns a string representation of the specified <see cref="Size"/>.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="numberDecimalSeparatorText">The text to recognize as the default number decimal separator.</param>
		/// <returns>
		/// A string representation of the specified <see cref="Size"/> or <c>null</c> if the
		/// <paramref name="value"/> is null.
		/// </returns>
		public static string Format(Size? value, string numberDecimalSeparatorText) {
			if (value.HasValue) {
				string textSeparator = string.Concat(DoubleHelper.NumberDecimalSeparator, " ");

				StringBuilder builder = new StringBuilder();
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
		/// <returns>An updated <see cref="Nullable{Size}"/> value.</returns>
		public static Size? Update(SizeEditableParts parts, Size? oldValue, Size? newValue) {
			// Return with no changes if all parts were changed
			if (parts == SizeEditableParts.All) return newValue;

			// Return with no changes if there is no new value
			if (!newValue.HasValue) return newValue;

			double width, height;
			
			// Process Width
			if ((parts & SizeEditableParts.Width) == SizeEditableParts.Width) {
				width = (newValue.HasValue ? newValue.Value.Width : 0);
			}
			else {
				// Use the old value
				width = (oldValue.HasValue ? oldValue.Value.Width : 0);
			}

			// Process Height
			if ((parts & SizeEditableParts.Height) == SizeEditableParts.Height) {
				height = (newValue.HasValue ? newValue.Value.Height : 0);
			}
			else {
				// Use the old value
				height = (oldValue.HasValue ? oldValue.Value.Height : 0);
			}

			// Return the updated value
			return new Size(width, height);
		}

	}
}
