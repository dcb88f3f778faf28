using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Daltemex.Moxie.PropertyEditor
{
	/// <summary>One property change made through a shim, on one of its targets.</summary>
	public class TargetPropertyChangeInfo
	{
		public TargetPropertyChangeInfo(object target, string propertyName, object oldValue, object newValue)
		{
			Target = target;
			PropertyName = propertyName;
			OldValue = oldValue;
			NewValue = newValue;
		}

		public object Target { get; private set; }
		public string PropertyName { get; private set; }
		public object OldValue { get; private set; }
		public object NewValue { get; private set; }
	}

	public class TargetPropertyChangedEventArgs : EventArgs
	{
		public TargetPropertyChangedEventArgs(IEnumerable<TargetPropertyChangeInfo> info)
		{
			Info = info.ToArray();
		}

		public TargetPropertyChangeInfo[] Info { get; private set; }
	}

	/// <summary>
	/// Stands for the objects being edited together: the property grid sees one object with the properties the
	/// descriptors name; a value read is the first target's, a value set goes to every target (after the validators
	/// accept it), and each change is reported with the old values.
	/// </summary>
	public class Shim : ICustomTypeDescriptor, INotifyPropertyChanged
	{
		private object[] _Targets;
		private IPropertyEditDescriptor[] _Descriptors;
		private PropertyDescriptorCollection _Properties;

		public Shim(object[] targets, IPropertyEditDescriptor[] descriptors)
		{
			if (targets == null)
				throw new ArgumentNullException(nameof(targets));
			_Targets = targets.Where(t => t != null).ToArray();
			_Descriptors = descriptors ?? new IPropertyEditDescriptor[0];
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public event EventHandler<TargetPropertyChangedEventArgs> TargetPropertyChanged;

		public object[] Targets { get { return _Targets; } }

		public IPropertyEditDescriptor[] Descriptors { get { return _Descriptors; } }

		public PropertyValueValidatorManager ValidatorManager { get; set; }

		/// <summary>The dependency property behind the named property of the targets (null when it is a plain property or none).</summary>
		public DependencyProperty GetDependencyProperty(string name)
		{
			var target = _Targets.FirstOrDefault();
			if (target == null || name == null)
				return null;
			var property = TypeDescriptor.GetProperties(target).Find(name, false);
			var dependencyDescriptor = property == null ? null : DependencyPropertyDescriptor.FromProperty(property);
			return dependencyDescriptor == null ? null : dependencyDescriptor.DependencyProperty;
		}

		public DependencyObject[] GetTargetDependencyObjects()
		{
			return _Targets.OfType<DependencyObject>().ToArray();
		}

		/// <summary>Sets the value on every target; refused (ArgumentException with the reason) when a validator refuses it.</summary>
		public void SetValue(string propertyName, object value)
		{
			var message = ValidatorManager == null ? null : ValidatorManager.GetValidationMessage(propertyName, value);
			if (message != null)
				throw new ArgumentException(message, propertyName);
			var changes = new List<TargetPropertyChangeInfo>();
			foreach (var target in _Targets)
			{
				var property = TypeDescriptor.GetProperties(target).Find(propertyName, false);
				if (property == null || property.IsReadOnly)
					continue;
				var old = property.GetValue(target);
				if (Equals(old, value))
					continue;
				property.SetValue(target, value);
				changes.Add(new TargetPropertyChangeInfo(target, propertyName, old, value));
			}
			if (changes.Count == 0)
				return;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			TargetPropertyChanged?.Invoke(this, new TargetPropertyChangedEventArgs(changes));
		}

		public object GetValue(string propertyName)
		{
			var target = _Targets.FirstOrDefault();
			var property = target == null ? null : TypeDescriptor.GetProperties(target).Find(propertyName, false);
			return property == null ? null : property.GetValue(target);
		}

		/// <summary>Lets go of the targets and descriptors (the dialog is closed).</summary>
		public void CleanUp()
		{
			_Targets = new object[0];
			_Descriptors = new IPropertyEditDescriptor[0];
			_Properties = null;
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			if (_Properties == null)
			{
				var target = _Targets.FirstOrDefault();
				var properties = new List<PropertyDescriptor>();
				if (target != null)
				{
					var targetProperties = TypeDescriptor.GetProperties(target);
					foreach (var descriptor in _Descriptors)
					{
						var property = targetProperties.Find(descriptor.Name, false);
						if (property != null)
							properties.Add(new ShimPropertyDescriptor(descriptor, property.PropertyType, property.IsReadOnly));
					}
				}
				_Properties = new PropertyDescriptorCollection(properties.ToArray());
			}
			return _Properties;
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			return ((ICustomTypeDescriptor)this).GetProperties();
		}

		AttributeCollection ICustomTypeDescriptor.GetAttributes() { return AttributeCollection.Empty; }
		string ICustomTypeDescriptor.GetClassName() { return GetType().Name; }
		string ICustomTypeDescriptor.GetComponentName() { return null; }
		TypeConverter ICustomTypeDescriptor.GetConverter() { return null; }
		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() { return null; }
		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() { return null; }
		object ICustomTypeDescriptor.GetEditor(Type editorBaseType) { return null; }
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents() { return EventDescriptorCollection.Empty; }
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) { return EventDescriptorCollection.Empty; }
		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) { return this; }
	}

	/// <summary>A property of a shim, as its edit descriptor shows it; its value is the shim's.</summary>
	public class ShimPropertyDescriptor : PropertyDescriptor
	{
		private readonly Type _PropertyType;
		private readonly bool _IsReadOnly;

		public ShimPropertyDescriptor(IPropertyEditDescriptor descriptor, Type propertyType, bool isReadOnly)
			: base(descriptor.Name, null)
		{
			EditDescriptor = descriptor;
			_PropertyType = propertyType;
			_IsReadOnly = isReadOnly;
		}

		public IPropertyEditDescriptor EditDescriptor { get; private set; }

		public override Type ComponentType { get { return typeof(Shim); } }
		public override bool IsReadOnly { get { return _IsReadOnly || !EditDescriptor.IsEnabled; } }
		public override Type PropertyType { get { return _PropertyType; } }
		public override string DisplayName { get { return EditDescriptor.DisplayName ?? Name; } }
		public override string Description { get { return EditDescriptor.Description; } }
		public override string Category { get { return EditDescriptor.CategoryLocator; } }

		public override bool CanResetValue(object component) { return false; }
		public override void ResetValue(object component) { }
		public override bool ShouldSerializeValue(object component) { return false; }

		public override object GetValue(object component)
		{
			var shim = component as Shim;
			return shim == null ? null : shim.GetValue(Name);
		}

		public override void SetValue(object component, object value)
		{
			var shim = component as Shim;
			if (shim != null)
				shim.SetValue(Name, value);
		}
	}
}
