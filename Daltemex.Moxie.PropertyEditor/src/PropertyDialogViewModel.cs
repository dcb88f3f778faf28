using System;
using System.ComponentModel;
using System.Linq;
using Daltemex.Moxie.BachelorMode;

namespace Daltemex.Moxie.PropertyEditor
{
	/// <summary>
	/// The property dialog: the category list on one side and the grid of the selected category's target on the other.
	/// Selecting a category shows its mapping's target in the grid. The dialog remembers, in the settings service under
	/// its name, the category last selected and selects it again when it opens.
	/// </summary>
	public class PropertyDialogViewModel : INotifyPropertyChanged
	{
		private readonly CategoryTargetPropertyMapping[] _Mappings;
		private readonly IBachelorModeService _Settings;
		private readonly string _SelectedCategoryKey;
		private CategoryTargetPropertyMapping _SelectedCategoryTargetPropertyMapping;
		private string _WindowDisplayName;

		public PropertyDialogViewModel(CategoryTargetPropertyMapping[] mappings, CategoryListViewModel categoryListViewModel,
			PropertyGridViewModel propertyGridViewModel, IBachelorModeService settings, string name)
		{
			if (categoryListViewModel == null)
				throw new ArgumentNullException(nameof(categoryListViewModel));
			if (propertyGridViewModel == null)
				throw new ArgumentNullException(nameof(propertyGridViewModel));
			_Mappings = mappings ?? new CategoryTargetPropertyMapping[0];
			_Settings = settings;
			_SelectedCategoryKey = (name ?? "PropertyDialog") + ".SelectedCategory";
			CategoryListViewModel = categoryListViewModel;
			PropertyGridViewModel = propertyGridViewModel;

			string remembered;
			if (_Settings != null && _Settings.TryGetValue(_SelectedCategoryKey, out remembered))
			{
				var category = _Mappings.Select(m => m.Category).FirstOrDefault(c => c != null && c.Name == remembered);
				if (category != null)
					CategoryListViewModel.SelectedItem = category;
			}
			CategoryListViewModel.SelectedItemChanged += OnSelectedCategoryChanged;
			ShowSelectedCategory();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public event EventHandler SelectedCategoryTargetPropertyMappingChanged;

		public CategoryListViewModel CategoryListViewModel { get; private set; }

		public PropertyGridViewModel PropertyGridViewModel { get; private set; }

		public string WindowDisplayName
		{
			get { return _WindowDisplayName; }
			set
			{
				_WindowDisplayName = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WindowDisplayName)));
			}
		}

		public CategoryTargetPropertyMapping SelectedCategoryTargetPropertyMapping
		{
			get { return _SelectedCategoryTargetPropertyMapping; }
			private set
			{
				if (ReferenceEquals(_SelectedCategoryTargetPropertyMapping, value))
					return;
				_SelectedCategoryTargetPropertyMapping = value;
				PropertyGridViewModel.Show(value);
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedCategoryTargetPropertyMapping)));
				SelectedCategoryTargetPropertyMappingChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>Lets go of the category list and the grid (the dialog is closed).</summary>
		public void Cleanup()
		{
			CategoryListViewModel.SelectedItemChanged -= OnSelectedCategoryChanged;
			PropertyGridViewModel.Show(null);
			_SelectedCategoryTargetPropertyMapping = null;
		}

		private void OnSelectedCategoryChanged(object sender, EventArgs e)
		{
			ShowSelectedCategory();
			var selected = CategoryListViewModel.SelectedItem;
			if (_Settings != null && selected != null)
				_Settings.SetValue(_SelectedCategoryKey, selected.Name);
		}

		private void ShowSelectedCategory()
		{
			var selected = CategoryListViewModel.SelectedItem;
			SelectedCategoryTargetPropertyMapping = selected == null ? null : _Mappings.FirstOrDefault(m => ReferenceEquals(m.Category, selected));
		}
	}
}
