/*
 * Turns an IdentitySearchOptionsEnum value into its display text through
 * PermissionCommon.GetStringFromEnum, for one-way use in bindings.
 */
using DevComponents.WpfRibbon;
using Microsoft.Win32;
using Daltemex.Controls;
using Daltemex.Data;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Daltemex.Permission.Manager
{
	public sealed class SearchOptionsConverter : IValueConverter
	{
		#region Methods

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			IdentitySearchOptionsEnum option = IdentitySearchOptionsEnum.IsExactly;

			try
			{
				// A null value or a boxed value of another type makes this unboxing throw.
				option = (IdentitySearchOptionsEnum)value;
			}
			catch (Exception)
			{
				// Default to IsExactly if conversion fails
			}

			return ToString(option);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way only: a binding that writes back gets NotSupportedException.
			throw new NotSupportedException();
		}

		private string ToString(IdentitySearchOptionsEnum sOption)
		{
			switch (sOption)
			{
				case IdentitySearchOptionsEnum.IsExactly:
					return PermissionCommon.GetStringFromEnum(IdentitySearchOptionsEnum.IsExactly);
				case IdentitySearchOptionsEnum.Contains:
					return PermissionCommon.GetStringFromEnum(IdentitySearchOptionsEnum.Contains);
				case IdentitySearchOptionsEnum.StartsWith:
				// StartsWith and any value outside the named members, such as an out-of-range cast
				// number, both map to the StartsWith text.
				default:
					return PermissionCommon.GetStringFromEnum(IdentitySearchOptionsEnum.StartsWith);
			}
		}

		#endregion
	}
}
