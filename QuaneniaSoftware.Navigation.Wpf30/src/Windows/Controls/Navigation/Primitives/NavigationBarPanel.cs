/*
 * Lays out the visible NavigationPane children of the nearest NavigationBar ancestor: the first
 * panes become full-width rows stacked from the top, the next ones become fixed-width cells in a
 * bottom row, and any that do not fit are hidden. MeasureOverride runs first. It creates the
 * background Border and, when customization is enabled, the customize button, then trial-measures
 * every pane to find a shared PaneHeight and SmallPaneWidth, and finally gives each pane a variant
 * size and counts the large and small panes. ArrangeOverride reads those stored values and repeats
 * the row calculation to place the panes, the background and the button. The visual and logical
 * child overrides put the background before the panel's own children and the button after them.
 * PanEventArgs only carries a pair of offsets on a routed event.
 */
namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives {
    using QuaneniaSoftware.Windows;
    using QuaneniaSoftware.Windows.Controls;
    using QuaneniaSoftware.Windows.Controls.Navigation.Themes;
    using QuaneniaSoftware.Windows.Data;
    using QuaneniaSoftware.Windows.Media;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    /// <summary>
    /// Represents a panel that arranges navigation panes.
    /// </summary>
    [DesignTimeVisible(false)]
    public class NavigationBarPanel : Panel {
        
        // Fields
        private Border background;
        /// <summary>
        /// Created in MeasureOverride only while the NavigationBar allows customization and set
        /// back to null when it does not; a non-null value adds one visual and logical child at the
        /// end of the child order.
        /// </summary>
        private NavigationBarCustomizeButton customizeButton;

        // Registered dependency properties
        private static readonly DependencyPropertyKey largePaneCountPropertyKey = DependencyProperty.RegisterReadOnly(
            "LargePaneCount",
            typeof(int), 
            typeof(NavigationBarPanel),
            new FrameworkPropertyMetadata(0),
            ValidationHelper.ValidateInt32IsPositive
        );
        /// <summary>
        /// Written only during MeasureOverride as the largest desired height of any visible pane in
        /// any trial variant, or of the customize button; every row, including the bottom row, uses
        /// this height.
        /// </summary>
        private static readonly DependencyPropertyKey paneHeightPropertyKey = DependencyProperty.RegisterReadOnly(
            "PaneHeight",
            typeof(double), 
            typeof(NavigationBarPanel),
            new FrameworkPropertyMetadata(0.0d),
            ValidationHelper.ValidateDoubleIsPositive
        );
        /// <summary>
        /// Counts the panes given the Small variant in the last measure pass; ArrangeOverride uses
        /// it to find where the row of small cells starts.
        /// </summary>
        private static readonly DependencyPropertyKey smallPaneCountPropertyKey = DependencyProperty.RegisterReadOnly(
            "SmallPaneCount",
            typeof(int), 
            typeof(NavigationBarPanel),
            new FrameworkPropertyMetadata(0),
            ValidationHelper.ValidateInt32IsPositive
        );
        /// <summary>
        /// Widest desired width of any visible pane measured in its Small variant; it stays 0 while
        /// the bar is minimized because Small is never tried then.
        /// </summary>
        private static readonly DependencyPropertyKey smallPaneWidthPropertyKey = DependencyProperty.RegisterReadOnly(
            "SmallPaneWidth",
            typeof(double), 
            typeof(NavigationBarPanel),
            new FrameworkPropertyMetadata(0.0d),
            ValidationHelper.ValidateDoubleIsPositive
        );

        // Public registered dependency properties
        /// <summary>
        /// Identifies the <see cref="LargePaneCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LargePaneCountProperty = largePaneCountPropertyKey.DependencyProperty;
        /// <summary>
        /// Identifies the <see cref="PaneHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PaneHeightProperty = paneHeightPropertyKey.DependencyProperty;
        /// <summary>
        /// Identifies the <see cref="SmallPaneCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SmallPaneCountProperty = smallPaneCountPropertyKey.DependencyProperty;
        internal static readonly DependencyProperty SmallPaneWidthProperty = smallPaneWidthPropertyKey.DependencyProperty;

        /// <summary>
        /// Internal read access to the shared small-cell width; only MeasureOverride sets it,
        /// through the private setter and key.
        /// </summary>
        internal double SmallPaneWidth {
            get {
                return (double)this.GetValue(SmallPaneWidthProperty);
            }
            private set {
                this.SetValue(smallPaneWidthPropertyKey, value);
            }
        }

        /// <summary>
        /// Without a NavigationBar ancestor nothing is arranged and the panel takes no space;
        /// otherwise this relies on PaneHeight, SmallPaneWidth and SmallPaneCount from the latest
        /// measure pass.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize) {
            NavigationBar navigationBar = (NavigationBar)VisualTreeHelperExtended.GetAncestor(this, typeof(NavigationBar));
            if (navigationBar == null)
                return new Size();

            // Fits whole rows into the height, reserves one for the bottom row, caps the rest at
            // MaxLargePaneCount and adds the bottom row back; height 200, PaneHeight 32 and
            // MaxLargePaneCount 3 give floor(6.25)=6, 6-1=5, min(3,5)=3, 3+1=4 rows. Capping the
            // height at 100000 keeps an infinite height from reaching the int cast.
            int availableLargeCount = Math.Min(navigationBar.MaxLargePaneCount, Math.Max(0, (int)Math.Floor(Math.Min(100000, finalSize.Height) / this.PaneHeight) - 1)) + 1;

            double x;
            // Small cells are right-aligned so that they end just left of the button; width 250,
            // three cells of 24 and a button of 20 give a start of 250-72-20=158.
            if (this.customizeButton != null) x = finalSize.Width - this.SmallPaneCount * this.SmallPaneWidth - this.customizeButton.DesiredSize.Width;
            else x = finalSize.Width - this.SmallPaneCount * this.SmallPaneWidth;
            double y = 0;
            int largeCount = 0;
            double availableWidth = finalSize.Width;

            // Panes are visited in child order with the same large-row test as MeasureOverride, so
            // the first visible panes take the full-width rows and later ones go to the bottom
            // row.
            foreach (UIElement child in this.InternalChildren) {
                NavigationPane pane = child as NavigationPane;
                if ((pane != null) && (pane.Visibility == Visibility.Visible)) {
                    if (!navigationBar.IsMinimized) {
                        if (largeCount < availableLargeCount - 1) {
                            largeCount++;
                            // Large rows span the whole width and stack downward, so when the loop
                            // ends y is the top of the bottom row.
                            pane.Arrange(new Rect(0, y, finalSize.Width, this.PaneHeight));
                            y += this.PaneHeight;
                        }
                        else if (this.SmallPaneWidth <= availableWidth) {
                            availableWidth -= this.SmallPaneWidth;
                            // Small cells all share the bottom row at y, which no longer grows
                            // once large rows are full; only x advances.
                            pane.Arrange(new Rect(x, y, this.SmallPaneWidth, this.PaneHeight));
                            x += this.SmallPaneWidth;
                        }
                        else {
                            // A pane that fits nowhere stays a child but gets a zero-size
                            // rectangle outside the panel, so it is not seen.
                            pane.Arrange(new Rect(-100, -100, 0, 0));
                        }
                    }
                    else if (largeCount < availableLargeCount - 1) {
                        largeCount++;
                        pane.Arrange(new Rect(0, y, finalSize.Width, this.PaneHeight));
                        y += this.PaneHeight;
                    }
                    else {
                        pane.Arrange(new Rect(-100, -100, 0, 0));
                    }
                }
            }

            // Background and button share the bottom row; the background spans the full width
            // behind the small cells, and the button is pinned to the right edge.
            if (this.background != null) this.background.Arrange(new Rect(0, y, finalSize.Width, this.PaneHeight));
            if (this.customizeButton != null) this.customizeButton.Arrange(new Rect(finalSize.Width - this.customizeButton.DesiredSize.Width, y, this.customizeButton.DesiredSize.Width, this.PaneHeight));
            // The reported height is always availableLargeCount rows, including the bottom row,
            // even when fewer panes are visible.
            return new Size(finalSize.Width, availableLargeCount * this.PaneHeight);
        }

        /// <summary>
        /// Gets a visual child in the specified index.
        /// </summary>
        /// <returns>
        /// The visual.
        /// </returns>
        /// <param name="index">The index.</param>
        protected override Visual GetVisualChild(int index) {
            // Index 0 is the background when it exists, then the panel's children shifted by one,
            // then the button; with a background, three panes and a button, 0 is the background, 1
            // to 3 map to base 0 to 2, and 4 (3+1) is the button.
            int effectiveVisualChildrenCount = (this.background != null) ? 1 : 0;
            if (this.background != null) {
                if (index == 0) return this.background;
            }
            if (this.customizeButton != null) {
                if (index == base.VisualChildrenCount + effectiveVisualChildrenCount) return this.customizeButton;
            }
            // Removes the background offset before handing the index to the base panel.
            return base.GetVisualChild(index - effectiveVisualChildrenCount);
        }

        /// <summary>
        /// Gets or sets the number of large panes in the <see cref="NavigationBarPanel"/>.
        /// </summary>
        /// <value>An Int32 representing the number of large panes in the <see cref="NavigationBarPanel"/>.</value>
        /// <see cref="LargePaneCountProperty"/>
        public int LargePaneCount {
            // Counts the panes placed in full-width rows in the last measure, including
            // Medium-variant rows while minimized.
            get {
                return (int)this.GetValue(LargePaneCountProperty);
            }
            private set {
                this.SetValue(largePaneCountPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets an enumerator to the logical children.
        /// </summary>
        /// <value>An <see cref="IEnumerator"/> to the logical children.</value>
        protected override IEnumerator LogicalChildren {
            get {
                // Builds a new list on each call in the same order as the visual children, and
                // returns null rather than an empty enumerator when there are no children.
                IList children = new List<object>();
                if (this.background != null) children.Add(this.background);
                IEnumerator baseChildren = base.LogicalChildren;
                if (baseChildren != null) {
                    // Rewinds the base enumerator so that all base children are copied, not just
                    // those after its current position.
                    baseChildren.Reset();
                    while (baseChildren.MoveNext()) children.Add(baseChildren.Current);
                }
                if (this.customizeButton != null) children.Add(this.customizeButton);
                if (children.Count > 0) return children.GetEnumerator();
                return null;
            }
        }

        /// <summary>
        /// Works in two passes: the first measures panes in trial variants to find the shared row
        /// height and cell width, and the second, using those values, chooses each pane's final
        /// variant and adds up the desired size.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize) {
            NavigationBar navigationBar = (NavigationBar)VisualTreeHelperExtended.GetAncestor(this, typeof(NavigationBar));
            if (navigationBar == null)
                return new Size();

            // The background is created once, on the first measure that finds a NavigationBar;
            // resource references let its brushes follow theme resources, and the one-pixel top
            // border separates the bottom row from the rows above.
            if (this.background == null) {
                this.background = new Border();
                this.background.SetResourceReference(Border.BackgroundProperty, NavigationBarCommonDictionary.PaneHeaderBackgroundNormalBrushKey);
                this.background.SetResourceReference(Border.BorderBrushProperty, NavigationBarCommonDictionary.BorderBrushKey);
                this.background.BorderThickness = new Thickness(0, 1, 0, 0);
                this.AddLogicalChild(this.background);
                this.AddVisualChild(this.background);
            }

            // The button is added or removed on every measure so its presence tracks
            // IsCustomizationEnabled, keeping the child counts in the overrides consistent.
            if (navigationBar.IsCustomizationEnabled) {
                if (this.customizeButton == null) {
                    this.customizeButton = new NavigationBarCustomizeButton();
                    this.AddLogicalChild(this.customizeButton);
                    this.AddVisualChild(this.customizeButton);
                }
            }
            else if (this.customizeButton != null) {
                this.RemoveVisualChild(this.customizeButton);
                this.RemoveLogicalChild(this.customizeButton);
                this.customizeButton = null;
            }

            // Each trial variant gets its own width cap, which also turns an infinite available
            // width into a finite one.
            double bigWidth = Math.Min(30000, availableSize.Width);
            double mediumWidth = Math.Min(20000, availableSize.Width);
            double smallWidth = Math.Min(10000, availableSize.Width);

            // Counters are reset because the loops below only increase them, through increments or
            // Math.Max.
            this.LargePaneCount = 0;
            this.SmallPaneCount = 0;
            this.SmallPaneWidth = 0;
            this.PaneHeight = 0;

            foreach (UIElement child in this.InternalChildren) {
                NavigationPane pane = child as NavigationPane;
                if ((pane != null) && (pane.Visibility == Visibility.Visible)) {
                    if (!navigationBar.IsMinimized) {
                        // Each pane is measured as Large and then as Small, and the row height
                        // must fit both; UpdateLayout after each Measure forces layout so that
                        // DesiredSize reflects the variant just set.
                        pane.VariantSize = NavigationPaneVariantSize.Large;
                        pane.Measure(new Size(bigWidth, Double.PositiveInfinity));
                        pane.UpdateLayout();
                        this.PaneHeight = Math.Max(this.PaneHeight, pane.DesiredSize.Height);
                        pane.VariantSize = NavigationPaneVariantSize.Small;
                        pane.Measure(new Size(smallWidth, Double.PositiveInfinity));
                        pane.UpdateLayout();
                        this.SmallPaneWidth = Math.Max(this.SmallPaneWidth, pane.DesiredSize.Width);
                        this.PaneHeight = Math.Max(this.PaneHeight, pane.DesiredSize.Height);
                    }
                    else {
                        // Minimized panes are tried only as Medium, so SmallPaneWidth stays 0.
                        pane.VariantSize = NavigationPaneVariantSize.Medium;
                        pane.Measure(new Size(mediumWidth, Double.PositiveInfinity));
                        pane.UpdateLayout();
                        this.PaneHeight = Math.Max(this.PaneHeight, pane.DesiredSize.Height);
                    }
                }
            }

            // The background is measured with the full available size; its desired size does not
            // affect the result.
            this.background.Measure(availableSize);

            if (this.customizeButton != null) {
                this.customizeButton.Measure(availableSize);
                this.customizeButton.UpdateLayout();
                // The button can raise PaneHeight so the bottom row it sits in is tall enough for
                // it.
                this.PaneHeight = Math.Max(this.PaneHeight, this.customizeButton.DesiredSize.Height);
            }

            // Same row formula as in ArrangeOverride, applied to the available height instead of
            // the final height.
            int availableLargeCount = Math.Min(navigationBar.MaxLargePaneCount, Math.Max(0, (int)Math.Floor(Math.Min(100000, availableSize.Height) / this.PaneHeight) - 1)) + 1;

            // Height starts at one row for the bottom row; each large row adds PaneHeight, so two
            // large rows of 32 give 32+64=96.
            Size childSize = new Size(0, this.PaneHeight);
            int largeCount = 0;

            // largeWidth holds the button's width, or 0 without a button, and that much is kept
            // out of the width available to small cells.
            double largeWidth = (this.customizeButton != null) ? this.customizeButton.DesiredSize.Width : 0;
            double availableWidth = availableSize.Width - largeWidth;
            foreach (UIElement child in this.InternalChildren) {
                NavigationPane pane = child as NavigationPane;
                if (pane != null) {
                    // Hidden panes get the Collapsed variant but are not measured.
                    if (pane.Visibility != Visibility.Visible) {
                        pane.VariantSize = NavigationPaneVariantSize.Collapsed;
                    }
                    else if (!navigationBar.IsMinimized) {
                        // Large rows fill first; after that, panes become Small while whole cells
                        // still fit; width 100 with a 20 button leaves 80, and cells of 24 allow
                        // three (80-72=8), so a fourth pane is Collapsed.
                        if (largeCount < availableLargeCount - 1) {
                            this.LargePaneCount++;
                            largeCount++;
                            pane.VariantSize = NavigationPaneVariantSize.Large;
                            pane.Measure(new Size(availableSize.Width, this.PaneHeight));
                            childSize.Width = Math.Max(childSize.Width, pane.DesiredSize.Width);
                            childSize.Height += this.PaneHeight;
                        }
                        else if (this.SmallPaneWidth <= availableWidth) {
                            this.SmallPaneCount++;
                            availableWidth -= this.SmallPaneWidth;
                            pane.VariantSize = NavigationPaneVariantSize.Small;
                            pane.Measure(new Size(this.SmallPaneWidth, this.PaneHeight));
                        }
                        else {
                            // Overflow panes are collapsed and measured at zero size, matching the
                            // empty rectangle ArrangeOverride gives them.
                            pane.VariantSize = NavigationPaneVariantSize.Collapsed;
                            pane.Measure(new Size(0, 0));
                        }
                    }
                    else if (largeCount < availableLargeCount - 1) {
                        // When minimized, the rows use the Medium variant but still count toward
                        // LargePaneCount.
                        this.LargePaneCount++;
                        largeCount++;
                        pane.VariantSize = NavigationPaneVariantSize.Medium;
                        pane.Measure(new Size(availableSize.Width, this.PaneHeight));
                        childSize.Width = Math.Max(childSize.Width, pane.DesiredSize.Width);
                        childSize.Height += this.PaneHeight;
                    }
                    else {
                        pane.VariantSize = NavigationPaneVariantSize.Collapsed;
                        pane.Measure(new Size(0, 0));
                    }
                }
            }

            // Width is the larger of the widest large pane and the total width of the small cells,
            // with the button width not added.
            childSize.Width = Math.Max(childSize.Width, this.SmallPaneCount * this.SmallPaneWidth);
            return childSize;
        }

        /// <summary>
        /// Gets or sets the height of the panes.
        /// </summary>
        /// <value>The height of the panes.</value>
        /// <see cref="PaneHeightProperty"/>
        public double PaneHeight {
            get {
                return (double)this.GetValue(PaneHeightProperty);
            }
            private set {
                this.SetValue(paneHeightPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets or sets the number of small panes in the <see cref="NavigationBarPanel"/>.
        /// </summary>
        /// <value>An Int32 representing the number of small panes in the <see cref="NavigationBarPanel"/>.</value>
        /// <see cref="SmallPaneCountProperty"/>
        public int SmallPaneCount {
            get {
                return (int)this.GetValue(SmallPaneCountProperty);
            }
            private set {
                this.SetValue(smallPaneCountPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets the number of visual child elements within this element.
        /// </summary>
        /// <value>The number of visual child elements for this element.</value>
        protected override int VisualChildrenCount {
            get {
                // Must match GetVisualChild: the background and the button each add one to the
                // base count only when they exist.
                int effectiveVisualChildrenCount = (this.background != null) ? 1 : 0;
                return effectiveVisualChildrenCount + base.VisualChildrenCount + ((this.customizeButton != null) ? 1 : 0);
            }
        }
    }

    /// <summary>
    /// Contains event data for pan events.
    /// </summary>
    public class PanEventArgs : RoutedEventArgs {

        private double xOffset;
        private double yOffset;

        /// <summary>
        /// Forwards to the four-argument constructor with no routed event and no source.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "y")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "x")]
        public PanEventArgs(double xOffset, double yOffset) : this(xOffset, yOffset, null, null) {
        }

        /// <summary>
        /// Forwards to the four-argument constructor with no source.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "y")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "x")]
        public PanEventArgs(double xOffset, double yOffset, RoutedEvent routedEvent) : this(xOffset, yOffset, routedEvent, null) {
        }

        /// <summary>
        /// Passes the routed event and source to RoutedEventArgs, then stores the offsets through
        /// the private setters.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "x")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "y")]
        public PanEventArgs(double xOffset, double yOffset, RoutedEvent routedEvent, object source) : base(routedEvent, source) {
            this.XOffset = xOffset;
            this.YOffset = yOffset;
        }

        /// <summary>
        /// Gets the horizontal position.
        /// </summary>
        /// <value>The horizontal position.</value>
        public double XOffset {
            get { return this.xOffset; }
            private set { this.xOffset = value; }
        }

        /// <summary>
        /// Gets the vertical position.
        /// </summary>
        /// <value>The vertical position.</value>
        public double YOffset {
            get { return this.yOffset; }
            private set { this.yOffset = value; }
        }
    }
}
