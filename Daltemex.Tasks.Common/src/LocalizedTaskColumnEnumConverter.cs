/*
 * Converts enum values to and from localized display text drawn from TaskResources, both as a
 * TypeConverter through ResourceEnumConverter and as a WPF binding converter. TaskColumnsEnum
 * names this class in its TypeConverter attribute, so TypeDescriptor lookups for that enum reach
 * it.
 */
namespace Daltemex.Tasks.Common
{
	using Infralution.Localization.Wpf;
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.Windows.Data;

	public class LocalizedTaskColumnEnumConverter : ResourceEnumConverter, IValueConverter
	{
		public LocalizedTaskColumnEnumConverter(Type type) : base(type, TaskResources.ResourceManager)
		{
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return this.ConvertTo(null, culture, value, targetType);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return this.ConvertFrom(null, culture, value);
		}

		/// <summary>
		/// Uses whatever converter TypeDescriptor has registered for T, so for TaskColumnsEnum this
		/// class produces the localized column name.
		/// </summary>
		public static string ToString<T>(T value)
		{
			var converter = TypeDescriptor.GetConverter(typeof(T));
			return converter.ConvertToString(value);
		}
	}
}
