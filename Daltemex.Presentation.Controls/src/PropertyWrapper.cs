using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Daltemex.Presentation.Controls
{
	/// <summary>
	/// One row of a designer's property panel: a dependency property of the selected items (its manager's), shown
	/// under a name, description and group. Its Value is the items' common value (null when they differ); setting it
	/// sets the property on every selected item through the manager. Its PropertyType tells whether the property holds
	/// a value or a binding, and changing it converts the items' property.
	/// </summary>
	public partial class PropertyWrapper : INotifyPropertyChanged
	{
		private DependencyProperty _Property;
		private string _Name;
		private string _Description;
		private bool _Enabled = true;
		private int _InternalUpdates;

		public PropertyWrapper(string name, string description, PropertyGroup group, IPropertyManager manager)
		{
			if (manager == null)
				throw new ArgumentNullException("manager");
			_Name = name;
			_Description = description;
			Group = group;
			Manager = manager;
			if (manager.SelectedItems != null)
				manager.SelectedItems.CollectionChanged += OnSelectedItemsCollectionChanged;
		}

		public PropertyWrapper(string name, string description, DependencyProperty property, PropertyGroup group, IPropertyManager manager)
			: this(name, description, group, manager)
		{
			_Property = property;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>Raised after the value was set through this row.</summary>
		public event EventHandler ValueChanged;

		public IPropertyManager Manager { get; private set; }

		public PropertyGroup Group { get; private set; }

		public DependencyProperty Property
		{
			get { return _Property; }
			protected set { _Property = value; OnPropertyChanged("Property"); }
		}

		public string Name
		{
			get { return _Name; }
			protected set { _Name = value; OnPropertyChanged("Name"); }
		}

		public string Description
		{
			get { return _Description; }
			protected set { _Description = value; OnPropertyChanged("Description"); }
		}

		public virtual bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; OnPropertyChanged("Enabled"); }
		}

		/// <summary>True while the row refreshes itself from the items (its setters then change nothing).</summary>
		public bool IsUpdating
		{
			get { return _InternalUpdates > 0; }
		}

		/// <summary>The selected items that own the property.</summary>
		public DependencyObject[] Targets
		{
			get
			{
				if (_Property == null || Manager.SelectedItems == null)
					return new DependencyObject[0];
				return Manager.SelectedItems.Where(i => i != null && _Property.OwnerType.IsInstanceOfType(i)).ToArray();
			}
		}

		public object Value
		{
			get
			{
				var targets = Targets;
				if (targets.Length == 0)
					return null;
				var first = targets[0].GetValue(_Property);
				return targets.Skip(1).All(t => Equals(t.GetValue(_Property), first)) ? first : null;
			}
			set
			{
				if (IsUpdating || _Property == null)
					return;
				Manager.SetProperty(Targets, _Property, value);
				OnPropertyChanged("Value");
				ValueChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public PropertyType PropertyType
		{
			get
			{
				var target = Targets.FirstOrDefault();
				return target == null ? PropertyType.Static : Manager.GetPropertyType(target, _Property);
			}
			set
			{
				if (IsUpdating || _Property == null)
					return;
				if (Manager.TryChangePropertyType(Targets, _Property, value))
				{
					OnPropertyChanged("PropertyType");
					OnPropertyChanged("Value");
				}
			}
		}

		/// <summary>Converts the items' property to the kind; false when the manager refuses.</summary>
		public bool TryChangeProperty(PropertyType propertyType)
		{
			return _Property != null && Manager.TryChangePropertyType(Targets, _Property, propertyType);
		}

		public void BeginInternalUpdate()
		{
			_InternalUpdates++;
		}

		public void EndInternalUpdate()
		{
			if (_InternalUpdates > 0)
				_InternalUpdates--;
		}

		/// <summary>Shows the new selection's value (and kind); a derived row may pick its property first.</summary>
		protected virtual void OnSelectedItemsChanged()
		{
			BeginInternalUpdate();
			try
			{
				OnPropertyChanged("Value");
				OnPropertyChanged("PropertyType");
			}
			finally
			{
				EndInternalUpdate();
			}
		}

		protected void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnSelectedItemsChanged();
		}
	}

	/// <summary>A property row that is enabled only while all its dependencies are.</summary>
	public class DisablePropertyWrapper : PropertyWrapper
	{
		private readonly IPropertyDependency[] _Dependencies;

		public DisablePropertyWrapper(string name, string description, DependencyProperty property, PropertyGroup group, IPropertyManager manager, params IPropertyDependency[] dependencies)
			: base(name, description, property, group, manager)
		{
			_Dependencies = (dependencies ?? new IPropertyDependency[0]).Where(d => d != null).ToArray();
			foreach (var dependency in _Dependencies)
				dependency.IsEnabledChanged += (s, e) => OnPropertyChanged("Enabled");
		}

		public override bool Enabled
		{
			get { return base.Enabled && _Dependencies.All(d => d.IsEnabled); }
			set { base.Enabled = value; }
		}
	}

	/// <summary>An enabled state other property rows depend on (set by the designer as values change).</summary>
	public class PropertyDependencySource
	{
		private readonly Dependent _Dependency;

		public PropertyDependencySource()
		{
			_Dependency = new Dependent();
		}

		public IPropertyDependency Dependency
		{
			get { return _Dependency; }
		}

		public bool IsEnabled
		{
			get { return _Dependency.IsEnabled; }
			set { _Dependency.Set(value); }
		}

		private sealed class Dependent : IPropertyDependency
		{
			private bool _IsEnabled = true;

			public event EventHandler IsEnabledChanged;

			public bool IsEnabled
			{
				get { return _IsEnabled; }
			}

			public void Set(bool value)
			{
				if (_IsEnabled == value)
					return;
				_IsEnabled = value;
				IsEnabledChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
