/*
 * A Selector whose item containers are Expanders, keeping the selected index and the expanded
 * Expanders in step. Expanding a container selects it through a class handler, and each selection
 * change expands the selected container. Collapsing the selected container moves the selection to
 * another expanded one, or, when CanExpandMultiple is false, to index 0 or 1. When
 * CanExpandMultiple is false, expanding one container collapses the rest, and switching the
 * property to false keeps only the first expanded one. A license token lives from Loaded to
 * Unloaded, and it decides whether a selection past index 0 shows a message box.
 */
namespace QuaneniaSoftware.Windows.Controls.Navigation {
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "The contained disposable object is disposed on unload.")]
	public abstract class ExpanderBar : System.Windows.Controls.Primitives.Selector {
		/// <summary>
		/// Created anew on each Loaded, then disposed and cleared on Unloaded, so it is null before
		/// the first load and after unload; OnSelectionChanged and ShowAboutWindow both check for
		/// that.
		/// </summary>
		private QuaneniaSoftware.Products.QuaneniaLicenseToken licenseToken;
		/// <summary>
		/// Registered in the static constructor with a default of true and
		/// OnCanExpandMultipleChanged as its change callback.
		/// </summary>
		public static readonly System.Windows.DependencyProperty CanExpandMultipleProperty;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static ExpanderBar() {
			CanExpandMultipleProperty = System.Windows.DependencyProperty.Register(global::Module.a("",1), typeof(bool), typeof(ExpanderBar), new System.Windows.FrameworkPropertyMetadata(true, new System.Windows.PropertyChangedCallback(OnCanExpandMultipleChanged)));
			// Together with the Focusable override below, the bar itself takes no keyboard focus.
			System.Windows.Controls.Control.IsTabStopProperty.OverrideMetadata(typeof(ExpanderBar), new System.Windows.FrameworkPropertyMetadata(false));
			System.Windows.Controls.ItemsControl.ItemsPanelProperty.OverrideMetadata(typeof(ExplorerBar), new System.Windows.FrameworkPropertyMetadata(new System.Windows.Controls.ItemsPanelTemplate(new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.StackPanel)))));
			System.Windows.UIElement.FocusableProperty.OverrideMetadata(typeof(ExpanderBar), new System.Windows.FrameworkPropertyMetadata(false));
			System.Windows.UIElement.SnapsToDevicePixelsProperty.OverrideMetadata(typeof(ExpanderBar), new System.Windows.FrameworkPropertyMetadata(true));
			// Expander Collapsed and Expanded are bubbling events, so these class handlers also
			// see events from nested Expanders inside item content; each handler filters down to
			// this bar's own containers.
			System.Windows.EventManager.RegisterClassHandler(typeof(ExpanderBar), System.Windows.Controls.Expander.CollapsedEvent, new System.Windows.RoutedEventHandler(OnExpanderCollapsedEvent));
			System.Windows.EventManager.RegisterClassHandler(typeof(ExpanderBar), System.Windows.Controls.Expander.ExpandedEvent, new System.Windows.RoutedEventHandler(OnExpanderExpandedEvent));
			if (System.Windows.Interop.BrowserInteropHelper.IsBrowserHosted)
				new QuaneniaSoftware.Windows.Controls.Navigation.Themes.NavigationAssemblyThemedResourceDictionaryRegistrar().Register();
		}
		
		protected ExpanderBar() {
			// Added per instance so each bar gets and releases its own license token with its own
			// load lifetime.
			AddHandler(System.Windows.FrameworkElement.LoadedEvent, new System.Windows.RoutedEventHandler(this.OnLoaded));
			AddHandler(System.Windows.FrameworkElement.UnloadedEvent, new System.Windows.RoutedEventHandler(this.OnUnloaded));
		}

		/// <summary>
		/// Returns early when nothing is selected, when ContainerFromIndex gives null because the
		/// container is not generated yet, when the container is not an Expander, or when it is
		/// already expanded.
		/// </summary>
		private void ExpandSelectedItem() {
			if (SelectedIndex == -1)
				return;
			System.Windows.Controls.Expander expander = ItemContainerGenerator.ContainerFromIndex(SelectedIndex) as System.Windows.Controls.Expander;
			if ((expander == null) || (expander.IsExpanded))
				return;
			expander.IsExpanded = true;
		}
		
		/// <summary>
		/// Acts only on a change to false. It walks the containers in index order, keeps the first
		/// expanded one and collapses each later one; with items 1 and 3 expanded, item 3 is
		/// collapsed. Each collapse raises a Collapsed event that goes through
		/// OnExpanderCollapsedEvent.
		/// </summary>
		private static void OnCanExpandMultipleChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e) {
			ExpanderBar bar = (ExpanderBar)d;
			if (bar.CanExpandMultiple)
				return;

			bool foundExpanded = false;
			for (int index = 0; index < bar.Items.Count; index++) {
				System.Windows.Controls.Expander expander = bar.ItemContainerGenerator.ContainerFromIndex(index) as System.Windows.Controls.Expander;
				if ((expander == null) || (!expander.IsExpanded))
					continue;
				if (!foundExpanded)
					foundExpanded = true;
				else
					expander.IsExpanded = false;
			}
		}

		private static void OnExpanderCollapsedEvent(object sender, System.Windows.RoutedEventArgs e) {
			ExpanderBar bar = (ExpanderBar)sender;
			System.Windows.Controls.Expander expander = e.OriginalSource as System.Windows.Controls.Expander;
			if (expander == null)
				return;
			// Ignores Expanders that are not item containers of this bar, such as ones nested in
			// item content.
			if (System.Windows.Controls.ItemsControl.ItemsControlFromItemContainer(expander) != bar)
				return;

			int index = bar.ItemContainerGenerator.IndexFromContainer(expander);
			// Only collapsing the selected item matters; collapsing any other item leaves the
			// selection as it is.
			if (bar.SelectedIndex != index)
				return;
			bar.ExpandItemIfAllExpandersCollapsed(index);
		}

		/// <summary>
		/// Selecting before collapsing the others matters: the previously selected Expander is no
		/// longer selected when its Collapsed event arrives, so OnExpanderCollapsedEvent leaves the
		/// new selection alone. The OnSelectionChanged call that follows finds this Expander
		/// already expanded and does nothing.
		/// </summary>
		private static void OnExpanderExpandedEvent(object sender, System.Windows.RoutedEventArgs e) {
			ExpanderBar bar = (ExpanderBar)sender;
			System.Windows.Controls.Expander expander = e.OriginalSource as System.Windows.Controls.Expander;
			if (expander == null)
				return;
			if (System.Windows.Controls.ItemsControl.ItemsControlFromItemContainer(expander) != bar)
				return;

			int index = bar.ItemContainerGenerator.IndexFromContainer(expander);
			// IndexFromContainer gives -1 for a container it does not know; the selection then
			// stays, but the others are still collapsed below.
			if ((index != -1) && (bar.SelectedIndex != index))
				bar.SelectedIndex = index;

			if (bar.CanExpandMultiple)
				return;

			for (int otherIndex = 0; otherIndex < bar.Items.Count; otherIndex++) {
				System.Windows.Controls.Expander otherExpander = bar.ItemContainerGenerator.ContainerFromIndex(otherIndex) as System.Windows.Controls.Expander;
				if ((otherExpander != null) && (otherExpander.IsExpanded) && (otherExpander != expander))
					otherExpander.IsExpanded = false;
			}
		}

		/// <summary>
		/// Expanding here catches a selection that was set before its container existed.
		/// </summary>
		private void OnLoaded(object sender, System.Windows.RoutedEventArgs e) {licenseToken = new QuaneniaSoftware.Products.Navigation.NavigationLicenseToken(this);ExpandSelectedItem();}

		private void OnUnloaded(object sender, System.Windows.RoutedEventArgs e) {if (licenseToken != null) {licenseToken.Dispose();licenseToken = null;}}

		/// <summary>
		/// Chooses the selection after the item at index stops being expanded, or for index -1 from
		/// InitializeSelection. The lowest other expanded container wins; failing that, it always
		/// ends up as -1 when CanExpandMultiple is true. Example with three items, index 0
		/// collapsed, nothing else expanded and CanExpandMultiple false: newIndex becomes 1, which
		/// OnSelectionChanged then expands.
		/// </summary>
		private void ExpandItemIfAllExpandersCollapsed(int index) {
			int newIndex = -1;
			for (int otherIndex = 0; otherIndex < Items.Count; otherIndex++) {
				if (otherIndex == index)
					continue;
				System.Windows.Controls.Expander expander = ItemContainerGenerator.ContainerFromIndex(otherIndex) as System.Windows.Controls.Expander;
				if ((expander != null) && (expander.IsExpanded)) {
					newIndex = otherIndex;
					break;
				}
			}

			// Falls back to 0, or to 1 when index is 0. A single item with index 0 ends with -1,
			// which clears the selection.
			if ((newIndex == -1) && (!CanExpandMultiple)) {
				if ((Items.Count > 0) && (index != 0))
					newIndex = 0;
				else if ((Items.Count > 1) && (index != 1))
					newIndex = 1;
			}

			SelectedIndex = newIndex;
		}

		public bool CanExpandMultiple {get => (bool)GetValue(CanExpandMultipleProperty);set => SetValue(CanExpandMultipleProperty, value);}

		/// <summary>
		/// Subclasses may return an Expander subtype; the handlers only need an Expander.
		/// </summary>
		protected override System.Windows.DependencyObject GetContainerForItemOverride()=>new System.Windows.Controls.Expander();

		/// <summary>
		/// Index -1 excludes nothing. This always overwrites any SelectedIndex set before the
		/// template was applied.
		/// </summary>
		protected virtual void InitializeSelection()=>ExpandItemIfAllExpandersCollapsed(-1);

		protected override bool IsItemItsOwnContainerOverride(object item)=>item is System.Windows.Controls.Expander;

		public override void OnApplyTemplate() {base.OnApplyTemplate();InitializeSelection();}

		protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()=>new QuaneniaSoftware.Windows.Controls.Navigation.Automation.Peers.ExpanderBarAutomationPeer(this);

		/// <summary>
		/// The message appears only when all of these hold: the bar is loaded, a token exists, it
		/// is not valid, it is not flagged IsUnlicensedProduct, and the selection is past the first
		/// item. Selecting index 0 or clearing the selection never shows it.
		/// </summary>
		protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e) {
			base.OnSelectionChanged(e);
			ExpandSelectedItem();

			if (!IsLoaded)
				return;
			if (licenseToken == null)
				return;
			if (licenseToken.IsValid)
				return;
			if (licenseToken.IsUnlicensedProduct)
				return;
			if (SelectedIndex <= 0)
				return;

			string message = global::Module.a("",17);
			// When browser-hosted, a second paragraph follows after a blank line.
			if (System.Windows.Interop.BrowserInteropHelper.IsBrowserHosted)
				message = message + System.Environment.NewLine + System.Environment.NewLine + global::Module.a("",17);
			System.Windows.MessageBox.Show(message, global::Module.a("",17), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
		}

		/// <summary>
		/// Does nothing before the first load and after unload, since the token exists only between
		/// them.
		/// </summary>
		public void ShowAboutWindow() { if (licenseToken != null) licenseToken.ShowAboutWindow(); }
	}
}
