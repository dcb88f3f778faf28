using System;
using System.ComponentModel;

namespace Daltemex.Moxie.PropertyEditor
{
	/// <summary>The category list of the editor: the root's categories, and the one selected (only a selectable one).</summary>
	public class CategoryListViewModel : INotifyPropertyChanged
	{
		private ICategory _SelectedItem;

		public CategoryListViewModel(ICategory rootCategory)
		{
			if (rootCategory == null)
				throw new ArgumentNullException(nameof(rootCategory));
			RootCategory = rootCategory;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public event EventHandler SelectedItemChanged;

		public ICategory RootCategory { get; private set; }

		public CategoryCollection Categories
		{
			get { return RootCategory.Children; }
		}

		public ICategory SelectedItem
		{
			get { return _SelectedItem; }
			set
			{
				if (ReferenceEquals(_SelectedItem, value) || (value != null && !value.IsSelectable))
					return;
				_SelectedItem = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedItem)));
				SelectedItemChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
