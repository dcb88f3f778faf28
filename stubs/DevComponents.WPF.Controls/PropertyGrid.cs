// Stand-in for a part of the DevComponents WPF controls library (not served by any registry), written
// from the callers in this suite: the property grid and its properties.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Lists the properties of its data context as <see cref="PropertyGridProperty"/> items, sorted by their
    /// <see cref="PropertyGridProperty.SortString"/>.
    /// </summary>
    public class PropertyGrid : ItemsControl
    {
        private readonly PropertyGridPropertyCollection _properties = new PropertyGridPropertyCollection();

        public PropertyGrid()
        {
            ItemsSource = _properties;
            Items.SortDescriptions.Add(new SortDescription("SortString", ListSortDirection.Ascending));
            DataContextChanged += (s, e) => FillProperties(e.NewValue);
        }

        public PropertyGridPropertyCollection Properties
        {
            get { return _properties; }
        }

        private void FillProperties(object target)
        {
            _properties.Clear();
            if (target == null)
                return;
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(target).Cast<PropertyDescriptor>().Where(p => p.IsBrowsable))
                _properties.Add(new PropertyGridProperty(target, descriptor));
        }
    }

    /// <summary>The properties of a grid; the indexer finds one by name, or gives null.</summary>
    public class PropertyGridPropertyCollection : ObservableCollection<PropertyGridProperty>
    {
        public PropertyGridProperty this[string name]
        {
            get { return this.FirstOrDefault(p => p.Property.Name == name); }
        }
    }

    /// <summary>One property of the grid's object: its value, the type it is edited as and how it is shown.</summary>
    public class PropertyGridProperty : INotifyPropertyChanged
    {
        private readonly object _target;
        private Type _propertyType;
        private string _sortString;

        public PropertyGridProperty(object target, PropertyDescriptor property)
        {
            _target = target;
            Property = property;
            _propertyType = property.PropertyType;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public PropertyDescriptor Property { get; private set; }

        /// <summary>The property's name.</summary>
        public string Name
        {
            get { return Property.Name; }
        }

        public object Value
        {
            get { return Property.GetValue(_target); }
            set
            {
                Property.SetValue(_target, value);
                OnPropertyChanged("Value");
            }
        }

        /// <summary>The type the value is edited as (the property's own type unless set).</summary>
        public Type PropertyType
        {
            get { return _propertyType; }
            set { _propertyType = value; OnPropertyChanged("PropertyType"); }
        }

        /// <summary>The key the grid sorts by (the name when not set).</summary>
        public string SortString
        {
            get { return _sortString ?? Property.Name; }
            set { _sortString = value; OnPropertyChanged("SortString"); }
        }

        public PropertyDefinition PropertyDefinition { get; set; }

        private void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>How a property is shown in the grid: a display name and description in place of its own, and an editor style.</summary>
    public class PropertyDefinition
    {
        public string DisplayNameOverride { get; set; }

        public string DescriptionOverride { get; set; }

        public Style EditorStyle { get; set; }

        public object Tag { get; set; }
    }
}
