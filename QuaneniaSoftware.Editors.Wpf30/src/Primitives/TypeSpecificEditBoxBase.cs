namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives
{
  using System;
  using System.Windows;
  using System.Windows.Data;
  using System.Windows.Input;
  using Automation.Peers;
  using System.ComponentModel;
  using System.Diagnostics.CodeAnalysis;
  using Parts;
  using Parts.Primitives;
  using Automation = System.Windows.Automation;

  /// <summary>
  /// Represents an editbox base part that supports runtime types.
  /// </summary>
  public abstract class TypeSpecificEditBoxBase<T> : PartEditBox
  {
    // Private members
    private bool syncingIsChecked;

    /// <summary>
    /// Identifies the <b>ValueChanged</b> attached event.
    /// </summary>
    /// <selectable>false</selectable>
    [SuppressMessage(@"Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
    public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(@"ValueChanged", RoutingStrategy.Bubble, typeof(EventHandler<PropertyChangedRoutedEventArgs<T>>), typeof(TypeSpecificEditBoxBase<T>));

    /// <summary>
    /// Identifies the <strong>ValueChanging</strong> routed event.
    /// </summary>
    /// <selectable>false</selectable>
    [SuppressMessage(@"Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
    public static readonly RoutedEvent ValueChangingEvent = EventManager.RegisterRoutedEvent(@"ValueChanging", RoutingStrategy.Bubble, typeof(EventHandler<PropertyChangingRoutedEventArgs<T>>), typeof(TypeSpecificEditBoxBase<T>));


    /// <summary>
    /// Identifies the <see cref="InitialValue"/> dependency property.
    /// </summary>
    [SuppressMessage(@"Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
    public static readonly DependencyProperty InitialValueProperty = TypeSpecificPartBase<T>.InitialValueProperty.AddOwner(typeof(TypeSpecificEditBoxBase<T>));

    /// <summary>
    /// Identifies the <see cref="IsInitialValueAutoUpdated"/> dependency property.
    /// </summary>
    [SuppressMessage(@"Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
    public static readonly DependencyProperty IsInitialValueAutoUpdatedProperty = TypeSpecificPartBase<T>.IsInitialValueAutoUpdatedProperty.AddOwner(typeof(TypeSpecificEditBoxBase<T>));

    /// <summary>
    /// Identifies the <see cref="IsNullAllowed"/> dependency property.
    /// </summary>
    [SuppressMessage(@"Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
    public static readonly DependencyProperty IsNullAllowedProperty = TypeSpecificPartGroupBase<T>.IsNullAllowedProperty.AddOwner(typeof(TypeSpecificEditBoxBase<T>), new FrameworkPropertyMetadata(false));

    /// <summary>
    /// Identifies the <see cref="PartValueCommitTriggers"/> dependency property.
    /// </summary>
    [SuppressMessage(@"Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
    public static readonly DependencyProperty PartValueCommitTriggersProperty = TypeSpecificPartBase<T>.PartValueCommitTriggersProperty.AddOwner(typeof(TypeSpecificEditBoxBase<T>));

    /// <summary>
    /// Identifies the <see cref="StringValueConverter"/> dependency property.
    /// </summary>
    [SuppressMessage(@"Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
    public static readonly DependencyProperty StringValueConverterProperty = TypeSpecificPartGroupBase<T>.StringValueConverterProperty.AddOwner(typeof(TypeSpecificEditBoxBase<T>), new FrameworkPropertyMetadata(null, OnStringValueConverterPropertyChanged));

    /// <summary>
    /// Identifies the <see cref="Value"/> dependency property.
    /// </summary>
    [SuppressMessage(@"Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
    public static readonly DependencyProperty ValueProperty = TypeSpecificPartBase<T>.ValueProperty.AddOwner(typeof(TypeSpecificEditBoxBase<T>), new FrameworkPropertyMetadata(TypeSpecificPartBase<T>.ValueProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValuePropertyChanged, OnValuePropertyCoercing, true, UpdateSourceTrigger.LostFocus));

    /// <summary>
    /// Initializes a new instance of the <see cref="TypeSpecificEditBoxBase{T}"/> class.
    /// </summary>
    protected TypeSpecificEditBoxBase()
    {
    }

    /// <summary>
    /// Occurs when the <see cref="Value"/> property is changed.
    /// </summary>
    [Description(@"Occurs when the Value property is changed.")]
    public event EventHandler<PropertyChangedRoutedEventArgs<T>> ValueChanged
    {
      add { AddHandler(ValueChangedEvent, value); }
      remove { RemoveHandler(ValueChangedEvent, value); }
    }

    /// <summary>
    /// Occurs when the <see cref="Value"/> property is changing.
    /// </summary>
    [Description(@"Occurs when the Value property is changing.")]
    public event EventHandler<PropertyChangingRoutedEventArgs<T>> ValueChanging
    {
      add { AddHandler(ValueChangingEvent, value); }
      remove { RemoveHandler(ValueChangingEvent, value); }
    }

    /// <summary>
    /// Coerces the value.
    /// </summary>
    /// <param name="value">The value to coerce.</param>
    /// <returns>The coerced value.</returns>
    protected virtual T CoerceValue(T value)
      => value;

    /// <summary>
    /// Converts from a string value.
    /// </summary>
    /// <param name="text">A display text representation of the value.</param>
    /// <returns>{T}</returns>
    /// <remarks>This method should throw a <see cref="FormatException"/> if the specified string cannot be converted.</remarks>
    protected internal virtual T ConvertFromString(string text)
      => throw new NotSupportedException();

    /// <summary>
    /// Converts to a string value.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>{T}</returns>
    /// <remarks>This method can also be used to format values for display in an edit box, combobox edit box, etc.</remarks>
    protected internal virtual string ConvertToString(T value)
      => throw new NotSupportedException();

    /// <summary>
    /// Gets the effective value, which is the <see cref="Value"/> if initialized; otherwise, the default value of the type.
    /// </summary>
    protected T EffectiveValue
      => Value != null ? Value : EffectiveValueHelper.GetEffectiveValue(InitialValue);

    /// <summary>
    /// Gets or sets the initial value.
    /// </summary>
    public T InitialValue
    {
      get => (T)GetValue(InitialValueProperty);
      set => SetValue(InitialValueProperty, value);
    }

    /// <summary>
    /// Gets or sets whether the initial value is auto-updated.
    /// </summary>
    /// <remarks>
    /// If <c>true</c>, this property will be updated whenever the <see cref="Value"/> property is changed to a non-<c>null</c> value.
    /// </remarks>
    public bool IsInitialValueAutoUpdated
    {
      get => (bool)GetValue(IsInitialValueAutoUpdatedProperty);
      set => SetValue(IsInitialValueAutoUpdatedProperty, value);
    }

    /// <summary>
    /// Gets or sets whether a <c>null</c> value is allowed.
    /// </summary>
    public bool IsNullAllowed
    {
      get => (bool)GetValue(IsNullAllowedProperty);
      set => SetValue(IsNullAllowedProperty, value);
    }

    /// <summary>
    /// Gets or sets the triggers that commit the part value.
    /// </summary>
    public PartValueCommitTriggers PartValueCommitTriggers
    {
      get => (PartValueCommitTriggers)GetValue(PartValueCommitTriggersProperty);
      set => SetValue(PartValueCommitTriggersProperty, value);
    }

    /// <summary>
    /// Gets or sets the converter used to convert values to and from strings.
    /// </summary>
    public IStringValueConverter<T> StringValueConverter
    {
      get => (IStringValueConverter<T>)GetValue(StringValueConverterProperty);
      set => SetValue(StringValueConverterProperty, value);
    }

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    [SuppressMessage(@"Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
    public T Value
    {
      get => (T)GetValue(ValueProperty);
      set => SetValue(ValueProperty, value);
    }

    /// <inheritdoc />
    protected override void OnCanExecuteNullifyValue(CanExecuteRoutedEventArgs e)
    {
      // Can execute the command when there is a value
      e.CanExecute = (Value != null);
      e.Handled = true;
    }

    /// <inheritdoc />
    protected override Automation.Peers.AutomationPeer OnCreateAutomationPeer()
      => new TypeSpecificEditBoxBaseAutomationPeer<T>(this);

    /// <inheritdoc />
    protected override void OnExecutedDecrementValue(ExecutedRoutedEventArgs e)
    {
      base.OnExecutedDecrementValue(e);

      if (e.Handled) UpdateValueFromText();
    }

    /// <inheritdoc />
    protected override void OnExecutedIncrementValue(ExecutedRoutedEventArgs e)
    {
      base.OnExecutedIncrementValue(e);

      if (e.Handled) UpdateValueFromText();
    }

    /// <inheritdoc />
    protected override void OnExecutedNullifyValue(ExecutedRoutedEventArgs e)
    {
      Value = default(T);
      UpdateValueFromText();
    }

    /// <inheritdoc />
    protected override void OnIsCheckedChanged(bool oldValue, bool newValue)
    {
      base.OnIsCheckedChanged(oldValue, newValue);

      SynchronizeIsChecked(false);
    }

    /// <inheritdoc />
    protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnIsKeyboardFocusWithinChanged(e);

      if (IsKeyboardFocusWithin)
      {
        // Only handle when the focus is being cleared
        return;
      }

      // Check whether the focus is within the same focus scope
      DependencyObject focusScope1 = FocusManager.GetFocusScope(this);
      DependencyObject focusScope2 = Keyboard.FocusedElement as DependencyObject != null ? FocusManager.GetFocusScope(Keyboard.FocusedElement as DependencyObject) : null;
      if (focusScope1 == focusScope2)
      {
        // Focus is being set to another element within the same scope
        return;
      }

      UpdateValueFromText();
    }

    /// <summary>
    /// Raises the <see cref="ValueChanged"/> event.
    /// </summary>
    /// <param name="e">The event data.</param>
    protected virtual void OnValueChanged(PropertyChangedRoutedEventArgs<T> e)
    {
      // Synchronize with the IsChecked property
      SynchronizeIsChecked(true);

      RaiseEvent(e);
    }

    /// <summary>
    /// Raises the <see cref="ValueChanging"/> event.
    /// </summary>
    /// <param name="e">The event data.</param>
    protected virtual void OnValueChanging(PropertyChangingRoutedEventArgs<T> e)
      => RaiseEvent(e);

    private static object OnValuePropertyCoercing(DependencyObject dependencyObject, object value)
    {
      var editableTypeSpecificPart = dependencyObject as TypeSpecificEditBoxBase<T>;
      if (editableTypeSpecificPart != null)
      {
        var newValue = editableTypeSpecificPart.CoerceValue((T)value);
        var eventArgs = new PropertyChangingRoutedEventArgs<T>(ValueChangingEvent, editableTypeSpecificPart.Value, newValue) { Source = editableTypeSpecificPart };
        editableTypeSpecificPart.OnValueChanging(eventArgs);
        if (eventArgs.Cancel)
          return eventArgs.OldValue;
        return eventArgs.NewValue;
      }
      return value;
    }

    private static void OnValuePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
      var part = dependencyObject as TypeSpecificEditBoxBase<T>;
      if (part == null)
        return;

      // Update the initial value
      if (part.IsInitialValueAutoUpdated && e.NewValue != null && !e.NewValue.Equals(part.InitialValue))
        part.InitialValue = (T)e.NewValue;

      // If value changed, raise routed event
      var eventArgs = new PropertyChangedRoutedEventArgs<T>(ValueChangedEvent, (T)e.OldValue, (T)e.NewValue) { Source = part };
      part.OnValueChanged(eventArgs);

      // Notify peer that value changed
      var peer = Automation.Peers.UIElementAutomationPeer.FromElement(part) as TypeSpecificEditBoxBaseAutomationPeer<T>;
      if (peer != null)
        peer.OnValueChanged((T)e.OldValue, (T)e.NewValue);
    }

    private static void OnStringValueConverterPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
      var part = dependencyObject as TypeSpecificEditBoxBase<T>;
      if (part == null)
        return;

      // Invalidate the automation peer
      var peer = Automation.Peers.UIElementAutomationPeer.FromElement(part);
      if (peer != null)
        peer.InvalidatePeer();
    }

    private void SynchronizeIsChecked(bool checkedValue)
    {
      // Check whether already syncing
      if (syncingIsChecked)
        return;
      syncingIsChecked = true;

      try
      {
        // Update the value
        if (checkedValue)
        {
          IsChecked = (Value != null);
        }
        else
        {
          Value = (IsChecked ? EffectiveValue : default(T));
        }
      }
      finally
      {
        syncingIsChecked = false;
      }
    }

    private void UpdateValueFromText()
    {
      var expression = GetBindingExpression(ValueProperty);
      if (expression == null)
        return;

      var binding = expression.ParentBinding;
      if (binding == null)
        return;

      if ((binding.UpdateSourceTrigger != UpdateSourceTrigger.LostFocus) && (binding.UpdateSourceTrigger != UpdateSourceTrigger.Default))
        return;

      if (IsKeyboardFocusWithin)
        return;

      expression.UpdateSource();
    }
  }
}
