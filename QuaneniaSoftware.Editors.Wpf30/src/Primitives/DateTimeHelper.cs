using QuaneniaSoftware.Windows.Controls.Editors.Parts;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using QuaneniaSoftware.Windows.Data;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives
{
	/// <summary>
	/// Provides a set of static (Shared in Visual Basic) methods for <see cref="DateTime"/> operations.
	/// </summary>
	public static partial class DateTimeHelper
	{
		#region Static Fields

		/// <summary>
		/// The default maximum <see cref="DateTime"/> for the application.
		/// </summary>
		public static readonly DateTime DefaultMaxDateTime = new DateTime(9998, 12, 31);

		/// <summary>
		/// The default minimum <see cref="DateTime"/> for the application.
		/// </summary>
		public static readonly DateTime DefaultMinDateTime = new DateTime(1753, 01, 01);

		private static Regex formatPatternParser = new Regex(
			@"\G(?:
\\(?<literal>.)     # Escaped character
|'(?<literal>[^']*)'    # Quoted string (single quotes)
|""(?<literal>[^""]*)""  # Quoted string (double quotes)
|%                  # Marks a single custom specifier
|(?<hour>(?:hh|h)+|(?:HH|H)+)              # Hour element
|(?<minute>m+)                             # Minute element
|(?<second>s+)                             # Second element
|(?<ticks>f+|F+)                           # Fraction of a second element
|(?<ampm>t+)                               # AM/PM designator element
|(?<dayOfWeek>d{3,})                       # Day of week element
|(?<day>dd|d)                              # Day element
|(?<month>(?:MMMM|MMM|MM|M)+)              # Month element
|(?<year>(?:yyyy|yy|y)+)                   # Year element
|(?<era>(?:gg|g))                          # Era element
|(?<zone>(?:zzz|zz|z))                     # Time zone element
|(?<timeSeparator>:)  # Default time separator (custom date/time patterns default)
|(?<dateSeparator>/)  # Default date separator (custom date/time patterns default)
|(?<literal>.)       # Any other character is copied as is
)",
			RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.Singleline
		);

		#endregion Static Fields

		#region Methods

		[
			SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling"),
			SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity"),
			SuppressMessage("Microsoft.Maintainability", "CA1505:AvoidUnmaintainableCode")
		]
		private static UIElement AssimilatePattern(string groupName, string value, DateTimePartGroup partGroup, UIElement previousElement, DateTimeFormatInfo dateTimeFormatInfo) {
			TextBlock txtBlock = previousElement as TextBlock;
			Part previousPart = previousElement as Part;

			if (groupName == null)
				return null;

			switch (groupName) {
				// Calculate the day part
				case "day": {
					DateTimeDayPart dayPart = new DateTimeDayPart();
					dayPart.Format = value;
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.InitialValueProperty, dayPart, TypeSpecificPartBase<DateTime?>.InitialValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
					dayPart.SetBinding(Part.IsEditableProperty, new Binding("") { Source = partGroup, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = DateTimeEditableParts.Day });
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.ValueProperty, dayPart, TypeSpecificPartBase<DateTime?>.ValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);

					return dayPart;
				}

				// Calculate the day of week
				case "dayOfWeek": {
					DateTimeDayOfWeekPart dayOfWeekPart = new DateTimeDayOfWeekPart();
					dayOfWeekPart.Format = value;
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.InitialValueProperty, dayOfWeekPart, TypeSpecificPartBase<DateTime?>.InitialValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
					dayOfWeekPart.SetBinding(Part.IsEditableProperty, new Binding("") { Source = partGroup, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = DateTimeEditableParts.DayOfWeek });
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.ValueProperty, dayOfWeekPart, TypeSpecificPartBase<DateTime?>.ValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);

					return dayOfWeekPart;
				}

				// Calculate the AM/PM designator part
				case "ampm": {
					DateTimeAMPMDesignatorPart designatorPart = new DateTimeAMPMDesignatorPart();
					designatorPart.Format = value;
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.InitialValueProperty, designatorPart, TypeSpecificPartBase<DateTime?>.InitialValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
					designatorPart.SetBinding(Part.IsEditableProperty, new Binding("") { Source = partGroup, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = DateTimeEditableParts.AMPMDesignator });
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.ValueProperty, designatorPart, TypeSpecificPartBase<DateTime?>.ValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);

					return designatorPart;
				}

				// Calculate the era
				case "era": {
					DateTimeEraPart eraPart = new DateTimeEraPart();
					eraPart.Format = value;
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.InitialValueProperty, eraPart, TypeSpecificPartBase<DateTime?>.InitialValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.ValueProperty, eraPart, TypeSpecificPartBase<DateTime?>.ValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);

					return eraPart;
				}

				// Calculate the hour part
				case "hour": {
					DateTimeHourPart hourPart = new DateTimeHourPart();
					hourPart.Format = value;
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.InitialValueProperty, hourPart, TypeSpecificPartBase<DateTime?>.InitialValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
					hourPart.SetBinding(Part.IsEditableProperty, new Binding("") { Source = partGroup, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = DateTimeEditableParts.Hour });
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.ValueProperty, hourPart, TypeSpecificPartBase<DateTime?>.ValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);

					return hourPart;
				}

				// Calculate the minute part
				case "minute": {
					DateTimeMinutePart minutePart = new DateTimeMinutePart();
					minutePart.Format = value;
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.InitialValueProperty, minutePart, TypeSpecificPartBase<DateTime?>.InitialValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
					minutePart.SetBinding(Part.IsEditableProperty, new Binding("") { Source = partGroup, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = DateTimeEditableParts.Minute });
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.ValueProperty, minutePart, TypeSpecificPartBase<DateTime?>.ValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);

					return minutePart;
				}

				// Calculate the month part
				case "month": {
					DateTimeMonthPart monthPart = new DateTimeMonthPart();
					monthPart.Format = value;
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.InitialValueProperty, monthPart, TypeSpecificPartBase<DateTime?>.InitialValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
					monthPart.SetBinding(Part.IsEditableProperty, new Binding("") { Source = partGroup, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = DateTimeEditableParts.Month });
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.ValueProperty, monthPart, TypeSpecificPartBase<DateTime?>.ValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);

					return monthPart;
				}

				// Calculate the second part
				case "second": {
					DateTimeSecondPart secondPart = new DateTimeSecondPart();
					secondPart.Format = value;
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.InitialValueProperty, secondPart, TypeSpecificPartBase<DateTime?>.InitialValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
					secondPart.SetBinding(Part.IsEditableProperty, new Binding("") { Source = partGroup, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = DateTimeEditableParts.Second });
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.ValueProperty, secondPart, TypeSpecificPartBase<DateTime?>.ValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);

					return secondPart;
				}

				// Calculate the ticks part
				case "ticks": {
					DateTimeTicksPart ticksPart = new DateTimeTicksPart();
					ticksPart.Format = value;
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.InitialValueProperty, ticksPart, TypeSpecificPartBase<DateTime?>.InitialValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
					ticksPart.SetBinding(Part.IsEditableProperty, new Binding("") { Source = partGroup, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = DateTimeEditableParts.Ticks });
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.ValueProperty, ticksPart, TypeSpecificPartBase<DateTime?>.ValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);

					return ticksPart;
				}

				// Calculate the time zone part
				case "zone": {
					DateTimeTimeZonePart timeZonePart = new DateTimeTimeZonePart();
					timeZonePart.Format = value;
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.InitialValueProperty, timeZonePart, TypeSpecificPartBase<DateTime?>.InitialValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.ValueProperty, timeZonePart, TypeSpecificPartBase<DateTime?>.ValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);

					return timeZonePart;
				}

				// Calculate the year part
				case "year": {
					DateTimeYearPart yearPart = new DateTimeYearPart();
					yearPart.Format = value;
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.InitialValueProperty, yearPart, TypeSpecificPartBase<DateTime?>.InitialValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
					yearPart.SetBinding(Part.IsEditableProperty, new Binding("") { Source = partGroup, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = DateTimeEditableParts.Year });
					SyncBinding.CreateBinding(partGroup, DateTimePartGroup.ValueProperty, yearPart, TypeSpecificPartBase<DateTime?>.ValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);

					return yearPart;
				}

				// Literal text
				case "literal":
					return AssimilateText(txtBlock, previousPart, value);

				// Date separator
				case "dateSeparator":
					return AssimilateText(txtBlock, previousPart, dateTimeFormatInfo.DateSeparator);

				// Time separator
				case "timeSeparator":
					return AssimilateText(txtBlock, previousPart, dateTimeFormatInfo.TimeSeparator);
			}

			return null;
		}

		private static UIElement AssimilateText(TextBlock txtBlock, Part previousPart, string text) {
			// Append to the previous text block if there is one
			if (txtBlock != null) {
				txtBlock.Text += text;
				return null;
			}

			txtBlock = new TextBlock();
			txtBlock.Padding = txtBlock.Margin = new Thickness(0);
			txtBlock.Background = Brushes.Transparent;
			txtBlock.Text = text;

			// Set the move focus character of the previous part
			if ((previousPart != null) && (!string.IsNullOrEmpty(txtBlock.Text)))
				previousPart.MoveFocusCharacters = txtBlock.Text[0].ToString();

			return txtBlock;
		}

		[
			SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")
		]
		private static string ConvertFormatChar(char format, ref DateTimeFormatInfo dateTimeFormatInfo) {
			switch (format) {
				case 'd':
					/* Short Date     */
					return dateTimeFormatInfo.ShortDatePattern;
				case 'D':
					/* Long Date      */
					return dateTimeFormatInfo.LongDatePattern;
				case 'f':
					/* Full (long date + short time) */
					return dateTimeFormatInfo.LongDatePattern + " " + dateTimeFormatInfo.ShortTimePattern;
				case 'F':
					/* Full (long date + long time) (default) */
					return dateTimeFormatInfo.FullDateTimePattern;
				case 'g':
					/* General (short date + short time) */
					return dateTimeFormatInfo.ShortDatePattern + " " + dateTimeFormatInfo.ShortTimePattern;
				case 'G':
					/* General (short date + long time) */
					return dateTimeFormatInfo.ShortDatePattern + " " + dateTimeFormatInfo.LongTimePattern;
				case 'm':
				case 'M':
					/*  Month/Day Date */
					return dateTimeFormatInfo.MonthDayPattern;
				case 'o':
				case 'O': {
					// Roundtrippable format
					dateTimeFormatInfo = DateTimeFormatInfo.InvariantInfo;
					return "yyyy-MM-ddTHH:mm:ss.fffffffzzz";
				}
				case 'r':
				case 'R':
					/* RFC 1123 Standard      */
					dateTimeFormatInfo = DateTimeFormatInfo.InvariantInfo;
					return dateTimeFormatInfo.RFC1123Pattern;
				case 's':
					/* Sortable without Time Zone Info */
					dateTimeFormatInfo = DateTimeFormatInfo.InvariantInfo;
					return dateTimeFormatInfo.SortableDateTimePattern;
				case 't':
					/* Short Time */
					return dateTimeFormatInfo.ShortTimePattern;
				case 'T':
					/* Long Time */
					return dateTimeFormatInfo.LongTimePattern;
				case 'u': {
					/* Universal time in sortable format */
					dateTimeFormatInfo = DateTimeFormatInfo.InvariantInfo;
					return dateTimeFormatInfo.UniversalSortableDateTimePattern;
				}
				case 'U':
					/* Universal time in culture dependent format */
					dateTimeFormatInfo = DateTimeFormatInfo.InvariantInfo;
					return dateTimeFormatInfo.FullDateTimePattern;
				case 'y':
				case 'Y':
					/* Year/Month Date   */
					return dateTimeFormatInfo.YearMonthPattern;
				default:
					throw new FormatException("invalidFormatString");
			}
		}

		internal static DateTime? ConvertString(string input, string formatPattern) {
			if (string.IsNullOrEmpty(input))
				return null;

			return DateTime.ParseExact(
				input,

				// Put the supplied format first
				new string[] {
					formatPattern,

					// Add our own patterns
					"ddd', 'MMM' 'd', 'yyyy",
					"ddd', 'MMM'  'd', 'yyyy",
					"ddd', 'MMM'    'd', 'yyyy",
					"ddddMd'/'yyyy",
					"FullDateTime",
					"ddd', 'dd' 'MMM' 'yyyy' 'HH':'mm':'ss",
					"ddd', 'dd' 'MMM' 'yyyy'  'HH':'mm':'ss",
					"ddd', 'dd' 'MMM' 'yyyy'    'HH':'mm':'ss",
					"MMMM d, yyyy",
					"ddd, MMM dd yyyy HH:mm:ss",
					"ddd, MMM  d yyyy HH:mm:ss",
					"ddd, MMM    d yyyy HH:mm:ss",
					"ddddHm/d/yyyy",
					"ddddHmm:ss/d/yyyy",
					"yyyy-MM-dd HH:mm:ss"
				},

				// Use the current culture since custom format patterns are culture specific
				CultureInfo.CurrentCulture,

				// Allow for leading/trailing white spaces
				DateTimeStyles.AllowWhiteSpaces
			);
		}

		internal static string ConvertValue(DateTime? value, string formatPattern) {
			if (value == null)
				return null;

			return value.Value.ToString(
				formatPattern,

				// Use the current culture since custom format patterns are culture specific
				CultureInfo.CurrentCulture
			);
		}

		internal static IEnumerator<object> GenerateElementsFromPattern(DateTimePartGroup partGroup, string formatPattern) {
			if (formatPattern == null)
				formatPattern = string.Empty;

			DateTimeFormatInfo dateTimeFormatInfo = CultureInfo.CurrentCulture.DateTimeFormat;

			if (formatPattern.Length == 1)
				formatPattern = ConvertFormatChar(formatPattern[0], ref dateTimeFormatInfo);

			UIElement previousElement = null;
			MatchCollection matches = formatPatternParser.Matches(formatPattern);

			foreach (Match match in matches) {
				int groupNameNumber = 0;
				foreach (Group group in match.Groups) {
					//
					// Interject new elements as the string is broken into discrete patterns
					//

					if ((group.Success) && (groupNameNumber != 0)) {
						string groupName = formatPatternParser.GroupNameFromNumber(groupNameNumber);
						UIElement element = AssimilatePattern(groupName, group.Value, partGroup, previousElement, dateTimeFormatInfo);
						if (element != null) {
							yield return element;
							previousElement = element;
						}
					}

					groupNameNumber++;
				}
			}
		}

		internal static string TransformFormat(string formatPattern) {
			DateTimeFormatInfo dateTimeFormatInfo = CultureInfo.CurrentCulture.DateTimeFormat;

			if (formatPattern == null)
				formatPattern = string.Empty;

			if (formatPattern.Length == 1)
				formatPattern = ConvertFormatChar(formatPattern[0], ref dateTimeFormatInfo);

			string appendToEnd = null;
			string insertInMiddle = null;
			string appendToEnd2 = null;
			string appendToFront = null;
			MatchCollection matches = formatPatternParser.Matches(formatPattern);
			foreach (Match match in matches) {
				int groupNameNumber = 0;
				foreach (Group group in match.Groups) {
					if ((group.Success) && (groupNameNumber != 0)) {
						switch (formatPatternParser.GroupNameFromNumber(groupNameNumber)) {
							case "zone":
								appendToEnd2 = group.Value;
								break;

							case "year":
								appendToFront = group.Value;
								break;

							case "day":
								insertInMiddle = group.Value;
								break;

							case "era":
								appendToEnd = group.Value;
								break;
						}
					}

					groupNameNumber++;
				}
			}

			if (appendToFront == null)
				appendToFront = string.Empty;
			else
				appendToFront += " ";

			if (insertInMiddle == null)
				insertInMiddle = "d";

			if (appendToEnd == null)
				appendToEnd = string.Empty;
			else
				insertInMiddle += " ";

			if (appendToEnd2 == null)
				appendToEnd2 = string.Empty;
			else
				appendToEnd2 = " " + appendToEnd2;

			return appendToFront + insertInMiddle + appendToEnd + appendToEnd2;
		}

		[
			SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")
		]
		internal static DateTimeEditBoxDefaultDropDownContentType TransformFormat2(string formatPattern) {
			DateTimeFormatInfo dateTimeFormatInfo = CultureInfo.CurrentCulture.DateTimeFormat;

			if (formatPattern == null)
				formatPattern = string.Empty;

			if (formatPattern.Length == 1)
				formatPattern = ConvertFormatChar(formatPattern[0], ref dateTimeFormatInfo);

			bool hasDate = false;
			bool hasTime = false;
			MatchCollection matches = formatPatternParser.Matches(formatPattern);

			foreach (Match match in matches) {
				int groupNameNumber = 0;
				foreach (Group group in match.Groups) {
					if ((group.Success) && (groupNameNumber != 0)) {
						string groupName = formatPatternParser.GroupNameFromNumber(groupNameNumber);

						if (!hasDate) {
							switch (groupName) {
								case "day":
								case "dayOfWeek":
								case "month":
								case "year":
									hasDate = true;
									break;
							}
						}

						if (!hasTime) {
							switch (groupName) {
								case "ampm":
								case "hour":
								case "minute":
								case "second":
									hasTime = true;
									break;
							}
						}
					}

					groupNameNumber++;

					if (hasDate && hasTime)
						break;
				}
			}

			if (hasDate && hasTime)
				return DateTimeEditBoxDefaultDropDownContentType.DateTimeEditor;

			return hasDate ? DateTimeEditBoxDefaultDropDownContentType.MonthCalendar :
				hasTime ? DateTimeEditBoxDefaultDropDownContentType.TimeEditor :
				DateTimeEditBoxDefaultDropDownContentType.None;
		}

		/// <summary>
		/// Returns whether a <see cref="DaysOfWeek"/> contains a specified <see cref="DayOfWeek"/>.
		/// </summary>
		/// <param name="daysOfWeek">The <see cref="DaysOfWeek"/> to test.</param>
		/// <param name="dayOfWeek">The <see cref="DayOfWeek"/> to test for the existence of in <paramref name="daysOfWeek"/>.</param>
		/// <returns>
		/// <c>true</c> if the <paramref name="daysOfWeek"/> contains <paramref name="dayOfWeek"/>; otherwise, <c>false</c>.
		/// </returns>
		public static bool Contains(DaysOfWeek daysOfWeek, DayOfWeek dayOfWeek) {
			switch (dayOfWeek) {
				case DayOfWeek.Sunday:
					return (DaysOfWeek.Sunday == (DaysOfWeek.Sunday & daysOfWeek));
				case DayOfWeek.Monday:
					return (DaysOfWeek.Monday == (DaysOfWeek.Monday & daysOfWeek));
				case DayOfWeek.Tuesday:
					return (DaysOfWeek.Tuesday == (DaysOfWeek.Tuesday & daysOfWeek));
				case DayOfWeek.Wednesday:
					return (DaysOfWeek.Wednesday == (DaysOfWeek.Wednesday & daysOfWeek));
				case DayOfWeek.Thursday:
					return (DaysOfWeek.Thursday == (DaysOfWeek.Thursday & daysOfWeek));
				case DayOfWeek.Friday:
					return (DaysOfWeek.Friday == (DaysOfWeek.Friday & daysOfWeek));
				case DayOfWeek.Saturday:
					return (DaysOfWeek.Saturday == (DaysOfWeek.Saturday & daysOfWeek));

				default:
					return false;
			}
		}

		/// <summary>
		/// Converts the specified <see cref="DayOfWeek"/> to its friendly string representation.
		/// </summary>
		/// <param name="dayOfWeek">The <see cref="DayOfWeek"/> to convert.</param>
		/// <param name="format">A value specifying the format to convert the <see cref="DayOfWeek"/> to.</param>
		/// <param name="culture">The culture to use during the conversion process.</param>
		/// <returns>
		/// A <see cref="String"/> representing the friendly string representation for <paramref name="dayOfWeek"/>.
		/// </returns>
		public static string ConvertDayOfWeekToString(DayOfWeek dayOfWeek, CalendarDayOfWeekFormat format, CultureInfo culture) {
			if (culture == null)
				throw new ArgumentNullException("culture");

			DateTimeFormatInfo dfi = culture.DateTimeFormat;

			if (dfi == null)
				throw new ArgumentException("invalidOperationExceptionIndex", "format");

			switch (format) {
				case CalendarDayOfWeekFormat.SingleLetter:
					return dfi.GetShortestDayName(dayOfWeek)[0].ToString();
				case CalendarDayOfWeekFormat.Shortest:
					return dfi.GetShortestDayName(dayOfWeek);
				case CalendarDayOfWeekFormat.Abbreviated:
					return dfi.GetAbbreviatedDayName(dayOfWeek);
				case CalendarDayOfWeekFormat.Full:
				default:
					return dfi.GetDayName(dayOfWeek);
			}
		}

		/// <summary>
		/// Returns the slot index of the specified <see cref="DateTime"/> for table display.
		/// </summary>
		/// <param name="dateTime">The date and time to obtain the slot index of.</param>
		/// <param name="firstDayOfWeek">The first day of the week for the culture.</param>
		/// <returns>
		/// The slot index of <paramref name="dateTime"/>.
		/// </returns>
		/// <remarks>
		/// The value will be an index of 0 - 6 for the days of the week in
		/// <paramref name="firstDayOfWeek"/> order.
		/// </remarks>
		public static int GetDayOfWeekSlotIndex(DateTime dateTime, DayOfWeek firstDayOfWeek) {
			#region Literals

			const int sevenValue = 7; // Days Per Week

			#endregion

			return ((int)dateTime.DayOfWeek - (int)firstDayOfWeek + sevenValue) % sevenValue;
		}

		/// <summary>
		/// Returns the first <see cref="DateTime"/> that has the time of 00:00:00 in the month of the specified
		/// <see cref="DateTime"/>.
		/// </summary>
		/// <param name="dateTime">The date and time to obtain the first <see cref="DateTime"/> in the month of.</param>
		/// <returns>The first <see cref="DateTime"/> that the time of 00:00:00 in the month of <paramref name="dateTime"/>.</returns>
		public static DateTime GetFirstDateTimeInMonth(DateTime dateTime) {
			#region Literals

			const int oneValue = 1; // First Day Of Month

			#endregion

			DateTime d = new DateTime(dateTime.Year, dateTime.Month, oneValue);

			return d;
		}

		/// <summary>
		/// Returns the last <see cref="DateTime"/> that has the time of 00:00:00 in the month of the specified
		/// <see cref="DateTime"/>.
		/// </summary>
		/// <param name="dateTime">The date and time to obtain the last <see cref="DateTime"/> in the month of.</param>
		/// <returns>The last <see cref="DateTime"/> that the time of 00:00:00 in the month of <paramref name="dateTime"/>.</returns>
		public static DateTime GetLastDateTimeInMonth(DateTime dateTime) {
			#region Literals

			const int monthsToAdd = 1; // Move To Next Month
			const int daysToAdd = -1; // Move Back One Day To Find Last Day Of Month

			#endregion

			DateTime returnDate;

			try {
				returnDate = GetFirstDateTimeInMonth(dateTime).AddMonths(monthsToAdd).AddDays(daysToAdd);
			} catch (ArgumentOutOfRangeException) {
				returnDate = DateTime.MaxValue;
			}

			return returnDate;
		}

		/// <summary>
		/// Returns a value representing whether the <see cref="DateTime"/> falls on a weekend.
		/// </summary>
		/// <param name="dateTime">The <see cref="DateTime"/> to test.</param>
		/// <returns>
		/// <c>true</c> if the <see cref="DateTime"/> falls on a weekend; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsWeekend(DateTime dateTime) {
			return IsWeekend(dateTime.DayOfWeek);
		}

		/// <summary>
		/// Returns a value representing whether the <see cref="DayOfWeek"/> falls on a weekend.
		/// </summary>
		/// <param name="dayOfWeek">The <see cref="DayOfWeek"/> to test.</param>
		/// <returns>
		/// <c>true</c> if the <see cref="DayOfWeek"/> falls on a weekend; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsWeekend(DayOfWeek dayOfWeek) {
			switch (dayOfWeek) {
				case DayOfWeek.Sunday:
				case DayOfWeek.Saturday:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the larger of two <see cref="DateTime"/> values.
		/// </summary>
		/// <param name="left">The first value to compare.</param>
		/// <param name="right">The second value to compare.</param>
		/// <returns>Parameter <paramref name="left"/> or parameter <paramref name="right"/>, whichever is larger.</returns>
		public static DateTime Max(DateTime left, DateTime right) {
			return (left > right) ? left : right;
		}

		/// <summary>
		/// Returns the smaller of two <see cref="DateTime"/> values.
		/// </summary>
		/// <param name="left">The first value to compare.</param>
		/// <param name="right">The second value to compare.</param>
		/// <returns>Parameter <paramref name="left"/> or parameter <paramref name="right"/>, whichever is smaller.</returns>
		public static DateTime Min(DateTime left, DateTime right) {
			return (left < right) ? left : right;
		}

		/// <summary>
		/// Returns the supplied <see cref="DateTime"/> value placed within a range.
		/// </summary>
		/// <param name="value">The value to range.</param>
		/// <param name="min">The minimum value.</param>
		/// <param name="max">The maximum value.</param>
		/// <returns>The <paramref name="value"/> restricted within the range, inclusive of <paramref name="min"/> and <paramref name="max"/>.</returns>
		public static DateTime Range(DateTime value, DateTime min, DateTime max) {
			return Max(min, Min(value, max));
		}

		/// <summary>
		/// Updates a <see cref="DateTime"/> value with parts specified in an enumerated value.
		/// </summary>
		/// <param name="editableParts">A bitwise combination of enumerated values that indicate which parts of the result are taken from <paramref name="target"/>.</param>
		/// <param name="source">A <see cref="Nullable{DateTime}"/> structure that supplies the parts not indicated by <paramref name="editableParts"/>.</param>
		/// <param name="target">A <see cref="Nullable{DateTime}"/> structure that supplies the parts indicated by <paramref name="editableParts"/>.</param>
		/// <returns>
		/// A <see cref="Nullable{DateTime}"/> structure containing the result of the update operation.
		/// </returns>
		public static DateTime? UpdateDateTime(DateTimeEditableParts editableParts, DateTime? source, DateTime? target) {
			if (DateTimeEditableParts.All == editableParts)
				return target;

			if (target == null)
				return target;

			int year = (source != null) ? source.Value.Year : 1;
			if ((editableParts & DateTimeEditableParts.Year) != 0)
				year = target.Value.Year;

			int month = (source != null) ? source.Value.Month : 1;
			if ((editableParts & DateTimeEditableParts.Month) != 0)
				month = target.Value.Month;

			int day = (source != null) ? source.Value.Day : 1;
			if ((editableParts & DateTimeEditableParts.Day) != 0)
				day = target.Value.Day;
			else
				day = Math.Min(day, DateTime.DaysInMonth(year, month));

			int hour = (source != null) ? source.Value.Hour : 0;
			if ((editableParts & DateTimeEditableParts.Hour) != 0)
				hour = target.Value.Hour;
			else if ((editableParts & DateTimeEditableParts.AMPMDesignator) != 0) {
				// Keep the hour in the half of the day given by the target
				if (target.Value.Hour <= 11) {
					if (hour > 11)
						hour -= 12;
				} else if (hour <= 11)
					hour += 12;
			}

			int minute = (source != null) ? source.Value.Minute : 0;
			if ((editableParts & DateTimeEditableParts.Minute) != 0)
				minute = target.Value.Minute;

			int second = (source != null) ? source.Value.Second : 0;
			if ((editableParts & DateTimeEditableParts.Second) != 0)
				second = target.Value.Second;

			int ticks = (source != null) ? (int)(source.Value.Ticks % TimeSpan.TicksPerSecond) : 0;
			if ((editableParts & DateTimeEditableParts.Ticks) != 0)
				ticks = (int)(target.Value.Ticks % TimeSpan.TicksPerSecond);

			DateTime newDate = new DateTime(
				year,
				month,
				day,
				hour,
				minute,
				second
			);

			// Add the sub-second ticks at the end
			if (ticks != 0)
				newDate = newDate.AddTicks(ticks);

			return newDate;
		}

		#endregion Methods
	}
}
