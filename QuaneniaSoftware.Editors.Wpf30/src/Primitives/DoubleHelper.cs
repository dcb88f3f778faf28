/*
 * Supports a spin-style numeric editor for double values: it steps a value up or down within
 * limits, converts between text and doubles in the current culture, and builds a pattern string
 * from a .NET numeric format string. GetPattern checks the format with ValidFormatString and then
 * hands it to ComputeResults. ComputeResults reads the format with the shared regex and picks a
 * case from its first letter. It then assembles the pattern from current-culture symbols with
 * BuildNumberFormat or BuildCurrencyFormatResult. Add and Subtract rely on GetPlaces to choose the
 * step when no increment is given.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using QuaneniaSoftware.Windows;
using QuaneniaSoftware.Windows.Media;
using QuaneniaSoftware.Windows.Media.Animation;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
	internal static partial class DoubleHelper {

		/// <summary>
		/// Shared by every call to ComputeResults; it is created once in the static constructor
		/// with RegexOptions.Compiled.
		/// </summary>
		private static Regex regex;

		/// <summary>
		/// Returns the value Int32Helper reports, so both helpers use the same separator.
		/// </summary>
		public static char NumberDecimalSeparator {
			get {
				return Int32Helper.NumberDecimalSeparator;
			}
		}

		static DoubleHelper() {
			// The pattern allows a run of non-digits before or after the number (both named
			// Currency), digit groups (Integer), an optional fraction (Decimal), a percent sign
			// and an E exponent (Scientific). ExplicitCapture keeps only these named groups.
			DoubleHelper.regex = new Regex("(?<Currency>^[^0-9\\-\\+]+){0,1}[ ]*(?<Integer>([0-9]{1,3}.{0,1})([0-9" +
						"]{3}.{0,1})*)(?<Decimal>\\.([0-9]+)){0,1}[ ]*(?<Percent>%){0,1}[ ]*([Ee](?<Scientific>[\\+\\" +
						"-]*[0-9]+)){0,1}[ ]*(?<Currency>[^0-9\\-\\+]+$){0,1}", RegexOptions.ExplicitCapture
					| RegexOptions.Compiled
					| RegexOptions.Singleline
					| RegexOptions.IgnorePatternWhitespace
					| RegexOptions.CultureInvariant);
		}

		/// <summary>
		/// Wraps to minimum when the value already equals maximum, unless StopAtLimits holds it
		/// there. Otherwise the step is added and the sum is capped. Example: value 9.5, maximum
		/// 10, increment 1 gives 10.5, capped to 10; the next call wraps or stays at 10.
		/// </summary>
		public static double Add(double value, double minimum, double maximum, double incrementValue, SpinBehavior spinBehavior) {
			if (maximum == value) {
				if (spinBehavior == SpinBehavior.StopAtLimits) {
					return maximum;
				}
				return minimum;
			}
			return Math.Min((value + DoubleHelper.GetPlaces(value, incrementValue)), maximum);
		}

		/// <summary>
		/// The first step inserts the culture's escaped number group separator. A decimal part is
		/// appended only when decimalDigits is not zero.
		/// </summary>
		private static string BuildNumberFormat(int decimalDigits) {
			string str = string.Empty;
			string numberGroupSeparatorResult = PatternHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
			str = string.Format(CultureInfo.InvariantCulture, "", new object[] {
							numberGroupSeparatorResult});
			if (decimalDigits != 0)
				str = string.Format(CultureInfo.InvariantCulture, "", new object[] {
								str,
								decimalDigits,
								PatternHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)});
			return str;
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private static void ComputeResults(string text, bool allowNegative, bool allowNaN, bool allowInfinity, out string result, out DoubleProcessMode processMode) {
			result = null;
			processMode = DoubleProcessMode.Number;
			Match nickMatch = DoubleHelper.regex.Match(text);
			if (nickMatch.Success) {
				Group group = nickMatch.Groups[""];
				if ((group != null) && !string.IsNullOrEmpty(group.Value)) {
					char formatChar = group.Value[0];
					// -1 means no precision digits were given; each case below replaces it with
					// its own default.
					int decimalDigits = -1;
					Group group4 = nickMatch.Groups[""];
					if ((group4 != null) && !string.IsNullOrEmpty(group4.Value))
						decimalDigits = int.Parse(group4.Value, CultureInfo.InvariantCulture);
					NumberFormatInfo numberFormat = CultureInfo.CurrentCulture.NumberFormat;
					switch (formatChar) {
						case 'c':
						case 'C':
							if (decimalDigits == -1)
								decimalDigits = numberFormat.CurrencyDecimalDigits;
							allowNaN = false;
							allowInfinity = false;
							// The .NET CurrencyPositivePattern values 0 and 2 put the symbol
							// before the number, and 1 and 3 put it after. Any other value leaves
							// result unchanged.
							switch (numberFormat.CurrencyPositivePattern) {
								case 0:
								case 2:
									result = "";
									break;
								case 1:
								case 3:
									result = "";
									break;
							}
							if (allowNegative) {
								// The cases are split by whether the symbol comes before (0, 1, 2,
								// 3, 9, 11, 12, 14) or after (4, 5, 6, 7, 8, 10, 13, 15) the
								// number in the .NET negative currency patterns.
								switch (numberFormat.CurrencyNegativePattern) {
									case 0:
									case 1:
									case 2:
									case 3:
									case 9:
									case 11:
									case 12:
									case 14:
										result = result + "";
										break;
									case 4:
									case 5:
									case 6:
									case 7:
									case 8:
									case 10:
									case 13:
									case 15:
										result = result + "";
										break;
								}
							}
							else {
								result = result + "";
							}
							// The assembled fragment is filled, in this order, with the currency
							// digit pattern, the escaped currency symbol and the escaped negative
							// sign.
							result = string.Format(CultureInfo.InvariantCulture, result, new object[] {
											DoubleHelper.BuildCurrencyFormatResult(decimalDigits),
											PatternHelper.Escape(numberFormat.CurrencySymbol),
											PatternHelper.Escape(numberFormat.NegativeSign)});
							break;
						case 'e':
						case 'E':
							if (decimalDigits == -1)
								decimalDigits = 6;
							if (allowNegative)
								result = string.Format(CultureInfo.InvariantCulture, "", new object[] {
												decimalDigits,
												PatternHelper.Escape(numberFormat.NumberDecimalSeparator),
												PatternHelper.Escape(numberFormat.NegativeSign),
												PatternHelper.Escape(numberFormat.PositiveSign)});
							else
								result = string.Format(CultureInfo.InvariantCulture, "", new object[] {
												decimalDigits,
												PatternHelper.Escape(numberFormat.NumberDecimalSeparator),
												PatternHelper.Escape(numberFormat.NegativeSign),
												PatternHelper.Escape(numberFormat.PositiveSign)});
							break;
						case 'f':
						case 'F':
							if (decimalDigits == -1)
								decimalDigits = numberFormat.NumberDecimalDigits;
							if (allowNegative)
								result = string.Format(CultureInfo.InvariantCulture, "", new object[] {
												decimalDigits,
												PatternHelper.Escape(numberFormat.NumberDecimalSeparator),
												PatternHelper.Escape(numberFormat.NegativeSign)});
							else
								result = string.Format(CultureInfo.InvariantCulture, "", new object[] {
												decimalDigits,
												PatternHelper.Escape(numberFormat.NumberDecimalSeparator)});
							break;
						case 'g':
						case 'G':
						// G and R take no precision, so only the separator and sign strings are
						// passed in.
						case 'r':
						case 'R':
							if (allowNegative)
								result = string.Format(CultureInfo.InvariantCulture, "", new object[] {
												PatternHelper.Escape(numberFormat.NumberDecimalSeparator),
												PatternHelper.Escape(numberFormat.NegativeSign),
												PatternHelper.Escape(numberFormat.PositiveSign)});
							else
								result = string.Format(CultureInfo.InvariantCulture, "", new object[] {
												PatternHelper.Escape(numberFormat.NumberDecimalSeparator),
												PatternHelper.Escape(numberFormat.NegativeSign),
												PatternHelper.Escape(numberFormat.PositiveSign)});
							break;
						case 'n':
						case 'N':
							if (decimalDigits == -1)
								decimalDigits = numberFormat.NumberDecimalDigits;
							result = DoubleHelper.BuildNumberFormat(decimalDigits);
							if (allowNegative)
								result = string.Format(CultureInfo.InvariantCulture, "", new object[] {
												result,
												PatternHelper.Escape(numberFormat.NegativeSign)});
							break;
						case 'p':
						case 'P':
							// This is the only case that switches processMode, so callers know to
							// scale the value by 100.
							processMode = DoubleProcessMode.Percent;
							if (decimalDigits == -1)
								decimalDigits = numberFormat.NumberDecimalDigits;
							allowNaN = false;
							allowInfinity = false;
							// The .NET PercentPositivePattern values 0 and 1 put the symbol after
							// the number, and 2 and 3 put it before.
							switch (numberFormat.PercentPositivePattern) {
								case 0:
								case 1:
									result = "";
									break;
								case 2:
								case 3:
									result = "";
									break;
							}
							if (allowNegative) {
								// The negative percent patterns are split by symbol position:
								// after the number (0, 1, 5, 6, 8, 11) or before it (2, 3, 4, 7,
								// 9, 10).
								switch (numberFormat.PercentNegativePattern) {
									case 0:
									case 1:
									case 5:
									case 6:
									case 8:
									case 11:
										result = result + "";
										break;
									case 2:
									case 3:
									case 4:
									case 7:
									case 9:
									case 10:
										result = result + "";
										break;
								}
							}
							else {
								result = result + "";
							}
							result = string.Format(CultureInfo.InvariantCulture, result, new object[] {
											DoubleHelper.BuildNumberFormat(decimalDigits),
											PatternHelper.Escape(numberFormat.PercentSymbol),
											PatternHelper.Escape(numberFormat.NegativeSign)});
							break;
					}
				}
			}
			// String concatenation treats a null result as empty. A format that matched no case
			// still gets this wrapping and the optional symbols below.
			result = "" + result + "";
			if (allowNaN)
				result = result + "" + CultureInfo.CurrentCulture.NumberFormat.NaNSymbol;
			if (allowInfinity) {
				result = result + "" + CultureInfo.CurrentCulture.NumberFormat.PositiveInfinitySymbol;
				// Negative infinity is added only when negatives are allowed.
				if (allowNegative)
					result = result + "" + CultureInfo.CurrentCulture.NumberFormat.NegativeInfinitySymbol;
			}
		}

		/// <summary>
		/// Same shape as BuildNumberFormat, but it uses the currency group and decimal separators,
		/// which can differ from the number ones.
		/// </summary>
		private static string BuildCurrencyFormatResult(int decimalDigits) {
			string str = string.Empty;
			string currencyGroupSeparatorResult = PatternHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.CurrencyGroupSeparator);
			object[] objArray1 = new object[1];
			objArray1[0] = currencyGroupSeparatorResult;
			str = string.Format(CultureInfo.InvariantCulture, "", objArray1);
			if (decimalDigits != 0)
				str = string.Format(CultureInfo.InvariantCulture, "", new object[] {
								str,
								decimalDigits,
								PatternHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator)});
			return str;
		}

		/// <summary>
		/// Returns the increment unless it is NaN. For NaN it derives a step from the value's
		/// magnitude: 1e20 gives floor(log10) = 20, so the step is 10^5. Values up to 1e15, and 0
		/// (log10 gives negative infinity), get a step of 1.
		/// </summary>
		private static double GetPlaces(double value, double defaultResult) {
			double result;
			if (double.IsNaN(defaultResult)) {
				result = Math.Floor(Math.Log10(Math.Abs(value)));
				if (result > 15)
					defaultResult = Math.Pow(10, (result - 15));
				else
					defaultResult = 1;
			}
			return defaultResult;
		}

		/// <summary>
		/// Only a mode starting with p or P selects percent handling. Null, empty and every other
		/// mode is treated as a plain number.
		/// </summary>
		private static DoubleProcessMode GetProcessMode(string mode) {
			if (string.IsNullOrEmpty(mode))
				return DoubleProcessMode.Number;
			if (('p' == mode[0]) || ('P' == mode[0]))
				return DoubleProcessMode.Percent;
			return DoubleProcessMode.Number;
		}

		/// <summary>
		/// Returns null for null or empty text. In percent mode the culture's percent symbol is
		/// removed and the result is divided by 100, so "25 %" becomes 0.25. double.Parse throws
		/// FormatException for text it cannot read.
		/// </summary>
		public static double? GetDoubleFromString(string text, string mode) {
			if (string.IsNullOrEmpty(text))
				return null;
			DoubleProcessMode doubleProcessMode = DoubleHelper.GetProcessMode(mode);
			switch (doubleProcessMode) {
				case DoubleProcessMode.Percent:
					text = text.Replace(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol, "");
					return double.Parse(text, NumberStyles.Any, CultureInfo.CurrentCulture) / 100;
				default:
					return double.Parse(text, NumberStyles.Any, CultureInfo.CurrentCulture);
			}
		}

		public static void GetPattern(string format, bool allowNegative, bool allowNaN, bool allowInfinity, out string result, out DoubleProcessMode processMode) {
			// An invalid format is replaced before it reaches ComputeResults, so later steps never
			// see a rejected format.
			if (!DoubleHelper.ValidFormatString(format))
				format = "";
			DoubleHelper.ComputeResults(format, allowNegative, allowNaN, allowInfinity, out result, out processMode);
		}

		/// <summary>
		/// A null value gives null. Otherwise the number is formatted with the mode in the current
		/// culture, and double.ToString throws FormatException for a mode it rejects.
		/// </summary>
		public static string GetStringFromDouble(double? value, string mode) {
			if (!value.HasValue) {
				return null;
			}
			return value.Value.ToString(mode, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Mirrors Add: when the value already equals minimum it stays there under StopAtLimits and
		/// otherwise wraps to maximum. Any other result is held at or above minimum.
		/// </summary>
		public static double Subtract(double value, double minimum, double maximum, double incrementValue, SpinBehavior spinBehavior) {
			if (minimum == value) {
				if (spinBehavior == SpinBehavior.StopAtLimits) {
					return minimum;
				}
				return maximum;
			}
			return Math.Max((value - DoubleHelper.GetPlaces(value, incrementValue)), minimum);
		}

		/// <summary>
		/// Null or empty counts as valid. Otherwise the first character must be one of the listed
		/// format letters, and the second and third characters, when present, must be digits. Only
		/// the first three characters are checked, so "N2" and "F10" pass while "X" and "NA" fail.
		/// </summary>
		public static bool ValidFormatString(string format) {
			char chr;
			if ((format == null) || (format.Length < 1))
				return true;
			chr = format[0];
			if (!"CDEFGNPRcdefgnpr".Contains(chr.ToString()))
				return false;
			if (format.Length < 2)
				return true;
			if (!char.IsDigit(format[1]))
				return false;
			if (format.Length < 3)
				return true;
			return char.IsDigit(format[2]);
		}

	} // class DoubleHelper
} // namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives
