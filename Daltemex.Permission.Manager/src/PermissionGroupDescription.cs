/*
 * Puts every item, at any level, into a single group named by the PropertyWindowHeader resource
 * text.
 */
using Daltemex.Permission.Manager.Properties;
using System.Globalization;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Permission.Manager
{
	sealed class PermissionGroupDescription : GroupDescription
	{
		public override object GroupNameFromItem(object item, int level, CultureInfo culture)
		{
			return Resources.PropertyWindowHeader;
		}
	}
}
