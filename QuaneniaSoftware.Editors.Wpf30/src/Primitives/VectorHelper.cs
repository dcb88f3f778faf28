using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using QuaneniaSoftware.Windows.Controls.Editors;
#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;
#endif

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
	/// <summary>
	/// Provides helper methods related to <see cref="Vector"/>.
	/// </summary>
	internal static partial class VectorHelper {
		/// <summary>
		/// Parses a <see cref="Vector"/> value from a culture-aware string.
		/// </summary>
		/// <param name="value">The value to parse.</param>
		/// <param name="cultureString">A string denoting the culture to use (or null for system default).</param>
		/// <returns>A <see cref="Vector"/> value.</returns>
		public static Vector? Parse(string value, string cultureString) {
			if (!string.IsNullOrEmpty(value)) {
				string sPattern = string.Format(CultureInfo.InvariantCulture, @"^(?<X>[^{0}]+){0}(?<Y>[^{0}]+)$", DoubleHelper.NumberDecimalSeparator);
				Regex re = new Regex(sPattern, RegexOptions.Singleline);
				Match match = re.Match(value);
				if (match.Success) {
					return new Vector(DoubleHelper.Parse(match.Groups[1].Value, cultureString).Value, DoubleHelper.Parse(match.Groups[2].Value, cultureString).Value);
				}
			}
			return null;
		}

		/// <summary>
		/// Converts a <see cref="Vector"/> value into a culture-aware string.
		/// </summary>
		/// <param name="value">The <see cref="Vector"/> value to convert.</param>
		/// <param name="cultureString">A string denoting the culture to use (or null for system default).</param>
		/// <returns>A string representing the <paramref name="value"/> value in a culture-aware format.</returns>
		public static string ToString(Vector? value, string cultureString) {
			if (!value.HasValue) return null;

			string sJoin = DoubleHelper.NumberDecimalSeparator + " ";
			StringBuilder sb = new StringBuilder();
			sb.Append(DoubleHelper.ToString(value.Value.X, cultureString));
			sb.Append(sJoin);
			sb.Append(DoubleHelper.ToString(value.Value.Y, cultureString));
			return sb.ToString();
		}

		public static Vector? UpdateValue(VectorEditableParts editableParts, Vector? oldValue, Vector? currentValue) {
			if ((editableParts == VectorEditableParts.All) || (!currentValue.HasValue)) return currentValue;

			double x;
			double y;

			if ((editableParts & VectorEditableParts.X) != 0) {
				x = currentValue.Value.X;
			}
			else {
				x = (oldValue.HasValue ? oldValue.Value.X : 0);
			}

			if ((editableParts & VectorEditableParts.Y) != 0) {
				y = currentValue.Value.Y;
			}
			else {
				y = (oldValue.HasValue ? oldValue.Value.Y : 0);
			}

			return new Vector(x, y);
		}
	}
}
