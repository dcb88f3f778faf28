/*
 * Turns a property group into its display text for a binding, and turns text back into a
 * PropertyGroup value.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.Presentation.Controls
{
	/// <summary>A property group's display text (its resource string; the group's name when none).</summary>
	public class PropertyGroupToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return string.Empty;
			var name = value.ToString();
			// A group with no resource string shows its own name.
			return ZoneResourcesHelper.GetPropertyGroupString(name) ?? name;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			PropertyGroup group;
			// Text that does not parse as a group name leaves the source unchanged through
			// Binding.DoNothing.
			return value != null && Enum.TryParse(value.ToString(), out group) ? (object)group : Binding.DoNothing;
		}
	}
}
