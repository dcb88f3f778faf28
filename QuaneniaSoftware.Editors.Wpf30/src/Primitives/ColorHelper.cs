/*
 * Converts WPF colors to and from text by means of a format string whose characters are read one
 * at a time as channel letters (X, R, G, B, A) or as literal characters, and builds editor part
 * elements from the same kind of string. The two regular expressions set up in the static
 * constructor are shared by every method here: splitRegex tokenizes format strings in Format,
 * CreatePattern and CreatePartElements, and exNumbers is used to read single-part formats. Parse
 * tries each supplied format through TryParse, which builds a regular expression from the format
 * and reads each matched group into a channel byte. If no format matches, Parse hands the text to
 * ColorConverter. Byte helpers for spinning, parsing, formatting and merging channels round out
 * the class.
 */
#define CODE_ANALYSIS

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

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

	internal static partial class ColorHelper {

		#region Static Fields

		/// <summary>
		/// Tokenizes a format string: each uppercase X, R, G, B or A is captured as a "Part" token
		/// and any other single character, newlines included because of Singleline, as a "Literal"
		/// token. Matching is case-sensitive, so lowercase letters become literals.
		/// </summary>
		private static Regex splitRegex;
		/// <summary>
		/// Captures a number-like run in a single-part format as the named group "Number".
		/// </summary>
		private static Regex exNumbers;

		#endregion

		#region Static Constructors

		/// <summary>
		/// Both expressions are built once, with RegexOptions.Compiled, and reused by every call.
		/// ExplicitCapture means only the named groups get numbers after group 0.
		/// </summary>
		static ColorHelper() {
			splitRegex = new Regex(@"(?<Part>X|R|G|B|A)|(?<Literal>.)", RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
			exNumbers = new Regex(@"(?<Number>((\d+.?\d*)|(.\d+)))", RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// Builds the UI element for one format token, or returns null when no new element is
		/// needed. Channel parts are created with their Format set and bound to the group in three
		/// ways: InitialValue and Value are kept in step through SyncBinding with a PropertyChanged
		/// trigger, and IsEditable follows the group's EditableParts through
		/// IsEnumFlagSetConverter, using that channel's flag. The X part takes the All flag and
		/// gets no Format. A literal that directly follows a TextBlock is appended to it, so
		/// consecutive literals share one block.
		/// </summary>
		private static UIElement CreatePartElement(string partName, string format, ColorPartGroup partGroup, UIElement previousElement) {
			TextBlock textBlock = previousElement as TextBlock;
			Part previousPart = previousElement as Part;

			switch (partName) {
				case "A": {
					ColorAlphaPart part = new ColorAlphaPart();
					part.Format = format;
					SyncBinding.CreateBinding(partGroup, TypeSpecificPartGroupBase<Color?>.InitialValueProperty, part, TypeSpecificPartBase<Color?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
					part.SetBinding(Part.IsEditableProperty, new Binding("EditableParts") { Source = partGroup, Converter = QuaneniaSoftware.Windows.Data.IsEnumFlagSetConverter.Instance, ConverterParameter = ColorEditableParts.Alpha });
					SyncBinding.CreateBinding(partGroup, TypeSpecificPartGroupBase<Color?>.ValueProperty, part, TypeSpecificPartBase<Color?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
					return part;
				}
				case "R": {
					ColorRedPart part = new ColorRedPart();
					part.Format = format;
					SyncBinding.CreateBinding(partGroup, TypeSpecificPartGroupBase<Color?>.InitialValueProperty, part, TypeSpecificPartBase<Color?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
					part.SetBinding(Part.IsEditableProperty, new Binding("EditableParts") { Source = partGroup, Converter = QuaneniaSoftware.Windows.Data.IsEnumFlagSetConverter.Instance, ConverterParameter = ColorEditableParts.Red });
					SyncBinding.CreateBinding(partGroup, TypeSpecificPartGroupBase<Color?>.ValueProperty, part, TypeSpecificPartBase<Color?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
					return part;
				}
				case "G": {
					ColorGreenPart part = new ColorGreenPart();
					part.Format = format;
					SyncBinding.CreateBinding(partGroup, TypeSpecificPartGroupBase<Color?>.InitialValueProperty, part, TypeSpecificPartBase<Color?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
					part.SetBinding(Part.IsEditableProperty, new Binding("EditableParts") { Source = partGroup, Converter = QuaneniaSoftware.Windows.Data.IsEnumFlagSetConverter.Instance, ConverterParameter = ColorEditableParts.Green });
					SyncBinding.CreateBinding(partGroup, TypeSpecificPartGroupBase<Color?>.ValueProperty, part, TypeSpecificPartBase<Color?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
					return part;
				}
				case "B": {
					ColorBluePart part = new ColorBluePart();
					part.Format = format;
					SyncBinding.CreateBinding(partGroup, TypeSpecificPartGroupBase<Color?>.InitialValueProperty, part, TypeSpecificPartBase<Color?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
					part.SetBinding(Part.IsEditableProperty, new Binding("EditableParts") { Source = partGroup, Converter = QuaneniaSoftware.Windows.Data.IsEnumFlagSetConverter.Instance, ConverterParameter = ColorEditableParts.Blue });
					SyncBinding.CreateBinding(partGroup, TypeSpecificPartGroupBase<Color?>.ValueProperty, part, TypeSpecificPartBase<Color?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
					return part;
				}
				case "X": {
					ColorPart part = new ColorPart();
					SyncBinding.CreateBinding(partGroup, TypeSpecificPartGroupBase<Color?>.InitialValueProperty, part, TypeSpecificPartBase<Color?>.InitialValueProperty, UpdateSourceTrigger.PropertyChanged);
					part.SetBinding(Part.IsEditableProperty, new Binding("EditableParts") { Source = partGroup, Converter = QuaneniaSoftware.Windows.Data.IsEnumFlagSetConverter.Instance, ConverterParameter = ColorEditableParts.All });
					SyncBinding.CreateBinding(partGroup, TypeSpecificPartGroupBase<Color?>.ValueProperty, part, TypeSpecificPartBase<Color?>.ValueProperty, UpdateSourceTrigger.PropertyChanged);
					return part;
				}
				case "Literal":
					if (textBlock != null) {
						textBlock.Text += format;
						return null;
					}
					textBlock = new TextBlock();
					textBlock.Margin = textBlock.Padding = new Thickness(0);
					textBlock.Background = Brushes.Transparent;
					textBlock.Text = format;
					// When a literal follows a part, that part's MoveFocusCharacters is set to the
					// literal's first character.
					if ((previousPart != null) && (!string.IsNullOrEmpty(textBlock.Text)))
						previousPart.MoveFocusCharacters = textBlock.Text[0].ToString();
					return textBlock;
				default:
					return null;
			}
		}

		/// <summary>
		/// Returns the text for one token of a color. The A, R, G and B cases format a single
		/// channel byte in the mode read from the token. A literal returns its own text, and an
		/// unknown name returns null, which StringBuilder.Append treats as nothing.
		/// </summary>
		private static string FormatPart(Color color, string partName, string format, bool includeAlpha) {
			switch (partName) {
				case "A":
					return FormatByte(color.A, format, GetProcessMode(format));
				case "R":
					return FormatByte(color.R, format, GetProcessMode(format));
				case "G":
					return FormatByte(color.G, format, GetProcessMode(format));
				case "B":
					return FormatByte(color.B, format, GetProcessMode(format));
				case "X":
					// Writes each channel as two uppercase hex digits in A, R, G, B order, with
					// alpha only when includeAlpha is set. For example, opaque red without alpha
					// gives "{FF0000".
					StringBuilder builder = new StringBuilder();
					builder.Append("{");
					if (includeAlpha)
						builder.AppendFormat(CultureInfo.CurrentCulture, "{0:X2}", color.A);
					builder.AppendFormat(CultureInfo.CurrentCulture, "{0:X2}", color.R);
					builder.AppendFormat(CultureInfo.CurrentCulture, "{0:X2}", color.G);
					builder.AppendFormat(CultureInfo.CurrentCulture, "{0:X2}", color.B);
					return builder.ToString();
				case "Literal":
					return format;
				default:
					return null;
			}
		}

		/// <summary>
		/// Sets partFormat and processMode from a single-part format, falling back to null and
		/// Value when the number match or its "Part" group yields nothing. G or g selects "S", X or
		/// x selects Hexadecimal, and P or p selects Percent with a pattern that embeds the
		/// culture's escaped percent symbol.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private static void ParseFormatPart(string format, out string partFormat, out ColorProcessMode processMode) {
			// The out values are assigned first so that every early return leaves them defined.
			partFormat = null;
			processMode = ColorProcessMode.Value;

			Match match = exNumbers.Match(format);
			if (!match.Success)
				return;

			Group group = match.Groups["Part"];
			if (group == null)
				return;
			if (string.IsNullOrEmpty(group.Value))
				return;

			switch (group.Value[0]) {
				case 'G':
				case 'g':
					partFormat = @"S";
					return;
				case 'X':
				case 'x':
					processMode = ColorProcessMode.Hexadecimal;
					partFormat = @"X";
					return;
				case 'P':
				case 'p':
					processMode = ColorProcessMode.Percent;
					switch (CultureInfo.CurrentCulture.NumberFormat.PercentPositivePattern) {
						case 0:
						case 1:
							partFormat = @"X";
							break;
						case 2:
						case 3:
							partFormat = @"X";
							break;
					}
					partFormat = string.Format(CultureInfo.InvariantCulture, partFormat, @"X", RegexHelper.EscapeCharacter(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol));
					return;
			}
		}

		/// <summary>
		/// Concatenates the per-token regular expression fragments from CreatePartPattern into a
		/// single pattern. A null fragment adds nothing, so an unrecognized token drops out of the
		/// pattern.
		/// </summary>
		private static string CreatePattern(string format) {
			format = EnsureNotNull(format);
			StringBuilder pattern = new StringBuilder();
			MatchCollection matches = splitRegex.Matches(format);
			foreach (Match match in matches) {
				int groupIndex = 0;
				foreach (Group group in match.Groups) {
					// Every group in the collection is visited, including those of the alternative
					// that did not match. Success filters those out, and index 0, the whole match,
					// is skipped, so only the named token group is used.
					if (group.Success && groupIndex != 0) {
						string groupName = splitRegex.GroupNameFromNumber(groupIndex);
						pattern.Append(CreatePartPattern(groupName, group.Value));
					}
					groupIndex++;
				}
			}
			return pattern.ToString();
		}

		/// <summary>
		/// Chooses a capture template for groupName according to the process mode that
		/// GetProcessMode reads from the format.
		/// </summary>
		private static string CreateGroupPattern(string format, string groupName) {
			switch (GetProcessMode(format)) {
				case ColorProcessMode.Hexadecimal:
					return string.Format(CultureInfo.InvariantCulture, @"X{{0}}", groupName);
				case ColorProcessMode.Percent:
					return string.Format(CultureInfo.InvariantCulture, @"{{0}}{1}{2}}", groupName, CultureInfo.CurrentCulture.NumberFormat.PercentSymbol);
				default:
					return string.Format(CultureInfo.InvariantCulture, @"{{0}}S{2}}", groupName);
			}
		}

		/// <summary>
		/// Maps null to the empty string, so the Regex calls that follow never receive null;
		/// Matches throws ArgumentNullException on null input.
		/// </summary>
		private static string EnsureNotNull(string text) {
			return text != null ? text : string.Empty;
		}

		/// <summary>
		/// Returns Hexadecimal for a leading X or x in the "Part" group of the first number match,
		/// Percent for P or p, and Value in every other case, including no match.
		/// </summary>
		private static ColorProcessMode GetProcessMode(string format) {
			Match match = exNumbers.Match(format);
			if (match.Success) {
				Group group = match.Groups["Part"];
				if (group == null)
					return ColorProcessMode.Value;
				if (string.IsNullOrEmpty(group.Value))
					return ColorProcessMode.Value;
				switch (group.Value[0]) {
					case 'X':
					case 'x':
						return ColorProcessMode.Hexadecimal;
					case 'p':
					case 'P':
						return ColorProcessMode.Percent;
				}
			}
			return ColorProcessMode.Value;
		}

		/// <summary>
		/// Maps a token name to its pattern fragment and returns null for any name not listed.
		/// </summary>
		private static string CreatePartPattern(string partName, string format) {
			switch (partName) {
				case @"XX":
					return CreateGroupPattern(format, @"X");
				case @"X":
					return CreateGroupPattern(format, @"");
				case @"RX":
					return CreateGroupPattern(format, @"");
				case @"RR":
					return @"XX";
				case @"AA":
					return RegexHelper.NoGroup(RegexHelper.AnyValue(format));
				default:
					return null;
			}
		}

		/// <summary>
		/// Parses text against a single format and reports success, leaving Black in color when
		/// parsing fails. The pattern from CreatePattern is compiled on every call. Each successful
		/// named group in each match is routed by its name to one channel and one parse mode; a
		/// group named "xx" sets all four channels at once through ColorConverter. Only
		/// FormatException is caught, so other exceptions, such as an ArgumentException from the
		/// Regex constructor for an invalid pattern, reach the caller.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private static bool TryParse(string text, string format, out Color color) {
			color = Colors.Black;
			if (string.IsNullOrEmpty(text))
				return false;

			try {
				format = EnsureNotNull(format);
				Regex regex = new Regex(CreatePattern(format), RegexOptions.ExplicitCapture | RegexOptions.Singleline);
				MatchCollection matches = regex.Matches(text);
				if (matches.Count == 0)
					return false;

				// Channels that the text does not supply keep these defaults: fully opaque, with
				// red, green and blue at zero.
				byte alpha = 255;
				byte red = 0;
				byte green = 0;
				byte blue = 0;

				// Matches are read in order, so a channel set by a later match overwrites the
				// value from an earlier one.
				foreach (Match match in matches) {
					int groupIndex = 0;
					foreach (Group group in match.Groups) {
						if (group.Success && groupIndex != 0) {
							string groupName = regex.GroupNameFromNumber(groupIndex);
							switch (groupName) {
								case "X":
									if (!TryParseByte(group.Value, ColorProcessMode.Value, out alpha))
										return false;
									break;
								case "XX":
									if (!TryParseByte(group.Value, ColorProcessMode.Hexadecimal, out alpha))
										return false;
									break;
								case "p":
									if (!TryParseByte(group.Value, ColorProcessMode.Percent, out alpha))
										return false;
									break;
								case "P":
									if (!TryParseByte(group.Value, ColorProcessMode.Value, out red))
										return false;
									break;
								case "x":
									if (!TryParseByte(group.Value, ColorProcessMode.Hexadecimal, out red))
										return false;
									break;
								case "XXX":
									if (!TryParseByte(group.Value, ColorProcessMode.Percent, out red))
										return false;
									break;
								case "R":
									if (!TryParseByte(group.Value, ColorProcessMode.Value, out green))
										return false;
									break;
								case "G":
									if (!TryParseByte(group.Value, ColorProcessMode.Hexadecimal, out green))
										return false;
									break;
								case "B":
									if (!TryParseByte(group.Value, ColorProcessMode.Percent, out green))
										return false;
									break;
								case "A":
									if (!TryParseByte(group.Value, ColorProcessMode.Value, out blue))
										return false;
									break;
								case "g":
									if (!TryParseByte(group.Value, ColorProcessMode.Hexadecimal, out blue))
										return false;
									break;
								case "r":
									if (!TryParseByte(group.Value, ColorProcessMode.Percent, out blue))
										return false;
									break;
								case "xx":
									Color parsedColor = (Color)ColorConverter.ConvertFromString(group.Value);
									alpha = parsedColor.A;
									red = parsedColor.R;
									green = parsedColor.G;
									blue = parsedColor.B;
									break;
							}
						}
						groupIndex++;
					}
				}

				// The color is only assembled after every group has parsed; the first failed byte
				// returns false immediately.
				color = Color.FromArgb(alpha, red, green, blue);
				return true;
			}
			catch (FormatException) {
				return false;
			}
		}

		/// <summary>
		/// Returns null for null or empty text, otherwise the first color that one of the formats
		/// parses, in the order given.
		/// </summary>
		public static Color? Parse(string text, params string[] formats) {
			if (string.IsNullOrEmpty(text))
				return null;

			// With no formats supplied, three built-in format strings are tried in their listed
			// order.
			if ((formats == null) || (formats.Length == 0))
				formats = new[] { @"#AARRGGBB", @"#RRGGBB", @"{{AA}RRGGBB}" };

			foreach (string format in formats) {
				Color color;
				if (TryParse(text, format, out color))
					return new Color?(color);
			}

			// When no format matched, the whole text goes to ColorConverter. Any exception it
			// raises is not caught here.
			return new Color?((Color)ColorConverter.ConvertFromString(text));
		}

		/// <summary>
		/// Formats a single channel byte. Hexadecimal appends "X" to the caller's format, so an
		/// empty format and 255 give "FF". The default mode passes the format straight to
		/// byte.ToString with the current culture.
		/// </summary>
		public static string FormatByte(byte value, string format, ColorProcessMode processMode) {
			switch (processMode) {
				case ColorProcessMode.Hexadecimal:
					return value.ToString(format + "X", CultureInfo.CurrentCulture);
				case ColorProcessMode.Percent:
					// The percent value is the fraction of 255, so 128 becomes about 0.502 before
					// it is formatted.
					double percent = value / 255.0;
					return percent.ToString("pX", CultureInfo.CurrentCulture);
				default:
					return value.ToString(format, CultureInfo.CurrentCulture);
			}
		}

		/// <summary>
		/// Builds the text for a color by formatting each token of the format through FormatPart
		/// and concatenating the results. A null color returns null, and a null format is treated
		/// as empty, which yields an empty string.
		/// </summary>
		public static string Format(Color? color, string format, bool includeAlpha) {
			if (!color.HasValue)
				return null;

			format = EnsureNotNull(format);
			StringBuilder builder = new StringBuilder();
			MatchCollection matches = splitRegex.Matches(format);
			foreach (Match match in matches) {
				int groupIndex = 0;
				foreach (Group group in match.Groups) {
					if (group.Success && groupIndex != 0) {
						string partName = splitRegex.GroupNameFromNumber(groupIndex);
						builder.Append(FormatPart(color.Value, partName, group.Value, includeAlpha));
					}
					groupIndex++;
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Steps a channel value down by one, within the range from minimum to maximum. At the
		/// minimum, NoWrap keeps the minimum and any other behavior wraps to the maximum: with
		/// 0..255, a value of 0 gives 255. Otherwise the value drops by one, and Math.Max lifts
		/// anything under the minimum back to it, so 10 gives 9.
		/// </summary>
		public static byte Decrement(byte value, byte minimum, byte maximum, SpinBehavior spinBehavior) {
			if (minimum == value) {
				if (spinBehavior == SpinBehavior.NoWrap)
					return minimum;
				return maximum;
			}
			return Math.Max((byte)(value - 1), minimum);
		}

		/// <summary>
		/// A null, empty or invalid part format is replaced by "X" before it is parsed, so both out
		/// values are always produced from some format.
		/// </summary>
		public static void GetFormatInfo(string format, out string partFormat, out ColorProcessMode processMode) {
			if (string.IsNullOrEmpty(format) || !IsValidPartFormat(format))
				format = "X";
			ParseFormatPart(format, out partFormat, out processMode);
		}

		/// <summary>
		/// Lazily yields the elements for each token of the format, creating them only as the
		/// caller advances the enumerator. Because the result is an enumerator rather than an
		/// enumerable, it can be walked just once.
		/// </summary>
		public static IEnumerator<object> CreatePartElements(ColorPartGroup partGroup, string format) {
			format = EnsureNotNull(format);
			UIElement previousElement = null;
			foreach (Match match in splitRegex.Matches(format)) {
				int groupIndex = 0;
				foreach (Group group in match.Groups) {
					if (group.Success && groupIndex != 0) {
						string partName = splitRegex.GroupNameFromNumber(groupIndex);
						UIElement element = CreatePartElement(partName, group.Value, partGroup, previousElement);
						// previousElement is updated only when an element was actually yielded. A
						// literal merged into the preceding TextBlock therefore leaves that block
						// as the previous element, and the next literal can join it too.
						if (element != null) {
							yield return element;
							previousElement = element;
						}
					}
					groupIndex++;
				}
			}
		}

		/// <summary>
		/// Steps a channel value up by one, the mirror of Decrement. At the maximum, NoWrap keeps
		/// the maximum and any other behavior wraps to the minimum: with 0..255, a value of 255
		/// gives 0. Otherwise 254 gives 255, and Math.Min caps the result at the maximum.
		/// </summary>
		public static byte Increment(byte value, byte minimum, byte maximum, SpinBehavior spinBehavior) {
			if (maximum == value) {
				if (spinBehavior == SpinBehavior.NoWrap)
					return maximum;
				return minimum;
			}
			return Math.Min((byte)(value + 1), maximum);
		}

		/// <summary>
		/// Null and empty formats count as valid. Any other format must be exactly one character,
		/// and that character must appear in the listed set.
		/// </summary>
		public static bool IsValidPartFormat(string format) {
			if (!string.IsNullOrEmpty(format)) {
				if (format.Length != 1)
					return false;
				if (!"XRGBAxpPgrG".Contains(format[0].ToString()))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Parses one channel from text and returns false with value 0 on failure. Hexadecimal uses
		/// HexNumber parsing, so "ff" gives 255. The other modes parse a double in the current
		/// culture with NumberStyles.Any.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
		public static bool TryParseByte(string text, ColorProcessMode processMode, out byte value) {
			switch (processMode) {
				case ColorProcessMode.Hexadecimal:
					return byte.TryParse(text, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out value);
				case ColorProcessMode.Percent:
					// The culture's percent symbol is stripped before parsing, so "50%" is read as
					// 50.
					text = text.Replace(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol, @"");
					double percent;
					if (double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out percent)) {
						// A percent becomes a share of 255 and passes through MathHelper.Range
						// with the bounds 0 and 255. The byte cast then drops the fraction: 50
						// gives 127.5, which becomes 127.
						value = (byte)QuaneniaSoftware.Windows.Data.MathHelper.Range(percent / 100.0 * 255.0, 0.0, 255.0);
						return true;
					}
					break;
				default:
					double number;
					if (double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out number)) {
						// Plain numbers are floored before the range call, so "12.9" gives 12.
						value = (byte)QuaneniaSoftware.Windows.Data.MathHelper.Range(Math.Floor(number), 0.0, 255.0);
						return true;
					}
					break;
			}
			value = 0;
			return false;
		}

		/// <summary>
		/// Keeps only the channels that editableParts marks as editable from newValue. All other
		/// channels come from oldValue, or are 0 when oldValue is null. With All set, or when
		/// newValue is null, newValue is returned unchanged. For example, with Red editable, an old
		/// value of (255,10,20,30) and a new value of (0,200,0,0) give (255,200,20,30).
		/// </summary>
		public static Color? MergeColor(ColorEditableParts editableParts, Color? oldValue, Color? newValue) {
			if ((ColorEditableParts.All == editableParts) || (!newValue.HasValue))
				return newValue;

			byte alpha = (oldValue.HasValue ? oldValue.Value.A : (byte)0);
			if ((editableParts & ColorEditableParts.Alpha) != 0)
				alpha = newValue.Value.A;

			byte red = (oldValue.HasValue ? oldValue.Value.R : (byte)0);
			if ((editableParts & ColorEditableParts.Red) != 0)
				red = newValue.Value.R;

			byte green = (oldValue.HasValue ? oldValue.Value.G : (byte)0);
			if ((editableParts & ColorEditableParts.Green) != 0)
				green = newValue.Value.G;

			byte blue = (oldValue.HasValue ? oldValue.Value.B : (byte)0);
			if ((editableParts & ColorEditableParts.Blue) != 0)
				blue = newValue.Value.B;

			return new Color?(Color.FromArgb(alpha, red, green, blue));
		}

		#endregion

	}

}
