using System.Text;
using Infralution.Localization.Wpf;
using Daltemex.Controls;
using Daltemex.Presentation.Controls.ZoneResources;

namespace Daltemex.Presentation.Controls
{
	/// <summary>
	/// Provides methods for retrieving localized zone property names, etc.
	/// </summary>
	public static class ZoneResourcesHelper
	{
		#region Methods

		/// <summary>
		/// Returns the friendly name of the specified zone property.
		/// </summary>
		/// <param name="property">The zone property.</param>
		/// <returns>The friendly name of the specified zone property.</returns>
		public static string GetPropertyString(ZonePropertyEnum property)
		{
			// Localized.GetStringFromEnum reads the resource text attached to the enum value; when
			// no text is found, the enum member name is returned so the caller never gets an empty
			// label.
			var attributeStr = Localized.GetStringFromEnum(property);

			return string.IsNullOrEmpty(attributeStr) ? property.ToString() : attributeStr;
		}

		/// <summary>
		/// Returns the friendly name of the zone property with the given zone name.
		/// </summary>
		/// <param name="zoneProperty">Name of the zone property.</param>
		/// <returns>The friendly name of the specified zone property.</returns>
		public static string GetPropertyString(string zoneProperty)
		{
			// The resource key is the property name with the prefix "ZonePropertyEnum_", so
			// "Width" is looked up as "ZonePropertyEnum_Width". Unlike the other lookups there is
			// no fallback here, and a missing key yields null.
			return ZoneProperties.ResourceManager.GetString(string.Format("ZonePropertyEnum_{0}", zoneProperty),
				CultureManager.UICulture);
		}

		/// <summary>
		/// Returns the localized description of the zone property with the given name.
		/// </summary>
		/// <param name="zoneProperty">Name of the zone property.</param>
		/// <returns>The localized description of the specified zone property.</returns>
		public static string GetPropertyDescritpionString(string zoneProperty)
		{
			// Descriptions are read from ControlResources using the bare property name as the key,
			// with no prefix and no fallback.
			return ControlResources.ResourceManager.GetString(zoneProperty,
				CultureManager.UICulture);
		}

		/// <summary>
		/// Returns the friendly name of the zone with the given zone name.
		/// </summary>
		/// <param name="zoneName">Name of the zone.</param>
		/// <returns>The friendly name of the specified zone.</returns>
		public static string GetZoneTypeString(string zoneName)
		{
			// Null or empty names return an empty string before any resource lookup is made.
			if (string.IsNullOrEmpty(zoneName))
			{
				return string.Empty;
			}

			// CultureManager.UICulture is passed explicitly so the lookup follows the culture
			// chosen in the designer rather than the culture stored on ZoneTypes.
			var result = ZoneTypes.ResourceManager.GetString(zoneName, CultureManager.UICulture);

			// A zone type with no localized entry falls back to its raw name, so a new zone type
			// still shows a usable label.
			return string.IsNullOrEmpty(result) ? zoneName : result;
		}

		/// <summary>
		/// Returns the friendly name of the zone property group.
		/// </summary>
		/// <param name="group">The zone property group.</param>
		/// <returns>The friendly name of the specified zone property group.</returns>
		public static string GetPropertyGroupString(string group)
		{
			if (string.IsNullOrEmpty(group))
			{
				return string.Empty;
			}

			// The group name is used directly as the key, so a PropertyGroup member name such as
			// "Folder" or "Shape" that has no resource entry falls back to the raw name.
			var result = ZonePropertyGroups.ResourceManager.GetString(group, CultureManager.UICulture);

			return string.IsNullOrEmpty(result) ? group : result;
		}

		#endregion
	}
}
