/*
 * Groups SelectorFieldWrapper items in a collection view by their Groups array. WPF puts the item
 * into every group in that collection.
 */
using System.ComponentModel;
using System.Globalization;

namespace Daltemex.Controls
{	public class SelectorFieldGroupDescription : GroupDescription
	{
		#region Properties
		#endregion

		#region Constructor

		public SelectorFieldGroupDescription(bool showAllMetadataGroup, string allMetadataGroupName)
		{	_showOnlyAllMetadataGroup = showAllMetadataGroup;
			
			// A null or empty name keeps the default "All".
			if (!string.IsNullOrEmpty(allMetadataGroupName))
				_allMetadataGroupName = allMetadataGroupName;
		}
		
		public SelectorFieldGroupDescription() : this(false, null)
		{}
		
		#endregion
		
		#region Event Handling Methods
		#endregion

		#region Public Methods

		public override object GroupNameFromItem(object item, int level, CultureInfo culture)
		{	SelectorFieldWrapper w = item as SelectorFieldWrapper;

			// Items that aren't wrappers get a null group name.
			if (w == null)
				return null;

			return w.Groups;
		}

		#endregion

		#region Private and Protected Methods
		#endregion
		
		#region Static
		#endregion
		
		#region Private Fields

		private bool _showOnlyAllMetadataGroup;
		private string _allMetadataGroupName = "All";

		#endregion
	}
}
