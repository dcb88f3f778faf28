namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Provides common functionality found in controls with drop-down list-like behavior.
	/// </summary>
	public abstract class EnumListBoxDropDownBehavior : DropDownBehavior {
		
		/// <summary>
		/// Identifies the CloseOnSingleSelection dependency property.
		/// </summary>
		public static readonly DependencyProperty CloseOnSingleSelectionProperty =
			DependencyProperty.RegisterAttached("CloseOnSingleSelection", typeof(bool), typeof(EnumListBoxDropDownBehavior), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(CloseOnSingleSelectionPropertyChanged)));
		
		/// <summary>
		/// Handles the <see cref="CloseOnSingleSelectionProperty"/> dependency property changing.
		/// </summary>
		/// <param name="d">The <see cref="EnumListBox"/> whose <see cref="CloseOnSingleSelectionProperty"/> value is changing.</param>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
		private static void CloseOnSingleSelectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			EnumListBox listBox = d as EnumListBox;
			if (listBox == null) return;
			
			bool doHandle = GetCloseOnSingleSelection(listBox);
			if (doHandle)
				listBox.SelectionChanged += new SelectionChangedEventHandler(ListBox_SelectionChanged);
			else
				listBox.SelectionChanged -= new SelectionChangedEventHandler(ListBox_SelectionChanged);
		}
		
		/// <summary>
		/// Handles the <see cref="Selector.SelectionChanged"/> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="SelectionChangedEventArgs"/> that contains the event data.</param>
		private static void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			EnumListBox listBox = sender as EnumListBox;
			if (listBox == null) return;
			
			if (listBox.SelectionMode == SelectionMode.Single) {
				if (GetCloseOnSingleSelection(listBox)) {
					if (DropDownBehavior.ClosePopup(sender as DependencyObject)) {
						e.Handled = true;
					}
				}
			}
		}
		
		/// <summary>
		/// Gets the value of the <see cref="CloseOnSingleSelectionProperty"/> dependency property for the given <see cref="UIElement"/>.
		/// </summary>
		/// <param name="obj">The <see cref="EnumListBox"/> to get the value for.</param>
		/// <returns>The value of the <see cref="CloseOnSingleSelectionProperty"/> dependency property of the given <see cref="EnumListBox"/>.</returns>
		[SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
		public static bool GetCloseOnSingleSelection(EnumListBox obj) {
			if (obj == null) throw new ArgumentNullException("obj");
			return (bool)obj.GetValue(CloseOnSingleSelectionProperty);
		}
	
		/// <summary>
		/// Sets the value of the <see cref="CloseOnSingleSelectionProperty"/> dependency property for the given <see cref="EnumListBox"/>.
		/// </summary>
		/// <param name="obj">The <see cref="EnumListBox"/> to set the value for.</param>
		/// <param name="value">The new value.</param>
		[SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
		public static void SetCloseOnSingleSelection(EnumListBox obj, bool value) {
			if (obj == null) throw new ArgumentNullException("obj");
			obj.SetValue(CloseOnSingleSelectionProperty, value);
		}
	}
}
