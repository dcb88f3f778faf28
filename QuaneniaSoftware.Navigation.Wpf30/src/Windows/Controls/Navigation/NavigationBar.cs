namespace QuaneniaSoftware.Windows.Controls.Navigation
{
	using QuaneniaSoftware.Windows.Data;
	using QuaneniaSoftware.Windows.Controls.Navigation.Primitives;
	using QuaneniaSoftware.Windows.Media;
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Automation.Peers;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using System.Windows.Media;

	/// <summary>
	/// Represents a bar that can host multiple panes, optionally displaying pane content for the selected pane. Only a single pane can be selected at a time.
	/// </summary>
	[TemplatePart(Name = "PART_ContentArea", Type = typeof(UIElement))]
	[TemplatePart(Name = "PART_Splitter", Type = typeof(NavigationBarSplitter))]
	public class NavigationBar : ExpanderBar {

		#region Private
		/// <summary>
		/// Identifies the PART_ContentArea template part.
		/// </summary>
		private const string ContentAreaPartName = "PART_ContentArea";
		/// <summary>
		/// Identifies the PART_Splitter template part.
		/// </summary>
		private const string SplitterPartName = "PART_Splitter";
		// Template parts
		private NavigationBarSplitter splitter;
		#endregion

		#region Events
		#region CustomizeButtonClick

		/// <summary>
		/// Identifies the CustomizeButtonClick routed event.
		/// </summary>
		public static readonly RoutedEvent CustomizeButtonClickEvent = EventManager.RegisterRoutedEvent("CustomizeButtonClick", RoutingStrategy.Bubble, typeof(EventHandler<ContextMenuItemRoutedEventArgs>), typeof(NavigationBar));

		/// <summary>
		/// Occurs when the customize button is clicked, allowing for customization of the ContextMenu it will display.
		/// </summary>
		[Description("Occurs when the customize button is clicked, allowing for customization of the ContextMenu it will display.")]
		public event EventHandler<ContextMenuItemRoutedEventArgs> CustomizeButtonClick {
			add { AddHandler(NavigationBar.CustomizeButtonClickEvent, value); }
			remove { RemoveHandler(NavigationBar.CustomizeButtonClickEvent, value); }
		}

		#endregion
		#region Expanded

		/// <summary>
		/// Identifies the Expanded routed event.
		/// </summary>
		public static readonly RoutedEvent ExpandedEvent = EventManager.RegisterRoutedEvent("Expanded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NavigationBar));

		/// <summary>
		/// Occurs when the IsMinimized property changes to false.
		/// </summary>
		[Description("Occurs when the IsMinimized property changes to false.")]
		public event RoutedEventHandler Expanded {
			add { AddHandler(NavigationBar.ExpandedEvent, value); }
			remove { RemoveHandler(NavigationBar.ExpandedEvent, value); }
		}

		#endregion
		#region Minimized

		/// <summary>
		/// Identifies the Minimized routed event.
		/// </summary>
		public static readonly RoutedEvent MinimizedEvent = EventManager.RegisterRoutedEvent("Minimized", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NavigationBar));

		/// <summary>
		/// Occurs when the IsMinimized property changes to true.
		/// </summary>
		[Description("Occurs when the IsMinimized property changes to true.")]
		public event RoutedEventHandler Minimized {
			add { AddHandler(NavigationBar.MinimizedEvent, value); }
			remove { RemoveHandler(NavigationBar.MinimizedEvent, value); }
		}

		#endregion
		#region PopupClosed

		/// <summary>
		/// Identifies the PopupClosed routed event.
		/// </summary>
		public static readonly RoutedEvent PopupClosedEvent = EventManager.RegisterRoutedEvent("PopupClosed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NavigationBar));

		/// <summary>
		/// Occurs when the IsPopupOpen property changes to false.
		/// </summary>
		[Description("Occurs when the IsPopupOpen property changes to false.")]
		public event RoutedEventHandler PopupClosed {
			add { AddHandler(NavigationBar.PopupClosedEvent, value); }
			remove { RemoveHandler(NavigationBar.PopupClosedEvent, value); }
		}

		#endregion
		#region PopupOpened

		/// <summary>
		/// Identifies the PopupOpened routed event.
		/// </summary>
		public static readonly RoutedEvent PopupOpenedEvent = EventManager.RegisterRoutedEvent("PopupOpened", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NavigationBar));

		/// <summary>
		/// Occurs when the IsPopupOpen property changes to true.
		/// </summary>
		[Description("Occurs when the IsPopupOpen property changes to true.")]
		public event RoutedEventHandler PopupOpened {
			add { AddHandler(NavigationBar.PopupOpenedEvent, value); }
			remove { RemoveHandler(NavigationBar.PopupOpenedEvent, value); }
		}

		#endregion
		#endregion
		
		#region Private Field Declarations
		
		#region MaxPopupHeightPropertyKey
		
		/// <summary>
		/// Identifies the <see cref="MaxPopupHeight"/> dependency property.
		/// </summary>
		private static readonly DependencyPropertyKey MaxPopupHeightPropertyKey =
			DependencyProperty.RegisterReadOnly("MaxPopupHeight", typeof(double), typeof(NavigationBar), new FrameworkPropertyMetadata(double.NaN), ValidationHelper.ValidateDoubleIsPositiveOrNaN);

		#endregion

		#region SelectedPanePropertyKey

		/// <summary>
		/// Identifies the <see cref="SelectedPane"/> dependency property.
		/// </summary>
		private static readonly DependencyPropertyKey SelectedPanePropertyKey =
			DependencyProperty.RegisterReadOnly("SelectedPane", typeof(NavigationPane), typeof(NavigationBar), new FrameworkPropertyMetadata(null));

		#endregion

		#endregion
		
		#region Public Dependency Properties
		#region ArePanesVisibleProperty
		
		/// <summary>
		/// Identifies the ArePanesVisible dependency property.
		/// </summary>
		/// <value>The identifier for the <see cref="NavigationBar.ArePanesVisible"/> dependency property.</value>
		public static readonly DependencyProperty ArePanesVisibleProperty = DependencyProperty.Register("ArePanesVisible", typeof(bool), typeof(NavigationBar), new FrameworkPropertyMetadata(true));

		#endregion
		#region ContentWidthProperty
		
		/// <summary>
		/// Identifies the ContentWidth dependency property.
		/// </summary>
		public static readonly DependencyProperty ContentWidthProperty = DependencyProperty.Register("ContentWidth", typeof(double), typeof(NavigationBar), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure), ValidationHelper.ValidateDoubleIsPositiveOrNaN);

		#endregion
		#region HeaderFontSizeProperty
		
		/// <summary>
		/// Identifies the HeaderFontSize dependency property.
		/// </summary>
		public static readonly DependencyProperty HeaderFontSizeProperty = DependencyProperty.Register("HeaderFontSize", typeof(double), typeof(NavigationBar), new FrameworkPropertyMetadata(double.NaN, null, new CoerceValueCallback(HeaderFontSizeProperty_CoerceValue)), ValidationHelper.ValidateDoubleIsPositiveOrNaN);

		private static object HeaderFontSizeProperty_CoerceValue(DependencyObject d, object baseValue) {
			NavigationBar instance = (NavigationBar)d;
			// Check for NaN
			if (double.IsNaN((double)baseValue))
				return instance.FontSize * 1.4;
			return baseValue;
		}

		#endregion
		#region IsCustomizationEnabledProperty
		
		/// <summary>
		/// Identifies the IsCustomizationEnabled dependency property.
		/// </summary>
		public static readonly DependencyProperty IsCustomizationEnabledProperty = DependencyProperty.Register("IsCustomizationEnabled", typeof(bool), typeof(NavigationBar), new FrameworkPropertyMetadata(true, new PropertyChangedCallback(IsCustomizationEnabledProperty_Changed)));
		
		#endregion
		#region IsMinimizableProperty
		
		/// <summary>
		/// Identifies the IsMinimizable dependency property.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Minimizable")]
		public static readonly DependencyProperty IsMinimizableProperty = DependencyProperty.Register("IsMinimizable", typeof(bool), typeof(NavigationBar), new FrameworkPropertyMetadata(true, new PropertyChangedCallback(IsMinimizableProperty_Changed)));

		#endregion
		#region IsMinimizedProperty
		
		/// <summary>
		/// Identifies the IsMinimized dependency property.
		/// </summary>
		public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register("IsMinimized", typeof(bool), typeof(NavigationBar), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsMinimizedProperty_Changed)));

		#endregion
		#region IsPopupEnabledProperty
		
		/// <summary>
		/// Identifies the IsPopupEnabled dependency property.
		/// </summary>
		public static readonly DependencyProperty IsPopupEnabledProperty = DependencyProperty.Register("IsPopupEnabled", typeof(bool), typeof(NavigationBar), new FrameworkPropertyMetadata(true));

		#endregion
		#region IsPopupOpenProperty
		
		/// <summary>
		/// Identifies the IsPopupOpen dependency property.
		/// </summary>
		public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register("IsPopupOpen", typeof(bool), typeof(NavigationBar), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsPopupOpenProperty_Changed)));

		#endregion
		#region MaxLargePaneCountProperty
		
		/// <summary>
		/// Identifies the MaxLargePaneCount dependency property.
		/// </summary>
		public static readonly DependencyProperty MaxLargePaneCountProperty = DependencyProperty.Register("MaxLargePaneCount", typeof(int), typeof(NavigationBar), new FrameworkPropertyMetadata(5, new PropertyChangedCallback(MaxLargePaneCountProperty_Changed)), ValidationHelper.ValidateInt32IsPositive);

		#endregion
		#region MaxPopupHeightProperty
		
		/// <summary>
		/// Identifies the MaxPopupHeight dependency property.
		/// </summary>
		public static readonly DependencyProperty MaxPopupHeightProperty = NavigationBar.MaxPopupHeightPropertyKey.DependencyProperty;

		#endregion
		#region MinimizesLeftProperty

		/// <summary>
		/// Identifies the MinimizesLeft dependency property.
		/// </summary>
		public static readonly DependencyProperty MinimizesLeftProperty = DependencyProperty.Register("MinimizesLeft", typeof(bool), typeof(NavigationBar), new FrameworkPropertyMetadata(true));

		#endregion
		#region PopupResizeModeProperty
		
		/// <summary>
		/// Identifies the PopupResizeMode dependency property.
		/// </summary>
		public static readonly DependencyProperty PopupResizeModeProperty = DependencyProperty.Register("PopupResizeMode", typeof(ControlResizeMode), typeof(NavigationBar), new FrameworkPropertyMetadata(ControlResizeMode.Both));

		#endregion
		#region SelectedPaneProperty

		/// <summary>
		/// Identifies the SelectedPane dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedPaneProperty = NavigationBar.SelectedPanePropertyKey.DependencyProperty;

		#endregion
		#region TitleProperty
		
		/// <summary>
		/// Identifies the Title dependency property.
		/// </summary>
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(NavigationBar), new FrameworkPropertyMetadata(""));

		#endregion
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes the <see cref="NavigationBar"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static NavigationBar() {
			ExpanderBar.CanExpandMultipleProperty.OverrideMetadata(typeof(NavigationBar), new FrameworkPropertyMetadata(false, null, new CoerceValueCallback(CanExpandMultipleProperty_CoerceValue)));
			DefaultStyleKeyProperty.OverrideMetadata(typeof(NavigationBar), new FrameworkPropertyMetadata(typeof(NavigationBar)));
			ItemsPanelProperty.OverrideMetadata(typeof(NavigationBar), new FrameworkPropertyMetadata(new ItemsPanelTemplate(new FrameworkElementFactory(typeof(NavigationBarPanel)))));
			FocusableProperty.OverrideMetadata(typeof(NavigationBar), new FrameworkPropertyMetadata(true));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NavigationBar"/> class.
		/// </summary>
		public NavigationBar() {
			this.ItemContainerGenerator.StatusChanged += new EventHandler(this.OnItemContainerGeneratorStatusChanged);
			this.CoerceValue(HeaderFontSizeProperty);
		}

		#endregion
	
		#region Public CLR Properties

		#region ArePanesVisible

		/// <summary>
		/// Represents a value indicating whether pane content is visible.
		/// </summary>
		public bool ArePanesVisible {
			get { return (bool)this.GetValue(NavigationBar.ArePanesVisibleProperty); }
			set { this.SetValue(NavigationBar.ArePanesVisibleProperty, value); }
		}

		#endregion
		#region ContentWidth

		/// <summary>
		/// Represents the width of the content area.
		/// </summary>
		public double ContentWidth {
			get { return (double)this.GetValue(NavigationBar.ContentWidthProperty); }
			set { this.SetValue(NavigationBar.ContentWidthProperty, value); }
		}

		#endregion
		#region HeaderFontSize

		/// <summary>
		/// Represents the size of the font to use for pane headers.
		/// </summary>
		public double HeaderFontSize {
			get { return (double)this.GetValue(NavigationBar.HeaderFontSizeProperty); }
			set { this.SetValue(NavigationBar.HeaderFontSizeProperty, value); }
		}

		#endregion
		#region IsCustomizationEnabled

		/// <summary>
		/// Represents a value indicating whether customization is enabled.
		/// </summary>
		public bool IsCustomizationEnabled {
			get { return (bool)this.GetValue(NavigationBar.IsCustomizationEnabledProperty); }
			set { this.SetValue(NavigationBar.IsCustomizationEnabledProperty, value); }
		}

		#endregion
		#region IsMinimizable

		/// <summary>
		/// Represents a value indicating whether panes can be minimized.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Minimizable")]
		public bool IsMinimizable {
			get { return (bool)this.GetValue(NavigationBar.IsMinimizableProperty); }
			set { this.SetValue(NavigationBar.IsMinimizableProperty, value); }
		}

		#endregion
		#region IsMinimized

		/// <summary>
		/// Represents a value indicating whether panes are minimized.
		/// </summary>
		public bool IsMinimized {
			get { return (bool)this.GetValue(NavigationBar.IsMinimizedProperty); }
			set { this.SetValue(NavigationBar.IsMinimizedProperty, value); }
		}

		#endregion
		#region IsPopupEnabled

		/// <summary>
		/// Represents a value indicating whether a popup can be displayed from the navigation bar.
		/// </summary>
		public bool IsPopupEnabled {
			get { return (bool)this.GetValue(NavigationBar.IsPopupEnabledProperty); }
			set { this.SetValue(NavigationBar.IsPopupEnabledProperty, value); }
		}

		#endregion
		#region IsPopupOpen

		/// <summary>
		/// Represents a value indicating whether the popup of the navigation bar is open.
		/// </summary>
		public bool IsPopupOpen {
			get { return (bool)this.GetValue(NavigationBar.IsPopupOpenProperty); }
			set { this.SetValue(NavigationBar.IsPopupOpenProperty, value); }
		}

		#endregion
		#region MaxLargePaneCount

		/// <summary>
		/// Represents the maximum number of panes in the large size.
		/// </summary>
		public int MaxLargePaneCount {
			get { return (int)this.GetValue(NavigationBar.MaxLargePaneCountProperty); }
			set { this.SetValue(NavigationBar.MaxLargePaneCountProperty, value); }
		}

		#endregion
		#region MaxPopupHeight

		/// <summary>
		/// Gets the maximum height of the popup.
		/// </summary>
		public double MaxPopupHeight {
			get { return (double)this.GetValue(NavigationBar.MaxPopupHeightProperty); }
			private set { this.SetValue(NavigationBar.MaxPopupHeightPropertyKey, value); }
		}

		#endregion
		#region MinimizesLeft

		/// <summary>
		/// Represents a value indicating whether the navigation bar minimizes to the left.
		/// </summary>
		public bool MinimizesLeft {
			get { return (bool)this.GetValue(NavigationBar.MinimizesLeftProperty); }
			set { this.SetValue(NavigationBar.MinimizesLeftProperty, value); }
		}

		#endregion
		#region PopupResizeMode

		/// <summary>
		/// Represents the resize mode of the popup.
		/// </summary>
		public ControlResizeMode PopupResizeMode {
			get { return (ControlResizeMode)this.GetValue(NavigationBar.PopupResizeModeProperty); }
			set { this.SetValue(NavigationBar.PopupResizeModeProperty, value); }
		}

		#endregion
		#region SelectedPane

		/// <summary>
		/// Represents the selected pane.
		/// </summary>
		public NavigationPane SelectedPane {
			get { return (NavigationPane)this.GetValue(NavigationBar.SelectedPaneProperty); }
			private set { this.SetValue(NavigationBar.SelectedPanePropertyKey, value); }
		}

		#endregion
		#region Title

		/// <summary>
		/// Represents the title of the navigation bar.
		/// </summary>
		[Localizability(LocalizationCategory.Title)]
		public string Title {
			get { return (string)this.GetValue(NavigationBar.TitleProperty); }
			set { this.SetValue(NavigationBar.TitleProperty, value); }
		}
		
		#endregion
		#endregion
		
		#region Internal Properties
		
		/// <summary>
		/// Gets the number of active panes.
		/// </summary>
		/// <value>The number of active panes.</value>
		internal int ActivePaneCount {
			get {
				int result = 0;
				for (int i = 0; i < this.Items.Count; i++) {
					NavigationPane pane = this.ItemContainerGenerator.ContainerFromIndex(i) as NavigationPane;
					if ((pane != null) && (pane.Visibility == Visibility.Visible))
						result++;
				}
				return result;
			}
		}

		/// <summary>
		/// Gets the number of panes that are in the Large size.
		/// </summary>
		/// <value>The large pane count.</value>
		internal int LargePaneCount {
			get {
				NavigationBarPanel panel = this.Panel;
				if (panel == null)
					return 0;
				return panel.LargePaneCount;
			}
		}

		#endregion
		
		#region Private Methods

		/// <summary>
		/// Assigns each pane its index as default sort order, unless a pane already has a default sort order.
		/// </summary>
		private void InitializeDefaultSortOrder() {
			for (int index = 0; index < this.Items.Count; index++) {
				NavigationPane pane = this.ItemContainerGenerator.ContainerFromIndex(index) as NavigationPane;
				if ((pane != null) && (pane.DefaultSortOrder != -1))
					return;
			}

			for (int index = 0; index < this.Items.Count; index++) {
				NavigationPane pane = this.ItemContainerGenerator.ContainerFromIndex(index) as NavigationPane;
				if (pane != null)
					pane.DefaultSortOrder = index;
			}
		}

		/// <summary>
		/// Coerces the <see cref="NavigationBar.CanExpandMultiple"/> property value.
		/// </summary>
		/// <param name="d">A reference to the <see cref="DependencyObject"/> on which the property exists.</param>
		/// <param name="baseValue">The value to be coerced.</param>
		/// <returns>The coerced value.</returns>
		private static object CanExpandMultipleProperty_CoerceValue(DependencyObject d, object baseValue) {
			return false;
		}

		/// <summary>
		/// Gets a reference to the content area element.
		/// </summary>
		private UIElement ContentArea {
			get { return (UIElement)this.GetTemplateChild(ContentAreaPartName); }
		}

		/// <summary>
		/// Gets a reference to the panel that hosts the panes.
		/// </summary>
		private NavigationBarPanel Panel {
			get { return (NavigationBarPanel)VisualTreeHelperExtended.GetFirstDescendant(this, typeof(NavigationBarPanel)); }
		}

		/// <summary>
		/// Gets a reference to the splitter element.
		/// </summary>
		private NavigationBarSplitter Splitter {
			get { return (NavigationBarSplitter)this.GetTemplateChild(SplitterPartName); }
		}

		/// <summary>
		/// Occurs when the status changes for the item container generator.
		/// </summary>
		/// <param name="sender">The object that sent the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> containing event information.</param>
		private void OnItemContainerGeneratorStatusChanged(object sender, EventArgs e) {
			// Check for generated containters
			if (this.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
				return;

			NavigationPane selectedPane = this.SelectedItem as NavigationPane;
			if ((selectedPane != null) || (this.SelectedIndex == -1))
				return;
			selectedPane = this.ItemContainerGenerator.ContainerFromIndex(this.SelectedIndex) as NavigationPane;
			if (this.SelectedPane != selectedPane)
				this.SelectedPane = selectedPane;
		}
		
		/// <summary>
		/// Returns the Window used for options.
		/// </summary>
		/// <returns>A new <see cref="Window"/> used for options.</returns>
		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		protected virtual Window GetOptionsWindow() {
			// Initialize the default pane order
			this.InitializeDefaultSortOrder();

			return new NavigationBarOptionsWindow(this);
		}

		/// <summary>
		/// Called when a property changes value.
		/// </summary>
		/// <param name="d">A reference to the <see cref="DependencyObject"/> on which the property exists.</param>
		/// <param name="e">A reference to the event arguments for the property.</param>
		private static void MaxLargePaneCountProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			NavigationBar instance = (NavigationBar)d;
			NavigationBarPanel panel = (NavigationBarPanel)VisualTreeHelperExtended.GetFirstDescendant(instance, typeof(NavigationBarPanel));

			if (panel != null) {
				panel.InvalidateMeasure();
				panel.InvalidateArrange();
			}
		}

		/// <summary>
		/// Called when a property changes value.
		/// </summary>
		/// <param name="d">A reference to the <see cref="DependencyObject"/> on which the property exists.</param>
		/// <param name="e">A reference to the event arguments for the property.</param>
		private static void IsCustomizationEnabledProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			NavigationBar instance = (NavigationBar)d;
			NavigationBarPanel panel = (NavigationBarPanel)VisualTreeHelperExtended.GetFirstDescendant(instance, typeof(NavigationBarPanel));

			if (panel != null) {
				panel.InvalidateMeasure();
				panel.InvalidateArrange();
			}
		}

		/// <summary>
		/// Called when a property changes value.
		/// </summary>
		/// <param name="d">A reference to the <see cref="DependencyObject"/> on which the property exists.</param>
		/// <param name="e">A reference to the event arguments for the property.</param>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Minimizable")]
		private static void IsMinimizableProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			NavigationBar instance = (NavigationBar)d;
			if (!instance.IsMinimizable && instance.IsMinimized)
				instance.IsMinimized = false;
		}

		/// <summary>
		/// Called when a property changes value.
		/// </summary>
		/// <param name="d">A reference to the <see cref="DependencyObject"/> on which the property exists.</param>
		/// <param name="e">A reference to the event arguments for the property.</param>
		private static void IsMinimizedProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			NavigationBar instance = (NavigationBar)d;

			FrameworkElement host = instance.Parent as UserControl;
			if (host == null)
				host = instance;

			// Find grid parent
			Grid grid = host.Parent as Grid;
			if (grid != null) {
				int column = Grid.GetColumn(instance);

				// Collapse column
				if ((column >= 0) && (column < grid.ColumnDefinitions.Count)) {
					grid.ColumnDefinitions[column].Width = GridLength.Auto;
				}

				// Find splitters
				int count = VisualTreeHelper.GetChildrenCount(grid);
				for (int i = 0; i < count; i++) {
					GridSplitter splitter = VisualTreeHelper.GetChild(grid, i) as GridSplitter;
					if (splitter != null) {
						if (splitter.ResizeDirection == GridResizeDirection.Columns) {
							if (Grid.GetColumn(splitter) == column - 1) {
								switch (splitter.ResizeBehavior) {
									case GridResizeBehavior.CurrentAndNext:
									case GridResizeBehavior.PreviousAndNext:
										splitter.Visibility = instance.IsMinimized ? Visibility.Hidden : Visibility.Visible;
										break;
								}
							}
							else {
								if (Grid.GetColumn(splitter) == column) {
									switch (splitter.ResizeBehavior) {
										case GridResizeBehavior.CurrentAndNext:
										case GridResizeBehavior.PreviousAndCurrent:
											splitter.Visibility = instance.IsMinimized ? Visibility.Hidden : Visibility.Visible;
											break;
									}
								}
								else if (Grid.GetColumn(splitter) == column + 1) {
									switch (splitter.ResizeBehavior) {
										case GridResizeBehavior.PreviousAndCurrent:
										case GridResizeBehavior.PreviousAndNext:
											splitter.Visibility = instance.IsMinimized ? Visibility.Hidden : Visibility.Visible;
											break;
									}
								}
							}
						}
					}
				}
			}
			if (instance.IsMinimized)
				instance.OnMinimized(new RoutedEventArgs(MinimizedEvent, instance));
			else
				instance.OnExpanded(new RoutedEventArgs(ExpandedEvent, instance));
		}

		/// <summary>
		/// Called when a property changes value.
		/// </summary>
		/// <param name="d">A reference to the <see cref="DependencyObject"/> on which the property exists.</param>
		/// <param name="e">A reference to the event arguments for the property.</param>
		private static void IsPopupOpenProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			NavigationBar instance = (NavigationBar)d;
			if (instance.IsPopupOpen)
				instance.OnPopupOpened(new RoutedEventArgs(PopupOpenedEvent, instance));
			else
				instance.OnPopupClosed(new RoutedEventArgs(PopupClosedEvent, instance));
		}

		/// <summary>
		/// Handles the DragDelta event of the splitter control.
		/// </summary>
		/// <param name="sender">The object that sent the event.</param>
		/// <param name="e">An <see cref="DragDeltaEventArgs"/> containing event information.</param>
		private void OnSplitterDragDelta(object sender, DragDeltaEventArgs e) {
			NavigationBarPanel panel = this.Panel;
			if (panel != null) {
				if ((e.VerticalChange < 0) && (-e.VerticalChange >= panel.PaneHeight)) {
					// Show more large panes
					int activePaneCount = this.ActivePaneCount;
					if (panel.LargePaneCount < activePaneCount) {
						UIElement contentArea = this.ContentArea;
						if (contentArea != null) {
							int height = (int)(Math.Max(0, contentArea.RenderSize.Height - 16) / panel.PaneHeight);
							if (height > 0)
								MaxLargePaneCount = Math.Min(activePaneCount, MaxLargePaneCount + Math.Min(height, (int)(-e.VerticalChange / panel.PaneHeight)));
						}
					}
				}
				else if ((MaxLargePaneCount > 0) && (e.VerticalChange > 0) && (e.VerticalChange >= panel.PaneHeight)) {
					// Show fewer large panes
					MaxLargePaneCount = Math.Max(0, MaxLargePaneCount - (int)(e.VerticalChange / panel.PaneHeight));
				}
			}
		}
		#endregion
		
		#region Protected Methods

		/// <summary>
		/// Positions child elements and determines a size for the control.
		/// </summary>
		/// <param name="arrangeBounds">The final area within the parent that the control should use to arrange itself and its children.</param>
		/// <returns>The actual size used.</returns>
		protected override Size ArrangeOverride(Size arrangeBounds) {
			if (this.IsMinimized)
				arrangeBounds.Width = Math.Min(this.DesiredSize.Width, arrangeBounds.Width);

			Size arrangedSize = base.ArrangeOverride(arrangeBounds);

			if (this.IsMinimized) {
				// Update the maximum popup height
				UIElement contentArea = this.ContentArea;
				if (contentArea != null) {
					NavigationBarPanel panel = this.Panel;
					if (panel != null) {
						Rect contentBounds = contentArea.TransformToAncestor(this).TransformBounds(new Rect(new Point(), contentArea.RenderSize));
						Rect panelBounds = panel.TransformToAncestor(this).TransformBounds(new Rect(new Point(), panel.RenderSize));
						this.MaxPopupHeight = Math.Max(100, Math.Max(contentBounds.Bottom, panelBounds.Bottom) - Math.Min(contentBounds.Top, panelBounds.Top) - panel.PaneHeight);
					}
				}
			}
			else if (this.IsLoaded) {
				this.ContentWidth = arrangedSize.Width;
			}
			return arrangedSize;
		}
		
		/// <summary>
		/// Creates or identifies the element that is used to display the given item.
		/// </summary>
		/// <returns>
		/// The element that is used to display the given item.
		/// </returns>
		protected override DependencyObject GetContainerForItemOverride() {
			return new NavigationPane();
		}
		
		/// <summary>
		/// Determines if the specified item is (or is eligible to be) its own container.
		/// </summary>
		/// <param name="item">The item to check.</param>
		/// <returns>
		/// True if the item is (or is eligible to be) its own container; otherwise, false.
		/// </returns>
		protected override bool IsItemItsOwnContainerOverride(object item) {
			return (item is NavigationPane);
		}

		/// <summary>
		/// Measures the control and its children.
		/// </summary>
		/// <param name="availableSize">The available size that this element can give to child elements.</param>
		/// <returns>The size that this element determines it needs during layout.</returns>
		protected override Size MeasureOverride(Size availableSize) {
			if ((!this.IsMinimized) && (!double.IsNaN(this.ContentWidth)))
				availableSize.Width = Math.Min(availableSize.Width, this.ContentWidth);

			Size desiredSize = base.MeasureOverride(availableSize);

			if ((!this.IsMinimized) && (!double.IsNaN(this.ContentWidth)))
				desiredSize.Width = Math.Min(availableSize.Width, this.ContentWidth);
			return desiredSize;
		}
		
		/// <summary>
		/// Invoked when an unhandled <see cref="E:System.Windows.Controls.Control.MouseDown"/> attached event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
		/// </summary>
		/// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> that contains the event data.</param>
		protected override void OnPreviewMouseDown(MouseButtonEventArgs e) {
			if (!e.Handled) {
				if (this.IsPopupOpen) {
					UIElement contentArea = this.ContentArea;
					if (contentArea != null) {
						bool isInArea = new Rect(new Point(), contentArea.RenderSize).Contains(e.GetPosition(contentArea));
						if (!isInArea) {
							this.IsPopupOpen = false;
							e.Handled = true;
						}
					}
				}
			}
			base.OnPreviewMouseDown(e);
		}
		
		/// <summary>
		/// Called when any dependency property on this instance has changed.
		/// </summary>
		/// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains information about the dependency property change.</param>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
			base.OnPropertyChanged(e);
			if (e.Property == FontSizeProperty) {
				this.CoerceValue(HeaderFontSizeProperty);
			}
		}
		
		/// <summary>
		/// Raises a selection changed event that reflects changes to the current selection state.
		/// </summary>
		/// <param name="e">Data about the change to the selection.</param>
		protected override void OnSelectionChanged(SelectionChangedEventArgs e) {
			NavigationPane selectedPane = this.SelectedItem as NavigationPane;
			if ((selectedPane == null) && (this.SelectedIndex != -1))
				selectedPane = this.ItemContainerGenerator.ContainerFromIndex(this.SelectedIndex) as NavigationPane;
			this.SelectedPane = selectedPane;
			
			base.OnSelectionChanged(e);
		}

		#endregion
		
		#region Public Members
		
		/// <summary>
		/// Occurs when the customize button is clicked, allowing for customization of the ContextMenu it will display.
		/// </summary>
		/// <param name="e">Data for the event.</param>
		protected internal virtual void OnCustomizeButtonClick(ContextMenuItemRoutedEventArgs e) { this.RaiseEvent(e); }
		
		/// <summary>
		/// Occurs when the IsMinimized property changes to false.
		/// </summary>
		/// <param name="e">Data for the event.</param>
		protected virtual void OnExpanded(RoutedEventArgs e) { this.RaiseEvent(e); }

		/// <summary>
		/// Occurs when the IsMinimized property changes to true.
		/// </summary>
		/// <param name="e">Data for the event.</param>
		protected virtual void OnMinimized(RoutedEventArgs e) { this.RaiseEvent(e); }

		/// <summary>
		/// Occurs when the IsPopupOpen property changes to false.
		/// </summary>
		/// <param name="e">Data for the event.</param>
		protected virtual void OnPopupClosed(RoutedEventArgs e) { this.RaiseEvent(e); }

		/// <summary>
		/// Occurs when the IsPopupOpen property changes to true.
		/// </summary>
		/// <param name="e">Data for the event.</param>
		protected virtual void OnPopupOpened(RoutedEventArgs e) { this.RaiseEvent(e); }

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate() {
			object selectedItem = this.SelectedItem;
			base.OnApplyTemplate();
			
			// Reselect item
			if (this.Items.Contains(selectedItem))
				this.SelectedItem = selectedItem;

			if (this.splitter != null)
				this.splitter.DragDelta -= this.OnSplitterDragDelta;

			this.splitter = this.Splitter;
			if (this.splitter != null)
				this.splitter.DragDelta += this.OnSplitterDragDelta;
		}
		
		/// <summary>
		/// Shows the options window.
		/// </summary>
		public virtual void ShowOptionsWindow() {
			Window window = this.GetOptionsWindow();
			if (window != null) {
				window.Owner = (Window)VisualTreeHelperExtended.GetAncestor(this, typeof(Window));
				window.ShowDialog();
			}
		}

		#endregion
	}
}
