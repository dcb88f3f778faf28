namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using QuaneniaSoftware.Windows.Media;
	
	/// <summary>
	/// Provides common functionality found in controls with drop-down list-like behavior.
	/// </summary>
	public abstract class DropDownBehavior {
		
		/// <summary>
		/// Identifies the CloseOnEscapeKey dependency property.
		/// </summary>
		public static readonly DependencyProperty CloseOnEscapeKeyProperty =
			DependencyProperty.RegisterAttached("CloseOnEscapeKey", typeof(bool), typeof(DropDownBehavior), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(CloseOnEscapeKeyPropertyChanged)));
			
		/// <summary>
		/// Identifies the FocusOnOpen dependency property.
		/// </summary>
		public static readonly DependencyProperty FocusOnOpenProperty =
			DependencyProperty.RegisterAttached("FocusOnOpen", typeof(bool), typeof(DropDownBehavior), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(FocusOnOpenPropertyChanged)));
			
		/// <summary>
		/// Focuses the given element, or its first focusable descendant if the element itself is not focusable.
		/// </summary>
		/// <param name="element">The <see cref="UIElement"/> to focus.</param>
		private static void FocusChildOrElement(UIElement element) {
			// Validate
			if (element == null) return;
			if (!element.Focusable)
				element = VisualTreeHelperExtended.GetFirstFocusableDescendant(element);
			if (element == null) return;
			
			// Focus
			element.Focus();
		}
		
		/// <summary>
		/// Handles the <see cref="UIElement.IsVisibleChanged"/> event.
		/// </summary>
		/// <param name="obj">The source of the event.</param>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
		private static void Element_IsVisibleChanged(object obj, DependencyPropertyChangedEventArgs e) {
			bool newValue = (bool)e.NewValue;
			if (newValue) FocusChildOrElement(obj as UIElement);
		}
		
		/// <summary>
		/// Handles the <see cref="FocusOnOpenProperty"/> dependency property changing.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/> whose <see cref="FocusOnOpenProperty"/> value is changing.</param>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
		private static void FocusOnOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			UIElement element = d as UIElement;
			if (element == null) return;
			if ((bool)e.NewValue) {
				element.IsVisibleChanged += new DependencyPropertyChangedEventHandler(Element_IsVisibleChanged);
				if (element.IsVisible) FocusChildOrElement(element);
			}
			else
				element.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(Element_IsVisibleChanged);
		}
		
		/// <summary>
		/// Handles a key being pressed at the preview level.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The event data.</param>
		private static void Element_PreviewKeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Escape) {
				if (ClosePopup(sender as DependencyObject)) {
					e.Handled = true;
				}
			}
		}
		
		/// <summary>
		/// Handles the <see cref="CloseOnEscapeKeyProperty"/> dependency property changing.
		/// </summary>
		/// <param name="d">The <see cref="DependencyObject"/> whose <see cref="CloseOnEscapeKeyProperty"/> value is changing.</param>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
		private static void CloseOnEscapeKeyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			UIElement element = d as UIElement;
			if (element == null) return;
			if ((bool)e.NewValue)
				element.PreviewKeyDown += new KeyEventHandler(Element_PreviewKeyDown);
			else
				element.PreviewKeyDown -= new KeyEventHandler(Element_PreviewKeyDown);
		}
		
		/// <summary>
		/// Closes the ancestor popup of the given object.
		/// </summary>
		/// <param name="obj">The <see cref="DependencyObject"/> to search.</param>
		/// <returns>
		/// <see langword="true"/> if an ancestor popup was closed; otherwise, <see langword="false"/>.
		/// </returns>
		protected static bool ClosePopup(DependencyObject obj) {
			// Validate
			if (obj == null) return false;
			
			FrameworkElement rootVisual = obj as FrameworkElement;
			if ((rootVisual != null) && (!rootVisual.IsLoaded)) return false;
			
			Popup popup = VisualTreeHelperExtended.GetAncestorPopup(obj);
			if (popup == null) return false;
			
			UIElement placementTarget = null;
			if (popup.IsKeyboardFocusWithin) {
				placementTarget = popup.TemplatedParent as UIElement;
				if (placementTarget == null) placementTarget = popup.Parent as UIElement;
				if (placementTarget == null) placementTarget = popup.PlacementTarget;
			}
			
			popup.IsOpen = false;
			if (placementTarget != null) placementTarget.Focus();
			return true;
		}
		
		/// <summary>
		/// Gets the value of the <see cref="CloseOnEscapeKeyProperty"/> dependency property for the given <see cref="UIElement"/>.
		/// </summary>
		/// <param name="obj">The <see cref="UIElement"/> to get the value for.</param>
		/// <returns>The value of the <see cref="CloseOnEscapeKeyProperty"/> dependency property of the given <see cref="UIElement"/>.</returns>
		[SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
		public static bool GetCloseOnEscapeKey(UIElement obj) {
			if (obj == null) throw new ArgumentNullException("obj");
			return (bool)obj.GetValue(CloseOnEscapeKeyProperty);
		}
		
		/// <summary>
		/// Sets the value of the <see cref="CloseOnEscapeKeyProperty"/> dependency property for the given <see cref="UIElement"/>.
		/// </summary>
		/// <param name="obj">The <see cref="UIElement"/> to set the value for.</param>
		/// <param name="value">The new value.</param>
		[SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
		public static void SetCloseOnEscapeKey(UIElement obj, bool value) {
			if (obj == null) throw new ArgumentNullException("obj");
			obj.SetValue(CloseOnEscapeKeyProperty, value);
		}
		
		/// <summary>
		/// Gets the value of the <see cref="FocusOnOpenProperty"/> dependency property for the given <see cref="UIElement"/>.
		/// </summary>
		/// <param name="obj">The <see cref="UIElement"/> to get the value for.</param>
		/// <returns>The value of the <see cref="FocusOnOpenProperty"/> dependency property of the given <see cref="UIElement"/>.</returns>
		[SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
		public static bool GetFocusOnOpen(UIElement obj) {
			if (obj == null) throw new ArgumentNullException("obj");
			return (bool)obj.GetValue(FocusOnOpenProperty);
		}
		
		/// <summary>
		/// Sets the value of the <see cref="FocusOnOpenProperty"/> dependency property for the given <see cref="UIElement"/>.
		/// </summary>
		/// <param name="obj">The <see cref="UIElement"/> to set the value for.</param>
		/// <param name="value">The new value.</param>
		[SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
		public static void SetFocusOnOpen(UIElement obj, bool value) {
			if (obj == null) throw new ArgumentNullException("obj");
			obj.SetValue(FocusOnOpenProperty, value);
		}
	}
}
