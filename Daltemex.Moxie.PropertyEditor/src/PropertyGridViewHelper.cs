/*
 * Copies descriptor metadata onto the matching rows of a DevComponents PropertyGrid. Each
 * descriptor is matched by name and sets the row's type, a sort string, the display name and
 * description overrides, an optional editor style found as a resource, and a tag holding the
 * descriptor itself. Rows must already exist in the grid.
 */
using DevComponents.WPF.Controls;
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using PropertyDefinition = DevComponents.WPF.Controls.PropertyDefinition;

namespace Daltemex.Moxie.PropertyEditor
{
	public static class PropertyGridViewHelper
	{
		#region Methods

		/// <summary>
		/// A null descriptors array throws a NullReferenceException from the foreach, not an
		/// ArgumentNullException.
		/// </summary>
		public static void SetupPropertyGridProperties(PropertyGrid propertyGrid, IPropertyEditDescriptor[] descriptors)
		{
			if (propertyGrid == null)
				throw new ArgumentNullException(nameof(propertyGrid));

			var properties = propertyGrid.Properties;

			foreach (var descriptor in descriptors)
			{
				var property = properties[descriptor.Name];
				// When the name lookup yields null, the descriptor is skipped.
				if (property != null)
				{
					property.PropertyType = descriptor.PropertyType;
					// Zero-padding to ten digits makes string order follow numeric order; for
					// example, 42 gives "0000000042", which sorts before "0000000100".
					property.SortString = descriptor.SortKey.ToString("D10", CultureInfo.InvariantCulture);
					var propertyDefinition = property.PropertyDefinition;
					if (propertyDefinition == null)
					{
						propertyDefinition = new PropertyDefinition();
						property.PropertyDefinition = propertyDefinition;
					}

					propertyDefinition.DisplayNameOverride = descriptor.DisplayName;
					propertyDefinition.DescriptionOverride = descriptor.Description;

					Style resourceStyle = null;
					if (!String.IsNullOrEmpty(descriptor.EditorTypeName))
					{
						// TryFindResource searches up the element tree and then the application
						// resources. A missing key or a non-Style resource leaves the existing
						// EditorStyle unchanged.
						resourceStyle = propertyGrid.TryFindResource(descriptor.EditorTypeName) as Style;
						if (resourceStyle != null)
							propertyDefinition.EditorStyle = resourceStyle;
					}

					// The tag lets editor templates reach the descriptor that configured the row.
					propertyDefinition.Tag = descriptor;
				}
			}
		}

		#endregion Methods
	}
}
