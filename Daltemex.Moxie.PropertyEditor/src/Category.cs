using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Daltemex.Moxie.PropertyEditor
{
	/// <summary>A node of the property editor's category tree (the list the properties are grouped by).</summary>
	public interface ICategory : INotifyPropertyChanged
	{
		string Name { get; }
		string DisplayName { get; set; }
		string Description { get; set; }
		string HelpId { get; set; }
		Uri IconSource { get; set; }
		bool IsExpanded { get; set; }
		bool IsSelectable { get; set; }
		bool IsVisible { get; set; }
		int SortKey { get; set; }
		ICategory Parent { get; }
		CategoryCollection Children { get; }
		void AddChildCategory(ICategory child);
		bool RemoveChildCategory(ICategory child);
	}

	public class Category : ICategory
	{
		private readonly ObservableCollection<ICategory> _Children = new ObservableCollection<ICategory>();
		private string _DisplayName;
		private string _Description;
		private string _HelpId;
		private Uri _IconSource;
		private bool _IsExpanded;
		private bool _IsSelectable = true;
		private bool _IsVisible = true;
		private int _SortKey;

		public Category(string name)
		{
			if (string.IsNullOrWhiteSpace(name))
				throw new ArgumentException("A category needs a name.", nameof(name));
			Name = name;
			_DisplayName = name;
			Children = new CategoryCollection(_Children);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public string Name { get; private set; }
		public string DisplayName { get { return _DisplayName; } set { Set(ref _DisplayName, value); } }
		public string Description { get { return _Description; } set { Set(ref _Description, value); } }
		public string HelpId { get { return _HelpId; } set { Set(ref _HelpId, value); } }
		public Uri IconSource { get { return _IconSource; } set { Set(ref _IconSource, value); } }
		public bool IsExpanded { get { return _IsExpanded; } set { Set(ref _IsExpanded, value); } }
		public bool IsSelectable { get { return _IsSelectable; } set { Set(ref _IsSelectable, value); } }
		public bool IsVisible { get { return _IsVisible; } set { Set(ref _IsVisible, value); } }
		public int SortKey { get { return _SortKey; } set { Set(ref _SortKey, value); } }
		public ICategory Parent { get; private set; }
		public CategoryCollection Children { get; private set; }

		/// <summary>Adds the child under this category; a category has one parent, and none of its ancestors may be added.</summary>
		public void AddChildCategory(ICategory child)
		{
			if (child == null)
				throw new ArgumentNullException(nameof(child));
			var category = child as Category;
			if (category == null)
				throw new ArgumentException("Only categories of this editor can be added.", nameof(child));
			if (category.Parent != null)
				throw new InvalidOperationException("The category '" + child.Name + "' already has a parent.");
			for (ICategory ancestor = this; ancestor != null; ancestor = ancestor.Parent)
				if (ReferenceEquals(ancestor, child))
					throw new InvalidOperationException("A category cannot be added below itself.");
			category.Parent = this;
			_Children.Add(child);
		}

		public bool RemoveChildCategory(ICategory child)
		{
			if (!_Children.Remove(child))
				return false;
			((Category)child).Parent = null;
			return true;
		}

		/// <summary>The category with this name here or below (depth first), or null.</summary>
		public ICategory Find(string name)
		{
			if (Name == name)
				return this;
			foreach (var child in _Children)
			{
				var found = (child as Category)?.Find(name);
				if (found != null)
					return found;
			}
			return null;
		}

		private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
		{
			if (Equals(field, value))
				return;
			field = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		public override string ToString()
		{
			return DisplayName ?? Name;
		}
	}
}
