using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Daltemex.Presentation.Controls
{
	/// <summary>A time span as its text ("hh:mm:ss" and beyond, as TimeSpan writes it), and text back.</summary>
	public class TimeSpanToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value is TimeSpan ? ((TimeSpan)value).ToString("c", CultureInfo.InvariantCulture) : string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			TimeSpan span;
			return TimeSpan.TryParse(value as string, CultureInfo.InvariantCulture, out span) ? (object)span : Binding.DoNothing;
		}
	}

	/// <summary>Accepts the text of a time span that is not negative.</summary>
	public class ValidTimeSpanValidationRule : ValidationRule
	{
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			TimeSpan span;
			if (!TimeSpan.TryParse(value as string, CultureInfo.InvariantCulture, out span))
				return new ValidationResult(false, "Enter a time as hh:mm:ss.");
			if (span < TimeSpan.Zero)
				return new ValidationResult(false, "The time cannot be negative.");
			return ValidationResult.ValidResult;
		}
	}

	/// <summary>A type's display name: the resource "&lt;type name&gt;_Name" of the converter's resources, else the type's name.</summary>
	public class TypeToStringConverter : ResourceConverter, IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var type = value as Type ?? (value == null ? null : value.GetType());
			if (type == null)
				return string.Empty;
			var text = ResourceManagerInstance == null ? null : ResourceManagerInstance.GetString(type.Name + "_Name", culture);
			return string.IsNullOrEmpty(text) ? type.Name : text;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
