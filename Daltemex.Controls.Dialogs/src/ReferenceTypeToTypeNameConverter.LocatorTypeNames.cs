/*
 * Converter that turns a ReferenceItem into a localized type label for display. A cell range
 * containing ":" is labelled a range before the locator type is checked. Unlisted types fall back
 * to Missing or Access Denied, and conversion back always yields null.
 */
#region Namespaces

using System;
using System.Linq;
using System.Windows.Data;
using Daltemex.Data.Enums;
using System.Reflection;
using Daltemex.Controls.Dialogs.Properties;
using static Daltemex.BackboneShared.Helpers;
#endregion

namespace Daltemex.Controls.Dialogs
{
	public class ReferenceTypeToTypeNameConverter : IValueConverter
	{
		/// <summary>
		/// Convert method
		/// </summary>
		/// <param name="value">value</param>
		/// <param name="targetType">targetType</param>
		/// <param name="parameter">parameter</param>
		/// <param name="culture">culture</param>
		/// <returns>object</returns>
		public object Convert(object value, Type targetType, object parameter,
			 System.Globalization.CultureInfo culture)
		{
			// Returns null for anything that is not a ReferenceItem, or for an item whose Locator
			// is null or empty.
			if(value != null && value is ReferenceItem)
			{
				ReferenceItem item = value as ReferenceItem;

				// The range test comes before the switch, so an item of type Cell with CellRange
				// "A1:B2" is labelled a range, while a lookup range keeps its own label.
				if(item != null && !string.IsNullOrEmpty(item.Locator))
				{
					//Excel Like Range
					if(item.CellRange != null && item.LocatorType != (int)LocatorType.LookupRange &&
						item.CellRange.Contains(":"))
					{
						return Daltemex.Controls.Dialogs.Properties.Resources.TypeRange;
					}
					// The stored integer is cast to LocatorType; values without a case fall
					// through to the checks below.
					switch((LocatorType)item.LocatorType)
					{
						case LocatorType.Cell:
							return Daltemex.Controls.Dialogs.Properties.Resources.TypeCell;

						case LocatorType.Sheet:
							return Daltemex.Controls.Dialogs.Properties.Resources.TypeSheet;

						case LocatorType.Layout:
							return Daltemex.Controls.Dialogs.Properties.Resources.TypeLayout;

						case LocatorType.Map:
							return Daltemex.Controls.Dialogs.Properties.Resources.TypeMap;

						case LocatorType.Playlist:
							return Daltemex.Controls.Dialogs.Properties.Resources.TypePlaylist;

						case LocatorType.Schedule:
							return Daltemex.Controls.Dialogs.Properties.Resources.TypeSchedule;

						case LocatorType.Script:
							return Daltemex.Controls.Dialogs.Properties.Resources.TypeScript;

						case LocatorType.Task:
							return Daltemex.Controls.Dialogs.Properties.Resources.TypeTask;

						case LocatorType.Media:
							return Daltemex.Controls.Dialogs.Properties.Resources.TypeMedia;

						case LocatorType.View:
							return Daltemex.Controls.Dialogs.Properties.Resources.TypeView;

						// Template views share the ordinary view label.
						case LocatorType.TemplateView:
							return Daltemex.Controls.Dialogs.Properties.Resources.TypeView;

						case LocatorType.Gallery:
						case LocatorType.GalleryItem:
							return Daltemex.Controls.Dialogs.Properties.Resources.TypeGallery;

						case LocatorType.DatapipeConverter:
							return Daltemex.Controls.Dialogs.Properties.Resources.TypeDataConverter;

						case LocatorType.TransmissionSchedule:
							return Daltemex.Controls.Dialogs.Properties.Resources.TypeTransmissionSchedule;

						case LocatorType.LookupRange:
							return Daltemex.Controls.Dialogs.Properties.Resources.LookupRange;
					}

					//Let's show "Missing" when we're missing the object and it isn't because we don't have permission.
					if(item.ItemMissing && !item.ViewPermissionDenied)
					{
						// Reached only for unhandled types; a missing item shows Missing unless
						// view permission was denied.
						return Daltemex.Controls.Dialogs.Properties.Resources.TypeMissing;
					}

					// Every other unhandled case lands here, including items that are neither
					// missing nor permission-denied.
					return Daltemex.Controls.Dialogs.Properties.Resources.TypeAccessDenied;
				}
			}

			return null;
		}

		/// <summary>
		/// ConvertBack method
		/// </summary>
		/// <param name="value">value</param>
		/// <param name="targetType">targetType</param>
		/// <param name="parameter">parameter</param>
		/// <param name="culture">culture</param>
		/// <returns>object</returns>
		public object ConvertBack(object value, Type targetType, object parameter,
			 System.Globalization.CultureInfo culture)
		{
			// One-way only; converting back always gives null.
			return null;
		}
	}
}
