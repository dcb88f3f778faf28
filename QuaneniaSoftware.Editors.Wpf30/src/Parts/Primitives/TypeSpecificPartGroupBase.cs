using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Data;
using System.Windows.Input;
using QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives {
	/// <summary>
	/// Represents an included part with strongly-typed mode-based interactions.
	/// </summary>
	/// <typeparam name="T">The strongly-typed value type.</typeparam>
	public abstract class TypeSpecificPartGroupBase<T> : PartGroup {

		private bool? isTypeSerializable;

		/// <summary>
		/// Identifies the <see cref="InitialValue"/> dependency property.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty InitialValueProperty = TypeSpecificPartBase<T>.InitialValueProperty.AddOwner(typeof(TypeSpecificPartGroupBase<T>));

		/// <summary>
		/// Identifies the <see cref="IsInitialValueAutoUpdated"/> dependency property.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty IsInitialValueAutoUpdatedProperty = TypeSpecificPartBase<T>.IsInitialValueAutoUpdatedProperty.AddOwner(typeof(TypeSpecificPartGroupBase<T>));
		
		/// <summary>
		/// Identifies the <see cref="IsNullAllowed"/> dependency property.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty IsNullAllowedProperty = TypeSpecificPartBase<T>.IsNullAllowedProperty.AddOwner(typeof(TypeSpecificPartGroupBase<T>));

		/// <summary>
		/// Identifies the <see cref="PartValueCommitTriggers"/> dependency property.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty PartValueCommitTriggersProperty = TypeSpecificPartBase<T>.PartValueCommitTriggersProperty.AddOwner(typeof(TypeSpecificPartGroupBase<T>));

		/// <summary>
		/// Identifies the <see cref="StringValueConverter"/> dependency property.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty StringValueConverterProperty = DependencyProperty.Register(nameof(StringValueConverter), typeof(IStringValueConverter<T>), typeof(TypeSpecificPartGroupBase<T>), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnStringValueConverterPropertyChanged)));

		/// <summary>
		/// Identifies the <see cref="Value"/> dependency property.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public static readonly DependencyProperty ValueProperty = TypeSpecificPartBase<T>.ValueProperty.AddOwner(typeof(TypeSpecificPartGroupBase<T>), new FrameworkPropertyMetadata(TypeSpecificPartBase<T>.ValueProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnValuePropertyChanged), new CoerceValueCallback(OnCoerceValueProperty), true, UpdateSourceTrigger.LostFocus));

		/// <summary>
		/// Initializes a new instance of the <see cref="TypeSpecificPartGroupBase{T}"/> class.
		/// </summary>
		protected TypeSpecificPartGroupBase() {
			this.InputBindings.Add(new KeyBinding(ApplicationCommands.Copy, Key.C, ModifierKeys.Control));
			this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnExecutedCommand, OnCanExecuteCommand));
			this.InputBindings.Add(new KeyBinding(ApplicationCommands.Cut, Key.X, ModifierKeys.Control));
			this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, OnExecutedCommand, OnCanExecuteCommand));
			this.InputBindings.Add(new KeyBinding(ApplicationCommands.Delete, Key.Delete, ModifierKeys.None));
			this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, OnExecutedCommand, OnCanExecuteCommand));
			this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnExecutedCommand, OnCanExecuteCommand));
			this.InputBindings.Add(new KeyBinding(EditCommands.Backspace, Key.Back, ModifierKeys.None));
			this.CommandBindings.Add(new CommandBinding(EditCommands.Backspace, OnExecutedCommand, OnCanExecuteCommand));
			this.InputBindings.Add(new KeyBinding(EditCommands.PasteFromClipboard, Key.V, ModifierKeys.Control));
			this.CommandBindings.Add(new CommandBinding(EditCommands.PasteFromClipboard, OnExecutedCommand, OnCanExecuteCommand));
		}

		/// <summary>
		/// Called when the value of a dependency property is being coerced.
		/// </summary>
		/// <param name="d">The dependency object whose property is being coerced.</param>
		/// <param name="value">The current value.</param>
		/// <returns>The coerced value.</returns>
		private static object OnCoerceValueProperty(DependencyObject d, object value) {
			if (d is TypeSpecificPartGroupBase<T> peer) {
				return peer.CoerceValue((T)value);
			}
			return value;
		}

		/// <summary>
		/// Copies the contents to the clipboard.
		/// </summary>
		internal override bool Copy() {
			if (this.Value == null)
				return false;

			IDataStore dataStore = ClipboardAccessor.Create();
			if (dataStore == null)
				return false;

			string stringValue = this.ConvertToString(this.Value);
			if (!String.IsNullOrEmpty(stringValue)) {
				dataStore.SetData(DataFormats.UnicodeText, stringValue, true);
				dataStore.SetData(DataFormats.Text, stringValue, true);
			}

			if (this.IsTypeSerializable)
				dataStore.SetData(DataFormats.Serializable, this.Value, false);

			ClipboardAccessor.SetDataObject(dataStore);
			return true;
		}
		
		/// <summary>
		/// Cuts the contents to the clipboard.
		/// </summary>
		internal override bool Cut() {
			if (this.IsNullAllowed && this.Copy()) {
				this.CommitValueBinding();
				this.Value = default(T);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets whether the part's type is serializable.
		/// </summary>
		private bool IsTypeSerializable {
			get {
				if (!isTypeSerializable.HasValue) {
					var type = typeof(T);
					if (type.IsGenericType) {
						var genericArgs = type.GetGenericArguments();
						if ((type.GetGenericTypeDefinition() == typeof(Nullable<>)) && (genericArgs.Length > 0)) {
							type = genericArgs[0];
						}
					}
					isTypeSerializable = type.IsSerializable;
				}
				return isTypeSerializable.Value;
			}
		}

		/// <summary>
		/// Called when the value of a dependency property is changing.
		/// </summary>
		/// <param name="d">The dependency object whose property is changing.</param>
		/// <param name="e">The dependency property change event args.</param>
		private static void OnStringValueConverterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			if (d is TypeSpecificPartGroupBase<T> peer) {
				var peerAutomationPeer = UIElementAutomationPeer.FromElement(peer);
				if (peerAutomationPeer != null) {
					peerAutomationPeer.InvalidatePeer();
				}
			}
		}

		/// <summary>
		/// Called when the value of a dependency property is changing.
		/// </summary>
		/// <param name="d">The dependency object whose property is changing.</param>
		/// <param name="e">The dependency property change event args.</param>
		private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			if (d is TypeSpecificPartGroupBase<T> peer) {
				if (peer.IsInitialValueAutoUpdated && (e.NewValue != null) && !Object.Equals(e.NewValue, peer.InitialValue)) {
					peer.InitialValue = (T)e.NewValue;
				}

				peer.CoerceValue(PartGroup.IsNullContentVisibleProperty);
				peer.OnValueChanged((T)e.OldValue, (T)e.NewValue);

				if (UIElementAutomationPeer.FromElement(peer) is TypeSpecificPartGroupBaseAutomationPeer<T> peerAutomationPeer) {
					peerAutomationPeer.OnValueChanged((T)e.OldValue, (T)e.NewValue);
				}
			}
		}

		/// <summary>
		/// Commits the current value for outstanding bindings.
		/// </summary>
		private void CommitValueBinding() {
			var bindingExpression = this.GetBindingExpression(TypeSpecificPartGroupBase<T>.ValueProperty);
			if (bindingExpression != null) {
				var binding = bindingExpression.ParentBinding;
				if ((binding != null) && ((binding.UpdateSourceTrigger == UpdateSourceTrigger.LostFocus) || (binding.UpdateSourceTrigger == UpdateSourceTrigger.Default)) && !this.IsKeyboardFocusWithin) {
					bindingExpression.UpdateSource();
				}
			}
		}

		/// <summary>
		/// Returns whether the specified null content property is visible and returns the updated value.
		/// </summary>
		/// <param name="value">The default value.</param>
		protected override bool CoerceIsNullContentVisible(bool value) {
			if (value && (this.Value != null)) {
				return false;
			}
			return base.CoerceIsNullContentVisible(value);
		}

		/// <summary>
		/// Coerces the value of the specified property.
		/// </summary>
		/// <param name="value">The default value.</param>
		/// <returns>The coerced value.</returns>
		protected virtual T CoerceValue(T value) => value;

		/// <summary>
		/// Converts the text string to the value's type.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <returns>An instance of the value's type.</returns>
		protected internal virtual T ConvertFromString(string text) => throw new NotSupportedException();

		/// <summary>
		/// Converts the value's type to a text string.
		/// </summary>
		/// <param name="value">The value.</param>
		protected internal virtual string ConvertToString(T value) => throw new NotSupportedException();

		/// <summary>
		/// Gets the effective current value.
		/// </summary>
		protected T EffectiveValue {
			get {
				if (this.Value != null)
					return this.Value;
				return EffectiveValueHelper.GetEffectiveValue(this.InitialValue);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the value to reset to.
		/// </summary>
		public T InitialValue {
			get => (T)this.GetValue(TypeSpecificPartGroupBase<T>.InitialValueProperty);
			set => this.SetValue(TypeSpecificPartGroupBase<T>.InitialValueProperty, value);
		}

		/// <summary>
		/// Gets or sets a value indicating whether the initial value is automatically updated with the incoming value whenever the value is set.
		/// </summary>
		public bool IsInitialValueAutoUpdated {
			get => (bool)this.GetValue(TypeSpecificPartGroupBase<T>.IsInitialValueAutoUpdatedProperty);
			set => this.SetValue(TypeSpecificPartGroupBase<T>.IsInitialValueAutoUpdatedProperty, value);
		}

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="Value"/> can be <see langword="null"/>.
		/// </summary>
		public bool IsNullAllowed {
			get => (bool)this.GetValue(TypeSpecificPartGroupBase<T>.IsNullAllowedProperty);
			set => this.SetValue(TypeSpecificPartGroupBase<T>.IsNullAllowedProperty, value);
		}

		/// <summary>
		/// Called before the <see cref="CommandManager.CanExecuteEvent"/> event occurs.
		/// </summary>
		/// <param name="sender">The object that sent the event.</param>
		/// <param name="e">A <see cref="CanExecuteRoutedEventArgs"/> that contains the event data.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
		protected override void OnCanExecuteCommand(object sender, CanExecuteRoutedEventArgs e) {
			if (ApplicationCommands.Copy == e.Command) {
				e.CanExecute = (this.Value != null);
				e.Handled = true;
				return;
			} 
			if (ApplicationCommands.Cut == e.Command) {
				e.CanExecute = (this.IsNullAllowed && (this.Value != null));
				e.Handled = true;
				return;
			} 

			if ((ApplicationCommands.Delete == e.Command) || (EditCommands.Backspace == e.Command)) {
				e.CanExecute = (this.IsNullAllowed && (this.Value != null));
				e.Handled = true;
				return;
			} 
				
			if ((ApplicationCommands.Paste == e.Command) || (EditCommands.PasteFromClipboard == e.Command)) {
				e.CanExecute = true;
				e.Handled = true;
				return;
			} 
			
			base.OnCanExecuteCommand(sender, e);
		}

		/// <summary>
		/// Creates an instance of the automation peer class to be associated with this element.
		/// </summary>
		/// <returns>The automation peer.</returns>
		protected override AutomationPeer OnCreateAutomationPeer() => new TypeSpecificPartGroupBaseAutomationPeer<T>(this);

		/// <summary>
		/// Called when the <see cref="CommandManager.ExecutedEvent"/> routed event occurs.
		/// </summary>
		/// <param name="sender">The object that sent the event.</param>
		/// <param name="e">A <see cref="ExecutedRoutedEventArgs"/> that contains the event data.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
		protected override void OnExecutedCommand(object sender, ExecutedRoutedEventArgs e) {
			if (ApplicationCommands.Copy == e.Command) {
				e.Handled = this.Copy();
				return;
			} 
			if (ApplicationCommands.Cut == e.Command) {
				e.Handled = this.Cut();
				return;
			} 

			if ((ApplicationCommands.Delete == e.Command) || (EditCommands.Backspace == e.Command)) {
				if (this.IsNullAllowed && (this.Value != null)) {
					this.CommitValueBinding();
					this.Value = default(T);
					e.Handled = true;
				}
				return;
			} 
				
			if ((ApplicationCommands.Paste == e.Command) || (EditCommands.PasteFromClipboard == e.Command)) {
				IDataStore dataStore = ClipboardAccessor.GetDataObject();
				if (dataStore != null) { 
					if (this.IsTypeSerializable) {
						if (dataStore.ContainsData(DataFormats.Serializable)) {
							var serializableValue = dataStore.GetData(DataFormats.Serializable);
							if (serializableValue is T typedValue) {
								this.Value = typedValue;
								e.Handled = true;
							}
						}
					}
					
					if (!e.Handled) {
						if (dataStore.ContainsData(DataFormats.UnicodeText)) {
							var value = this.ConvertFromString(dataStore.GetData(DataFormats.UnicodeText) as string);
							if ((value != null) || this.IsNullAllowed) {
								this.Value = value;
								e.Handled = true;
							}
						}
						else if (dataStore.ContainsData(DataFormats.Text)) {
							var value = this.ConvertFromString(dataStore.GetData(DataFormats.Text) as string);
							if ((value != null) || this.IsNullAllowed) {
								this.Value = value;
								e.Handled = true;
							}
						}
					}

					if (e.Handled)
						this.CommitValueBinding();
				}
				return;
			} 
			
			base.OnExecutedCommand(sender, e);
		}

		/// <summary>
		/// Called when the <see cref="FrameworkElement.IsKeyboardFocusWithinChanged"/> event occurs.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e) {
			base.OnIsKeyboardFocusWithinChanged(e);

			if (!this.IsKeyboardFocusWithin) {
				var focusScope = FocusManager.GetFocusScope(this);
				var focusedElement = Keyboard.FocusedElement as DependencyObject;
				var focusedElementScope = (focusedElement != null) ? FocusManager.GetFocusScope(focusedElement) : null;
				if (focusScope == focusedElementScope) {
					return;
				}

				this.CommitValueBinding();
			}
		}

		/// <summary>
		/// Called before the <see cref="UIElement.PreviewTextInput"/> event occurs.
		/// </summary>
		/// <param name="e">The <see cref="TextCompositionEventArgs"/> that contains the event data.</param>
		protected override void OnPreviewTextInput(TextCompositionEventArgs e) {
			var isSelected = this.IsSelected;
			base.OnPreviewTextInput(e);

			if (!this.IsExclusive) {
				if (this.Value != null) {
					if (this.IsNullAllowed && isSelected) {
						this.Value = default(T);
					}
				}
			}
		}

		/// <summary>
		/// Occurs when the <see cref="Value"/> property has changed.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		protected virtual void OnValueChanged(T oldValue, T newValue) {
		}

		/// <summary>
		/// Gets or sets the triggers that lead to committing the <see cref="Value"/>.
		/// </summary>
		public PartValueCommitTriggers PartValueCommitTriggers {
			get => (PartValueCommitTriggers)this.GetValue(TypeSpecificPartGroupBase<T>.PartValueCommitTriggersProperty);
			set => this.SetValue(TypeSpecificPartGroupBase<T>.PartValueCommitTriggersProperty, value);
		}

		/// <summary>
		/// Gets or sets the <see cref="IStringValueConverter{T}"/> used for converting values to strings.
		/// </summary>
		public IStringValueConverter<T> StringValueConverter {
			get => (IStringValueConverter<T>)this.GetValue(TypeSpecificPartGroupBase<T>.StringValueConverterProperty);
			set => this.SetValue(TypeSpecificPartGroupBase<T>.StringValueConverterProperty, value);
		}

		/// <summary>
		/// Gets or sets the value represented by this part.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
		public T Value {
			get => (T)this.GetValue(TypeSpecificPartGroupBase<T>.ValueProperty);
			set => this.SetValue(TypeSpecificPartGroupBase<T>.ValueProperty, value);
		}
	}
}
