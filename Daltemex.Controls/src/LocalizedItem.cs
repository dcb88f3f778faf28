/*
 * Pairs a Name object, fixed at construction, with changeable display text. FieldSorter and the
 * field chooser use its ToString as the label and sort key.
 */
using System.Windows;

namespace Daltemex.Controls
{
	public class LocalizedItem
	{
		#region Properties

		public string LocalizedName
		{	get; set; 
		}

		public object Name
		{	get;
			private set;
		}

		#endregion

		#region Constructor
		
		public LocalizedItem(object name, string localizedName)
		{	Name = name;
			LocalizedName = localizedName;
		}

		#endregion
		
		#region Event Handling Methods

		#endregion

		#region Public Methods
		
		/// <summary>
		/// An empty LocalizedName is still returned, since only null falls through to Name and then
		/// to the type name.
		/// </summary>
		public override string ToString()
		{	if (LocalizedName != null)
			{	return LocalizedName;	}
			else if (Name != null)
			{	return Name.ToString();	}
			else
			{	return base.ToString();	}
		}

		#endregion
		
		#region Private and Protected Methods
		#endregion
		
		#region Static
		#endregion
	}
}
