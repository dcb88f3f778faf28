/*
 * Wraps a caller-owned ObservableCollection of categories as a read-only view; edits made to that
 * source still surface here as change notifications.
 */
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Daltemex.Common;
using Category = Daltemex.Moxie.PropertyEditor.Category;

namespace Daltemex.Moxie.PropertyEditor
{
	public class CategoryCollection : ReadOnlyObservableCollection<ICategory>
	{
		#region Constructors

		public CategoryCollection(ObservableCollection<ICategory> sourceCollection)
			: base(sourceCollection)
		{
		}

		#endregion // Constructors
	}
}
