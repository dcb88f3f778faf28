// The other names under which 001's files call the members of 001's own helper classes. 001's files come from
// several versions of the vendor's Editors assembly, and each version names the same helper member differently;
// each name here hands on to the member that does the work (the helper classes are marked partial for this).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using QuaneniaSoftware.Windows.Controls.Editors.Parts;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

	internal static partial class ExceptionHelper {

		// Each caller rethrows when the exception is one that must not be swallowed.
		public static bool IsCriticalException(Exception exception) { return IsCatastrophic(exception); }
		public static bool IsCatchableException(Exception exception) { return IsCatastrophic(exception); }
		public static bool IsExceptionFilterSafe(Exception exception) { return IsCatastrophic(exception); }
		public static bool IsUnhandledExceptionSystemException(Exception exception) { return IsCatastrophic(exception); }
		public static bool Prevent(Exception exception) { return IsCatastrophic(exception); }
		public static bool ReportException(Exception exception) { return IsCatastrophic(exception); }
		public static bool ShouldCatch(Exception exception) { return IsCatastrophic(exception); }
		public static bool ShouldRethrow(Exception exception) { return IsCatastrophic(exception); }
		public static bool ShouldReThrow(Exception exception) { return IsCatastrophic(exception); }
		public static bool ShouldRethrowException(Exception exception) { return IsCatastrophic(exception); }
		public static bool ShouldThrow(Exception exception) { return IsCatastrophic(exception); }
		public static bool ThrowException(Exception exception) { return IsCatastrophic(exception); }
		public static bool IsCritical(this Exception exception) { return IsCatastrophic(exception); }
	}

	internal static partial class DoubleHelper {

		/// <summary>The format of a Double part when none is set: the general format.</summary>
		public const string DefaultFormatString = "G";

		public static double? Parse(string text, string format) { return GetDoubleFromString(text, format); }
		public static double? ConvertFromString(string text, string format) { return GetDoubleFromString(text, format); }
		public static string Format(double? value, string format) { return GetStringFromDouble(value, format); }
		public static string FormatValue(double? value, string format) { return GetStringFromDouble(value, format); }
		public static string ConvertToString(double? value, string format) { return GetStringFromDouble(value, format); }
		public static string ToString(double value, string format) { return GetStringFromDouble(value, format); }
		public static double Increment(double value, double minimum, double maximum, double step, SpinBehavior spinBehavior) { return Add(value, minimum, maximum, step, spinBehavior); }
		public static double GetIncrementedValue(double value, double minimum, double maximum, double step, SpinBehavior spinBehavior) { return Add(value, minimum, maximum, step, spinBehavior); }
		public static double AddValue(double value, double minimum, double maximum, double step, SpinBehavior spinBehavior) { return Add(value, minimum, maximum, step, spinBehavior); }
		public static double Decrement(double value, double minimum, double maximum, double step, SpinBehavior spinBehavior) { return Subtract(value, minimum, maximum, step, spinBehavior); }
		public static double GetDecrementedValue(double value, double minimum, double maximum, double step, SpinBehavior spinBehavior) { return Subtract(value, minimum, maximum, step, spinBehavior); }
		public static double SubtractValue(double value, double minimum, double maximum, double step, SpinBehavior spinBehavior) { return Subtract(value, minimum, maximum, step, spinBehavior); }
		public static bool IsValidFormat(string format) { return ValidFormatString(format); }
		public static bool IsNumericStringFormat(string format) { return ValidFormatString(format); }
		public static void GetMaskAndProcessMode(string format, bool allowNegative, bool allowNaN, bool allowInfinity, out string mask, out DoubleProcessMode processMode) { GetPattern(format, allowNegative, allowNaN, allowInfinity, out mask, out processMode); }
	}

	internal static partial class Int32Helper {
		public static int? ConvertFromString(string text, string format) { return ParseText(text, format); }
		public static int? ToInt32(string text, string format) { return ParseText(text, format); }
		public static int? ParseRequired(string text, string format) { return ParseText(text, format); }
		public static string ConvertToString(int? value, string format) { return FormatText(value, format); }
		public static string ToString(int? value, string format) { return FormatText(value, format); }
		public static int Add(int value, int minimum, int maximum, int step, SpinBehavior spinBehavior) { return SpinUp(value, minimum, maximum, step, spinBehavior); }
		public static int GetIncrement(int value, int minimum, int maximum, int step, SpinBehavior spinBehavior) { return SpinUp(value, minimum, maximum, step, spinBehavior); }
		public static int Subtract(int value, int minimum, int maximum, int step, SpinBehavior spinBehavior) { return SpinDown(value, minimum, maximum, step, spinBehavior); }
		public static int GetDecrement(int value, int minimum, int maximum, int step, SpinBehavior spinBehavior) { return SpinDown(value, minimum, maximum, step, spinBehavior); }
		public static bool IsValidFormat(string format) { return ValidateFormat(format); }
		public static void ResolveFormat(string format, bool allowNegative, out string mask, out Int32ProcessMode processMode) { ParseMask(format, allowNegative, out mask, out processMode); }
	}

	internal static partial class TimeSpanHelper {
		public static TimeSpan? ParseExact(string text, string[] formats) { return Parse(text, formats); }
		public static TimeSpan? ParseString(string text, params string[] formats) { return Parse(text, formats); }
		public static string FormatString(TimeSpan? value, string format) { return ToText(value, format); }
		public static string ToString(TimeSpan? value, string format) { return ToText(value, format); }
		public static TimeSpan? ConstrainTimeSpan(TimeSpanEditableParts parts, TimeSpan? value, TimeSpan? newValue) { return Add(parts, value, newValue); }
		public static TimeSpan? ContainsAllSegments(TimeSpanEditableParts parts, TimeSpan? value, TimeSpan? newValue) { return Add(parts, value, newValue); }
		public static TimeSpan Concat(TimeSpan value, double seconds) { return AddSeconds(value, seconds); }
		public static TimeSpan SetTotalTicks(TimeSpan value, int ticks) { return AddTicks(value, ticks); }
		public static string ToStringForMaxDigits(long value, int maxLength, bool trimTrailing) { return ToInt64Text(value, maxLength, trimTrailing); }
	}

	internal static partial class GuidHelper {
		public static Guid? ConvertFromString(string text) { return Parse(text); }
		public static string ConvertToString(Guid? value, string format) { return ToString(value, format); }
		public static bool IsValidFormat(string format) { return IsFormat(format); }
		public static void GetMask(string format, out string mask) { Parse(format, out mask); }
	}

	internal static partial class EnumHelper {
		public static Enum GetValue(Type enumType, string text, bool useDescriptions) { return ConvertFromString(enumType, text, useDescriptions); }
		public static string GetValueText(Enum value, bool useDescriptions) { return ConvertToString(value, useDescriptions); }
	}

	public static partial class DateTimeHelper {
		internal static DateTime? Parse(string text, string format) { return ConvertString(text, format); }
		internal static DateTime? ConvertFromString(string text, string format) { return ConvertString(text, format); }
		internal static string FormatValue(DateTime? value, string format) { return ConvertValue(value, format); }
		internal static string ConvertToString(DateTime? value, string format) { return ConvertValue(value, format); }
		internal static IEnumerator<object> GetDateTimeParts(DateTimePartGroup partGroup, string format) { return GenerateElementsFromPattern(partGroup, format); }
		internal static string GetFullTimeFormat(string format) { return TransformFormat(format); }
		internal static string CoerceTimeFormat(string format) { return TransformFormat(format); }
		internal static DateTimeEditBoxDefaultDropDownContentType GetDefaultDropDownContentType(string format) { return TransformFormat2(format); }
	}

	internal static partial class ColorHelper {
		public static Color? ParseHex(string text, params string[] formats) { return Parse(text, formats); }
		public static Color? ConvertFromStringGlobal(string text, params string[] formats) { return Parse(text, formats); }
		public static Color? ConvertFromString(string text, params string[] formats) { return Parse(text, formats); }
		public static Color? CreateColorFromString(string text) { return Parse(text); }
		public static Color? ParseColorComponentStrings(string text, params string[] formats) { return Parse(text, formats); }
		public static Color? Tokenize(string text, params string[] formats) { return Parse(text, formats); }
		public static string ToString(Color? value, string format, bool includeAlpha) { return Format(value, format, includeAlpha); }
		public static string ConvertToStringGlobal(Color? value, string format, bool includeAlpha) { return Format(value, format, includeAlpha); }
		public static string GetColorString(Color? value, string format, bool includeAlpha) { return Format(value, format, includeAlpha); }
		public static Color? MaskComponents(ColorEditableParts parts, Color? oldValue, Color? newValue) { return MergeColor(parts, oldValue, newValue); }
		public static Color? ConvertToValueWithRestrictedParts(ColorEditableParts parts, Color? oldValue, Color? newValue) { return MergeColor(parts, oldValue, newValue); }
		public static Color? SetColor(ColorEditableParts parts, Color? oldValue, Color? newValue) { return MergeColor(parts, oldValue, newValue); }
		public static Color? CreateColorWithMergedComponentsFrom(ColorEditableParts parts, Color? oldValue, Color? newValue) { return MergeColor(parts, oldValue, newValue); }
		public static Color? ParseColor(ColorEditableParts parts, Color? oldValue, Color? newValue) { return MergeColor(parts, oldValue, newValue); }
		public static Color? GetColor(ColorEditableParts parts, Color? oldValue, Color? newValue) { return MergeColor(parts, oldValue, newValue); }
		public static Color? CalculateColor(ColorEditableParts parts, Color? oldValue, Color? newValue) { return MergeColor(parts, oldValue, newValue); }
		public static Color? CoerceToEditBoxParts(ColorEditableParts parts, Color? oldValue, Color? newValue) { return MergeColor(parts, oldValue, newValue); }
		public static IEnumerator<object> CreateParts(ColorPartGroup partGroup, string format) { return CreatePartElements(partGroup, format); }
		public static byte IncrementHSLComponent(byte value, byte minimum, byte maximum, SpinBehavior spinBehavior) { return Increment(value, minimum, maximum, spinBehavior); }
		public static byte DecrementHSLComponent(byte value, byte minimum, byte maximum, SpinBehavior spinBehavior) { return Decrement(value, minimum, maximum, spinBehavior); }
		public static string GetColorComponentString(byte value, string format, ColorProcessMode processMode) { return FormatByte(value, format, processMode); }
		public static bool TryParseColorComponentStringToNumber(string text, ColorProcessMode processMode, out byte value) { return TryParseByte(text, processMode, out value); }
		public static bool IsValidColorFormat(string format) { return IsValidPartFormat(format); }
		public static void GetEditMaskAndModeFromColorFormat(string format, out string mask, out ColorProcessMode processMode) { GetFormatInfo(format, out mask, out processMode); }
	}

	internal static partial class RectHelper {
		public static Rect? FromString(string text, string separator) { return Parse(text, separator); }
		public static Rect? GetUnmaskedValue(string text, string separator) { return Parse(text, separator); }
		public static string ToString(Rect? value, string separator) { return Format(value, separator); }
		public static string GetMaskedValue(Rect? value, string separator) { return Format(value, separator); }
		public static Rect? CreateFromEditableParts(RectEditableParts parts, Rect? oldValue, Rect? newValue) { return Update(parts, oldValue, newValue); }
		public static Rect? GetValue(RectEditableParts parts, Rect? oldValue, Rect? newValue) { return Update(parts, oldValue, newValue); }
	}

	internal static partial class SizeHelper {
		public static Size? ParseSize(string text, string separator) { return Parse(text, separator); }
		public static Size? GetUnmaskedValue(string text, string separator) { return Parse(text, separator); }
		public static string ToString(Size? value, string separator) { return Format(value, separator); }
		public static string GetMaskedValue(Size? value, string separator) { return Format(value, separator); }
		public static Size? MergeWithValue(SizeEditableParts parts, Size? oldValue, Size? newValue) { return Update(parts, oldValue, newValue); }
		public static Size? GetValue(SizeEditableParts parts, Size? oldValue, Size? newValue) { return Update(parts, oldValue, newValue); }
	}

	internal static partial class PointHelper {
		public static Point? FromString(string text, string separator) { return Parse(text, separator); }
		public static Point? ConvertFromExportFormat(string text, string separator) { return Parse(text, separator); }
		public static string ToString(Point? value, string separator) { return Format(value, separator); }
		public static string ConvertToExportFormat(Point? value, string separator) { return Format(value, separator); }
		public static Point? Merge(PointEditableParts parts, Point? oldValue, Point? newValue) { return Update(parts, oldValue, newValue); }
		public static Point? ConvertFromPointParts(PointEditableParts parts, Point? oldValue, Point? newValue) { return Update(parts, oldValue, newValue); }
	}

	internal static partial class VectorHelper {
		public static Vector? ParseToVector(string text, string culture) { return Parse(text, culture); }
		public static Vector? ParseString(string text, string culture) { return Parse(text, culture); }
		public static string ConvertToString(Vector? value, string culture) { return ToString(value, culture); }
		public static string FormatString(Vector? value, string culture) { return ToString(value, culture); }
		public static Vector? ConvertFromString(VectorEditableParts parts, Vector? oldValue, Vector? newValue) { return UpdateValue(parts, oldValue, newValue); }
		public static Vector? ConstrainVector(VectorEditableParts parts, Vector? oldValue, Vector? newValue) { return UpdateValue(parts, oldValue, newValue); }
	}

	internal static partial class Int32RectHelper {
		public static Int32Rect? ConvertFromString(string text, string propertyName) { return Parse(text, propertyName); }
		public static Int32Rect? FromString(string text, string propertyName) { return Parse(text, propertyName); }
		public static string ConvertToString(Int32Rect? value, string propertyName) { return ToString(value, propertyName); }
		public static Int32Rect? MergeRectValues(RectEditableParts parts, Int32Rect? oldValue, Int32Rect? newValue) { return ApplyPart(parts, oldValue, newValue); }
		public static Int32Rect? Merge(RectEditableParts parts, Int32Rect? oldValue, Int32Rect? newValue) { return ApplyPart(parts, oldValue, newValue); }
	}

	internal static partial class RegexHelper {

		public static string EscapeCharacter(string input) { return EscapeInput(input); }

		/// <summary>Returns <paramref name="pattern"/> as a group.</summary>
		public static string NoGroup(string pattern) { return "(" + pattern + ")"; }

		/// <summary>Returns a pattern of as many characters, each any character, as <paramref name="format"/> has.</summary>
		public static string AnyValue(string format) { return new string('.', string.IsNullOrEmpty(format) ? 1 : format.Length); }
	}

	internal static partial class FocusHelper {
		public static UIElement GetFocusableElementAt(UIElement area, Point point) { return JumpToNearest(area, point); }
		public static UIElement a(UIElement area, Point point) { return JumpToNearest(area, point); }
	}

	internal static partial class MinMaxHelper {
		public static object CoerceMinMax(object value, object minimum, object maximum) { return MinMax(value, minimum, maximum); }
		public static object InRange(object value, object minimum, object maximum) { return MinMax(value, minimum, maximum); }
	}

	internal static partial class EffectiveValueHelper {
		public static T CalculateIfNull<T>(T value) { return GetEffectiveValue(value); }
	}
}
