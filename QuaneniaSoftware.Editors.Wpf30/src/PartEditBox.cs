/*
 * A templated WPF edit box that hosts editing parts in a slotted items control and adds three
 * generated items: a check box, a drop-down button and a spinner. Their visibility is re-coerced
 * on focus and mouse changes, so each can drop to its inactive visibility while the box is idle.
 * IsDropDownOpen drives the drop-down: opening raises DropDownOpened and captures the mouse over
 * the subtree, and the lost-capture, preview-mouse-down, focus and Escape paths all close it
 * through CloseDropDown. The Spinner increment and decrement commands go to the focused spinnable
 * element, or else to the first spinnable part group among the default items. Defining
 * CODE_ANALYSIS keeps the conditional SuppressMessage attributes below in the compiled metadata.
 */
#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using QuaneniaSoftware.Windows.Data;
using QuaneniaSoftware.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.Editors
{
	using QuaneniaSoftware.Products;
	using QuaneniaSoftware.Products.Editors;
	using QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers;
	using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
	using QuaneniaSoftware.Windows.Controls.Editors.Themes;

	/// <summary>
	/// An edit box that presents its value through parts and part groups, with an optional check box, drop-down and spinner.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "The contained disposable object is disposed on unload.")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	[TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
	public class PartEditBox : SlottedItemsControl
	{
		/// <summary>
		/// OnApplyTemplate looks the popup up by this name, so templates must use it exactly. If
		/// the part is missing, Popup stays null and the focus-loss check in
		/// OnIsKeyboardFocusWithinChanged looks only at the box itself.
		/// </summary>
		private const string PopupPartName = "PART_Popup";

		/// <summary>
		/// Built on the first read of the static RelativeSource property and returned unchanged on
		/// every later read, so all instances share one object.
		/// </summary>
		private static RelativeSource relativeSource;
		/// <summary>
		/// Created in OnLoaded and disposed and cleared in OnUnloaded, so it is non-null only
		/// between those events. ShowAboutWindow does nothing while it is null.
		/// </summary>
		private QuaneniaLicenseToken licenseToken;
		/// <summary>
		/// Both command fields are assigned once in the static constructor, before any class
		/// command binding refers to them.
		/// </summary>
		private static RoutedUICommand closePopupCommand;
		private static RoutedCommand nullifyValueCommand;
		/// <summary>
		/// Holds the popup template part from the current template. OnTemplateChanged clears it so
		/// a part from a replaced template is not used, and OnApplyTemplate fills it again.
		/// </summary>
		private Popup popup;

		/// <summary>
		/// Identifies the <see cref="DropDownClosed"/> routed event.
		/// </summary>
		public static readonly RoutedEvent DropDownClosedEvent;

		/// <summary>
		/// Identifies the <see cref="DropDownOpened"/> routed event.
		/// </summary>
		public static readonly RoutedEvent DropDownOpenedEvent;

		/// <summary>
		/// The key stays private, so only this class can write the read-only property. Its
		/// effective value comes from CoerceHasDropDownContent.
		/// </summary>
		private static readonly DependencyPropertyKey HasDropDownContentPropertyKey;

		/// <summary>
		/// Every property below is assigned in the static constructor. The ones created with
		/// AddOwner reuse the identifier already registered by PartGroup or MaskedTextBox instead
		/// of registering a new one.
		/// </summary>
		public static readonly DependencyProperty ArePartGroupsDisabledWhenUncheckedProperty;
		public static readonly DependencyProperty ArePartGroupsSelectableProperty;
		public static readonly DependencyProperty BackgroundEditableProperty;
		public static readonly DependencyProperty BackgroundNonEditableProperty;
		/// <summary>
		/// The three inactive-visibility properties are the values that the matching coercion
		/// callbacks substitute for Visible while the box has neither keyboard focus within nor the
		/// mouse over it.
		/// </summary>
		public static readonly DependencyProperty CheckBoxInactiveVisibilityProperty;
		public static readonly DependencyProperty CheckBoxMarginProperty;
		public static readonly DependencyProperty CheckBoxPlacementOrderProperty;
		public static readonly DependencyProperty CheckBoxPlacementSlotProperty;
		public static readonly DependencyProperty CheckBoxTemplateProperty;
		public static readonly DependencyProperty CheckBoxVisibilityProperty;
		public static readonly DependencyProperty DropDownButtonInactiveVisibilityProperty;
		public static readonly DependencyProperty DropDownButtonMarginProperty;
		public static readonly DependencyProperty DropDownButtonPlacementOrderProperty;
		public static readonly DependencyProperty DropDownButtonPlacementSlotProperty;
		public static readonly DependencyProperty DropDownButtonTemplateProperty;
		public static readonly DependencyProperty DropDownButtonVisibilityProperty;
		public static readonly DependencyProperty DropDownContentProperty;
		public static readonly DependencyProperty DropDownContentTemplateProperty;
		public static readonly DependencyProperty DropDownContentTemplateSelectorProperty;
		public static readonly DependencyProperty DropDownStaysOpenProperty;
		public static readonly DependencyProperty ForegroundEditableProperty;
		public static readonly DependencyProperty ForegroundNonEditableProperty;
		public static readonly DependencyProperty HasDropDownContentProperty;
		public static readonly DependencyProperty IsCheckedProperty;
		public static readonly DependencyProperty IsDropDownButtonTransparencyModeEnabledProperty;
		public static readonly DependencyProperty IsDropDownOpenProperty;
		public static readonly DependencyProperty IsFocusMovedOnTerminalMatchesProperty;
		public static readonly DependencyProperty IsNullContentTransitioningEnabledProperty;
		public static readonly DependencyProperty IsNullContentVisibleProperty;
		public static readonly DependencyProperty MaxDropDownHeightProperty;
		public static readonly DependencyProperty MaxDropDownWidthProperty;
		public static readonly DependencyProperty MinDropDownHeightProperty;
		public static readonly DependencyProperty MinDropDownWidthProperty;
		public static readonly DependencyProperty NullContentProperty;
		public static readonly DependencyProperty NullContentTemplateProperty;
		public static readonly DependencyProperty NullContentTemplateSelectorProperty;
		public static readonly DependencyProperty PromptIndicatorVisibilityProperty;
		public static readonly DependencyProperty SpinBehaviorProperty;
		public static readonly DependencyProperty SpinnerInactiveVisibilityProperty;
		public static readonly DependencyProperty SpinnerMarginProperty;
		public static readonly DependencyProperty SpinnerPlacementOrderProperty;
		public static readonly DependencyProperty SpinnerPlacementSlotProperty;
		public static readonly DependencyProperty SpinnerTemplateProperty;
		public static readonly DependencyProperty SpinnerVisibilityProperty;

		/// <summary>
		/// Gets the command that closes the containing popup.
		/// </summary>
		public static RoutedUICommand ClosePopup {
			get { return closePopupCommand; }
		}

		/// <summary>
		/// Gets the command that sets the value to null.
		/// </summary>
		public static RoutedCommand NullifyValue {
			get { return nullifyValueCommand; }
		}

		/// <summary>
		/// Occurs when the <see cref="IsDropDownOpen"/> property is changed to false.
		/// </summary>
		[Description("Occurs when the IsDropDownOpen property is changed to false.")]
		public event RoutedEventHandler DropDownClosed {
			add { this.AddHandler(DropDownClosedEvent, value); }
			remove { this.RemoveHandler(DropDownClosedEvent, value); }
		}

		/// <summary>
		/// Occurs when the <see cref="IsDropDownOpen"/> property is changed to true.
		/// </summary>
		[Description("Occurs when the IsDropDownOpen property is changed to true.")]
		public event RoutedEventHandler DropDownOpened {
			add { this.AddHandler(DropDownOpenedEvent, value); }
			remove { this.RemoveHandler(DropDownOpenedEvent, value); }
		}

		/// <summary>
		/// Initializes the <see cref="PartEditBox"/> class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		static PartEditBox() {
			// A RoutedUICommand carries display text, taken here from the string resources. The
			// plain RoutedCommand for nullifying has only a name and an owner type.
			closePopupCommand = new RoutedUICommand(SR.GetString(SRName.UICommandClosePopup), nameof(ClosePopup), typeof(PartEditBox));
			nullifyValueCommand = new RoutedCommand(nameof(NullifyValue), typeof(PartEditBox));

			// Both events bubble, so handlers on ancestors of the box also receive them unless an
			// earlier handler marks them handled.
			DropDownClosedEvent = EventManager.RegisterRoutedEvent(nameof(DropDownClosed), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PartEditBox));
			DropDownOpenedEvent = EventManager.RegisterRoutedEvent(nameof(DropDownOpened), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PartEditBox));

			// The default is false. The coercion callback disregards the base value and recomputes
			// the result from the three drop-down content properties, whose changed callbacks call
			// CoerceValue again.
			HasDropDownContentPropertyKey = DependencyProperty.RegisterReadOnly(nameof(HasDropDownContent), typeof(bool), typeof(PartEditBox),
				new FrameworkPropertyMetadata(false, null, new CoerceValueCallback(CoerceHasDropDownContent)));

			// False by default, so unchecking the box does not disable the part groups unless a
			// caller opts in.
			ArePartGroupsDisabledWhenUncheckedProperty = DependencyProperty.Register(nameof(ArePartGroupsDisabledWhenUnchecked), typeof(bool), typeof(PartEditBox),
				new FrameworkPropertyMetadata(false));
			ArePartGroupsSelectableProperty = DependencyProperty.Register(nameof(ArePartGroupsSelectable), typeof(bool), typeof(PartEditBox),
				new FrameworkPropertyMetadata(true));
			BackgroundEditableProperty = PartGroup.BackgroundEditableProperty.AddOwner(typeof(PartEditBox));
			BackgroundNonEditableProperty = PartGroup.BackgroundNonEditableProperty.AddOwner(typeof(PartEditBox));
			// The changed callback calls UpdateDefaultItemsVisibility, so a new inactive value
			// takes effect at once rather than on the next focus or mouse change.
			CheckBoxInactiveVisibilityProperty = DependencyProperty.Register(nameof(CheckBoxInactiveVisibility), typeof(Visibility), typeof(PartEditBox),
				new FrameworkPropertyMetadata(Visibility.Visible, new PropertyChangedCallback(OnCheckBoxInactiveVisibilityPropertyValueChanged)));
			CheckBoxMarginProperty = DependencyProperty.Register(nameof(CheckBoxMargin), typeof(Thickness), typeof(PartEditBox),
				new FrameworkPropertyMetadata(new Thickness(0.0)));
			CheckBoxPlacementOrderProperty = DependencyProperty.Register(nameof(CheckBoxPlacementOrder), typeof(int), typeof(PartEditBox),
				new FrameworkPropertyMetadata(0));
			CheckBoxPlacementSlotProperty = DependencyProperty.Register(nameof(CheckBoxPlacementSlot), typeof(ItemPlacementSlot), typeof(PartEditBox),
				new FrameworkPropertyMetadata(ItemPlacementSlot.Left));
			CheckBoxTemplateProperty = DependencyProperty.Register(nameof(CheckBoxTemplate), typeof(DataTemplate), typeof(PartEditBox),
				new FrameworkPropertyMetadata(null));
			// Collapsed by default, so the check box shows only when a caller sets Visible. Even
			// then, coercion may swap in CheckBoxInactiveVisibility.
			CheckBoxVisibilityProperty = DependencyProperty.Register(nameof(CheckBoxVisibility), typeof(Visibility), typeof(PartEditBox),
				new FrameworkPropertyMetadata(Visibility.Collapsed, null, new CoerceValueCallback(CoerceCheckBoxVisibility)));
			DropDownButtonInactiveVisibilityProperty = DependencyProperty.Register(nameof(DropDownButtonInactiveVisibility), typeof(Visibility), typeof(PartEditBox),
				new FrameworkPropertyMetadata(Visibility.Visible, new PropertyChangedCallback(OnDropDownButtonInactiveVisibilityPropertyValueChanged)));
			DropDownButtonMarginProperty = DependencyProperty.Register(nameof(DropDownButtonMargin), typeof(Thickness), typeof(PartEditBox),
				new FrameworkPropertyMetadata(new Thickness(0.0)));
			// By default the check box sits in the left slot with order 0, the drop-down button in
			// the right slot with order 1, and the spinner in the right slot with order 0.
			DropDownButtonPlacementOrderProperty = DependencyProperty.Register(nameof(DropDownButtonPlacementOrder), typeof(int), typeof(PartEditBox),
				new FrameworkPropertyMetadata(1));
			DropDownButtonPlacementSlotProperty = DependencyProperty.Register(nameof(DropDownButtonPlacementSlot), typeof(ItemPlacementSlot), typeof(PartEditBox),
				new FrameworkPropertyMetadata(ItemPlacementSlot.Right));
			DropDownButtonTemplateProperty = DependencyProperty.Register(nameof(DropDownButtonTemplate), typeof(DataTemplate), typeof(PartEditBox),
				new FrameworkPropertyMetadata(null));
			DropDownButtonVisibilityProperty = DependencyProperty.Register(nameof(DropDownButtonVisibility), typeof(Visibility), typeof(PartEditBox),
				new FrameworkPropertyMetadata(Visibility.Collapsed, null, new CoerceValueCallback(CoerceDropDownButtonVisibility)));
			// Each of the three drop-down content properties has a changed callback that
			// re-coerces HasDropDownContent. For example, setting only DropDownContentTemplate
			// makes HasDropDownContent true.
			DropDownContentProperty = DependencyProperty.Register(nameof(DropDownContent), typeof(object), typeof(PartEditBox),
				new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnDropDownContentPropertyValueChanged)));
			DropDownContentTemplateProperty = DependencyProperty.Register(nameof(DropDownContentTemplate), typeof(DataTemplate), typeof(PartEditBox),
				new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnDropDownContentTemplatePropertyValueChanged)));
			DropDownContentTemplateSelectorProperty = DependencyProperty.Register(nameof(DropDownContentTemplateSelector), typeof(DataTemplateSelector), typeof(PartEditBox),
				new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnDropDownContentTemplateSelectorPropertyValueChanged)));
			DropDownStaysOpenProperty = DependencyProperty.Register(nameof(DropDownStaysOpen), typeof(bool), typeof(PartEditBox),
				new FrameworkPropertyMetadata(false));
			// These AddOwner registrations share PartGroup's identifiers, so styles and setters
			// can target either type with the same property.
			ForegroundEditableProperty = PartGroup.ForegroundEditableProperty.AddOwner(typeof(PartEditBox));
			ForegroundNonEditableProperty = PartGroup.ForegroundNonEditableProperty.AddOwner(typeof(PartEditBox));
			HasDropDownContentProperty = HasDropDownContentPropertyKey.DependencyProperty;
			// AddOwner with new metadata keeps PartGroup's identifier but gives this type its own
			// default of false and a callback that forwards to the virtual OnIsCheckedChanged.
			IsCheckedProperty = PartGroup.IsCheckedProperty.AddOwner(typeof(PartEditBox),
				new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsCheckedPropertyValueChanged)));
			IsDropDownButtonTransparencyModeEnabledProperty = DependencyProperty.Register(nameof(IsDropDownButtonTransparencyModeEnabled), typeof(bool), typeof(PartEditBox),
				new FrameworkPropertyMetadata(false));
			// It binds two-way by default, so when the control closes the drop-down itself
			// (Escape, outside click, focus loss), a bound source receives false.
			IsDropDownOpenProperty = DependencyProperty.Register(nameof(IsDropDownOpen), typeof(bool), typeof(PartEditBox),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnIsDropDownOpenPropertyValueChanged)));
			IsFocusMovedOnTerminalMatchesProperty = PartGroup.IsFocusMovedOnTerminalMatchesProperty.AddOwner(typeof(PartEditBox));
			IsNullContentTransitioningEnabledProperty = PartGroup.IsNullContentTransitioningEnabledProperty.AddOwner(typeof(PartEditBox));
			IsNullContentVisibleProperty = PartGroup.IsNullContentVisibleProperty.AddOwner(typeof(PartEditBox));
			// The default is computed once, when the static constructor runs, as a third of the
			// primary screen height in device-independent units. For example, a height of 1080
			// gives 360.
			MaxDropDownHeightProperty = DependencyProperty.Register(nameof(MaxDropDownHeight), typeof(double), typeof(PartEditBox),
				new FrameworkPropertyMetadata(SystemParameters.PrimaryScreenHeight / 3.0), new ValidateValueCallback(ValidationHelper.ValidateDoubleIsPositiveOrNaN));
			MaxDropDownWidthProperty = DependencyProperty.Register(nameof(MaxDropDownWidth), typeof(double), typeof(PartEditBox),
				new FrameworkPropertyMetadata(double.NaN), new ValidateValueCallback(ValidationHelper.ValidateDoubleIsPositiveOrNaN));
			// The minimum height defaults to 0.0, while both width limits default to NaN.
			MinDropDownHeightProperty = DependencyProperty.Register(nameof(MinDropDownHeight), typeof(double), typeof(PartEditBox),
				new FrameworkPropertyMetadata(0.0), new ValidateValueCallback(ValidationHelper.ValidateDoubleIsPositive));
			MinDropDownWidthProperty = DependencyProperty.Register(nameof(MinDropDownWidth), typeof(double), typeof(PartEditBox),
				new FrameworkPropertyMetadata(double.NaN), new ValidateValueCallback(ValidationHelper.ValidateDoubleIsPositiveOrNaN));
			NullContentProperty = PartGroup.NullContentProperty.AddOwner(typeof(PartEditBox));
			NullContentTemplateProperty = PartGroup.NullContentTemplateProperty.AddOwner(typeof(PartEditBox));
			NullContentTemplateSelectorProperty = PartGroup.NullContentTemplateSelectorProperty.AddOwner(typeof(PartEditBox));
			// PromptIndicatorVisibility is shared with MaskedTextBox rather than with PartGroup.
			PromptIndicatorVisibilityProperty = MaskedTextBox.PromptIndicatorVisibilityProperty.AddOwner(typeof(PartEditBox));
			SpinBehaviorProperty = PartGroup.SpinBehaviorProperty.AddOwner(typeof(PartEditBox));
			SpinnerInactiveVisibilityProperty = DependencyProperty.Register(nameof(SpinnerInactiveVisibility), typeof(Visibility), typeof(PartEditBox),
				new FrameworkPropertyMetadata(Visibility.Visible, new PropertyChangedCallback(OnSpinnerInactiveVisibilityPropertyValueChanged)));
			SpinnerMarginProperty = DependencyProperty.Register(nameof(SpinnerMargin), typeof(Thickness), typeof(PartEditBox),
				new FrameworkPropertyMetadata(new Thickness(0.0)));
			SpinnerPlacementOrderProperty = DependencyProperty.Register(nameof(SpinnerPlacementOrder), typeof(int), typeof(PartEditBox),
				new FrameworkPropertyMetadata(0));
			SpinnerPlacementSlotProperty = DependencyProperty.Register(nameof(SpinnerPlacementSlot), typeof(ItemPlacementSlot), typeof(PartEditBox),
				new FrameworkPropertyMetadata(ItemPlacementSlot.Right));
			SpinnerTemplateProperty = DependencyProperty.Register(nameof(SpinnerTemplate), typeof(DataTemplate), typeof(PartEditBox),
				new FrameworkPropertyMetadata(null));
			SpinnerVisibilityProperty = DependencyProperty.Register(nameof(SpinnerVisibility), typeof(Visibility), typeof(PartEditBox),
				new FrameworkPropertyMetadata(Visibility.Collapsed, null, new CoerceValueCallback(CoerceSpinnerVisibility)));

			// Overriding the default style key makes WPF look up the theme style keyed by
			// PartEditBox rather than the base type's style.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PartEditBox), new FrameworkPropertyMetadata(typeof(PartEditBox)));
			// The box itself is not a tab stop, so Tab moves between its parts. If focus lands on
			// the box anyway, OnIsKeyboardFocusedChanged passes it on to a descendant.
			Control.IsTabStopProperty.OverrideMetadata(typeof(PartEditBox), new FrameworkPropertyMetadata(false));
			// These overrides leave a 3-unit gap on the inner side of each slot: to the right of
			// left-slot items and to the left of right-slot items.
			SlottedItemsControl.LeftSlotMarginProperty.OverrideMetadata(typeof(PartEditBox), new FrameworkPropertyMetadata(new Thickness(0.0, 0.0, 3.0, 0.0)));
			SlottedItemsControl.RightSlotMarginProperty.OverrideMetadata(typeof(PartEditBox), new FrameworkPropertyMetadata(new Thickness(3.0, 0.0, 0.0, 0.0)));

			// Class command bindings apply to every instance without per-instance setup. Each
			// static handler casts the sender and forwards to a virtual method that subclasses can
			// override.
			CommandManager.RegisterClassCommandBinding(typeof(PartEditBox), new CommandBinding(NullifyValue,
				new ExecutedRoutedEventHandler(OnExecutedNullifyValueCommand), new CanExecuteRoutedEventHandler(OnCanExecuteNullifyValueCommand)));
			// This binding is registered on UIElement, not on PartEditBox, so any element,
			// including one inside the drop-down content, can execute ClosePopup and close its
			// nearest ancestor popup.
			CommandManager.RegisterClassCommandBinding(typeof(UIElement), new CommandBinding(ClosePopup,
				new ExecutedRoutedEventHandler(OnClosePopupCommand)));
			// The Spinner commands bubble up from a spinner default item and are handled here, so
			// the spin target can be the focused part instead of the spinner itself.
			CommandManager.RegisterClassCommandBinding(typeof(PartEditBox), new CommandBinding(Spinner.DecrementValue,
				new ExecutedRoutedEventHandler(OnExecutedDecrementValueCommand), new CanExecuteRoutedEventHandler(OnCanExecuteDecrementValueCommand)));
			CommandManager.RegisterClassCommandBinding(typeof(PartEditBox), new CommandBinding(Spinner.IncrementValue,
				new ExecutedRoutedEventHandler(OnExecutedIncrementValueCommand), new CanExecuteRoutedEventHandler(OnCanExecuteIncrementValueCommand)));

			// Class handlers run before instance handlers on the same element, so the virtual
			// OnDropDownOpened and OnDropDownClosed see each event before any instance subscriber
			// does.
			EventManager.RegisterClassHandler(typeof(PartEditBox), DropDownClosedEvent, new RoutedEventHandler(OnDropDownClosedEvent));
			EventManager.RegisterClassHandler(typeof(PartEditBox), DropDownOpenedEvent, new RoutedEventHandler(OnDropDownOpenedEvent));
			// This handler is what keeps or ends the subtree mouse capture that an open drop-down
			// depends on. See OnLostMouseCaptureEvent for the cases.
			EventManager.RegisterClassHandler(typeof(PartEditBox), Mouse.LostMouseCaptureEvent, new MouseEventHandler(OnLostMouseCaptureEvent));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PartEditBox"/> class.
		/// </summary>
		public PartEditBox() {
			// Subscribed per instance because it reads this instance's focus state.
			this.LostFocus += new RoutedEventHandler(this.OnLostFocusEvent);
			// The license token's lifetime follows these two events.
			this.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(this.OnLoaded));
			this.AddHandler(FrameworkElement.UnloadedEvent, new RoutedEventHandler(this.OnUnloaded));

			// When the control runs hosted in a browser, the editors' themed resources are
			// registered through the registrar at construction time.
			if (System.Windows.Interop.BrowserInteropHelper.IsBrowserHosted)
				new EditorsAssemblyThemedResourceDictionaryRegistrar().Register();
		}

		/// <summary>
		/// Closes the drop-down, if it is open.
		/// </summary>
		private void CloseDropDown() {
			// Returning early when the drop-down is already closed leaves any binding or local
			// value on IsDropDownOpen untouched.
			if (!this.IsDropDownOpen)
				return;

			// ClearValue removes the local value, which ends any binding on it, so the property
			// falls back to false. If a style or trigger still yields true, a local false is
			// written next.
			this.ClearValue(IsDropDownOpenProperty);
			if (this.IsDropDownOpen)
				this.IsDropDownOpen = false;
		}

		/// <summary>
		/// Only Visible is ever replaced. Hidden and Collapsed pass through as they are. For
		/// example, with CheckBoxVisibility Visible and CheckBoxInactiveVisibility Hidden, the
		/// check box is hidden while the mouse is away and the box has no focus, and OnMouseEnter
		/// re-coerces it back to Visible.
		/// </summary>
		private static object CoerceCheckBoxVisibility(DependencyObject d, object baseValue) {
			PartEditBox editBox = d as PartEditBox;
			if (editBox == null)
				return baseValue;

			Visibility visibility = (Visibility)baseValue;
			if ((visibility == Visibility.Visible) && !editBox.IsKeyboardFocusWithin && !editBox.IsMouseOver)
				visibility = editBox.CheckBoxInactiveVisibility;
			return visibility;
		}

		/// <summary>
		/// Same rule as the check box, using DropDownButtonInactiveVisibility. OnKeyDown reads this
		/// coerced value, but while the box has keyboard focus the coerced value equals the value
		/// that was set.
		/// </summary>
		private static object CoerceDropDownButtonVisibility(DependencyObject d, object baseValue) {
			PartEditBox editBox = d as PartEditBox;
			if (editBox == null)
				return baseValue;

			Visibility visibility = (Visibility)baseValue;
			if ((visibility == Visibility.Visible) && !editBox.IsKeyboardFocusWithin && !editBox.IsMouseOver)
				visibility = editBox.DropDownButtonInactiveVisibility;
			return visibility;
		}

		/// <summary>
		/// The base value is not used. The result is true whenever any of DropDownContent,
		/// DropDownContentTemplate or DropDownContentTemplateSelector is non-null, and false only
		/// when all three are null.
		/// </summary>
		private static object CoerceHasDropDownContent(DependencyObject d, object baseValue) {
			PartEditBox editBox = d as PartEditBox;
			if (editBox == null)
				return baseValue;

			return (editBox.DropDownContent != null) || (editBox.DropDownContentTemplate != null) || (editBox.DropDownContentTemplateSelector != null);
		}

		/// <summary>
		/// Same rule as the check box, using SpinnerInactiveVisibility.
		/// </summary>
		private static object CoerceSpinnerVisibility(DependencyObject d, object baseValue) {
			PartEditBox editBox = d as PartEditBox;
			if (editBox == null)
				return baseValue;

			Visibility visibility = (Visibility)baseValue;
			if ((visibility == Visibility.Visible) && !editBox.IsKeyboardFocusWithin && !editBox.IsMouseOver)
				visibility = editBox.SpinnerInactiveVisibility;
			return visibility;
		}

		/// <summary>
		/// Returns the first spinnable part group in the default items.
		/// </summary>
		private ISpinnable GetDefaultItemSpinnable() {
			// DefaultItems comes from the base control and may be null, for example before the
			// items have been generated. In that case there is nothing to spin.
			IList<object> items = this.DefaultItems;
			if (items == null)
				return null;

			// Items are scanned in collection order, and the first item that is a PartGroup and
			// also implements ISpinnable wins. The ContentPresenters added by GenerateDefaultItems
			// are not PartGroups, so they are skipped.
			foreach (object item in items) {
				if (item is PartGroup) {
					ISpinnable spinnable = item as ISpinnable;
					if (spinnable != null)
						return spinnable;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the spinnable element that contains the keyboard focus.
		/// </summary>
		private ISpinnable GetFocusedSpinnable() {
			// The focused element must be a visual descendant of the box. From there
			// VisualTreeHelperExtended returns that element or its nearest ancestor of type
			// ISpinnable, or null if none exists.
			if (this.IsKeyboardFocusWithin) {
				DependencyObject focusedElement = Keyboard.FocusedElement as DependencyObject;
				if ((focusedElement != null) && this.IsAncestorOf(focusedElement))
					return VisualTreeHelperExtended.GetCurrentOrAncestor(focusedElement, typeof(ISpinnable)) as ISpinnable;
			}
			return null;
		}

		/// <summary>
		/// Determines whether the element is the ancestor or lies below it, following content, visual and popup parents.
		/// </summary>
		private static bool IsDescendantOrSelf(DependencyObject ancestor, DependencyObject element) {
			// Each step first compares the current object with the ancestor. It then climbs
			// FrameworkContentElement parents until it reaches a non-content object, and then
			// takes one visual parent. When a visual has no visual parent but its logical parent
			// is a Popup, the walk continues from the popup's Parent, or from its PlacementTarget
			// if there is no Parent, so elements shown in a popup can count as descendants.
			DependencyObject current = element;
			while (current != null) {
				if (current == ancestor)
					return true;

				FrameworkContentElement contentElement = current as FrameworkContentElement;
				while (contentElement != null) {
					current = contentElement.Parent;
					contentElement = current as FrameworkContentElement;
				}

				if (current is Visual) {
					DependencyObject parent = VisualTreeHelper.GetParent(current);
					if (parent == null) {
						Popup parentPopup = LogicalTreeHelper.GetParent(current) as Popup;
						if (parentPopup != null) {
							parent = parentPopup.Parent;
							if (parent == null)
								parent = parentPopup.PlacementTarget;
						}
					}
					current = parent;
				}
			}
			return false;
		}

		/// <summary>
		/// The three CanExecute forwarders ignore senders that are not PartEditBox instances. The
		/// event then stays unhandled and continues its route.
		/// </summary>
		private static void OnCanExecuteDecrementValueCommand(object sender, CanExecuteRoutedEventArgs e) {
			PartEditBox editBox = sender as PartEditBox;
			if (editBox != null)
				editBox.OnCanExecuteDecrementValue(e);
		}

		private static void OnCanExecuteIncrementValueCommand(object sender, CanExecuteRoutedEventArgs e) {
			PartEditBox editBox = sender as PartEditBox;
			if (editBox != null)
				editBox.OnCanExecuteIncrementValue(e);
		}

		private static void OnCanExecuteNullifyValueCommand(object sender, CanExecuteRoutedEventArgs e) {
			PartEditBox editBox = sender as PartEditBox;
			if (editBox != null)
				editBox.OnCanExecuteNullifyValue(e);
		}

		/// <summary>
		/// When any inactive-visibility value changes, all three default-item visibilities are
		/// re-coerced so the new value applies immediately.
		/// </summary>
		private static void OnCheckBoxInactiveVisibilityPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			PartEditBox editBox = d as PartEditBox;
			if (editBox != null)
				editBox.UpdateDefaultItemsVisibility();
		}

		/// <summary>
		/// The sender is whichever UIElement the command reached. If it has no ancestor popup,
		/// nothing happens.
		/// </summary>
		private static void OnClosePopupCommand(object sender, ExecutedRoutedEventArgs e) {
			Popup ancestorPopup = VisualTreeHelperExtended.GetAncestorPopup(sender as DependencyObject);
			if (ancestorPopup != null)
				ancestorPopup.IsOpen = false;
		}

		private static void OnDropDownButtonInactiveVisibilityPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			PartEditBox editBox = d as PartEditBox;
			if (editBox != null)
				editBox.UpdateDefaultItemsVisibility();
		}

		/// <summary>
		/// The direct cast cannot fail, because this class handler is registered only for
		/// PartEditBox.
		/// </summary>
		private static void OnDropDownClosedEvent(object sender, RoutedEventArgs e) {
			((PartEditBox)sender).OnDropDownClosed(e);
		}

		/// <summary>
		/// The three drop-down content callbacks only re-coerce HasDropDownContent. The new value
		/// itself is read inside the coercion callback.
		/// </summary>
		private static void OnDropDownContentPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			PartEditBox editBox = d as PartEditBox;
			if (editBox != null)
				editBox.CoerceValue(HasDropDownContentProperty);
		}

		private static void OnDropDownContentTemplatePropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			PartEditBox editBox = d as PartEditBox;
			if (editBox != null)
				editBox.CoerceValue(HasDropDownContentProperty);
		}

		private static void OnDropDownContentTemplateSelectorPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			PartEditBox editBox = d as PartEditBox;
			if (editBox != null)
				editBox.CoerceValue(HasDropDownContentProperty);
		}

		private static void OnDropDownOpenedEvent(object sender, RoutedEventArgs e) {
			((PartEditBox)sender).OnDropDownOpened(e);
		}

		private static void OnExecutedDecrementValueCommand(object sender, ExecutedRoutedEventArgs e) {
			PartEditBox editBox = sender as PartEditBox;
			if (editBox != null)
				editBox.OnExecutedDecrementValue(e);
		}

		private static void OnExecutedIncrementValueCommand(object sender, ExecutedRoutedEventArgs e) {
			PartEditBox editBox = sender as PartEditBox;
			if (editBox != null)
				editBox.OnExecutedIncrementValue(e);
		}

		private static void OnExecutedNullifyValueCommand(object sender, ExecutedRoutedEventArgs e) {
			PartEditBox editBox = sender as PartEditBox;
			if (editBox != null)
				editBox.OnExecutedNullifyValue(e);
		}

		/// <summary>
		/// The old and new values are unboxed and forwarded, so overrides of OnIsCheckedChanged
		/// receive plain booleans.
		/// </summary>
		private static void OnIsCheckedPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			PartEditBox editBox = d as PartEditBox;
			if (editBox != null)
				editBox.OnIsCheckedChanged((bool)e.OldValue, (bool)e.NewValue);
		}

		/// <summary>
		/// On opening, the box raises DropDownOpened and captures the mouse in SubTree mode. Clicks
		/// inside its subtree then still reach their targets, while clicks elsewhere arrive at the
		/// box itself, which is the case OnPreviewMouseDown uses to close. On closing, capture is
		/// released only if the box holds it, so capture held by another element is left alone.
		/// </summary>
		private static void OnIsDropDownOpenPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			PartEditBox editBox = d as PartEditBox;
			if (editBox == null)
				return;

			if ((bool)e.NewValue) {
				editBox.RaiseEvent(new RoutedEventArgs(DropDownOpenedEvent, editBox));
				Mouse.Capture(editBox, CaptureMode.SubTree);
			}
			else {
				editBox.RaiseEvent(new RoutedEventArgs(DropDownClosedEvent, editBox));
				if (editBox.IsMouseCaptured)
					Mouse.Capture(null);
			}

			// FromElement returns only a peer that already exists. Without one, for example when
			// no automation client has asked, no expand/collapse event is raised.
			PartEditBoxAutomationPeer peer = UIElementAutomationPeer.FromElement(editBox) as PartEditBoxAutomationPeer;
			if (peer != null)
				peer.RaiseExpandCollapseAutomationEvent((bool)e.OldValue, (bool)e.NewValue);
		}

		/// <summary>
		/// The token is created each time the box is loaded and is released again in OnUnloaded.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e) {
			this.licenseToken = new EditorsLicenseToken(this);
		}

		/// <summary>
		/// LostFocus bubbles up from the parts. When focus only moved from one part to another
		/// inside the box, the event is marked handled so ancestors do not see the box as losing
		/// focus.
		/// </summary>
		private void OnLostFocusEvent(object sender, RoutedEventArgs e) {
			if (this.IsKeyboardFocusWithin)
				e.Handled = true;
		}

		/// <summary>
		/// There are four cases. If capture came back to the box, nothing happens. If the box
		/// itself lost capture, the drop-down closes unless the new captor lies within the box, as
		/// when a scroll bar in the drop-down takes capture. If a descendant released capture and
		/// nothing holds it now, an open box recaptures. Otherwise the source was outside the box,
		/// for example capture lost when the window deactivated, and the drop-down closes.
		/// </summary>
		private static void OnLostMouseCaptureEvent(object sender, MouseEventArgs e) {
			PartEditBox editBox = (PartEditBox)sender;
			if (Mouse.Captured == editBox)
				return;

			if (e.OriginalSource == editBox) {
				if ((Mouse.Captured == null) || !IsDescendantOrSelf(editBox, Mouse.Captured as DependencyObject))
					editBox.CloseDropDown();
			}
			else if (IsDescendantOrSelf(editBox, e.OriginalSource as DependencyObject)) {
				// The box recaptures only while open and only when nothing else holds capture, so
				// outside clicks keep arriving at the box after a child such as a thumb drag has
				// released its own capture.
				if (editBox.IsDropDownOpen && (Mouse.Captured == null)) {
					Mouse.Capture(editBox, CaptureMode.SubTree);
					e.Handled = true;
				}
			}
			else
				editBox.CloseDropDown();
		}

		private static void OnSpinnerInactiveVisibilityPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			PartEditBox editBox = d as PartEditBox;
			if (editBox != null)
				editBox.UpdateDefaultItemsVisibility();
		}

		/// <summary>
		/// Disposing and nulling the token keeps ShowAboutWindow a no-op until the next Loaded.
		/// </summary>
		private void OnUnloaded(object sender, RoutedEventArgs e) {
			if (this.licenseToken != null) {
				this.licenseToken.Dispose();
				this.licenseToken = null;
			}
		}

		public bool ArePartGroupsDisabledWhenUnchecked {
			get { return (bool)this.GetValue(ArePartGroupsDisabledWhenUncheckedProperty); }
			set { this.SetValue(ArePartGroupsDisabledWhenUncheckedProperty, value); }
		}

		public bool ArePartGroupsSelectable {
			get { return (bool)this.GetValue(ArePartGroupsSelectableProperty); }
			set { this.SetValue(ArePartGroupsSelectableProperty, value); }
		}

		public Brush BackgroundEditable {
			get { return (Brush)this.GetValue(BackgroundEditableProperty); }
			set { this.SetValue(BackgroundEditableProperty, value); }
		}

		public Brush BackgroundNonEditable {
			get { return (Brush)this.GetValue(BackgroundNonEditableProperty); }
			set { this.SetValue(BackgroundNonEditableProperty, value); }
		}

		public Visibility CheckBoxInactiveVisibility {
			get { return (Visibility)this.GetValue(CheckBoxInactiveVisibilityProperty); }
			set { this.SetValue(CheckBoxInactiveVisibilityProperty, value); }
		}

		public Thickness CheckBoxMargin {
			get { return (Thickness)this.GetValue(CheckBoxMarginProperty); }
			set { this.SetValue(CheckBoxMarginProperty, value); }
		}

		public int CheckBoxPlacementOrder {
			get { return (int)this.GetValue(CheckBoxPlacementOrderProperty); }
			set { this.SetValue(CheckBoxPlacementOrderProperty, value); }
		}

		public ItemPlacementSlot CheckBoxPlacementSlot {
			get { return (ItemPlacementSlot)this.GetValue(CheckBoxPlacementSlotProperty); }
			set { this.SetValue(CheckBoxPlacementSlotProperty, value); }
		}

		public DataTemplate CheckBoxTemplate {
			get { return (DataTemplate)this.GetValue(CheckBoxTemplateProperty); }
			set { this.SetValue(CheckBoxTemplateProperty, value); }
		}

		/// <summary>
		/// Reads return the coerced value, so setting Visible can read back as
		/// CheckBoxInactiveVisibility while the box is idle.
		/// </summary>
		public Visibility CheckBoxVisibility {
			get { return (Visibility)this.GetValue(CheckBoxVisibilityProperty); }
			set { this.SetValue(CheckBoxVisibilityProperty, value); }
		}

		public Visibility DropDownButtonInactiveVisibility {
			get { return (Visibility)this.GetValue(DropDownButtonInactiveVisibilityProperty); }
			set { this.SetValue(DropDownButtonInactiveVisibilityProperty, value); }
		}

		public Thickness DropDownButtonMargin {
			get { return (Thickness)this.GetValue(DropDownButtonMarginProperty); }
			set { this.SetValue(DropDownButtonMarginProperty, value); }
		}

		public int DropDownButtonPlacementOrder {
			get { return (int)this.GetValue(DropDownButtonPlacementOrderProperty); }
			set { this.SetValue(DropDownButtonPlacementOrderProperty, value); }
		}

		public ItemPlacementSlot DropDownButtonPlacementSlot {
			get { return (ItemPlacementSlot)this.GetValue(DropDownButtonPlacementSlotProperty); }
			set { this.SetValue(DropDownButtonPlacementSlotProperty, value); }
		}

		public DataTemplate DropDownButtonTemplate {
			get { return (DataTemplate)this.GetValue(DropDownButtonTemplateProperty); }
			set { this.SetValue(DropDownButtonTemplateProperty, value); }
		}

		public Visibility DropDownButtonVisibility {
			get { return (Visibility)this.GetValue(DropDownButtonVisibilityProperty); }
			set { this.SetValue(DropDownButtonVisibilityProperty, value); }
		}

		/// <summary>
		/// Any change here, or to the two template properties below, updates HasDropDownContent
		/// through coercion.
		/// </summary>
		public object DropDownContent {
			get { return this.GetValue(DropDownContentProperty); }
			set { this.SetValue(DropDownContentProperty, value); }
		}

		public DataTemplate DropDownContentTemplate {
			get { return (DataTemplate)this.GetValue(DropDownContentTemplateProperty); }
			set { this.SetValue(DropDownContentTemplateProperty, value); }
		}

		public DataTemplateSelector DropDownContentTemplateSelector {
			get { return (DataTemplateSelector)this.GetValue(DropDownContentTemplateSelectorProperty); }
			set { this.SetValue(DropDownContentTemplateSelectorProperty, value); }
		}

		public bool DropDownStaysOpen {
			get { return (bool)this.GetValue(DropDownStaysOpenProperty); }
			set { this.SetValue(DropDownStaysOpenProperty, value); }
		}

		/// <summary>
		/// Attempts to set focus to the control, optionally preferring its first focusable part.
		/// </summary>
		/// <param name="preferParts">Whether focus should be given to the first focusable part or part group.</param>
		/// <returns><c>true</c> if keyboard focus was set; otherwise, <c>false</c>.</returns>
		public bool Focus(bool preferParts) {
			// With preferParts set, the search uses FilterFocusableDescendant, so only a Part or
			// PartGroup can be chosen and the children of each are not visited. If there is no
			// such element, or preferParts is false, the box's own base Focus is used instead.
			if (preferParts) {
				UIElement element = VisualTreeHelperExtended.GetFirstFocusableDescendant(this, FilterFocusableDescendant);
				if (element != null)
					return element.Focus();
			}
			return base.Focus();
		}

		public Brush ForegroundEditable {
			get { return (Brush)this.GetValue(ForegroundEditableProperty); }
			set { this.SetValue(ForegroundEditableProperty, value); }
		}

		public Brush ForegroundNonEditable {
			get { return (Brush)this.GetValue(ForegroundNonEditableProperty); }
			set { this.SetValue(ForegroundNonEditableProperty, value); }
		}

		/// <summary>
		/// Generates the check box, drop-down button and spinner default items.
		/// </summary>
		/// <param name="defaultItems">The collection that receives the default items.</param>
		protected override void GenerateDefaultItems(SlottedItemCollection defaultItems) {
			// The base items are generated first, then the three presenters in the order check
			// box, drop-down button, spinner. Visibility is then re-coerced so the initial state
			// reflects the current focus and mouse.
			base.GenerateDefaultItems(defaultItems);

			defaultItems.Add(this.CreateDefaultItemPresenter(nameof(CheckBoxTemplate), nameof(CheckBoxMargin), nameof(CheckBoxVisibility),
				nameof(CheckBoxPlacementSlot), nameof(CheckBoxPlacementOrder)));
			defaultItems.Add(this.CreateDefaultItemPresenter(nameof(DropDownButtonTemplate), nameof(DropDownButtonMargin), nameof(DropDownButtonVisibility),
				nameof(DropDownButtonPlacementSlot), nameof(DropDownButtonPlacementOrder)));
			defaultItems.Add(this.CreateDefaultItemPresenter(nameof(SpinnerTemplate), nameof(SpinnerMargin), nameof(SpinnerVisibility),
				nameof(SpinnerPlacementSlot), nameof(SpinnerPlacementOrder)));

			this.UpdateDefaultItemsVisibility();
		}

		/// <summary>
		/// The presenter gets no Content, only a ContentTemplate. Its template, margin, visibility,
		/// slot and order are each bound to the named property of this box, so a later change to
		/// SpinnerMargin, for example, moves the spinner at once.
		/// </summary>
		private ContentPresenter CreateDefaultItemPresenter(string templatePath, string marginPath, string visibilityPath, string placementSlotPath, string placementOrderPath) {
			ContentPresenter presenter = new ContentPresenter();
			presenter.SetBinding(ContentPresenter.ContentTemplateProperty, this.CreateSelfBinding(templatePath));
			presenter.SetBinding(FrameworkElement.MarginProperty, this.CreateSelfBinding(marginPath));
			presenter.SetBinding(UIElement.VisibilityProperty, this.CreateSelfBinding(visibilityPath));
			presenter.SetBinding(SlottedItemsControl.ItemPlacementSlotProperty, this.CreateSelfBinding(placementSlotPath));
			presenter.SetBinding(SlottedItemsControl.ItemPlacementOrderProperty, this.CreateSelfBinding(placementOrderPath));
			return presenter;
		}

		/// <summary>
		/// An explicit Source of this box makes the binding resolve to the box wherever the
		/// presenter ends up in the tree, without depending on DataContext.
		/// </summary>
		private Binding CreateSelfBinding(string path) {
			Binding binding = new Binding(path);
			binding.Source = this;
			return binding;
		}

		/// <summary>
		/// Returns the spinnable element used by the increment and decrement commands.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Spinnable")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		protected virtual ISpinnable GetSpinnable() {
			// The focused part takes priority, so with two spinnable groups the arrows act on the
			// one holding focus. When nothing inside has focus, the first spinnable part group in
			// DefaultItems is used.
			ISpinnable spinnable = this.GetFocusedSpinnable();
			if (spinnable == null)
				spinnable = this.GetDefaultItemSpinnable();
			return spinnable;
		}

		/// <summary>
		/// The value is kept by CoerceHasDropDownContent, which the three drop-down content
		/// properties trigger.
		/// </summary>
		public bool HasDropDownContent {
			get { return (bool)this.GetValue(HasDropDownContentProperty); }
			protected set { this.SetValue(HasDropDownContentPropertyKey, value); }
		}

		public bool IsChecked {
			get { return (bool)this.GetValue(IsCheckedProperty); }
			set { this.SetValue(IsCheckedProperty, value); }
		}

		public bool IsDropDownButtonTransparencyModeEnabled {
			get { return (bool)this.GetValue(IsDropDownButtonTransparencyModeEnabledProperty); }
			set { this.SetValue(IsDropDownButtonTransparencyModeEnabledProperty, value); }
		}

		/// <summary>
		/// Setting true raises DropDownOpened and takes subtree mouse capture. Setting false raises
		/// DropDownClosed and releases capture held by the box.
		/// </summary>
		public bool IsDropDownOpen {
			get { return (bool)this.GetValue(IsDropDownOpenProperty); }
			set { this.SetValue(IsDropDownOpenProperty, value); }
		}

		public bool IsFocusMovedOnTerminalMatches {
			get { return (bool)this.GetValue(IsFocusMovedOnTerminalMatchesProperty); }
			set { this.SetValue(IsFocusMovedOnTerminalMatchesProperty, value); }
		}

		public bool IsNullContentTransitioningEnabled {
			get { return (bool)this.GetValue(IsNullContentTransitioningEnabledProperty); }
			set { this.SetValue(IsNullContentTransitioningEnabledProperty, value); }
		}

		public bool IsNullContentVisible {
			get { return (bool)this.GetValue(IsNullContentVisibleProperty); }
			set { this.SetValue(IsNullContentVisibleProperty, value); }
		}

		public double MaxDropDownHeight {
			get { return (double)this.GetValue(MaxDropDownHeightProperty); }
			set { this.SetValue(MaxDropDownHeightProperty, value); }
		}

		public double MaxDropDownWidth {
			get { return (double)this.GetValue(MaxDropDownWidthProperty); }
			set { this.SetValue(MaxDropDownWidthProperty, value); }
		}

		public double MinDropDownHeight {
			get { return (double)this.GetValue(MinDropDownHeightProperty); }
			set { this.SetValue(MinDropDownHeightProperty, value); }
		}

		public double MinDropDownWidth {
			get { return (double)this.GetValue(MinDropDownWidthProperty); }
			set { this.SetValue(MinDropDownWidthProperty, value); }
		}

		public object NullContent {
			get { return this.GetValue(NullContentProperty); }
			set { this.SetValue(NullContentProperty, value); }
		}

		public DataTemplate NullContentTemplate {
			get { return (DataTemplate)this.GetValue(NullContentTemplateProperty); }
			set { this.SetValue(NullContentTemplateProperty, value); }
		}

		public DataTemplateSelector NullContentTemplateSelector {
			get { return (DataTemplateSelector)this.GetValue(NullContentTemplateSelectorProperty); }
			set { this.SetValue(NullContentTemplateSelectorProperty, value); }
		}

		/// <summary>
		/// Locates the popup template part.
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			// The cast yields null if the template has no element with this name or if that
			// element is not a Popup.
			this.Popup = this.GetTemplateChild(PopupPartName) as Popup;
		}

		/// <summary>
		/// With no spinnable target, the event stays unhandled and CanExecute keeps its default of
		/// false, so the route goes on to ancestors that may handle the command.
		/// </summary>
		protected virtual void OnCanExecuteDecrementValue(CanExecuteRoutedEventArgs e) {
			ISpinnable spinnable = this.GetSpinnable();
			if (spinnable != null) {
				e.CanExecute = spinnable.CanDecrement;
				e.Handled = true;
			}
		}

		protected virtual void OnCanExecuteIncrementValue(CanExecuteRoutedEventArgs e) {
			ISpinnable spinnable = this.GetSpinnable();
			if (spinnable != null) {
				e.CanExecute = spinnable.CanIncrement;
				e.Handled = true;
			}
		}

		/// <summary>
		/// Nothing is done here, so CanExecute stays false and NullifyValue is disabled unless an
		/// override enables it.
		/// </summary>
		protected virtual void OnCanExecuteNullifyValue(CanExecuteRoutedEventArgs e) {
		}

		/// <summary>
		/// UIElementAutomationPeer.FromElement later returns this peer, which
		/// OnIsDropDownOpenPropertyValueChanged uses for expand/collapse events.
		/// </summary>
		protected override AutomationPeer OnCreateAutomationPeer() {
			return new PartEditBoxAutomationPeer(this);
		}

		protected virtual void OnDropDownClosed(RoutedEventArgs e) {
		}

		protected virtual void OnDropDownOpened(RoutedEventArgs e) {
		}

		/// <summary>
		/// Execution picks its target through GetSpinnable again rather than reusing the CanExecute
		/// result, so it acts on whatever holds focus at the moment it runs.
		/// </summary>
		protected virtual void OnExecutedDecrementValue(ExecutedRoutedEventArgs e) {
			ISpinnable spinnable = this.GetSpinnable();
			if (spinnable != null) {
				spinnable.Decrement();
				e.Handled = true;
			}
		}

		protected virtual void OnExecutedIncrementValue(ExecutedRoutedEventArgs e) {
			ISpinnable spinnable = this.GetSpinnable();
			if (spinnable != null) {
				spinnable.Increment();
				e.Handled = true;
			}
		}

		protected virtual void OnExecutedNullifyValue(ExecutedRoutedEventArgs e) {
		}

		protected virtual void OnIsCheckedChanged(bool oldValue, bool newValue) {
		}

		/// <summary>
		/// If the box itself receives keyboard focus, for example through the base Focus call,
		/// focus moves to its first focusable descendant. No filter is used here, so any focusable
		/// descendant can be chosen, not only parts.
		/// </summary>
		protected override void OnIsKeyboardFocusedChanged(DependencyPropertyChangedEventArgs e) {
			base.OnIsKeyboardFocusedChanged(e);

			if ((bool)e.NewValue) {
				UIElement element = VisualTreeHelperExtended.GetFirstFocusableDescendant(this);
				if (element != null)
					element.Focus();
			}
		}

		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e) {
			base.OnIsKeyboardFocusWithinChanged(e);

			// The drop-down closes only when focus has left both the box and the popup part. The
			// Popup check keeps it open while the user works inside the drop-down content. A null
			// Popup counts as having no focus.
			if (this.IsDropDownOpen && !this.IsKeyboardFocusWithin && ((this.Popup == null) || !this.Popup.IsKeyboardFocusWithin))
				this.CloseDropDown();

			// Gaining or losing focus within is one of the two inputs to the visibility coercion,
			// so the default items are re-evaluated here.
			this.UpdateDefaultItemsVisibility();
		}

		/// <summary>
		/// Events that were already handled are ignored, so a part that consumes a key keeps it.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e) {
			if (e.Handled)
				return;

			Key key = e.Key;
			// A key pressed together with Alt arrives as Key.System, with the real key in
			// SystemKey. Without this mapping, Alt+Down would never match below.
			if (key == Key.System)
				key = e.SystemKey;

			switch (key) {
				case Key.Escape:
					if (this.IsDropDownOpen) {
						this.CloseDropDown();
						e.Handled = true;
					}
					break;
				case Key.Up:
				case Key.Down:
					// Alt must be among the modifiers, so Alt+Shift+Down also opens the drop-down.
					// The check reads the coerced button visibility and does not look at
					// HasDropDownContent. Setting true while already open changes nothing and
					// raises no event.
					if ((this.DropDownButtonVisibility == Visibility.Visible) && ((e.KeyboardDevice.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)) {
						this.IsDropDownOpen = true;
						e.Handled = true;
					}
					break;
				case Key.F4:
					// F4 opens only with Alt absent, leaving Alt+F4 to the window.
					if ((this.DropDownButtonVisibility == Visibility.Visible) && ((e.KeyboardDevice.Modifiers & ModifierKeys.Alt) == 0)) {
						this.IsDropDownOpen = true;
						e.Handled = true;
					}
					break;
			}
		}

		/// <summary>
		/// Mouse enter and leave are the other input to the visibility coercion, alongside focus
		/// within.
		/// </summary>
		protected override void OnMouseEnter(MouseEventArgs e) {
			base.OnMouseEnter(e);
			this.UpdateDefaultItemsVisibility();
		}

		protected override void OnMouseLeave(MouseEventArgs e) {
			base.OnMouseLeave(e);
			this.UpdateDefaultItemsVisibility();
		}

		/// <summary>
		/// Clicks outside the box's own rectangle are ignored. For example, with ActualWidth 120
		/// and ActualHeight 22, a click at (130, 10) returns without changing focus.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
			base.OnMouseLeftButtonDown(e);
			if (e.Handled)
				return;

			Rect bounds = new Rect(0.0, 0.0, this.ActualWidth, this.ActualHeight);
			Point position = e.GetPosition(this);
			if (!bounds.Contains(position))
				return;

			// The click is marked handled before focusing. An element that already has focus
			// within is not focused again. If there is no focusable element under the pointer,
			// focus goes to the first element in traversal order.
			e.Handled = true;
			UIElement element = FocusHelper.GetFocusableElementAt(this, position);
			if (element != null) {
				if (!element.IsKeyboardFocusWithin)
					element.Focus();
			}
			else
				this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
		}

		protected override void OnPreviewMouseDown(MouseButtonEventArgs e) {
			base.OnPreviewMouseDown(e);

			// While the box holds capture with the drop-down open, a press whose original source
			// is the box itself is treated as a click outside. The click is swallowed and the
			// drop-down closes.
			if ((Mouse.Captured == this) && (e.OriginalSource == this) && this.IsDropDownOpen) {
				e.Handled = true;
				this.CloseDropDown();
			}
		}

		protected override void OnTemplateChanged(ControlTemplate oldTemplate, ControlTemplate newTemplate) {
			base.OnTemplateChanged(oldTemplate, newTemplate);
			// The old template's popup part must not be used after a template switch.
			// OnApplyTemplate sets the new one.
			this.Popup = null;
		}

		/// <summary>
		/// Gets the popup template part.
		/// </summary>
		protected Popup Popup {
			get { return this.popup; }
			private set { this.popup = value; }
		}

		public IndicatorVisibility PromptIndicatorVisibility {
			get { return (IndicatorVisibility)this.GetValue(PromptIndicatorVisibilityProperty); }
			set { this.SetValue(PromptIndicatorVisibilityProperty, value); }
		}

		/// <summary>
		/// Gets a relative source that finds the nearest ancestor <see cref="PartEditBox"/>.
		/// </summary>
		public static RelativeSource RelativeSource {
			// The instance is created on first access and then reused, so every caller of this
			// property gets the same object.
			get {
				if (relativeSource == null) {
					RelativeSource source = new RelativeSource();
					source.AncestorType = typeof(PartEditBox);
					relativeSource = source;
				}
				return relativeSource;
			}
		}

		/// <summary>
		/// Shows the about window for the product.
		/// </summary>
		public void ShowAboutWindow() {
			// Only works while the box is loaded, because the token exists only between Loaded and
			// Unloaded.
			if (this.licenseToken != null)
				this.licenseToken.ShowAboutWindow();
		}

		public SpinBehavior SpinBehavior {
			get { return (SpinBehavior)this.GetValue(SpinBehaviorProperty); }
			set { this.SetValue(SpinBehaviorProperty, value); }
		}

		public Visibility SpinnerInactiveVisibility {
			get { return (Visibility)this.GetValue(SpinnerInactiveVisibilityProperty); }
			set { this.SetValue(SpinnerInactiveVisibilityProperty, value); }
		}

		public Thickness SpinnerMargin {
			get { return (Thickness)this.GetValue(SpinnerMarginProperty); }
			set { this.SetValue(SpinnerMarginProperty, value); }
		}

		public int SpinnerPlacementOrder {
			get { return (int)this.GetValue(SpinnerPlacementOrderProperty); }
			set { this.SetValue(SpinnerPlacementOrderProperty, value); }
		}

		public ItemPlacementSlot SpinnerPlacementSlot {
			get { return (ItemPlacementSlot)this.GetValue(SpinnerPlacementSlotProperty); }
			set { this.SetValue(SpinnerPlacementSlotProperty, value); }
		}

		public DataTemplate SpinnerTemplate {
			get { return (DataTemplate)this.GetValue(SpinnerTemplateProperty); }
			set { this.SetValue(SpinnerTemplateProperty, value); }
		}

		public Visibility SpinnerVisibility {
			get { return (Visibility)this.GetValue(SpinnerVisibilityProperty); }
			set { this.SetValue(SpinnerVisibilityProperty, value); }
		}

		/// <summary>
		/// Updates the visibility of the check box, drop-down button and spinner.
		/// </summary>
		protected virtual void UpdateDefaultItemsVisibility() {
			// Calling CoerceValue reruns each coercion callback against the current focus and
			// mouse state. This is called after generation, on focus-within changes, on mouse
			// enter and leave, and whenever an inactive-visibility value changes.
			this.CoerceValue(CheckBoxVisibilityProperty);
			this.CoerceValue(DropDownButtonVisibilityProperty);
			this.CoerceValue(SpinnerVisibilityProperty);
		}

		/// <summary>
		/// A Part or PartGroup is included as a candidate but its children are skipped. Any other
		/// element is skipped but its children are searched, so the search finds the first part or
		/// group in visual order.
		/// </summary>
		private static VisualDescendantFilterBehavior FilterFocusableDescendant(DependencyObject element) {
			if ((element is Part) || (element is PartGroup))
				return VisualDescendantFilterBehavior.ContinueIncludeSelfSkipChildren;
			return VisualDescendantFilterBehavior.ContinueSkipSelfIncludeChildren;
		}
	}
}
