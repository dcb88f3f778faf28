using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Daltemex.Moxie.PropertyEditor
{
	/// <summary>
	/// How one property of an edited object shows in the property editor: its name on the object, the type it is
	/// edited as, its place (category and sort key), texts, editor style, and whether it may be or is bound to data.
	/// </summary>
	public interface IPropertyEditDescriptor : INotifyPropertyChanged
	{
		string Name { get; }
		Type PropertyType { get; set; }
		int SortKey { get; set; }
		string DisplayName { get; set; }
		string Description { get; set; }
		string EditorTypeName { get; set; }
		string CategoryLocator { get; set; }
		/// <summary>The category the descriptor shows under (its locator).</summary>
		string CategoryName { get; }
		bool IsBindable { get; set; }
		bool IsBound { get; set; }
		bool IsEnabled { get; set; }
	}

	public class PropertyEditDescriptor : IPropertyEditDescriptor
	{
		private Type _PropertyType;
		private int _SortKey;
		private string _DisplayName;
		private string _Description;
		private string _EditorTypeName;
		private string _CategoryLocator;
		private string _GroupName;
		private bool _IsBindable;
		private bool _IsBound;
		private bool _IsEnabled = true;

		public PropertyEditDescriptor(string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("A descriptor needs the name of its property.", nameof(name));
			Name = name;
			_DisplayName = name;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public string Name { get; private set; }
		public Type PropertyType { get { return _PropertyType; } set { Set(ref _PropertyType, value); } }
		public int SortKey { get { return _SortKey; } set { Set(ref _SortKey, value); } }
		public string DisplayName { get { return _DisplayName; } set { Set(ref _DisplayName, value); } }
		public string Description { get { return _Description; } set { Set(ref _Description, value); } }
		public string EditorTypeName { get { return _EditorTypeName; } set { Set(ref _EditorTypeName, value); } }
		public string CategoryLocator { get { return _CategoryLocator; } set { Set(ref _CategoryLocator, value); } }
		public string CategoryName { get { return _CategoryLocator; } }
		/// <summary>The group the property is listed under within its category (null: none).</summary>
		public string GroupName { get { return _GroupName; } set { Set(ref _GroupName, value); } }
		public bool IsBindable { get { return _IsBindable; } set { Set(ref _IsBindable, value); } }
		public bool IsBound { get { return _IsBound; } set { Set(ref _IsBound, value); } }
		public bool IsEnabled { get { return _IsEnabled; } set { Set(ref _IsEnabled, value); } }

		private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
		{
			if (Equals(field, value))
				return;
			field = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
