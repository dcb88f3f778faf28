using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using QuaneniaSoftware.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar
{
	/// <summary>
	/// Represents the base class for a view item.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public abstract partial class ViewItemBase : ViewContentControlBase
	{
		
		private static readonly DependencyPropertyKey containsTodayPropertyKey			= DependencyProperty.RegisterReadOnly("ContainsToday", typeof(bool), typeof(ViewItemBase), new FrameworkPropertyMetadata(false, null, new CoerceValueCallback(OnCoerceContainsToday)));
		private static readonly DependencyPropertyKey isPressedPropertyKey				= DependencyProperty.RegisterReadOnly("IsPressed", typeof(bool), typeof(ViewItemBase), new FrameworkPropertyMetadata(false));
		private static readonly DependencyPropertyKey isSelectedPropertyKey				= DependencyProperty.RegisterReadOnly("IsSelected", typeof(bool), typeof(ViewItemBase), new FrameworkPropertyMetadata(false, null, new CoerceValueCallback(OnCoerceIsSelected)));
		
		public static readonly DependencyProperty ContainsTodayProperty					= containsTodayPropertyKey.DependencyProperty;
		public static readonly DependencyProperty IsOverflowItemProperty				= DependencyProperty.Register("IsOverflowItem", typeof(bool), typeof(ViewItemBase), new FrameworkPropertyMetadata(false));
		public static readonly DependencyProperty IsPressedProperty						= isPressedPropertyKey.DependencyProperty;
		public static readonly DependencyProperty IsSelectedProperty					= isSelectedPropertyKey.DependencyProperty;

		// Fields
		private bool _isSpaceKeyDown;

		/// <summary>
		/// Gets the mode which the calendar should be in for this type of item to be active/on.
		/// </summary>
		/// <value>A <see cref="CalendarViewMode"/> value which is the mode of the calendar for the item to be active.</value>
		protected abstract CalendarViewMode DefaultViewMode { get; }

		/// <summary>
		/// Initializes the <see cref="ViewItemBase"/> type.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static ViewItemBase() {
			MonthCalendar.StateProviderProperty.OverrideMetadata(typeof(ViewItemBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnStateProviderChanged)), MonthCalendar.StateProviderPropertyKey);
			KeyboardNavigation.AcceptsReturnProperty.OverrideMetadata(typeof(ViewItemBase), new FrameworkPropertyMetadata(true));
			UIElement.IsEnabledProperty.OverrideMetadata(typeof(ViewItemBase), new FrameworkPropertyMetadata(true, null, new CoerceValueCallback(OnCoerceIsEnabled)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ViewItemBase"/> class.
		/// </summary>
		protected ViewItemBase() {
			this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(OnIsVisibleChanged);
		}
		
		internal void AcquireFocusInternal(bool overflow) {
			MonthCalendar monthCalendar = this.MonthCalendar;
			if (monthCalendar != null)
				monthCalendar.AcquireFocusInternal(this, overflow);
		}
		
		private static object OnCoerceContainsToday(DependencyObject depObj, object coerceValue) {
			ViewItemBase viewItem = depObj as ViewItemBase;
			if (viewItem != null)
				return viewItem.CoerceContainsToday((bool)coerceValue);
			
			return coerceValue;
		}
		
		private static object OnCoerceIsEnabled(DependencyObject dependencyObject, object value) {
			ViewItemBase viewItem = dependencyObject as ViewItemBase;
			if (viewItem != null)
				value = viewItem.CoerceIsEnabled((bool)value);
			else {
				// Run base class coerce
				PropertyMetadata metadata = UIElement.IsEnabledProperty.GetMetadata(DependencyObjectType.FromSystemType(typeof(ViewContentControlBase)));
				CoerceValueCallback myCoerceValueCallback = metadata.CoerceValueCallback;
				if (myCoerceValueCallback != null)
					value = myCoerceValueCallback(dependencyObject, value);
			}
			return value;
		}
		
		private static object OnCoerceIsSelected(DependencyObject depObj, object coerceValue) {
			ViewItemBase viewItem = depObj as ViewItemBase;
			if (viewItem != null)
				return viewItem.CoerceIsSelected((bool)coerceValue);

			return coerceValue;
		}

		private bool IsSpaceKeyDown {
			get { return _isSpaceKeyDown; }
			set { _isSpaceKeyDown = value; }
		}
		
		internal MonthCalendar MonthCalendar {
			get { return VisualTreeHelperExtended.GetAncestor(this, typeof(MonthCalendar)) as MonthCalendar; }
		}
		
		[SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods", Justification = "Base class method is private")]
		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
			this.AcquireFocus();
		}
		
		private static void OnStateProviderChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e) {
			ViewItemBase viewItem = depObj as ViewItemBase;
			if (viewItem != null)
				viewItem.UpdateState();
		}
		
		internal void OnViewItemMouseEnter() {
			MonthCalendar monthCalendar = this.MonthCalendar;
			if (monthCalendar != null)
				monthCalendar.OnViewItemMouseEnter(this);
		}
		
		internal void OnViewItemMouseLeave() {
			MonthCalendar monthCalendar = this.MonthCalendar;
			if (monthCalendar != null)
				monthCalendar.OnViewItemMouseLeave(this);
		}

		private void SetIsMouseCapturedState(bool value) {
			if (value) {
				this.CaptureMouse();
				this.IsPressed = true;
			}
			else {
				if (this.IsMouseCaptured)
					this.ReleaseMouseCapture();
				this.ClearValue(isPressedPropertyKey);
			}
		}

		/// <summary>
		/// Gets the <see cref="CalendarViewMode"/> that is current in the ancestor <see cref="MonthCalendar"/>.
		/// </summary>
		/// <value>
		/// A <see cref="CalendarViewMode"/> which is the current ViewMode of the ancestor <see cref="MonthCalendar"/>.
		/// </value>
		protected CalendarViewMode ActiveViewMode {
			get { return (CalendarViewMode)this.GetValue(MonthCalendar.ActiveViewModeProperty); }
		}
		
		/// <summary>
		/// Attempts to sets focus to this instance.
		/// </summary>
		protected virtual void AcquireFocus() {
			this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new System.Windows.Threading.DispatcherOperationCallback(AcquireFocus), null);
		}
		
		/// <summary>
		/// Coerces the effective <see cref="ContainsToday"/> value.
		/// </summary>
		/// <param name="value">The value being coerced.</param>
		/// <returns>A coerced <see cref="ContainsToday"/> value.</returns>
		protected virtual bool CoerceContainsToday(bool value) {
			ICalendarStateProvider provider = this.StateProvider;
			if (provider != null)
				return provider.GetContainsToday(this);
			else
				return false;
		}
		
		/// <summary>
		/// Coerces the effective <see cref="UIElement.IsEnabled"/> value.
		/// </summary>
		/// <param name="value">The value being coerced.</param>
		/// <returns>A coerced <see cref="UIElement.IsEnabled"/> value.</returns>
		protected virtual bool CoerceIsEnabled(bool value) {
			ICalendarStateProvider provider = this.StateProvider;
			if (provider != null)
				return provider.GetIsEnabled(this);
			else
				return false;
		}
		
		/// <summary>
		/// Coerces the effective <see cref="IsSelected"/> value.
		/// </summary>
		/// <param name="value">The value being coerced.</param>
		/// <returns>A coerced <see cref="IsSelected"/> value.</returns>
		protected virtual bool CoerceIsSelected(bool value) {
			ICalendarStateProvider provider = this.StateProvider;
			if (provider != null)
				return provider.GetIsSelected(this);
			else
				return false;
		}

		/// <summary>
		/// Gets a value indicating if this view item represents today.
		/// </summary>
		/// <value>The value of the property.</value>
		public bool ContainsToday {
			get { return (bool)this.GetValue(ContainsTodayProperty); }
			protected set { this.SetValue(containsTodayPropertyKey, value); }
		}
		
		/// <summary>
		/// Gets or sets whether this instance is an overflow item.
		/// </summary>
		/// <value>The value of the property.</value>
		public bool IsOverflowItem {
			get { return (bool)this.GetValue(IsOverflowItemProperty); }
			set { this.SetValue(IsOverflowItemProperty, value); }
		}
		
		/// <summary>
		/// Gets a value indicating if this instance is in a "pressed" visual state.
		/// </summary>
		/// <value>The value of the property.</value>
		public bool IsPressed {
			get { return (bool)this.GetValue(IsPressedProperty); }
			private set { this.SetValue(isPressedPropertyKey, value); }
		}
		
		/// <summary>
		/// Gets a value indicating if the item is selected.
		/// </summary>
		/// <value>The value of the property.</value>
		public bool IsSelected {
			get { return (bool)this.GetValue(IsSelectedProperty); }
			protected set { this.SetValue(isSelectedPropertyKey, value); }
		}
		
		/// <summary>
		/// Creates an <see cref="AutomationPeer"/> for this object.
		/// </summary>
		/// <returns>an <see cref="AutomationPeer"/> for this object.</returns>
		protected override AutomationPeer OnCreateAutomationPeer() {
			return new Automation.Peers.ViewItemBaseAutomationPeer(this);
		}

		/// <summary>
		/// Raises the DateChanged event and updates the state of the control.
		/// </summary>
		/// <param name="oldValue">The old value of the Date property</param>
		/// <param name="newValue">The new value of the Date property</param>
		protected override void OnDateChanged(DateTime oldValue, DateTime newValue) {
			base.OnDateChanged(oldValue, newValue);
			this.UpdateState();
		}
		
		/// <summary>
		/// Raises the OnKeyDown routed event.
		/// </summary>
		/// <param name="e">A KeyEventArgs that contains the event data.</param>
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);

			// Toggle space key down when space is pressed
			if (e.Key == Key.Space) {
				if ((Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) == ModifierKeys.Alt)
					return;

				if ((!this.IsMouseCaptured) && (this == e.OriginalSource)) {
					this.IsSpaceKeyDown = true;
					this.SetIsMouseCapturedState(true);
					this.OnViewItemMouseEnter();
					e.Handled = true;
				}
			}

			// Execute if it has focus
			else if ((e.Key == Key.Return) && (bool)this.GetValue(KeyboardNavigation.AcceptsReturnProperty)) {
				if (this == e.OriginalSource) {
					this.IsSpaceKeyDown = false;
					this.SetIsMouseCapturedState(false);
					this.OnViewItemMouseEnter();
					e.Handled = true;
				}
			}

			// Release the space key state on any other key
			else if (this.IsSpaceKeyDown) {
				this.IsSpaceKeyDown = false;
				this.SetIsMouseCapturedState(false);
			}
		}

		/// <summary>
		/// Raises the OnKeyUp routed event.
		/// </summary>
		/// <param name="e">A KeyEventArgs that contains the event data.</param>
		protected override void OnKeyUp(KeyEventArgs e) {
			base.OnKeyUp(e);

			// Release the pressed state when the space key that pressed the item is released
			if ((e.Key == Key.Space) && (this.IsSpaceKeyDown)) {
				this.IsSpaceKeyDown = false;
				this.SetIsMouseCapturedState(false);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Raises the OnLostMouseCapture routed event.
		/// </summary>
		/// <param name="e">A MouseEventArgs that contains the event data.</param>
		protected override void OnLostMouseCapture(MouseEventArgs e) {
			this.SetIsMouseCapturedState(false);
			base.OnLostMouseCapture(e);
		}

		/// <summary>
		/// Raises the OnMouseLeftButtonDown routed event.
		/// </summary>
		/// <param name="e">A MouseButtonEventArgs that contains the event data.</param>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
			this.SetIsMouseCapturedState(true);
			this.OnViewItemMouseEnter();
			e.Handled = true;
			base.OnMouseLeftButtonDown(e);
		}

		/// <summary>
		/// Raises the OnMouseLeftButtonUp routed event.
		/// </summary>
		/// <param name="e">A MouseButtonEventArgs that contains the event data.</param>
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
			this.SetIsMouseCapturedState(false);
			e.Handled = true;
			base.OnMouseLeftButtonUp(e);
		}
		
		/// <summary>
		/// Gets the <see cref="ICalendarStateProvider"/> that is current in the ancestor <see cref="MonthCalendar"/>.
		/// </summary>
		/// <value>
		/// A <see cref="ICalendarStateProvider"/> which is the active StateProvider of the ancestor MonthCalendar.
		/// </value>
		protected ICalendarStateProvider StateProvider {
			get { return (ICalendarStateProvider)this.GetValue(MonthCalendar.StateProviderProperty); }
		}
		
		/// <summary>
		/// Updates the visual state of the control.
		/// </summary>
		protected virtual void UpdateState() {
			this.CoerceValue(ContainsTodayProperty);
			this.CoerceValue(IsEnabledProperty);
			this.CoerceValue(IsSelectedProperty);
			this.AcquireFocus();
		}

		private object AcquireFocus(object o) {
			if ((this.StateProvider != null) && (this.StateProvider.GetIsActive(this))) {
				if ((this.DefaultViewMode == this.ActiveViewMode)
					&& (this.IsVisible)
					&& (this.IsTabStop)
					) {
					this.Focus();
				}
			}
			return null;
		}
	}
}
