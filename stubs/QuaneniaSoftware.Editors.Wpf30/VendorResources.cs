// Stand-in for the resource and constant classes of the vendor's Editors assembly that 001's files read and that
// 001 does not hold: texts are read from 001's string resources (SR); format and mask constants are the ones of the
// format languages of 001's own parts and helpers (the .NET date and time format letters that the date parts use,
// and TimeSpanHelper's time duration masks).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using QuaneniaSoftware.Products.Editors;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

	/// <summary>The texts of the Editors primitives.</summary>
	internal static class Resources {

		/// <summary>The names of the texts.</summary>
		internal enum Name {
			SyncBinding_MissingSourceElement,
			SyncBinding_MissingSyncTarget,
			SyncBinding_MissingTargetElement,
			SyncBinding_MissingTargetProperty,
			SyncBinding_UnsupportedRelativeSourceMode,
		}

		public static string GetString(Name name) {
			return SR.GetString(name.ToString());
		}

		/// <summary>Gets the characters that, typed in a part of a rectangle, move the focus to the next part.</summary>
		public static string RectPartGroupDefaultMoveCharacters {
			get { return SR.GetString("RectPartGroupDefaultMoveCharacters"); }
		}

		/// <summary>Gets the characters that, typed in a part of a point, move the focus to the next part.</summary>
		public static string PointPartGroupDefaultMoveCharacters {
			get { return SR.GetString("PointPartGroupDefaultMoveCharacters"); }
		}

		/// <summary>Gets the characters that, typed in a part of a vector, move the focus to the next part.</summary>
		public static string VectorPartGroupDefaultMoveCharacters {
			get { return SR.GetString("VectorPartGroupDefaultMoveCharacters"); }
		}
	}

	/// <summary>The names of the caret layer's properties (their registration names and binding paths).</summary>
	internal static class Localization {
		public const string Element_CaretLayer_Property_CaretBrush = "CaretBrush";
		public const string Element_CaretLayer_Property_CaretIndex = "CaretIndex";
		public const string Element_CaretLayer_Property_CaretOpacity = "CaretOpacity";
	}

	/// <summary>System settings the caret layer reads.</summary>
	internal static class BitFlagHelper {

		private const int DefaultCaretBlinkTime = 530;

		[DllImport("user32.dll", EntryPoint = "GetCaretBlinkTime")]
		private static extern uint GetCaretBlinkTimeNative();

		/// <summary>Returns the system's caret blink time in milliseconds (the Windows default where the system has none).</summary>
		public static int GetCaretBlinkTime() {
			try {
				return (int)GetCaretBlinkTimeNative();
			}
			catch (DllNotFoundException) {
				return DefaultCaretBlinkTime;
			}
			catch (EntryPointNotFoundException) {
				return DefaultCaretBlinkTime;
			}
		}
	}

	/// <summary>The format and mask texts of the time span parts.</summary>
	internal sealed class LanguageSupport {

		private static readonly LanguageSupport instance = new LanguageSupport();

		private readonly Dictionary<string, string> messages = new Dictionary<string, string>(StringComparer.Ordinal) {
			// Masks of the wildcard mask language: '#' an optional digit, '0' a digit.
			{ "TimeSpanMinutesPartMask", "#0" },
			{ "TimeSpanMillisecondsPartMask", "##0" },
			// The number format with {0} digits at least.
			{ "FormatNumberDecimal", "D{0}" },
		};

		public static LanguageSupport Instance {
			get { return instance; }
		}

		public string GetMessage(string key) {
			string message;
			return messages.TryGetValue(key, out message) ? message : SR.GetString(key);
		}
	}

	/// <summary>Constants of the masked text.</summary>
	internal static class Mask {
		internal static class Constants {
			/// <summary>The text the keypad plus and minus keys put in place of the selection: none, so that they type as usual.</summary>
			public const string ReplaceToString = "";
		}
	}

	/// <summary>The texts of exceptions.</summary>
	internal static class ExceptionStringTable {
		public static string PasswordBoxHasBeenDisposed {
			get { return SR.GetString("PasswordBoxHasBeenDisposed"); }
		}
	}

	/// <summary>The texts of the calendar views.</summary>
	internal static class Duo {
		public static string GetResourceString(string name) {
			return SR.GetString(name);
		}
	}

	/// <summary>The texts of the month calendar.</summary>
	internal sealed class Editors_MonthCalendarLocalizer {

		private static readonly Editors_MonthCalendarLocalizer instance = new Editors_MonthCalendarLocalizer();

		public static Editors_MonthCalendarLocalizer Instance {
			get { return instance; }
		}

		/// <summary>Gets the format of a century's title: {0} its first year, {1} its last.</summary>
		public string CenturyTextFormat {
			get { return SR.GetString("CenturyTextFormat"); }
		}
	}

	/// <summary>The default time duration mask of a time span part group: hours, minutes and seconds.</summary>
	internal static class DateInputMask {
		public const string Default = @"\dh\:\dm\:\ds";
	}
}

namespace QuaneniaSoftware.Windows.Controls.Editors {

	/// <summary>Format constants of the hour part.</summary>
	internal static class DateTimePart {
		/// <summary>The 12-hour clock format of the hour.</summary>
		public const string Format12Hour = "hh";
	}

	/// <summary>Format constants of the era part.</summary>
	internal static class PartFormat {
		public const string Default = "g";
		public const string EraFull = "gg";
	}

	namespace Parts.Primitives {

		public abstract partial class DateTimePartBase {
			/// <summary>The 24-hour format of the hour with two digits.</summary>
			internal const string HhMask = "HH";
			/// <summary>The 24-hour format of the hour with one or two digits.</summary>
			internal const string HMask = "H";
			/// <summary>The one-letter AM/PM designator format.</summary>
			internal const string SingleChar = "t";
			/// <summary>The full AM/PM designator format.</summary>
			internal const string AbbreviatedSingleChar = "tt";
			/// <summary>The format of the day with two digits.</summary>
			internal const string DefaultNumericStringValue = "dd";
		}
	}
}

namespace QuaneniaSoftware.Properties {

	/// <summary>Format texts of the year part.</summary>
	internal static class Strings {
		public const string FormatShortYear = "yy";
		public const string FormatMediumYear = "yyy";
		public const string FormatLongYear = "yyyy";
		/// <summary>The year mask with {0} digits.</summary>
		public const string MaskFormatYear = "y{0}";
	}
}

namespace QuaneniaSoftware.Windows.Cultures {

	/// <summary>Time duration masks (TimeSpanHelper's mask language) that a time span text is tried against.</summary>
	internal static class VisualCulture {
		public const string TimeSpanFormatLongTimeOfDayHourMinuteSecond = @"\dh\:\dm\:\ds";
		public const string TimeSpanFormatLongTimeOfDayHourMinute = @"\dh\:\dm";
		public const string TimeSpanFormatShortTimeOfDayMinuteSecond = @"\dm\:\ds";
		public const string TimeSpanFormatShortTimeOfDayHourMinute = @"\dh\:\dm";
	}
}
