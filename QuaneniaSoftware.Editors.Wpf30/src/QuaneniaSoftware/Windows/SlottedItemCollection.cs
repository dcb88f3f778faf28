using System.Collections;
using System.Collections.Generic;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives
{
	/// <summary>
	/// Represents a collection of slotted items.
	/// </summary>
	public partial class SlottedItemCollection : LogicalChildrenCollection<object> 
	{
		// Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="SlottedItemCollection"/> class.
		/// </summary>
		public SlottedItemCollection() : base(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SlottedItemCollection"/> class.
		/// </summary>
		/// <param name="parent">The owner of the collection.</param>
		public SlottedItemCollection(ILogicalParent parent) : base(parent)
		{
		}




		// Methods
		internal void AddItemRange(IEnumerator<object> itemEnumerator)
		{
			if (itemEnumerator != null)
			{
				while (itemEnumerator.MoveNext())
					base.Add(itemEnumerator.Current);
			}
		}
	}
}
