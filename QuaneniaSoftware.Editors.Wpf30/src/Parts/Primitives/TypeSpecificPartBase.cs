using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives {
  /// <summary>
  /// Represents a part whose value is type-specific.
  /// </summary>
  /// <typeparam name="T">The value type.</typeparam>
  public abstract class TypeSpecificPartBase<T> : Part, IPartStatus {

    private SyncBindingWorker syncBindingWorker;
    private SyncBindingWorker displayValueSyncBindingWorker;
    private int stringValueUpdateLevel;

    private static readonly DependencyPropertyKey MaskPropertyKey;

    /// <summary>
    /// Identifies the <see cref="DisplayValue"/> dependency property.
    /// </summary>
    protected internal static readonly DependencyProperty DisplayValueProperty;
    /// <summary>
    /// Identifies the <see cref="InitialValue"/> dependency property.
    /// </summary>
    [SuppressMessage(
      "Microsoft.Design", 
      "CA1000:DoNotDeclareStaticMembersOnGenericTypes",
      Justification = "Registered dependency properties are fine.")]
    public static readonly DependencyProperty InitialValueProperty;
    /// <summary>
    /// Identifies the <see cref="IsInitialValueAutoUpdated"/> dependency property.
    /// </summary>
    [SuppressMessage(
      "Microsoft.Design", 
      "CA1000:DoNotDeclareStaticMembersOnGenericTypes",
      Justification = "Registered dependency properties are fine.")]
    public static readonly DependencyProperty IsInitialValueAutoUpdatedProperty;
    /// <summary>
    /// Identifies the <see cref="IsNullAllowed"/> dependency property.
    /// </summary>
    [SuppressMessage(
      "Microsoft.Design", 
      "CA1000:DoNotDeclareStaticMembersOnGenericTypes",
      Justification = "Registered dependency properties are fine.")]
    public static readonly DependencyProperty IsNullAllowedProperty;
    /// <summary>
    /// Identifies the <see cref="Mask"/> dependency property.
    /// </summary>
    [SuppressMessage(
      "Microsoft.Design", 
      "CA1000:DoNotDeclareStaticMembersOnGenericTypes",
      Justification = "Registered dependency properties are fine.")]
    public static readonly DependencyProperty MaskProperty;
    /// <summary>
    /// Identifies the <see cref="PartValueCommitTriggers"/> dependency property.
    /// </summary>
    [SuppressMessage(
      "Microsoft.Design", 
      "CA1000:DoNotDeclareStaticMembersOnGenericTypes",
      Justification = "Registered dependency properties are fine.")]
    public static readonly DependencyProperty PartValueCommitTriggersProperty;
    /// <summary>
    /// Identifies the <see cref="StringValue"/> dependency property.
    /// </summary>
    [SuppressMessage(
      "Microsoft.Design", 
      "CA1000:DoNotDeclareStaticMembersOnGenericTypes",
      Justification = "Registered dependency properties are fine.")]
    public static readonly DependencyProperty StringValueProperty;
    /// <summary>
    /// Identifies the <see cref="Value"/> dependency property.
    /// </summary>
    [SuppressMessage(
      "Microsoft.Design", 
      "CA1000:DoNotDeclareStaticMembersOnGenericTypes",
      Justification = "Registered dependency properties are fine.")]
    public static readonly DependencyProperty ValueProperty;

    /// <summary>
    /// Gets the string representation of the specified value.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>The string representation of the value.</returns>
    protected abstract string GetString(T value);

    /// <summary>
    /// Tries to get the effective value from the specified string.
    /// </summary>
    /// <param name="stringValue">The string value.</param>
    /// <param name="value">The resulting value.</param>
    /// <returns>
    /// <see langword="true"/> if the value was retrieved; otherwise, <see langword="false"/>.
    /// </returns>
    [SuppressMessage(
      "Microsoft.Naming",
      "CA1720:IdentifiersShouldNotContainTypeNames",
      MessageId = "string")]
    protected abstract bool TryGetEffectiveValue(string stringValue, out T value);

    /// <summary>
    /// Performs static initialization for the <see cref="TypeSpecificPartBase&lt;T&gt;"/> class.
    /// </summary>
    [SuppressMessage(
      "Microsoft.Performance", 
      "CA1810:InitializeReferenceTypeStaticFieldsInline")]
    static TypeSpecificPartBase() {
      // Register dependency properties
      MaskPropertyKey = DependencyProperty.RegisterReadOnly(
        "Mask",
        typeof(string),
        typeof(TypeSpecificPartBase<T>),
        new FrameworkPropertyMetadata((PropertyChangedCallback)null));

      DisplayValueProperty = DependencyProperty.Register(
        "DisplayValue",
        typeof(T),
        typeof(TypeSpecificPartBase<T>),
        new FrameworkPropertyMetadata(
          default(T),
          FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
          null,
          null,
          true,
          UpdateSourceTrigger.LostFocus));
      InitialValueProperty = DependencyProperty.Register(
        "InitialValue",
        typeof(T),
        typeof(TypeSpecificPartBase<T>),
        new FrameworkPropertyMetadata(default(T)));
      IsInitialValueAutoUpdatedProperty = DependencyProperty.Register(
        "IsInitialValueAutoUpdated",
        typeof(bool),
        typeof(TypeSpecificPartBase<T>),
        new FrameworkPropertyMetadata(true));
      IsNullAllowedProperty = DependencyProperty.Register(
        "IsNullAllowed",
        typeof(bool),
        typeof(TypeSpecificPartBase<T>),
        new FrameworkPropertyMetadata(false));
      MaskProperty = MaskPropertyKey.DependencyProperty;
      PartValueCommitTriggersProperty = DependencyProperty.Register(
        "PartValueCommitTriggers",
        typeof(PartValueCommitTriggers),
        typeof(TypeSpecificPartBase<T>),
        new FrameworkPropertyMetadata(PartValueCommitTriggers.SpinnerChangeOrEnterKeyDown));
      StringValueProperty = DependencyProperty.Register(
        "StringValue",
        typeof(string),
        typeof(TypeSpecificPartBase<T>),
        new FrameworkPropertyMetadata(
          (PropertyChangedCallback)null));
      ValueProperty = DependencyProperty.Register(
        "Value",
        typeof(T),
        typeof(TypeSpecificPartBase<T>),
        new FrameworkPropertyMetadata(
          default(T),
          FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
          new PropertyChangedCallback(OnValuePropertyChanged),
          new CoerceValueCallback(OnCoerceValuePropertyValue),
          true,
          UpdateSourceTrigger.LostFocus));

      // Register command bindings
      CommandManager.RegisterClassInputBinding(
        typeof(TypeSpecificPartBase<T>),
        new KeyBinding(Spinner.DecrementValue, new KeyGesture(Key.Down)));
      CommandManager.RegisterClassInputBinding(
        typeof(TypeSpecificPartBase<T>),
        new KeyBinding(Spinner.IncrementValue, new KeyGesture(Key.Up)));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TypeSpecificPartBase&lt;T&gt;"/> class.
    /// </summary>
    protected TypeSpecificPartBase() {
      // Attach sync binding workers
      syncBindingWorker = SyncBinding.CreateBinding(
        this,
        ValueProperty,
        this,
        DisplayValueProperty);
      bool isDisplayValueUpdating = false;
      displayValueSyncBindingWorker = SyncBinding.CreateBinding(
        this,
        DisplayValueProperty,
        this,
        StringValueProperty,
        UpdateSourceTrigger.PropertyChanged,
        new DelegateConverter { 
          ConvertCallback = delegate(object value, Type targetType, object parameter, CultureInfo culture) {
          if (isDisplayValueUpdating && this.IsKeyboardFocusWithin)
            return Binding.DoNothing;
          return GetString(DisplayValue);
        },
          ConvertBackCallback = delegate(object value, Type targetType, object parameter, CultureInfo culture) {
          T targetValue;
          if ((stringValueUpdateLevel == 0) && TryGetEffectiveValue(value as string, out targetValue))
            return targetValue;
          return Binding.DoNothing;
        },
      }, delegate(FrameworkElement element, DependencyPropertyDescriptor descriptor) {
        // Do this to bypass workaround code above
        if ((descriptor != null) && (DisplayValueProperty == descriptor.DependencyProperty)) {
          isDisplayValueUpdating = true;
          try {
            CommitChangesToValue(PartValueCommitTriggers.StringValueChange);
          }
          finally {
            isDisplayValueUpdating = false;
          }
        }
      });
    }

    /// <summary>
    /// Gets a value indicating whether there are pending changes.
    /// </summary>
    bool IPartStatus.HasPendingChanges {
      get {
        return displayValueSyncBindingWorker.IsTargetChangePending || syncBindingWorker.IsTargetChangePending;
      }
    }

    /// <summary>
    /// Coerces the value of the <see cref="ValueProperty"/> dependency property.
    /// </summary>
    /// <param name="obj">The object whose property is being coerced.</param>
    /// <param name="value">The value to coerce.</param>
    /// <returns>The coerced value.</returns>
    private static object OnCoerceValuePropertyValue(DependencyObject obj, object value) {
      TypeSpecificPartBase<T> part = obj as TypeSpecificPartBase<T>;
      if (part != null)
        return part.CoerceValue((T)value);
      return value;
    }

    /// <summary>
    /// Occurs when the <see cref="ValueProperty"/> dependency property has changed.
    /// </summary>
    /// <param name="obj">The object whose property has changed.</param>
    /// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
    private static void OnValuePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
      TypeSpecificPartBase<T> part = obj as TypeSpecificPartBase<T>;
      if (part == null)
        return;

      if (part.IsInitialValueAutoUpdated && (e.NewValue != null) && !e.NewValue.Equals(part.InitialValue))
        part.InitialValue = (T)e.NewValue;

      part.OnValueChanged((T)e.OldValue, (T)e.NewValue);
    }

    /// <summary>
    /// Updates the source of the <see cref="Value"/> binding when it is updated on lost focus.
    /// </summary>
    private void UpdateSource() {
      BindingExpression bindingExpression = this.GetBindingExpression(ValueProperty);
      if (bindingExpression == null)
        return;

      Binding binding = bindingExpression.ParentBinding;
      if (binding == null)
        return;

      if ((UpdateSourceTrigger.LostFocus != binding.UpdateSourceTrigger) && (UpdateSourceTrigger.Default != binding.UpdateSourceTrigger))
        return;

      if (this.IsKeyboardFocusWithin)
        return;

      bindingExpression.UpdateSource();
    }

    #region BeginStringValueUpdate

    /// <summary>
    /// Begins an update action of the <see cref="StringValue"/> dependency property.
    /// </summary>
    protected void BeginStringValueUpdate() {
      stringValueUpdateLevel++;
    }
    #endregion

    #region CoerceValue

    /// <summary>
    /// Coerces the specified value.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>The effective value used in calculations.</returns>
    protected virtual T CoerceValue(T value) {
      return value;
    }
    #endregion

    #region CommitChangesToValue

    /// <summary>
    /// Commits any changes to the <see cref="Value"/> dependency property.
    /// </summary>
    protected void CommitChangesToValue() {
      syncBindingWorker.UpdateSource();
    }

    /// <summary>
    /// Commits any changes to the <see cref="Value"/> dependency property based on a given trigger.
    /// </summary>
    /// <param name="trigger">The trigger.</param>
    /// <returns>
    /// <see langword="true"/> if the changes were committed; otherwise, <see langword="false"/>.
    /// </returns>
    protected bool CommitChangesToValue(PartValueCommitTriggers trigger) {
      if ((PartValueCommitTriggers & trigger) != 0) {
        CommitChangesToValue();
        return true;
      }
      return false;
    }
    #endregion

    /// <summary>
    /// Gets or sets the display value.
    /// </summary>
    /// <value>The display value.</value>
    /// <remarks>This property is useful when stepping through a value in a part that doesn't have an associated text editing control.  This knowledge allows it to automatically update the text by stepping it in the proper direction.</remarks>
    public T DisplayValue {
      get { return (T)GetValue(DisplayValueProperty); }
      set { SetValue(DisplayValueProperty, value); }
    }

    /// <summary>
    /// Gets the effective value.
    /// </summary>
    /// <value>The effective value, taking the <see cref="InitialValue"/> into consideration.</value>
    protected T EffectiveValue {
      get {
        if (Value != null)
          return Value;
        return EffectiveValueHelper.CalculateIfNull(InitialValue);
      }
    }

    #region EndStringValueUpdate

    /// <summary>
    /// Ends an update action of the <see cref="StringValue"/> dependency property.
    /// </summary>
    protected void EndStringValueUpdate() {
      if (stringValueUpdateLevel > 0)
        stringValueUpdateLevel--;
    }
    #endregion

    /// <summary>
    /// Gets or sets the initial value.
    /// </summary>
    /// <value>The initial value, which is used if the <see cref="Value"/> is <see langword="null"/>.</value>
    /// <remarks>This property is useful for creating a custom reset value when a <b>Reset</b> command occurs.</remarks>
    public T InitialValue {
      get { return (T)GetValue(InitialValueProperty); }
      set { SetValue(InitialValueProperty, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the <see cref="InitialValue"/> dependency property is automatically updated.
    /// </summary>
    /// <value><see langword="true"/> if the <see cref="InitialValue"/> dependency property is automatically updated; otherwise, <see langword="false"/>.</value>
    public bool IsInitialValueAutoUpdated {
      get { return (bool)GetValue(IsInitialValueAutoUpdatedProperty); }
      set { SetValue(IsInitialValueAutoUpdatedProperty, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the <see langword="null"/> value is allowed.
    /// </summary>
    /// <value><see langword="true"/> if the <see langword="null"/> value is allowed; otherwise, <see langword="false"/>.</value>
    public bool IsNullAllowed {
      get { return (bool)GetValue(IsNullAllowedProperty); }
      set { SetValue(IsNullAllowedProperty, value); }
    }

    /// <summary>
    /// Gets or sets the mask.
    /// </summary>
    /// <value>The mask.</value>
    public string Mask {
      get { return (string)GetValue(MaskProperty); }
      protected set { SetValue(MaskPropertyKey, value); }
    }

    /// <summary>
    /// Called before the <see cref="Part.IsKeyboardFocusWithinChanged"/> event occurs.
    /// </summary>
    /// <param name="e">An <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
    protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e) {
      base.OnIsKeyboardFocusWithinChanged(e);
      
      displayValueSyncBindingWorker.UpdateTarget();

      if (IsKeyboardFocusWithin)
        return;

      DependencyObject oldScope = FocusManager.GetFocusScope(this);
      DependencyObject newScope = Keyboard.FocusedElement as DependencyObject;
      if (newScope != null) {
        newScope = FocusManager.GetFocusScope(newScope);
      }
      if (oldScope != newScope) {
        // Focus was changed to a different scope, so commit changes to value
        CommitChangesToValue();
        UpdateSource();
      }
    }

    /// <summary>
    /// Called when a key is down and the input focus is directly within this element.
    /// </summary>
    /// <param name="e">An <see cref="KeyEventArgs"/> that contains the event data.</param>
    protected override void OnKeyDown(KeyEventArgs e) {
      base.OnKeyDown(e);
      if (!e.Handled) {
        switch (e.Key) {
          case Key.Return:
            e.Handled = CommitChangesToValue(PartValueCommitTriggers.EnterKeyDown);
            break;
          case Key.Escape:
            e.Handled = syncBindingWorker.UpdateTarget() || displayValueSyncBindingWorker.UpdateTarget();
            break;
        }
      }
    }

    /// <summary>
    /// Called when the <see cref="ValueProperty"/> dependency property has changed.
    /// </summary>
    /// <param name="oldValue">The old value.</param>
    /// <param name="newValue">The new value.</param>
    protected virtual void OnValueChanged(T oldValue, T newValue) {
    }

    /// <summary>
    /// Gets or sets the trigger used for committing changes to the <see cref="Value"/> dependency property.
    /// </summary>
    /// <value>The trigger used for committing changes to the <see cref="Value"/> dependency property.</value>
    public PartValueCommitTriggers PartValueCommitTriggers {
      get { return (PartValueCommitTriggers)GetValue(PartValueCommitTriggersProperty); }
      set { SetValue(PartValueCommitTriggersProperty, value); }
    }

    /// <summary>
    /// Gets or sets the string value.
    /// </summary>
    /// <value>The string value.</value>
    public string StringValue {
      get { return (string)GetValue(StringValueProperty); }
      set { SetValue(StringValueProperty, value); }
    }

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    /// <value>The value.</value>
    [SuppressMessage(
      "Microsoft.Naming", 
      "CA1721:PropertyNamesShouldNotMatchGetMethods", 
      Justification = "The behavior is a standard, inherent part of the framework.")]
    public T Value {
      get { return (T)GetValue(ValueProperty); }
      set { SetValue(ValueProperty, value); }
    }
  }
}
