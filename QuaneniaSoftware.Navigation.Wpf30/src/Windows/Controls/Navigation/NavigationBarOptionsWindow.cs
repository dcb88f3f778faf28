/*
 * Builds a dialog that lists a NavigationBar's panes as checkable items, lets the user reorder
 * them or reset them to their defaults, and writes the order and visibility back to the bar only
 * when OK is pressed. The constructor loads the XAML through InitializeComponent, and Connect
 * fills paneListBox and the move buttons and hooks every handler. OnApplyTemplate fills
 * visibilityNavigationPanes from the bar's generated containers, then
 * BindVisibilityNavigationPanes binds the list, selects a pane and refreshes the buttons. Each
 * move or selection change ends in UpdateEnabledStates, so the move buttons track the selected
 * index.
 */
namespace QuaneniaSoftware.Windows.Controls.Navigation {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using System.Resources;
	using System.Windows;
	using System.Windows.Markup;
	using System.Windows.Controls;

	using Products.Navigation;
	using Windows.Controls.Navigation.Primitives;
	using Windows;

	/// <summary>
	/// Provides a default configuration window for a <see cref="NavigationBar"/>.
	/// </summary>
	[SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", MessageId = "IComponentConnector.Connect")]
	internal class NavigationBarOptionsWindow : Window, System.Windows.Markup.IComponentConnector {

		/// <summary>
		/// The bar being edited; it is read when the list is built and replaced wholesale by
		/// Restore.
		/// </summary>
		private NavigationBar	navigationBar;	// The NavigationBar

		/// <summary>
		/// Assigned by Connect when the XAML loads, so it stays null until InitializeComponent has
		/// run.
		/// </summary>
		internal ListBox	paneListBox;
		internal Button		moveUpButton;
		internal Button		moveDownButton;

		/// <summary>
		/// Keeps InitializeComponent from loading the XAML more than once per instance.
		/// </summary>
		private bool		contentLoaded;
		/// <summary>
		/// Orders items by their pane's DefaultSortOrder; only the Reset handler uses it.
		/// </summary>
		private class NavigationPaneDefaultSortOrderComparer : IComparer<NavigationBarOptionsWindowItem> {

			public int Compare(NavigationBarOptionsWindowItem x, NavigationBarOptionsWindowItem y) {
				return x.Pane.DefaultSortOrder.CompareTo(y.Pane.DefaultSortOrder);
			}
		}

		/// <summary>
		/// Working copy edited by the dialog; the bar itself is untouched until OK.
		/// </summary>
		private DeferrableObservableCollection<NavigationBarOptionsWindowItem> visibilityNavigationPanes = new DeferrableObservableCollection<NavigationBarOptionsWindowItem>();

		/// <summary>
		/// Initializes a new instance of the <see cref="NavigationBarOptionsWindow"/> class.
		/// </summary>
		internal NavigationBarOptionsWindow(NavigationBar navigationBar) : base() {
			this.navigationBar = navigationBar;
			// Formats the bar's title into the window title string, whose default text is "'{0}'
			// Options", so a bar titled Mail gives 'Mail' Options.
			this.Title = SR.GetString(SRName.UINavigationBarOptionsWindowTitle, navigationBar.Title);
			InitializeComponent();
		}

		/// <summary>
		/// Binds the list of visibility options.
		/// </summary>
		private void BindVisibilityNavigationPanes() {
			this.paneListBox.ItemsSource = visibilityNavigationPanes;
			// Selects the first expanded pane; with three items where only item 1 is expanded,
			// SelectedIndex becomes 1, and if none is expanded the selection is left as it was.
			for (int i = 0; i < visibilityNavigationPanes.Count; i++) {
				if (visibilityNavigationPanes[i].Pane.IsExpanded) {
					this.paneListBox.SelectedIndex = i;
					break;
				}
			}
			this.UpdateEnabledStates();
		}

		/// <summary>
		/// Restores the configuration.
		/// </summary>
		/// <param name="visiblePanes">The visible panes.</param>
		private void Restore(ICollection<NavigationPane> visiblePanes) {
			// Captured before ItemsSource is replaced so the same pane can be selected again
			// afterwards.
			NavigationPane selectedPane = navigationBar.SelectedItem as NavigationPane;
			// WPF refuses to set ItemsSource while Items holds direct children, so those are
			// cleared first.
			if (navigationBar.ItemsSource == null) navigationBar.Items.Clear();
			// The list holds every pane in the dialog's order; hidden panes stay in it as
			// Collapsed rather than being removed.
			navigationBar.ItemsSource = visiblePanes;

			if (selectedPane != null) navigationBar.SelectedItem = selectedPane;
		}

		/// <summary>
		/// Called when the event is raised against the OK button.
		/// </summary>
		private void OnOKButtonClick(object sender, RoutedEventArgs e) {
			List<NavigationPane> visiblePanes = new List<NavigationPane>();
			for (int i = 0; i < visibilityNavigationPanes.Count; i++) {
				NavigationPane pane = visibilityNavigationPanes[i].Pane;
				// A checked item becomes Visible and an unchecked one Collapsed.
				pane.Visibility = (visibilityNavigationPanes[i].Active ? Visibility.Visible : Visibility.Collapsed);
				visiblePanes.Add(pane);
			}
			Restore(visiblePanes);
			this.Close();
		}

		/// <summary>
		/// Called when the event is raised against the MoveUp button.
		/// </summary>
		private void OnMoveUpButtonClick(object sender, RoutedEventArgs e) {
			// Index 0 cannot move up, and -1 means nothing is selected.
			if (this.paneListBox.SelectedIndex > 0) {
				visibilityNavigationPanes.Move(this.paneListBox.SelectedIndex, this.paneListBox.SelectedIndex - 1);
			}
			UpdateEnabledStates();
		}

		/// <summary>
		/// Called when the event is raised against the MoveDown button.
		/// </summary>
		private void OnMoveDownButtonClick(object sender, RoutedEventArgs e) {
			// With four items, index 3 is last and is skipped, while index 2 swaps with 3.
			if ((this.paneListBox.SelectedIndex >= 0) && (this.paneListBox.SelectedIndex < this.paneListBox.Items.Count - 1)) {
				visibilityNavigationPanes.Move(this.paneListBox.SelectedIndex, this.paneListBox.SelectedIndex + 1);
			}
			UpdateEnabledStates();
		}

		/// <summary>
		/// Called when the selection in the PaneListBox changes.
		/// </summary>
		private void OnPaneListBoxSelectionChangedClick(object sender, SelectionChangedEventArgs e) {
			UpdateEnabledStates();
		}

		/// <summary>
		/// Called when the event is raised against the Reset button.
		/// </summary>
		private void OnResetButtonClick(object sender, RoutedEventArgs e) {
			List<NavigationBarOptionsWindowItem> visibilityNavigationPanesCopy = new List<NavigationBarOptionsWindowItem>();
			foreach (NavigationBarOptionsWindowItem pane in this.visibilityNavigationPanes) {
				// Checked state is restored from each pane's DefaultVisibility before the order is
				// reset.
				pane.Active = (pane.Pane.DefaultVisibility == Visibility.Visible);
				visibilityNavigationPanesCopy.Add(pane);
			}
			visibilityNavigationPanesCopy.Sort(new NavigationPaneDefaultSortOrderComparer());
			// Reset the collection
			visibilityNavigationPanes.Clear();
			// Refilled in DefaultSortOrder so the bound list shows the default order.
			foreach (NavigationBarOptionsWindowItem pane in visibilityNavigationPanesCopy) {
				visibilityNavigationPanes.Add(pane);
			}

			// Rebinding reselects the first expanded pane and refreshes the buttons.
			BindVisibilityNavigationPanes();
		}

		/// <summary>
		/// Updates the enabled state of the various buttons.
		/// </summary>
		private void UpdateEnabledStates() {
			this.moveUpButton.IsEnabled = ((this.paneListBox.SelectedIndex > 0));
			// Mirrors the move handlers' checks; with a single item selected at index 0 both
			// buttons are disabled.
			this.moveDownButton.IsEnabled = ((this.paneListBox.SelectedIndex >= 0) && (this.paneListBox.SelectedIndex < this.paneListBox.Items.Count - 1));
		}

		/// <summary>
		/// Called when template parts are connected.
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();

			// Prepare the panes
			visibilityNavigationPanes.Clear();
			// Reads containers rather than items, so panes given directly or through ItemsSource
			// are both found; entries whose container is not a NavigationPane are skipped.
			for (int i = 0; i < navigationBar.Items.Count; i++) {
				NavigationPane pane = navigationBar.ItemContainerGenerator.ContainerFromIndex(i) as NavigationPane;
				if (pane != null) {
					NavigationBarOptionsWindowItem item = new NavigationBarOptionsWindowItem();
					item.Pane = pane;
					item.Active = (pane.Visibility == Visibility.Visible);
					item.Title = pane.Title;
					visibilityNavigationPanes.Add(item);
				}
			}
			BindVisibilityNavigationPanes();
		}

		/// <summary>
		/// InitializeComponent
		/// </summary>
		[DebuggerNonUserCode]
		public void InitializeComponent() {
			if (contentLoaded) return;

			contentLoaded = true;
			Uri resourceLocator = new Uri("/QuaneniaSoftware.Shared.Wpf30;component/Source/Navigation/NavigationBarOptionsWindow.xaml", UriKind.Relative);
			System.Windows.Application.LoadComponent(this, resourceLocator);
		}

		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		[DebuggerNonUserCode]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
			// Ids follow the XAML: 1 list, 2 move up, 3 move down, 4 reset, 5 OK; only the first
			// three are kept in fields.
			switch (connectionId) {
				case 1:
					this.paneListBox = ((ListBox)(target));
					this.paneListBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnPaneListBoxSelectionChangedClick);
					return;
				case 2:
					this.moveUpButton = ((Button)(target));
					this.moveUpButton.Click += new System.Windows.RoutedEventHandler(this.OnMoveUpButtonClick);
					return;
				case 3:
					this.moveDownButton = ((Button)(target));
					this.moveDownButton.Click += new System.Windows.RoutedEventHandler(this.OnMoveDownButtonClick);
					return;
				case 4:
					((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnResetButtonClick);
					return;
				case 5:
					((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnOKButtonClick);
					return;
				default:
					// Any other id just marks the content as loaded.
					this.contentLoaded = true;
					return;
			}
		}
	}
}
