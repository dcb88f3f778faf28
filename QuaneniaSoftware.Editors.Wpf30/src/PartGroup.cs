#define CODE_ANALYSIS

using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Media;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Editors {
	/// <summary>Represents a grouping of parts within a masked text box.</summary>
	[DesignTimeVisible(false)]
	public class PartGroup : SlottedItemsControl {

		#region Class Variables
			private static RelativeSource relativeSource;
		#endregion // Class Variables

		/////////////////////////////////////////////////////////////////////////////////////////
		//// Routed Events
		////

		/// <summary>Identifies the &lt;see cref="IsSelectableChanged"/&gt; routed event.</summary>
		public static readonly RoutedEvent IsSelectableChangedEvent = EventManager.RegisterRoutedEvent("IsSelectableChanged", RoutingStrategy.Direct, typeof(EventHandler<BooleanPropertyChangedRoutedEventArgs>), typeof(PartGroup));

		/// <summary>Identifies the &lt;see cref="IsSelectedChanged"/&gt; routed event.</summary>
		public static readonly RoutedEvent IsSelectedChangedEvent = EventManager.RegisterRoutedEvent("IsSelectedChanged", RoutingStrategy.Direct, typeof(EventHandler<BooleanPropertyChangedRoutedEventArgs>), typeof(PartGroup));

		/////////////////////////////////////////////////////////////////////////////////////////
		//// Dependency Property Keys
		////

		private static readonly DependencyPropertyKey IsNullContentAllowedPropertyKey = DependencyProperty.RegisterReadOnly("IsNullContentAllowed", typeof(bool), typeof(PartGroup), new FrameworkPropertyMetadata(true));
		private static readonly DependencyPropertyKey IsSelectedPropertyKey = DependencyProperty.RegisterReadOnly("IsSelected", typeof(bool), typeof(PartGroup), new FrameworkPropertyMetadata(false, OnIsSelectedChanged, CoerceIsSelected));

		/////////////////////////////////////////////////////////////////////////////////////////
		//// Dependency Properties
		////

		/// <summary>Identifies the &lt;see cref="BackgroundEditable"/&gt; property.</summary>
		public static readonly DependencyProperty BackgroundEditableProperty = Part.BackgroundEditableProperty.AddOwner(typeof(PartGroup));
		/// <summary>Identifies the &lt;see cref="BackgroundNonEditable"/&gt; property.</summary>
		public static readonly DependencyProperty BackgroundNonEditableProperty = Part.BackgroundNonEditableProperty.AddOwner(typeof(PartGroup));
		/// <summary>Identifies the &lt;see cref="ForegroundEditable"/&gt; property.</summary>
		public static readonly DependencyProperty ForegroundEditableProperty = Part.ForegroundEditableProperty.AddOwner(typeof(PartGroup));
		/// <summary>Identifies the &lt;see cref="ForegroundNonEditable"/&gt; property.</summary>
		public static readonly DependencyProperty ForegroundNonEditableProperty = Part.ForegroundNonEditableProperty.AddOwner(typeof(PartGroup));
		/// <summary>Identifies the &lt;see cref="IsChecked"/&gt; property.</summary>
		public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(PartGroup), new FrameworkPropertyMetadata(false, OnIsCheckedChanged));
		/// <summary>Identifies the &lt;see cref="IsDisabledWhenUnchecked"/&gt; property.</summary>
		public static readonly DependencyProperty IsDisabledWhenUncheckedProperty = DependencyProperty.Register("IsDisabledWhenUnchecked", typeof(bool), typeof(PartGroup), new FrameworkPropertyMetadata(false, OnIsDisabledWhenUncheckedChanged));
		/// <summary>Identifies the &lt;see cref="IsFocusMovedOnTerminalMatches"/&gt; property.</summary>
		public static readonly DependencyProperty IsFocusMovedOnTerminalMatchesProperty = Part.IsFocusMovedOnTerminalMatchesProperty.AddOwner(typeof(PartGroup));
		/// <summary>Identifies the &lt;see cref="IsNullContentAllowed"/&gt; property.</summary>
		public static readonly DependencyProperty IsNullContentAllowedProperty = PartGroup.IsNullContentAllowedPropertyKey.DependencyProperty;
		/// <summary>Identifies the &lt;see cref="IsNullContentTransitioningEnabled"/&gt; property.</summary>
		public static readonly DependencyProperty IsNullContentTransitioningEnabledProperty = DependencyProperty.Register("IsNullContentTransitioningEnabled", typeof(bool), typeof(PartGroup), new FrameworkPropertyMetadata(true));
		/// <summary>Identifies the &lt;see cref="IsNullContentVisible"/&gt; property.</summary>
		public static readonly DependencyProperty IsNullContentVisibleProperty = DependencyProperty.Register("IsNullContentVisible", typeof(bool), typeof(PartGroup), new FrameworkPropertyMetadata(true, null, CoerceIsNullContentVisible));
		/// <summary>Identifies the &lt;see cref="IsSelectable"/&gt; property.</summary>
		public static readonly DependencyProperty IsSelectableProperty = DependencyProperty.Register("IsSelectable", typeof(bool), typeof(PartGroup), new FrameworkPropertyMetadata(true, OnIsSelectableChanged));
		/// <summary>Identifies the &lt;see cref="IsSelected"/&gt; property.</summary>
		public static readonly DependencyProperty IsSelectedProperty = PartGroup.IsSelectedPropertyKey.DependencyProperty;
		/// <summary>Identifies the &lt;see cref="NullContent"/&gt; property.</summary>
		public static readonly DependencyProperty NullContentProperty = DependencyProperty.Register("NullContent", typeof(object), typeof(PartGroup), new FrameworkPropertyMetadata(null));
		/// <summary>Identifies the &lt;see cref="NullContentTemplate"/&gt; property.</summary>
		public static readonly DependencyProperty NullContentTemplateProperty = DependencyProperty.Register("NullContentTemplate", typeof(DataTemplate), typeof(PartGroup), new FrameworkPropertyMetadata(null));
		/// <summary>Identifies the &lt;see cref="NullContentTemplateSelector"/&gt; property.</summary>
		public static readonly DependencyProperty NullContentTemplateSelectorProperty = DependencyProperty.Register("NullContentTemplateSelector", typeof(DataTemplateSelector), typeof(PartGroup), new FrameworkPropertyMetadata(null));
		/// <summary>Identifies the &lt;see cref="SpinBehavior"/&gt; property.</summary>
		public static readonly DependencyProperty SpinBehaviorProperty = Part.SpinBehaviorProperty.AddOwner(typeof(PartGroup));

		private bool isExclusive;

		/// <summary>Occurs when the <see cref="IsSelectable"/> property is changed.</summary>
		[Description("Occurs when the IsSelectable property is changed.")]
		public event EventHandler<BooleanPropertyChangedRoutedEventArgs> IsSelectableChanged {
			add { this.AddHandler(IsSelectableChangedEvent, value); }
			remove { this.RemoveHandler(IsSelectableChangedEvent, value); }
		}

		/// <summary>Occurs when the <see cref="IsSelected"/> property is changed.</summary>
		[Description("Occurs when the IsSelected property is changed.")]
		public event EventHandler<BooleanPropertyChangedRoutedEventArgs> IsSelectedChanged {
			add { this.AddHandler(IsSelectedChangedEvent, value); }
			remove { this.RemoveHandler(IsSelectedChangedEvent, value); }
		}

		/// <summary>
		/// Initializes the <see cref="PartGroup"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static PartGroup() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PartGroup), new FrameworkPropertyMetadata(typeof(PartGroup)));
			UIElement.IsEnabledProperty.OverrideMetadata(typeof(PartGroup), new FrameworkPropertyMetadata(true, null, CoerceIsEnabled));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PartGroup"/> class.
		/// </summary>
		public PartGroup() {
			this.CoerceValue(UIElement.IsEnabledProperty);
			this.CoerceValue(PartGroup.IsNullContentVisibleProperty);

			// Register arrow key event handlers
			this.InputBindings.Add(new KeyBinding(EditCommands.MoveLeft, Key.Left, ModifierKeys.None));
			this.CommandBindings.Add(new CommandBinding(EditCommands.MoveLeft, this.OnExecutedCommand, this.OnCanExecuteCommand));
			this.InputBindings.Add(new KeyBinding(EditCommands.MoveRight, Key.Right, ModifierKeys.None));
			this.CommandBindings.Add(new CommandBinding(EditCommands.MoveRight, this.OnExecutedCommand, this.OnCanExecuteCommand));

			// Register home and end event handlers
			this.InputBindings.Add(new KeyBinding(EditCommands.MoveToLineEnd, Key.End, ModifierKeys.None));
			this.CommandBindings.Add(new CommandBinding(EditCommands.MoveToLineEnd, this.OnExecutedCommand, this.OnCanExecuteCommand));
			this.InputBindings.Add(new KeyBinding(EditCommands.MoveToLineStart, Key.Home, ModifierKeys.None));
			this.CommandBindings.Add(new CommandBinding(EditCommands.MoveToLineStart, this.OnExecutedCommand, this.OnCanExecuteCommand));

			// Register ctrl+A event handler
			this.InputBindings.Add(new KeyBinding(EditCommands.SelectAll, Key.A, ModifierKeys.Control));
			this.CommandBindings.Add(new CommandBinding(EditCommands.SelectAll, this.OnExecutedCommand, this.OnCanExecuteCommand));

			// Handle collection changes
			INotifyCollectionChanged ncc = this.ConsolidatedItems as INotifyCollectionChanged;
			if (ncc != null) ncc.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnConsolidatedItemsCollectionChanged);

			// Handle focus handling
			this.LostFocus += new RoutedEventHandler(this.OnLostFocusEvent);
		}

		internal virtual bool Copy() {
			return false;
		}

		internal virtual bool Cut() {
			return false;
		}

		internal bool FocusFirstElement() {
			UIElement firstChild = VisualTreeHelperExtended.GetFirstFocusableDescendant(this);
			if (firstChild != null)
				return firstChild.Focus();
			else
				return ((this.ItemsPresenter != null) && this.ItemsPresenter.MoveFocus(new TraversalRequest(FocusNavigationDirection.First)));
		}

		internal bool FocusElementAt(Point position) {
			UIElement child = FocusHelper.a(this, position);
			if (child != null)
				return child.Focus();
			else
				return this.FocusFirstElement();
		}

		internal bool IsExclusive {
			get { return this.isExclusive; }
			private set { this.isExclusive = value; }
		}

		internal override bool IsLoadDelayed {
			get {
				if ((this.ActualWidth <= 5) &&
					(this.ActualWidth > 0))
					return true;
				else
					return base.IsLoadDelayed;
			}
		}

		internal override bool IsScrollable {
			get { return false; }
		}

		private void OnConsolidatedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			this.UpdateIsExclusive();
		}

		private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			PartGroup current = d as PartGroup;
			if (current != null)
				current.OnIsCheckedChanged((bool)e.OldValue, (bool)e.NewValue);
		}

		private static void OnIsDisabledWhenUncheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			PartGroup current = d as PartGroup;
			if (current != null)
				current.OnIsDisabledWhenUncheckedChanged((bool)e.OldValue, (bool)e.NewValue);
		}

		private static void OnIsSelectableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			PartGroup current = d as PartGroup;
			if (current != null) {
				BooleanPropertyChangedRoutedEventArgs newArgs = new BooleanPropertyChangedRoutedEventArgs(IsSelectableChangedEvent, (bool)e.OldValue, (bool)e.NewValue);
				newArgs.Source = current;
				current.RaiseEvent(newArgs);

				current.UpdateIsExclusive();
			}
		}

		private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			PartGroup current = d as PartGroup;
			if (current != null) {
				BooleanPropertyChangedRoutedEventArgs newArgs = new BooleanPropertyChangedRoutedEventArgs(IsSelectedChangedEvent, (bool)e.OldValue, (bool)e.NewValue);
				newArgs.Source = current;
				current.RaiseEvent(newArgs);
			}
		}

		private void OnIsNullContentAllowedChanged(object s, DependencyPropertyChangedEventArgs e) {
			this.CoerceValue(PartGroup.IsNullContentVisibleProperty);

			if (!this.IsNullContentAllowed)
				this.IsNullContentAllowed = true;
		}

		private void OnLostFocusEvent(object sender, RoutedEventArgs e) {
			if (this.IsKeyboardFocusWithin)
				e.Handled = true;
		}

		private void UpdateIsExclusive() {
			this.IsExclusive = (this.IsSelectable) && (1 == this.ConsolidatedItems.Count);
		}

		/// <summary>Gets or sets the background of the part while the masked text box is editable.</summary>
		public Brush BackgroundEditable {
			get { return (Brush)this.GetValue(BackgroundEditableProperty); }
			set { this.SetValue(BackgroundEditableProperty, value); }
		}
		/// <summary>Gets or sets the background of the part while the masked text box is non-editable.</summary>
		public Brush BackgroundNonEditable {
			get { return (Brush)this.GetValue(BackgroundNonEditableProperty); }
			set { this.SetValue(BackgroundNonEditableProperty, value); }
		}
		/// <summary>Gets or sets the foreground of the part while the masked text box is editable.</summary>
		public Brush ForegroundEditable {
			get { return (Brush)this.GetValue(ForegroundEditableProperty); }
			set { this.SetValue(ForegroundEditableProperty, value); }
		}
		/// <summary>Gets or sets the foreground of the part while the masked text box is non-editable.</summary>
		public Brush ForegroundNonEditable {
			get { return (Brush)this.GetValue(ForegroundNonEditableProperty); }
			set { this.SetValue(ForegroundNonEditableProperty, value); }
		}
		/// <summary>Gets or sets whether the control is disabled while it is unchecked.</summary>
		public bool IsDisabledWhenUnchecked {
			get { return (bool)this.GetValue(IsDisabledWhenUncheckedProperty); }
			set { this.SetValue(IsDisabledWhenUncheckedProperty, value); }
		}
		/// <summary>Gets or sets whether the keyboard focus is moved to the next focusable element when a terminal match is made.</summary>
		public bool IsFocusMovedOnTerminalMatches {
			get { return (bool)this.GetValue(IsFocusMovedOnTerminalMatchesProperty); }
			set { this.SetValue(IsFocusMovedOnTerminalMatchesProperty, value); }
		}

		/// <summary>
		/// Coerces the <see cref="IsNullContentVisible"/> property.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>The coerced value.</returns>
		protected virtual bool CoerceIsNullContentVisible(bool value) {
			if ((value) &&
				(this.ItemsPresenter != null) &&
				(this.ItemsPresenter.IsKeyboardFocusWithin))
				return false;

			return value;
		}
		/// <summary>Gets or sets whether the control is checked.</summary>
		public bool IsChecked {
			get { return (bool)this.GetValue(IsCheckedProperty); }
			set { this.SetValue(IsCheckedProperty, value); }
		}
		/// <summary>Gets whether null content is allowed.</summary>
		public bool IsNullContentAllowed {
			get { return (bool)this.GetValue(IsNullContentAllowedProperty); }
			private set { this.SetValue(PartGroup.IsNullContentAllowedPropertyKey, value); }
		}
		/// <summary>Gets or sets whether null content has transitioned when edited.</summary>
		public bool IsNullContentTransitioningEnabled {
			get { return (bool)this.GetValue(IsNullContentTransitioningEnabledProperty); }
			set { this.SetValue(IsNullContentTransitioningEnabledProperty, value); }
		}
		/// <summary>Gets or sets whether the null content is visible.</summary>
		public bool IsNullContentVisible {
			get { return (bool)this.GetValue(IsNullContentVisibleProperty); }
			set { this.SetValue(IsNullContentVisibleProperty, value); }
		}
		/// <summary>Gets or sets whether the control is selectable.</summary>
		public bool IsSelectable {
			get { return (bool)this.GetValue(IsSelectableProperty); }
			set { this.SetValue(IsSelectableProperty, value); }
		}
		/// <summary>Gets whether the control is selected.</summary>
		public bool IsSelected {
			get { return (bool)this.GetValue(IsSelectedProperty); }
			internal set { this.SetValue(PartGroup.IsSelectedPropertyKey, value); }
		}

		/// <summary>
		/// Handles when the template is applied.
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();

			if (this.ItemsPresenter != null) {
				this.ItemsPresenter.IsKeyboardFocusWithinChanged += new DependencyPropertyChangedEventHandler(this.OnIsNullContentAllowedChanged);
				this.CoerceValue(PartGroup.IsNullContentVisibleProperty);
			}
		}

		/// <summary>
		/// Called when there is an attempt to execute a given <see cref="ICommand"/> and a handler has been set to determine if its execution is allowed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
		[SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
		protected virtual void OnCanExecuteCommand(object sender, CanExecuteRoutedEventArgs e) {
			if ((EditCommands.MoveLeft == e.Command) ||
				(EditCommands.MoveRight == e.Command)) {
				e.CanExecute = true;
				e.Handled = true;
			}
			else if (EditCommands.SelectAll == e.Command) {
				if (!this.IsSelectable)
					return;
				e.CanExecute = true;
				e.Handled = true;
			}
		}

		/// <summary>
		/// Called when there is an attempt to execute a given <see cref="ICommand"/>.
		/// </summary>
		/// <param name="sender">The sender of the <see cref="RoutedEventArgs"/>.</param>
		/// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		[SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
		protected virtual void OnExecutedCommand(object sender, ExecutedRoutedEventArgs e) {
			UIElement currentFocusedElement = e.OriginalSource as UIElement;

			// Handle moving left
			if (EditCommands.MoveLeft == e.Command) {
				UIElement prevFocusable = VisualTreeHelperExtended.GetPreviousFocusable(currentFocusedElement, this);
				IFocusableElement prevFocusableInterface = prevFocusable as IFocusableElement;
				if (prevFocusableInterface != null)
					prevFocusableInterface.FocusFromRight();
				else if (prevFocusable != null)
					prevFocusable.Focus();
				e.Handled = true;
			}

			// Handle moving right
			else if (EditCommands.MoveRight == e.Command) {
				UIElement nextFocusable = VisualTreeHelperExtended.GetNextFocusable(currentFocusedElement, this);
				IFocusableElement nextFocusableInterface = nextFocusable as IFocusableElement;
				if (nextFocusableInterface != null)
					nextFocusableInterface.FocusFromLeft();
				else if (nextFocusable != null)
					nextFocusable.Focus();
				e.Handled = true;
			}

			// Handle select all
			else if (EditCommands.SelectAll == e.Command) {
				if (!this.IsSelectable)
					return;
				this.IsSelected = true;
				e.Handled = true;
			}
		}

		/// <summary>
		/// Called when the value of the <see cref="IsChecked"/> property changes.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		protected virtual void OnIsCheckedChanged(bool oldValue, bool newValue) {
			this.CoerceValue(UIElement.IsEnabledProperty);
		}

		/// <summary>
		/// Called when the value of the <see cref="IsDisabledWhenUnchecked"/> property changes.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		protected virtual void OnIsDisabledWhenUncheckedChanged(bool oldValue, bool newValue) {
			this.CoerceValue(UIElement.IsEnabledProperty);
		}

		/// <summary>
		/// Called when the <see cref="UIElement.IsKeyboardFocused"/> property value changes on an element.
		/// </summary>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains event data for a dependency property.</param>
		protected override void OnIsKeyboardFocusedChanged(DependencyPropertyChangedEventArgs e) {
			base.OnIsKeyboardFocusedChanged(e);

			if ((bool)e.NewValue) {
				UIElement firstFocusableDescendant = VisualTreeHelperExtended.GetFirstFocusableDescendant(this);
				if (firstFocusableDescendant != null)
					firstFocusableDescendant.Focus();
				else if (this.IsNullContentVisible)
					this.IsNullContentAllowed = false;
			}
		}

		/// <summary>
		/// Called when the <see cref="UIElement.IsKeyboardFocusWithin"/> property value changes on an element.
		/// </summary>
		/// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e) {
			this.CoerceValue(IsSelectedProperty);
			base.OnIsKeyboardFocusWithinChanged(e);
		}

		/// <summary>
		/// Called before the <see cref="UIElement.MouseLeftButtonDown"/> event occurs.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
			base.OnMouseLeftButtonDown(e);

			if (e.Handled)
				return;

			if (!this.IsNullContentVisible)
				this.FocusElementAt(e.GetPosition(this));
			else {
				this.Focus();
				this.IsNullContentAllowed = false;
			}

			e.Handled = true;
		}

		/// <summary>
		/// Called when the <see cref="UIElement.PreviewTextInput"/> event occurs.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnPreviewTextInput(TextCompositionEventArgs e) {
			if ((!this.IsExclusive) &&
				(this.IsSelected)) {
				this.IsSelected = false;
				this.FocusFirstElement();
			}
			base.OnPreviewTextInput(e);
		}

		/// <summary>
		/// Called whenever the control's template changes.
		/// </summary>
		/// <param name="oldTemplate">The old template.</param>
		/// <param name="newTemplate">The new template.</param>
		protected override void OnTemplateChanged(ControlTemplate oldTemplate, ControlTemplate newTemplate) {
			if (this.ItemsPresenter != null)
				this.ItemsPresenter.IsKeyboardFocusWithinChanged -= new DependencyPropertyChangedEventHandler(this.OnIsNullContentAllowedChanged);

			base.OnTemplateChanged(oldTemplate, newTemplate);
		}

		/// <summary>
		/// Coerces the IsEnabled property.
		/// </summary>
		/// <param name="d">The d.</param>
		/// <param name="value">The value.</param>
		/// <returns>The coerced value.</returns>
		private static object CoerceIsEnabled(DependencyObject d, object value) {
			PartGroup current = d as PartGroup;
			if ((current != null) &&
				(current.IsDisabledWhenUnchecked) &&
				(!current.IsChecked))
				return false;

			PropertyMetadata metadata = UIElement.IsEnabledProperty.GetMetadata(DependencyObjectType.FromSystemType(typeof(SlottedItemsControl)));
			if ((metadata != null) &&
				(metadata.CoerceValueCallback != null))
				value = metadata.CoerceValueCallback(d, value);

			return value;
		}

		/// <summary>
		/// Coerces the IsNullContentVisible property.
		/// </summary>
		/// <param name="d">The object.</param>
		/// <param name="value">The value.</param>
		/// <returns>The coerced value.</returns>
		private static object CoerceIsNullContentVisible(DependencyObject d, object value) {
			PartGroup current = d as PartGroup;
			if (current != null)
				return current.CoerceIsNullContentVisible((bool)value);
			else
				return value;
		}

		/// <summary>
		/// Coerces the IsSelected property.
		/// </summary>
		/// <param name="d">The d.</param>
		/// <param name="value">The value.</param>
		/// <returns>The coerced value.</returns>
		private static object CoerceIsSelected(DependencyObject d, object value) {
			PartGroup current = d as PartGroup;
			if ((current != null) &&
				((bool)value))
				return current.IsKeyboardFocusWithin;

			return value;
		}

		/// <summary>Gets or sets the object to be dispayed as the content if no parts.</summary>
		public object NullContent {
			get { return this.GetValue(NullContentProperty); }
			set { this.SetValue(NullContentProperty, value); }
		}
		/// <summary>Gets or sets the style used to display the null content.</summary>
		public DataTemplate NullContentTemplate {
			get { return (DataTemplate)this.GetValue(NullContentTemplateProperty); }
			set { this.SetValue(NullContentTemplateProperty, value); }
		}
		/// <summary>Gets or sets the template selector for the null content.</summary>
		public DataTemplateSelector NullContentTemplateSelector {
			get { return (DataTemplateSelector)this.GetValue(NullContentTemplateSelectorProperty); }
			set { this.SetValue(NullContentTemplateSelectorProperty, value); }
		}
		/// <summary>Gets a <see cref="RelativeSource"/> instance.</summary>
		public static RelativeSource RelativeSource {
			get {
				if (relativeSource == null)
					relativeSource = new RelativeSource { AncestorType = typeof(PartGroup) };

				return relativeSource;
			}
		}
		/// <summary>Gets or sets the spin behavior of the scrolling.</summary>
		public SpinBehavior SpinBehavior {
			get { return (SpinBehavior)this.GetValue(SpinBehaviorProperty); }
			set { this.SetValue(SpinBehaviorProperty, value); }
		}
	}
}
