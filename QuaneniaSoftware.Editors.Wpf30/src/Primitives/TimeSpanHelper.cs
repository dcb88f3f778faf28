#define CODE_ANALYSIS

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Media;

	using QuaneniaSoftware.Windows.Controls.Editors.Parts;
	using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
	using QuaneniaSoftware.Windows.Data;

	/// <summary>
	/// Provides helper methods for dealing with <see cref="TimeSpan"/>s.
	/// </summary>
	internal static partial class TimeSpanHelper {
	
		/// <summary>
		/// The number of ticks contained within a millisecond.
		/// </summary>
		public const long TicksPerMillisecond = 10000L;

		/// <summary>
		/// The number of ticks contained within a second.
		/// </summary>
		public const long TicksPerSecond = 10000000L;

		/// <summary>
		/// The number of ticks contained within a day.
		/// </summary>
		public const long TicksPerDay = 864000000000L;

		/// <summary>
		/// The maximum number of days that can be stored in a <see cref="TimeSpan"/> structure.
		/// </summary>
		public const int MaxDays = 10675199;

		/// <summary>
		/// The regular expression used to split a time duration mask into its groups.
		/// </summary>
		private static Regex maskRegex = new Regex(@"(?<days>\\d(?<!\\\\d){0,1}D(?!D))?\x20*(?<hours>\\d(?<!\\\\d){0,1}h(?!h))?\x20*\\:?\x20*(?<minutes>\\d(?<!\\\\d){0,1}m(?!m))?\x20*\\:?\x20*(?<seconds>\\d(?<!\\\\d){0,1}s(?!s))?\x20*(?<ms>\\d(?<!\\\\d){0,1}g(?!g))?\x20*(?<ticks>\\d(?<!\\\\d){0,1}t(?!t))?\x20*", RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
	
		#region ConsumeNumberViewElement

		/// <summary>
		/// Creates the view element for a group of a time duration mask.
		/// </summary>
		/// <param name="groupName">The name of the mask group that was matched.</param>
		/// <param name="formatStringPart">The text of the mask that was matched by the group.</param>
		/// <param name="partGroup">The <see cref="TimeSpanPartGroup"/> used to bind the created editable parts.</param>
		/// <param name="previousViewElement">The <see cref="UIElement"/> prior within the current format string (can be <see langword="null"/>).</param>
		/// <returns>The instantiated view element, or <see langword="null"/> if the text was appended to the previous text block or the group is unknown.</returns>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1505:AvoidUnmaintainableCode")]
		private static UIElement ConsumeNumberViewElement(string groupName, string formatStringPart, TimeSpanPartGroup partGroup, UIElement previousViewElement) {
			TextBlock textBlock = previousViewElement as TextBlock;
			Part previousPart = previousViewElement as Part;

			// Look up the matching time format
			switch (groupName) { 
				case "days":
					formatStringPart = formatStringPart.Replace("d", "");
					TimeSpanDaysPart daysPart = new TimeSpanDaysPart();
					if (!String.IsNullOrEmpty(formatStringPart))
						daysPart.MinDigits = formatStringPart.Length;
					SyncBinding.CreateBinding(partGroup, TimeSpanPartGroup.InitialValueProperty, daysPart, TypeSpecificPartBase<TimeSpan?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
					daysPart.SetBinding(Part.IsEditableProperty, new Binding("EditableParts") { Source = partGroup, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = TimeSpanEditableParts.Days });
					SyncBinding.CreateBinding(partGroup, TimeSpanPartGroup.ValueProperty, daysPart, TypeSpecificPartBase<TimeSpan?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
					return daysPart;
				case "hours":
					formatStringPart = formatStringPart.Replace("h", "");
					TimeSpanHoursPart hoursPart = new TimeSpanHoursPart();
					if (!String.IsNullOrEmpty(formatStringPart))
						hoursPart.MinDigits = formatStringPart.Length;
					SyncBinding.CreateBinding(partGroup, TimeSpanPartGroup.InitialValueProperty, hoursPart, TypeSpecificPartBase<TimeSpan?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
					hoursPart.SetBinding(Part.IsEditableProperty, new Binding("EditableParts") { Source = partGroup, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = TimeSpanEditableParts.Hours });
					SyncBinding.CreateBinding(partGroup, TimeSpanPartGroup.ValueProperty, hoursPart, TypeSpecificPartBase<TimeSpan?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
					return hoursPart;
				case "ms":
					formatStringPart = formatStringPart.Replace("g", "");
					TimeSpanMillisecondsPart millisecondsPart = new TimeSpanMillisecondsPart();
					if (!String.IsNullOrEmpty(formatStringPart))
						millisecondsPart.MinDigits = formatStringPart.Length;
					SyncBinding.CreateBinding(partGroup, TimeSpanPartGroup.InitialValueProperty, millisecondsPart, TypeSpecificPartBase<TimeSpan?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
					millisecondsPart.SetBinding(Part.IsEditableProperty, new Binding("EditableParts") { Source = partGroup, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = TimeSpanEditableParts.Milliseconds });
					SyncBinding.CreateBinding(partGroup, TimeSpanPartGroup.ValueProperty, millisecondsPart, TypeSpecificPartBase<TimeSpan?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
					return millisecondsPart;
				case "minutes":
					formatStringPart = formatStringPart.Replace("m", "");
					TimeSpanMinutesPart minutesPart = new TimeSpanMinutesPart();
					if (!String.IsNullOrEmpty(formatStringPart))
						minutesPart.MinDigits = formatStringPart.Length;
					SyncBinding.CreateBinding(partGroup, TimeSpanPartGroup.InitialValueProperty, minutesPart, TypeSpecificPartBase<TimeSpan?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
					minutesPart.SetBinding(Part.IsEditableProperty, new Binding("EditableParts") { Source = partGroup, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = TimeSpanEditableParts.Minutes });
					SyncBinding.CreateBinding(partGroup, TimeSpanPartGroup.ValueProperty, minutesPart, TypeSpecificPartBase<TimeSpan?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
					return minutesPart;
				case "seconds":
					formatStringPart = formatStringPart.Replace("s", "");
					TimeSpanSecondsPart secondsPart = new TimeSpanSecondsPart();
					if (!String.IsNullOrEmpty(formatStringPart))
						secondsPart.MinDigits = formatStringPart.Length;
					SyncBinding.CreateBinding(partGroup, TimeSpanPartGroup.InitialValueProperty, secondsPart, TypeSpecificPartBase<TimeSpan?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
					secondsPart.SetBinding(Part.IsEditableProperty, new Binding("EditableParts") { Source = partGroup, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = TimeSpanEditableParts.Seconds });
					SyncBinding.CreateBinding(partGroup, TimeSpanPartGroup.ValueProperty, secondsPart, TypeSpecificPartBase<TimeSpan?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
					return secondsPart;
				case "sign":
					formatStringPart = formatStringPart.Replace("t", "");
					TimeSpanSignPart signPart = new TimeSpanSignPart();
					SyncBinding.CreateBinding(partGroup, TimeSpanPartGroup.InitialValueProperty, signPart, TypeSpecificPartBase<TimeSpan?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
					signPart.SetBinding(Part.IsEditableProperty, new Binding("EditableParts") { Source = partGroup, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = TimeSpanEditableParts.Sign });
					SyncBinding.CreateBinding(partGroup, TimeSpanPartGroup.ValueProperty, signPart, TypeSpecificPartBase<TimeSpan?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
					return signPart;
				case "ticks":
					formatStringPart = formatStringPart.Replace("f", "");
					TimeSpanTicksPart timeTicksPart = new TimeSpanTicksPart() { AreTrailingZerosRemoved = false };
					if (!String.IsNullOrEmpty(formatStringPart))
						timeTicksPart.MaxDigits = formatStringPart.Length;
					SyncBinding.CreateBinding(partGroup, TimeSpanPartGroup.InitialValueProperty, timeTicksPart, TypeSpecificPartBase<TimeSpan?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
					timeTicksPart.SetBinding(Part.IsEditableProperty, new Binding("EditableParts") { Source = partGroup, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = TimeSpanEditableParts.Ticks });
					SyncBinding.CreateBinding(partGroup, TimeSpanPartGroup.ValueProperty, timeTicksPart, TypeSpecificPartBase<TimeSpan?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
					return timeTicksPart;
				case "trimmedTicks":
					formatStringPart = formatStringPart.Replace("F", "");
					TimeSpanTicksPart ticksPart = new TimeSpanTicksPart() { AreTrailingZerosRemoved = true };
					if (!String.IsNullOrEmpty(formatStringPart))
						ticksPart.MaxDigits = formatStringPart.Length;
					SyncBinding.CreateBinding(partGroup, TimeSpanPartGroup.InitialValueProperty, ticksPart, TypeSpecificPartBase<TimeSpan?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
					ticksPart.SetBinding(Part.IsEditableProperty, new Binding("EditableParts") { Source = partGroup, Converter = IsEnumFlagSetConverter.Instance, ConverterParameter = TimeSpanEditableParts.Ticks });
					SyncBinding.CreateBinding(partGroup, TimeSpanPartGroup.ValueProperty, ticksPart, TypeSpecificPartBase<TimeSpan?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
					return ticksPart;
				case "literal":
					if (textBlock != null) {
						textBlock.Text += formatStringPart;
						return null;
					}

					// Create a literal text block
					textBlock = new TextBlock() { Padding = new Thickness(0d), Margin = new Thickness(0d), Background = Brushes.Transparent, Text = formatStringPart };
					if ((previousPart != null) && (!String.IsNullOrEmpty(textBlock.Text)))
						previousPart.MoveFocusCharacters = textBlock.Text[0].ToString();
					return textBlock;
				case "separator":
					if (textBlock != null) {
						textBlock.Text += CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
						return null;
					}

					// Create a separator text block
					textBlock = new TextBlock() { Padding = new Thickness(0d), Margin = new Thickness(0d), Background = Brushes.Transparent, Text = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator };
					if ((previousPart != null) && (!String.IsNullOrEmpty(textBlock.Text)))
						previousPart.MoveFocusCharacters = textBlock.Text[0].ToString();
					return textBlock;
			}
			return null;
		}

		#endregion

		#region ConvertTimeDurationMaskToBoundRegularExpressionOptions

		/// <summary>
		/// Parses the string value to find all TimeSpan characters and convert the each character type to the appropriate replacement characters.
		/// </summary>
		/// <param name="input">A time duration mask to be converted into a regular expression.</param>
		/// <returns>The converted regular expression pattern.</returns>
		private static string ConvertTimeDurationMaskToBoundRegularExpressionOptions(string input) {
			input = ConvertCharacter(input);

			int groupNumber;
			StringBuilder stringBuilder = new StringBuilder();
			foreach (Match match in maskRegex.Matches(input)) {
				groupNumber = 0;
				foreach (Group group in match.Groups) {
					if (groupNumber != 0) {
						if (group.Success) {
							string name = maskRegex.GroupNameFromNumber(groupNumber);
							stringBuilder.Append(ConvertGroup(name, group.Value));
						}
					}
					groupNumber++;
				}
			}

			return stringBuilder.ToString();
		}

		#endregion

		#region ConvertCharacter

		/// <summary>
		/// Returns the time duration mask that corresponds to a standard TimeSpan format character.
		/// </summary>
		/// <param name="character">A time duration format character that should be converted</param>
		/// <returns>A string value that represents the equivalent time duration mask.</returns>
		/// <exception cref="FormatException">when there is no corresponding time duration mask</exception>
		private static string ConvertCharacter(char character) {
			switch (character) { 
				case 'h':
				case 't':
					return "\\d{0,1}";
				case 'H':
				case 'T':
					return "\\d{0,2}";
				case 'm':
					return "\\d{0,2}";
				case 'M':
					return "\\d{0,2}";
				case 's':
					return "\\d{0,2}";
				case 'S':
					return "\\d{0,2}";
				case 'g':
					return ".{0,1}";
				case 'G':
					return ".{0,1}";
				default:
					throw new FormatException("Unsupported format character.");
			}
		}

		#endregion

		#region ConvertCharacterTimeDuration

		/// <summary>
		/// Returns the time duration mask that corresponds to a mask or standard TimeSpan format character.
		/// </summary>
		/// <param name="mask">A time duration mask or format character that should be converted</param>
		/// <returns>A string value that represents the time duration mask.</returns>
		private static string ConvertCharacter(string mask) {
			if (mask == null)
				return "\\d{0,9}";
			else if (mask.Length==1)
				return ConvertCharacter(mask[0]);
			else
				return mask;
		}

		#endregion

		#region ConvertGroup

		/// <summary>
		/// Returns the Bound Regular Expression value the corresponds to the group and group value.
		/// </summary>
		/// <param name="name">The group name the reflects the TimeSpan character type the value represents</param>
		/// <param name="value">The Time Span value</param>
		/// <returns>The regular expression pattern for the group, or <see langword="null"/> if the group is unknown.</returns>
		private static string ConvertGroup(string name, string value) {
			switch (name) { 
				case "days":
					return @"(?<days>\d+)";
				case "hours":
					return @"(?<hours>\d+)";
				case "ms":
					return @"(?<ms>\d+)";
				case "minutes":
					return @"(?<minutes>\d+)";
				case "seconds":
					return @"(?<seconds>\d+)";
				case "sign":
					return String.Format(
						System.Globalization.CultureInfo.CurrentCulture, 
						"[{0}{1}]",
						RegexHelper.EscapeInput(NumberFormatInfo.CurrentInfo.PositiveSign),
						RegexHelper.EscapeInput(NumberFormatInfo.CurrentInfo.NegativeSign));
				case "ticks":
				case "trimmedTicks":
					return @"(?<ticks>\d+)";
				case "literal":
					return RegexHelper.EscapeInput(value);
				case "separator":
					return RegexHelper.EscapeInput(DateTimeFormatInfo.CurrentInfo.TimeSeparator);
				default:
					return null;
			}
		}

		#endregion

		#region TryParse

		/// <summary>
		/// Parses the given string value to determine if it is valid and converts it to the represented value.
		/// </summary>
		/// <param name="value">The string value to parse.</param>
		/// <param name="mask">The mask to use during parsing.</param>
		/// <param name="result">Contains the converted value if the string could be successfully parsed.</param>
		/// <returns>
		/// <see langword="true"/> if the string was parsed and converted; otherwise, <see langword="false"/>.
		/// </returns>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private static bool TryParse(string value, string mask, out TimeSpan result) {
			result = TimeSpan.Zero;

			if (String.IsNullOrEmpty(value))
				return false;

			try {
				mask = TimeSpanHelper.ConvertCharacter(mask);
				Regex regEx = new Regex(TimeSpanHelper.ConvertTimeDurationMaskToBoundRegularExpressionOptions(mask), RegexOptions.ExplicitCapture | RegexOptions.Singleline);
				MatchCollection matches = regEx.Matches(value);
				if (matches.Count == 0)
					return false;

				int sign = 1;
				int days = 0;
				int hours = 0;
				int minutes = 0;
				int seconds = 0;
				int ms = 0;
				int ticks = 0;
				foreach (Match match in matches) {
					int groupNumber = 0;
					foreach (Group group in match.Groups) {
						if ((group.Success) && (groupNumber > 0)) {
							switch (regEx.GroupNameFromNumber(groupNumber)) {
								case "days":
									days = int.Parse(group.Value, CultureInfo.CurrentCulture);
									break;
								case "hours":
									hours = int.Parse(group.Value, CultureInfo.CurrentCulture);
									break;
								case "ms":
									ms = int.Parse(group.Value, CultureInfo.CurrentCulture);
									break;
								case "minutes":
									minutes = int.Parse(group.Value, CultureInfo.CurrentCulture);
									break;
								case "seconds":
									seconds = int.Parse(group.Value, CultureInfo.CurrentCulture);
									break;
								case "sign":
									if ((group.Value == "+") || (group.Value == NumberFormatInfo.CurrentInfo.PositiveSign))
										sign = 1;
									else if ((group.Value == "-") || (group.Value == NumberFormatInfo.CurrentInfo.NegativeSign))
										sign = -1;
									break;
								case "ticks":
								case "trimmedTicks":
									ticks = int.Parse(group.Value, CultureInfo.CurrentCulture);
									break;
							}
						}
						groupNumber++;
					}
				}

				result = new TimeSpan(days, hours, minutes, seconds, ms);
				if (ticks != 0)
					result = result.Add(TimeSpan.FromTicks(ticks));
				if (sign < 0)
					result = result.Negate();
				return true;
			}
			catch (FormatException) {
				return false;
			}
		}

		#endregion

		#region ParseSequence

		/// <summary>
		/// Creates the view elements for a time duration mask.
		/// </summary>
		/// <param name="timeSpanPartGroup">The <see cref="TimeSpanPartGroup"/> to process.</param>
		/// <param name="formatString">The format string.</param>
		/// <returns>An enumerator of the created <see cref="UIElement"/> instances.</returns>
		internal static IEnumerator<object> ParseSequence(TimeSpanPartGroup timeSpanPartGroup, string formatString) {
			formatString = ConvertCharacter(formatString);

			UIElement previousViewElement = null;
			foreach (Match match in maskRegex.Matches(formatString)) {
				int groupIndex = 0;
				foreach (Group group in match.Groups) {
					if ((group.Success) && (groupIndex != 0)) {
						string groupName = maskRegex.GroupNameFromNumber(groupIndex);
						UIElement viewElement = ConsumeNumberViewElement(groupName, group.Value, timeSpanPartGroup, previousViewElement);
						if (viewElement != null) {
							yield return viewElement;
							previousViewElement = viewElement;
						}
					}
					groupIndex++;
				}
			}
		}

		#endregion

		#region InplaceAdd

		/// <summary>
		/// Returns a new <see cref="TimeSpan"/> that represents that number of days specified added to the existing time span
		/// </summary>
		/// <param name="original">The initial time span.</param>
		/// <param name="days">The number of days to add.</param>
		/// <returns>The modified TimeSpan.</returns>
		public static TimeSpan AddDays(TimeSpan original, double days) {
			TimeSpan result;
			while (true) {
				result = original.Add(TimeSpan.FromDays(days));
				int resultSign = Math.Sign(result.TotalDays);
				if (resultSign != 0) {
					int originalSign = Math.Sign(original.TotalDays);
					if ((originalSign != 0) && (resultSign != originalSign))
						result = TimeSpan.FromDays(original.TotalDays * -1);
					break;
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns a new <see cref="TimeSpan"/> that represents that number of hours specified added to the existing time span.
		/// </summary>
		/// <param name="original">The initial time span.</param>
		/// <param name="hours">The number of hours to add.</param>
		/// <returns>The modified TimeSpan.</returns>
		public static TimeSpan AddHours(TimeSpan original, double hours) {
			TimeSpan result;
			while (true) {
				result = original.Add(TimeSpan.FromHours(hours));
				int resultSign = Math.Sign(result.TotalHours);
				if (resultSign != 0) {
					int originalSign = Math.Sign(original.TotalHours);
					if ((originalSign != 0) && (resultSign != originalSign))
						result = TimeSpan.FromHours(original.TotalHours * -1);
					break;
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns a new <see cref="TimeSpan"/> that represents that number of milliseconds specified added to the existing time span.
		/// </summary>
		/// <param name="original">The initial time span.</param>
		/// <param name="milliseconds">The number of milliseconds to add.</param>
		/// <returns>The modified TimeSpan.</returns>
		public static TimeSpan AddMilliseconds(TimeSpan original, double milliseconds) {
			TimeSpan result;
			while (true) {
				result = original.Add(TimeSpan.FromMilliseconds(milliseconds));
				int resultSign = Math.Sign(result.TotalMilliseconds);
				if (resultSign != 0) {
					int originalSign = Math.Sign(original.TotalMilliseconds);
					if ((originalSign != 0) && (resultSign != originalSign))
						result = TimeSpan.FromMilliseconds(original.TotalMilliseconds * -1);
					break;
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns a new <see cref="TimeSpan"/> that represents that number of minutes specified added to the existing time span.
		/// </summary>
		/// <param name="original">The initial time span.</param>
		/// <param name="minutes">The number of minutes to add.</param>
		/// <returns>The modified TimeSpan.</returns>
		public static TimeSpan AddMinutes(TimeSpan original, double minutes) {
			TimeSpan result;
			while (true) {
				result = original.Add(TimeSpan.FromMinutes(minutes));
				int resultSign = Math.Sign(result.TotalMinutes);
				if (resultSign != 0) {
					int originalSign = Math.Sign(original.TotalMinutes);
					if ((originalSign != 0) && (resultSign != originalSign))
						result = TimeSpan.FromMinutes(original.TotalMinutes * -1);
					break;
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns a new <see cref="TimeSpan"/> that represents that number of seconds specified added to the existing time span.
		/// </summary>
		/// <param name="original">The initial time span.</param>
		/// <param name="seconds">The number of seconds to add.</param>
		/// <returns>The modified TimeSpan.</returns>
		public static TimeSpan AddSeconds(TimeSpan original, double seconds) {
			TimeSpan result;
			while (true) {
				result = original.Add(TimeSpan.FromSeconds(seconds));
				int resultSign = Math.Sign(result.TotalSeconds);
				if (resultSign != 0) {
					int originalSign = Math.Sign(original.TotalSeconds);
					if ((originalSign != 0) && (resultSign != originalSign))
						result = TimeSpan.FromSeconds(original.TotalSeconds * -1);
					break;
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns a new <see cref="TimeSpan"/> that represents that number of ticks specified added to the existing time span
		/// </summary>
		/// <param name="original">The initial time span.</param>
		/// <param name="ticks">The number of ticks to add.</param>
		/// <returns>The modified TimeSpan.</returns>
		public static TimeSpan AddTicks(TimeSpan original, int ticks) {
			TimeSpan result;
			while (true) {
				result = original.Add(TimeSpan.FromTicks(ticks));
				int resultSign = Math.Sign(result.Ticks);
				if (resultSign != 0) {
					int originalSign = Math.Sign(original.Ticks);
					if ((originalSign != 0) && (resultSign != originalSign))
						result = TimeSpan.FromTicks(original.Ticks * -1);
					break;
				}
				break;
			}
			return result;
		}

		#endregion

		#region Parse

		/// <summary>
		/// Converts the specified string representation of a time span to its <see cref="TimeSpan"/> equivalent.
		/// </summary>
		/// <param name="value">The value to parse.</param>
		/// <param name="timeFormatStrings">An array of format strings to try.  If the array is <see langword="null"/> or empty, then default format strings will be used.</param>
		/// <returns>A <see cref="TimeSpan"/> value.</returns>
		public static TimeSpan? Parse(string value, params string[] timeFormatStrings) {
			if (String.IsNullOrEmpty(value))
				return null;
			else {
				if ((timeFormatStrings == null) || (timeFormatStrings.Length == 0))
					timeFormatStrings = new string[] { "G", "g", "T", "t" };

				string str;
				for (int i = 0; i < timeFormatStrings.Length; i++) {
					str = timeFormatStrings[i];
					TimeSpan localResult;
					if (TimeSpanHelper.TryParse(value, str, out localResult))
						return localResult;
				}
				return TimeSpan.Parse(value);
			}
		}

		#endregion

		#region ToInt64Text

		/// <summary>
		/// Converts the sub-second ticks of a numerical value into text.
		/// </summary>
		/// <param name="value">The numerical value used to generate the text value.</param>
		/// <param name="maxLength">The maximum length of the text.</param>
		/// <param name="trimTrailing">Flag identifying whether the trailing zeros should be eliminated.</param>
		/// <returns>A string value.</returns>
		public static string ToInt64Text(long value, int maxLength, bool trimTrailing) {

			value = Math.Abs(value) % TimeSpanHelper.TicksPerSecond;
			long difference = (long)(7 - Math.Log10(value));

			while (Math.Log10(value) > maxLength - difference)
				value /= 10;

			string formatStrings = string.Format(CultureInfo.InvariantCulture, "D{0}", maxLength);
			string text = value.ToString(formatStrings, CultureInfo.CurrentCulture);

			if (trimTrailing) {
				if (value == 0)
					text = "0";
				else {
					while (text.Length > 0 && '0' == text[text.Length - 1])
						text = text.Substring(0, text.Length - 1);
				}
			}
			return text;
		}

		#endregion

		#region ToText

		/// <summary>
		/// Creates a string representation of a <see cref="TimeSpan"/> based on a time duration mask.
		/// </summary>
		/// <param name="value">The value to use when generating the text.</param>
		/// <param name="timeTextMask">A time duration mask that represents how the text should be generated.</param>
		/// <returns>A string representation of a time span.</returns>
		public static string ToText(TimeSpan? value, string timeTextMask) {
			if (!value.HasValue)
				return null;
			else {
				timeTextMask = TimeSpanHelper.ConvertCharacter(timeTextMask);
				StringBuilder stringBuilder = new StringBuilder();
				foreach (Match match in maskRegex.Matches(timeTextMask)) {
					int groupNumber = 0;
					foreach (Group group in match.Groups) {
						if (groupNumber > 0) {
							if (group.Success) {
								string name = maskRegex.GroupNameFromNumber(groupNumber);
								stringBuilder.Append(ToText(value.Value, name, group.Value));
							}
						}
						groupNumber++;
					}
				}
				return stringBuilder.ToString();
			}
		}

		/// <summary>
		/// Creates the text for a single group of a time duration mask.
		/// </summary>
		/// <param name="value">The value to use when generating the text.</param>
		/// <param name="name">The name of the mask group.</param>
		/// <param name="maskPart">The text of the mask that was matched by the group.</param>
		/// <returns>The text for the group, or <see langword="null"/> if the group is unknown.</returns>
		private static string ToText(TimeSpan value, string name, string maskPart) {
			string formatString;
			switch (name) {
				case "days":
					maskPart = maskPart.Replace("d", "");
					formatString = "D";
					if (!String.IsNullOrEmpty(maskPart))
						formatString = string.Format(CultureInfo.InvariantCulture, "D{0}", maskPart.Length);
					return Math.Abs(value.Days).ToString(formatString, CultureInfo.CurrentCulture);
				case "hours":
					maskPart = maskPart.Replace("h", "");
					formatString = "D";
					if (!String.IsNullOrEmpty(maskPart))
						formatString = string.Format(CultureInfo.InvariantCulture, "D{0}", maskPart.Length);
					return Math.Abs(value.Hours).ToString(formatString, CultureInfo.CurrentCulture);
				case "ms":
					maskPart = maskPart.Replace("g", "");
					formatString = "D";
					if (!String.IsNullOrEmpty(maskPart))
						formatString = string.Format(CultureInfo.InvariantCulture, "D{0}", maskPart.Length);
					return Math.Abs(value.Milliseconds).ToString(formatString, CultureInfo.CurrentCulture);
				case "minutes":
					maskPart = maskPart.Replace("m", "");
					formatString = "D";
					if (!String.IsNullOrEmpty(maskPart))
						formatString = string.Format(CultureInfo.InvariantCulture, "D{0}", maskPart.Length);
					return Math.Abs(value.Minutes).ToString(formatString, CultureInfo.CurrentCulture);
				case "seconds":
					maskPart = maskPart.Replace("s", "");
					formatString = "D";
					if (!String.IsNullOrEmpty(maskPart))
						formatString = string.Format(CultureInfo.InvariantCulture, "D{0}", maskPart.Length);
					return Math.Abs(value.Seconds).ToString(formatString, CultureInfo.CurrentCulture);
				case "sign":
					if (value.TotalMilliseconds < 0d)
						return CultureInfo.CurrentCulture.NumberFormat.NegativeSign;
					return CultureInfo.CurrentCulture.NumberFormat.PositiveSign;
				case "ticks":
					maskPart = maskPart.Replace("f", "");
					if (String.IsNullOrEmpty(maskPart))
						return ToInt64Text(Math.Abs(value.Ticks), 1, false);
					return ToInt64Text(Math.Abs(value.Ticks), maskPart.Length, false);
				case "trimmedTicks":
					maskPart = maskPart.Replace("F", "");
					if (String.IsNullOrEmpty(maskPart))
						return ToInt64Text(Math.Abs(value.Ticks), 1, true);
					return ToInt64Text(Math.Abs(value.Ticks), maskPart.Length, true);
				case "literal":
					return maskPart;
				case "separator":
					return CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
				default:
					return null;
			}
		}

		#endregion

		#region Add

		/// <summary>
		/// Combines the editable components of a <see cref="TimeSpan"/> with the remaining components of an existing <see cref="T:Nullable&lt;TimeSpan&gt;"/>.
		/// </summary>
		/// <param name="editableParts">A <see cref="TimeSpanEditableParts"/> that indicates which parts are editable.</param>
		/// <param name="value">The first value.</param>
		/// <param name="valueToAdd">The value to retrieve the editable time span parts from.</param>
		/// <returns>A <see cref="T:Nullable&lt;TimeSpan&gt;"/>.</returns>
		public static TimeSpan? Add(TimeSpanEditableParts editableParts, TimeSpan? value, TimeSpan? valueToAdd) {
			// Time span is ok as is
			if (TimeSpanEditableParts.All == editableParts)
				return valueToAdd;
			if (!valueToAdd.HasValue)
				return valueToAdd;

			int days, hours, minutes, seconds, milliseconds, ticksOnly, sign;
			TimeSpan result;

			sign = ((value.HasValue) && (0 > value.Value.TotalMilliseconds)) ? -1 : 1;
			if ((editableParts & TimeSpanEditableParts.Sign) != 0)
				sign = (0 > valueToAdd.Value.TotalMilliseconds) ? -1 : 1;

			days = value.HasValue ? Math.Abs(value.Value.Days) : 0;
			if ((editableParts & TimeSpanEditableParts.Days) != 0)
				days = Math.Abs(valueToAdd.Value.Days);

			hours = value.HasValue ? Math.Abs(value.Value.Hours) : 0;
			if ((editableParts & TimeSpanEditableParts.Hours) != 0)
				hours = Math.Abs(valueToAdd.Value.Hours);

			minutes = value.HasValue ? Math.Abs(value.Value.Minutes) : 0;
			if ((editableParts & TimeSpanEditableParts.Minutes) != 0)
				minutes = Math.Abs(valueToAdd.Value.Minutes);

			seconds = value.HasValue ? Math.Abs(value.Value.Seconds) : 0;
			if ((editableParts & TimeSpanEditableParts.Seconds) != 0)
				seconds = Math.Abs(valueToAdd.Value.Seconds);

			if ((editableParts & TimeSpanEditableParts.Milliseconds) != 0) {
				milliseconds = Math.Abs(valueToAdd.Value.Milliseconds);
				ticksOnly = value.HasValue ? (int)(Math.Abs(value.Value.Ticks) % TimeSpanHelper.TicksPerMillisecond) : 0;
				if ((editableParts & TimeSpanEditableParts.Ticks) != 0)
					ticksOnly = (int)(Math.Abs(valueToAdd.Value.Ticks) % TimeSpanHelper.TicksPerMillisecond);
			}
			else {
				milliseconds = 0;
				ticksOnly = value.HasValue ? (int)(Math.Abs(value.Value.Ticks) % TimeSpanHelper.TicksPerSecond) : 0;
				if ((editableParts & TimeSpanEditableParts.Ticks) != 0)
					ticksOnly = (int)(Math.Abs(valueToAdd.Value.Ticks) % TimeSpanHelper.TicksPerSecond);
			}

			result = new TimeSpan(days, hours, minutes, seconds, milliseconds);

			if (ticksOnly != 0)
				result += TimeSpan.FromTicks(ticksOnly);

			if (0 > sign)
				result = result.Negate();

			return result;
		}

		#endregion
	}
}
