using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Daltemex.Moxie.PropertyEditor
{
	/// <summary>
	/// The property grid's side of the editor: the object edited (a shim), its descriptors and validators, and the
	/// commands of a property's menu (static value, data binding, eye dropper). After each change of a target's value it
	/// asks PropertyGridItemsQueryConfigCommand to configure the other properties, with (descriptor of the changed
	/// property, new value, all descriptors, sender).
	/// </summary>
	public class PropertyGridViewModel : INotifyPropertyChanged
	{
		private Shim _Target;
		private IPropertyEditDescriptor[] _PropertyEditorDescriptors = new IPropertyEditDescriptor[0];
		private PropertyValueValidatorManager _ValidatorManager;
		private ICommand _SetStaticCommand;
		private ICommand _SetDataBindingCommand;
		private ICommand _PropertyGridItemsQueryConfigCommand;
		private ICommand _SelectColorUsingEyeDropper;

		public event PropertyChangedEventHandler PropertyChanged;

		public Shim Target
		{
			get { return _Target; }
			set
			{
				if (ReferenceEquals(_Target, value))
					return;
				if (_Target != null)
					_Target.PropertyChanged -= OnTargetPropertyChanged;
				_Target = value;
				if (_Target != null)
				{
					_Target.PropertyChanged += OnTargetPropertyChanged;
					_Target.ValidatorManager = _ValidatorManager;
				}
				OnPropertyChanged();
			}
		}

		public IPropertyEditDescriptor[] PropertyEditorDescriptors
		{
			get { return _PropertyEditorDescriptors; }
			set { Set(ref _PropertyEditorDescriptors, value ?? new IPropertyEditDescriptor[0]); }
		}

		public PropertyValueValidatorManager ValidatorManager
		{
			get { return _ValidatorManager; }
			set
			{
				Set(ref _ValidatorManager, value);
				if (_Target != null)
					_Target.ValidatorManager = value;
			}
		}

		public ICommand SetStaticCommand { get { return _SetStaticCommand; } set { Set(ref _SetStaticCommand, value); } }
		public ICommand SetDataBindingCommand { get { return _SetDataBindingCommand; } set { Set(ref _SetDataBindingCommand, value); } }
		public ICommand PropertyGridItemsQueryConfigCommand { get { return _PropertyGridItemsQueryConfigCommand; } set { Set(ref _PropertyGridItemsQueryConfigCommand, value); } }
		public ICommand SelectColorUsingEyeDropper { get { return _SelectColorUsingEyeDropper; } set { Set(ref _SelectColorUsingEyeDropper, value); } }

		/// <summary>Shows the mapping's target with its descriptors and validators (nothing for null).</summary>
		public void Show(CategoryTargetPropertyMapping mapping)
		{
			ValidatorManager = mapping == null ? null : mapping.PropertyValueValidatorManager;
			PropertyEditorDescriptors = mapping == null ? null : mapping.PropertyEditDescriptors;
			Target = mapping == null ? null : mapping.Target;
		}

		private void OnTargetPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var descriptor = _PropertyEditorDescriptors.FirstOrDefault(d => string.Equals(d.Name, e.PropertyName, StringComparison.Ordinal));
			var command = _PropertyGridItemsQueryConfigCommand;
			if (descriptor == null || command == null)
				return;
			var parameter = new Tuple<IPropertyEditDescriptor, object, IPropertyEditDescriptor[], object>(descriptor, _Target.GetValue(e.PropertyName), _PropertyEditorDescriptors, sender);
			if (command.CanExecute(parameter))
				command.Execute(parameter);
		}

		private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
		{
			if (Equals(field, value))
				return;
			field = value;
			OnPropertyChanged(name);
		}

		private void OnPropertyChanged([CallerMemberName] string name = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
