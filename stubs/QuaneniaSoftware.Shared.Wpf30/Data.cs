// Stand-in for the vendor shared base's data helpers (QuaneniaSoftware.Windows.Data): clamping, the validation
// callbacks of dependency properties, and a converter that tests enum flags.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace QuaneniaSoftware.Windows.Data {

	/// <summary>Clamps values into ranges.</summary>
	public static class MathHelper {

		public static int Range(int value, int minimum, int maximum) {
			return Math.Max(minimum, Math.Min(maximum, value));
		}

		public static double Range(double value, double minimum, double maximum) {
			return Math.Max(minimum, Math.Min(maximum, value));
		}
	}

	/// <summary>Validation callbacks for dependency property values.</summary>
	public static class ValidationHelper {

		public static bool ValidateInt32IsPositive(object value) {
			return value is int && (int)value >= 0;
		}

		public static bool ValidateDoubleIsPositive(object value) {
			return value is double && !double.IsNaN((double)value) && (double)value >= 0;
		}

		public static bool ValidateDoubleIsPositiveOrNaN(object value) {
			return value is double && (double.IsNaN((double)value) || (double)value >= 0);
		}

		public static bool ValidateDoubleIsGreaterThan(object value, double minimum) {
			return value is double && (double)value > minimum;
		}

		public static bool ValidateDoubleIsBetweenInclusive(object value, double minimum, double maximum) {
			return value is double && (double)value >= minimum && (double)value <= maximum;
		}

		public static bool ValidateDurationIsPositiveTimeSpan(object value) {
			return value is Duration && ((Duration)value).HasTimeSpan && ((Duration)value).TimeSpan >= TimeSpan.Zero;
		}
	}

	/// <summary>Converts an enum value to whether the flag given as the parameter is set in it.</summary>
	public sealed class IsEnumFlagSetConverter : IValueConverter {

		private static IsEnumFlagSetConverter instance;

		public static IsEnumFlagSetConverter Instance {
			get { return instance ?? (instance = new IsEnumFlagSetConverter()); }
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			if (!(value is Enum) || parameter == null)
				return false;
			long flags = System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
			long flag = System.Convert.ToInt64(parameter, CultureInfo.InvariantCulture);
			return (flags & flag) == flag;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			return Binding.DoNothing;
		}
	}

	/// <summary>Conversions through type converters (001 names it in a using alias only).</summary>
	public static class TypeConverterHelper {
	}
}
