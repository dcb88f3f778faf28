namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Text.RegularExpressions;
	using QuaneniaSoftware.Windows.Data;
	using Int32Type = System.Int32;

	/// <summary>
	/// Provides string helper methods for <see cref="IntegerEditBox"/> controls.
	/// </summary>
	internal static partial class Int32Helper
	{
		#region Static Fields

		private static readonly Regex customIntegerMask = new Regex(
			@"^ (?<Core>[a-zA-Z]) (?<Decimals>[0-9]{1,2})?",
			RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant | RegexOptions.Singleline | RegexOptions.Compiled);

		#endregion

		#region Methods

		/// <summary>
		/// Returns the currency mask.
		/// </summary>
		/// <param name="decimals">The number of decimals.</param>
		/// <returns>The currency mask.</returns>
		private static string GetCurrencyMask(int decimals)
		{
			string returnValue = string.Empty;
			string groupSeparator = RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.CurrencyGroupSeparator);
			returnValue = string.Format(CultureInfo.InvariantCulture, "[0-9]{{1,3}}({0}?[0-9]{{3}})*", new object[] { groupSeparator });
			if (decimals != 0)
			{
				returnValue += string.Format(CultureInfo.InvariantCulture, "({1}[0-9]{{0,{0}}})?", new object[] { decimals, RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator) });
			}
			return returnValue;
		}

		/// <summary>
		/// Returns the number mask.
		/// </summary>
		/// <param name="decimals">The number of decimals.</param>
		/// <returns>The number mask.</returns>
		private static string GetNumberMask(int decimals)
		{
			string returnValue = string.Empty;
			string groupSeparator = RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
			returnValue = string.Format(CultureInfo.InvariantCulture, "[0-9]{{1,3}}({0}?[0-9]{{3}})*", new object[] { groupSeparator });
			if (decimals != 0)
				returnValue += string.Format(CultureInfo.InvariantCulture, "({1}[0-9]{{0,{0}}})?", new object[] { decimals, RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) });
			return returnValue;
		}

		/// <summary>
		/// Parses the specified mask.
		/// </summary>
		/// <param name="mask">The mask to parse.</param>
		/// <param name="allowNegative">Whether negative values are allowed.</param>
		/// <param name="maskParsed">The resulting mask.</param>
		/// <param name="processMode">The resulting <see cref="Int32ProcessMode"/>.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private static void ParseCustomMask(string mask, bool allowNegative, out string maskParsed, out Int32ProcessMode processMode)
		{
			maskParsed = null;
			processMode = Int32ProcessMode.Integer;
			Match customNumberMatch = customIntegerMask.Match(mask);
			if (!customNumberMatch.Success) return;

			Group maskTypeCore = customNumberMatch.Groups["Core"];
			if (maskTypeCore == null) return;
			if (string.IsNullOrEmpty(maskTypeCore.Value)) return;

			char maskType = maskTypeCore.Value[0];
			int decimals = -1;
			Group maskDecimalsCore = customNumberMatch.Groups["Decimals"];
			if ((maskDecimalsCore != null) && (!string.IsNullOrEmpty(maskDecimalsCore.Value)))
				decimals = int.Parse(maskDecimalsCore.Value, CultureInfo.InvariantCulture);

			switch (maskType)
			{
				case 'C':
				case 'c':
					if (-1 == decimals)
					{
						decimals = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalDigits;
					}
					switch (CultureInfo.CurrentCulture.NumberFormat.CurrencyPositivePattern)
					{
						case 0:
						case 2:
							maskParsed = "({1}?{0}";
							break;
						case 1:
						case 3:
							maskParsed = "({0}{1}?";
							break;
					}
					if (allowNegative)
					{
						switch (CultureInfo.CurrentCulture.NumberFormat.CurrencyNegativePattern)
						{
							case 0:
							case 1:
							case 2:
							case 3:
							case 9:
							case 11:
							case 12:
							case 14:
								maskParsed += "|{2}{1}?{0})";
								break;
							case 4:
							case 5:
							case 6:
							case 7:
							case 8:
							case 10:
							case 13:
							case 15:
								maskParsed += "|{2}{0}{1}?)";
								break;
						}
					}
					else
					{
						maskParsed += ")";
					}
					maskParsed = string.Format(CultureInfo.InvariantCulture, maskParsed, new object[] { Int32Helper.GetCurrencyMask(decimals),
						RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol),
						RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.NegativeSign) });
					break;
				case 'D':
				case 'd':
				case 'g':
				case 'G':
					if (allowNegative)
					{
						maskParsed = string.Format(CultureInfo.InvariantCulture, "{0}?[0-9]+", new object[] { RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.NegativeSign) });
					}
					else
					{
						maskParsed = "[0-9]+";
					}
					break;
				case 'E':
				case 'e':
					if (-1 == decimals)
					{
						decimals = 6;
					}
					if (allowNegative)
					{
						maskParsed = string.Format(CultureInfo.InvariantCulture, "{2}?[0-9]({1}[0-9]{{0,{0}}})?[eE]({2}|{3})?[0-9]+", new object[] { decimals,
							RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator),
							RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.NegativeSign),
							RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.PositiveSign) });
					}
					else
					{
						maskParsed = string.Format(CultureInfo.InvariantCulture, "[0-9]({1}[0-9]{{0,{0}}})?[eE]({2}|{3})?[0-9]+", new object[] { decimals,
							RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator),
							RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.NegativeSign),
							RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.PositiveSign) });
					}
					break;
				case 'F':
				case 'f':
					if (-1 == decimals)
					{
						decimals = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalDigits;
					}
					if (allowNegative)
					{
						maskParsed = string.Format(CultureInfo.InvariantCulture, "{2}?[0-9]+({1}[0-9]{{0,{0}}})?", new object[] { decimals,
							RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator),
							RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.NegativeSign) });
					}
					else
					{
						maskParsed = string.Format(CultureInfo.InvariantCulture, "[0-9]+({1}[0-9]{{0,{0}}})?", new object[] { decimals,
							RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) });
					}
					break;
				case 'N':
				case 'n':
					if (-1 == decimals)
					{
						decimals = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalDigits;
					}
					maskParsed = Int32Helper.GetNumberMask(decimals);
					if (allowNegative)
					{
						maskParsed = string.Format(CultureInfo.InvariantCulture, "{1}?{0}", new object[] { maskParsed, RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.NegativeSign) });
					}
					break;
				case 'P':
				case 'p':
					processMode = Int32ProcessMode.Percentage;
					if (-1 == decimals)
					{
						decimals = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalDigits;
					}
					int percentPositivePattern = CultureInfo.CurrentCulture.NumberFormat.PercentPositivePattern;
					switch (percentPositivePattern)
					{
						case 0:
						case 1:
							maskParsed = "({0}{1}?";
							break;
						case 2:
						case 3:
							maskParsed = "({1}?{0}";
							break;
					}
					if (allowNegative)
					{
						int percentNegativePattern = CultureInfo.CurrentCulture.NumberFormat.PercentNegativePattern;
						switch (percentNegativePattern)
						{
							case 0:
							case 1:
							case 5:
							case 6:
							case 8:
							case 11:
								maskParsed += "|{2}{0}{1}?)";
								break;
							case 2:
							case 3:
							case 4:
							case 7:
							case 9:
							case 10:
								maskParsed += "|{2}{1}?{0})";
								break;
						}
					}
					else
					{
						maskParsed += ")";
					}
					maskParsed = string.Format(CultureInfo.InvariantCulture, maskParsed, new object[] { Int32Helper.GetNumberMask(decimals),
						RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol),
						RegexHelper.Escape(CultureInfo.CurrentCulture.NumberFormat.NegativeSign) });
					break;
				case 'X':
				case 'x':
					processMode = Int32ProcessMode.Hex;
					maskParsed = "[0-9a-fA-F]+";
					break;
			}
		}

		/// <summary>
		/// Returns the <see cref="Int32ProcessMode"/> for the specified format.
		/// </summary>
		/// <param name="format">The format to analyze.</param>
		/// <returns>An <see cref="Int32ProcessMode"/> value.</returns>
		private static Int32ProcessMode ParseNumberFormat(string format)
		{
			if (string.IsNullOrEmpty(format)) return Int32ProcessMode.Integer;

			switch (format[0])
			{
				case 'p':
				case 'P':
					return Int32ProcessMode.Percentage;
				case 'x':
				case 'X':
					return Int32ProcessMode.Hex;
				default:
					return Int32ProcessMode.Integer;
			}
		}

		/// <summary>
		/// Returns the text formatted using the specified format.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="format">The requested format.</param>
		/// <returns>The text.</returns>
		public static string FormatText(Int32Type? value, string format)
		{
			if (!value.HasValue) return null;
			Int32ProcessMode processMode = Int32Helper.ParseNumberFormat(format);
			if (processMode == Int32ProcessMode.Percentage)
			{
				double doubleValue = value.Value / 100d;
				return doubleValue.ToString(format, CultureInfo.CurrentCulture);
			}
			else
			{
				int intValue = value.Value;
				return intValue.ToString(format, CultureInfo.CurrentCulture);
			}
		}

		/// <summary>
		/// Parses the specified text using the specified format.
		/// </summary>
		/// <param name="value">The value to parse.</param>
		/// <param name="format">The format to use.</param>
		/// <returns>An <see cref="Int32Type"/>.</returns>
		public static Int32Type? ParseText(string value, string format)
		{
			double doubleValue;
			if (string.IsNullOrEmpty(value)) return null;
			Int32ProcessMode processMode = Int32Helper.ParseNumberFormat(format);

			switch (processMode)
			{
				case Int32ProcessMode.Percentage:
					value = value.Replace(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol, "");
					break;
				case Int32ProcessMode.Hex:
					return int.Parse(value, NumberStyles.HexNumber, CultureInfo.CurrentCulture);
			}

			if (double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out doubleValue)) {
				return (int)MathHelper.Range(Math.Floor(doubleValue), int.MinValue, int.MaxValue);
			} else {
				return int.Parse(value, NumberStyles.Any, CultureInfo.CurrentCulture);
			}
		}

		/// <summary>
		/// Returns the spun number.
		/// </summary>
		/// <param name="value">The current value.</param>
		/// <param name="minimum">The minimum.</param>
		/// <param name="maximum">The maximum.</param>
		/// <param name="change">The amount by which to change the value.</param>
		/// <param name="behavior">The <see cref="SpinBehavior"/> to use.</param>
		/// <returns>The spun number.</returns>
		public static Int32Type SpinDown(Int32Type value, Int32Type minimum, Int32Type maximum, Int32Type change, SpinBehavior behavior)
		{
			if (minimum == value)
			{
				if (behavior == SpinBehavior.Loop)
					return maximum;
				else
					return minimum;
			}
			else
			{
				return Math.Max(value - change, minimum);
			}
		}

		/// <summary>
		/// Parses the specified format into a mask, falling back to a default format when the format is not valid.
		/// </summary>
		/// <param name="format">The format to parse.</param>
		/// <param name="allowNegative">Whether negative values are allowed.</param>
		/// <param name="mask">The resulting mask.</param>
		/// <param name="processMode">The resulting <see cref="Int32ProcessMode"/>.</param>
		public static void ParseMask(string format, bool allowNegative, out string mask, out Int32ProcessMode processMode)
		{
			if ((format == null) || !Int32Helper.ValidateFormat(format))
				format = "D";
			Int32Helper.ParseCustomMask(format, allowNegative, out mask, out processMode);
		}

		/// <summary>
		/// Returns the spun number.
		/// </summary>
		/// <param name="value">The current value.</param>
		/// <param name="minimum">The minimum.</param>
		/// <param name="maximum">The maximum.</param>
		/// <param name="change">The amount by which to change the value.</param>
		/// <param name="behavior">The <see cref="SpinBehavior"/> to use.</param>
		/// <returns>The spun number.</returns>
		public static Int32Type SpinUp(Int32Type value, Int32Type minimum, Int32Type maximum, Int32Type change, SpinBehavior behavior)
		{
			if (maximum == value)
			{
				if (behavior == SpinBehavior.Loop)
					return minimum;
				else
					return maximum;
			}
			else
			{
				return Math.Min(value + change, maximum);
			}
		}

		/// <summary>
		/// Validates the format.
		/// </summary>
		/// <param name="format">The format to validate.</param>
		/// <returns>Whether the specified format is valid</returns>
		/// <remarks>
		/// Null valid, but allows evaluation of a value of null, as well
		/// </remarks>
		public static bool ValidateFormat(string format)
		{
			if (format == null) return true;
			if (format.Length < 1) return true;
			if (!"CDEFGNPXcdefgnpx".Contains(format[0].ToString())) return false;
			if (format.Length < 2) return true;
			if (!char.IsDigit(format[1])) return false;
			if (format.Length < 3) return true;
			if (char.IsDigit(format[2])) return true;
			return false;
		}
		/// <summary>
		/// Gets the number decimal separator.
		/// </summary>
		/// <value>The number decimal separator.</value>
		public static char NumberDecimalSeparator
		{
			get
			{
				char returnValue = ',';
				string sysSetting = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
				if (!string.IsNullOrEmpty(sysSetting))
				{
					if (returnValue == sysSetting[0])
					{
						// In some systems, the '.' or ',' is used as the decimal separator.  That gets really confusing,
						// so the ';' is used instead to not be confused with the inclusion of a thousands comma.
						returnValue = ';';
					}
				}
				return returnValue;
			}
		}

		#endregion
	}
}
