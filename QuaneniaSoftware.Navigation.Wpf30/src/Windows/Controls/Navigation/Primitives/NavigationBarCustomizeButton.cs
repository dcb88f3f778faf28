/*
 * A button that, when clicked, builds a context menu for its nearest NavigationBar ancestor and
 * opens it beside itself. ShowContextMenu fills the menu with commands aimed at that bar. It then
 * passes the menu to the bar's OnCustomizeButtonClick through ContextMenuItemRoutedEventArgs, so
 * the bar can change or replace it, and opens whatever menu comes back if it has items.
 * OnCustomPopupPlacement positions the open menu. OnContextMenuClosed clears the contextMenu field
 * and the read-only IsPopupOpen property, which are the state shared between opening and closing.
 */
namespace QuaneniaSoftware.Windows.Controls.Navigation.Primitives {
    [System.ComponentModel.DesignTimeVisible(false)]
    public class NavigationBarCustomizeButton : System.Windows.Controls.Button {
        /// <summary>
        /// The menu that is open or being built, or null when none is open; at most one menu has
        /// OnContextMenuClosed attached at a time.
        /// </summary>
        private System.Windows.Controls.ContextMenu contextMenu;
        private static readonly System.Windows.DependencyPropertyKey IsPopupOpenPropertyKey;
        public static readonly System.Windows.DependencyProperty IsPopupOpenProperty;
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static NavigationBarCustomizeButton() {
            int stringKey = 15;
            // IsPopupOpen is registered read-only with default false, so only this class can
            // change it through IsPopupOpenPropertyKey, while styles and bindings can still read
            // it.
            IsPopupOpenPropertyKey = System.Windows.DependencyProperty.RegisterReadOnly(global::Module.a("" , stringKey), typeof(bool), typeof(NavigationBarCustomizeButton), (System.Windows.PropertyMetadata)new System.Windows.FrameworkPropertyMetadata((object)false));
            IsPopupOpenProperty = IsPopupOpenPropertyKey.DependencyProperty;
            System.Windows.Automation.AutomationProperties.NameProperty.OverrideMetadata(typeof(NavigationBarCustomizeButton), (System.Windows.PropertyMetadata)new System.Windows.FrameworkPropertyMetadata((object)global::Module.a("" , stringKey)));
            // With IsTabStop and Focusable both false, neither tabbing nor clicking moves keyboard
            // focus onto the button.
            System.Windows.Controls.Control.IsTabStopProperty.OverrideMetadata(typeof(NavigationBarCustomizeButton), new System.Windows.FrameworkPropertyMetadata(false));
            // Pointing the default style key at this type makes the theme style keyed by
            // NavigationBarCustomizeButton supply its template instead of the plain Button style.
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NavigationBarCustomizeButton), new System.Windows.FrameworkPropertyMetadata(typeof(NavigationBarCustomizeButton)));
            System.Windows.UIElement.FocusableProperty.OverrideMetadata(typeof(NavigationBarCustomizeButton), new System.Windows.FrameworkPropertyMetadata(false));
            System.Windows.UIElement.SnapsToDevicePixelsProperty.OverrideMetadata(typeof(NavigationBarCustomizeButton), new System.Windows.FrameworkPropertyMetadata(true));
        }
        /// <summary>
        /// WPF calls this with the menu's size and the button's size and tries the returned
        /// placements in array order, falling back to a later one when an earlier one does not fit
        /// on screen; every placement puts the menu's top at half the button's height.
        /// </summary>
        private System.Windows.Controls.Primitives.CustomPopupPlacement[] OnCustomPopupPlacement(System.Windows.Size popupSize, System.Windows.Size targetSize, System.Windows.Point offset) {
            System.Windows.Controls.Primitives.CustomPopupPlacement placement;
            System.Windows.Controls.Primitives.CustomPopupPlacement fallbackPlacement;
            if (this.FlowDirection == System.Windows.FlowDirection.LeftToRight) {
                // With a 20x30 button and a 150x200 menu, the first point is (20, 15), at the
                // button's right edge, and the fallback is (-150, 15), a full menu width to the
                // left of the button's left edge.
                placement = new System.Windows.Controls.Primitives.CustomPopupPlacement(new System.Windows.Point(targetSize.Width, targetSize.Height / 2.0), System.Windows.Controls.Primitives.PopupPrimaryAxis.Horizontal);
                fallbackPlacement = new System.Windows.Controls.Primitives.CustomPopupPlacement(new System.Windows.Point(-popupSize.Width, targetSize.Height / 2.0), System.Windows.Controls.Primitives.PopupPrimaryAxis.Horizontal);
                return new System.Windows.Controls.Primitives.CustomPopupPlacement[2] {
                    placement,
                    fallbackPlacement
                };
            }
            // For RightToLeft the x values differ: with the same sizes the first point is (-20 -
            // 150, 15) = (-170, 15) and the fallback is (0, 15).
            System.Windows.Controls.Primitives.CustomPopupPlacement rightToLeftPlacement = new System.Windows.Controls.Primitives.CustomPopupPlacement(new System.Windows.Point(-targetSize.Width - popupSize.Width, targetSize.Height / 2.0), System.Windows.Controls.Primitives.PopupPrimaryAxis.Horizontal);
            System.Windows.Controls.Primitives.CustomPopupPlacement rightToLeftFallbackPlacement = new System.Windows.Controls.Primitives.CustomPopupPlacement(new System.Windows.Point(0.0, targetSize.Height / 2.0), System.Windows.Controls.Primitives.PopupPrimaryAxis.Horizontal);
            return new System.Windows.Controls.Primitives.CustomPopupPlacement[2] {
                rightToLeftPlacement,
                rightToLeftFallbackPlacement
            };
        }

        /// <summary>
        /// Runs once for each opened menu: it resets IsPopupOpen and the field, then detaches
        /// itself so the closed menu no longer holds a delegate back to this button.
        /// </summary>
        private void OnContextMenuClosed(object sender, System.Windows.RoutedEventArgs e) {
            System.Windows.Controls.ContextMenu contextMenu = (System.Windows.Controls.ContextMenu) sender;
            this.IsPopupOpen = false;
            this.contextMenu = null;
            contextMenu.Closed -= new System.Windows.RoutedEventHandler(this.OnContextMenuClosed);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void ShowContextMenu() {
            int imageKey = 14;
            NavigationBar ancestor = (NavigationBar) QuaneniaSoftware.Windows.Media.VisualTreeHelperExtended.GetAncestor((System.Windows.DependencyObject) this, typeof (NavigationBar));
            // Outside a NavigationBar nothing is built or opened, and IsPopupOpen keeps its
            // current value.
            if (ancestor == null)
                return;
            // Detaching the previous menu's handler stops a late Closed event from that menu from
            // clearing IsPopupOpen and the field once they refer to the new menu.
            if (this.contextMenu != null)
                this.contextMenu.Closed -= new System.Windows.RoutedEventHandler(this.OnContextMenuClosed);

            this.contextMenu = new System.Windows.Controls.ContextMenu();
            this.contextMenu.PlacementTarget = this;
            // Custom placement hands positioning to OnCustomPopupPlacement, relative to this
            // button as the placement target.
            this.contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Custom;
            this.contextMenu.CustomPopupPlacementCallback = new System.Windows.Controls.Primitives.CustomPopupPlacementCallback(this.OnCustomPopupPlacement);

            System.Windows.Controls.MenuItem morePanesItem = new System.Windows.Controls.MenuItem();
            morePanesItem.Command = NavigationBarCommands.ShowMorePanes;
            // Every command item targets the bar, so the bar's command bindings decide whether
            // each item is enabled and what it does.
            morePanesItem.CommandTarget = ancestor;
            System.Windows.Controls.Image morePanesImage = new System.Windows.Controls.Image();
            morePanesImage.Width = 16.0;
            morePanesImage.Height = 16.0;
            morePanesImage.Stretch = System.Windows.Media.Stretch.Uniform;
            morePanesImage.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(global::Module.a("", imageKey), System.UriKind.Relative));
            morePanesItem.Icon = morePanesImage;
            this.contextMenu.Items.Add(morePanesItem);

            System.Windows.Controls.MenuItem fewerPanesItem = new System.Windows.Controls.MenuItem();
            fewerPanesItem.Command = NavigationBarCommands.ShowFewerPanes;
            fewerPanesItem.CommandTarget = ancestor;
            System.Windows.Controls.Image fewerPanesImage = new System.Windows.Controls.Image();
            fewerPanesImage.Width = 16.0;
            fewerPanesImage.Height = 16.0;
            fewerPanesImage.Stretch = System.Windows.Media.Stretch.Uniform;
            fewerPanesImage.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(global::Module.a("", imageKey), System.UriKind.Relative));
            fewerPanesItem.Icon = fewerPanesImage;
            this.contextMenu.Items.Add(fewerPanesItem);

            // The options item is left out when the application runs hosted in a browser; its
            // header inserts the bar's Title into a localized format string.
            if (!System.Windows.Interop.BrowserInteropHelper.IsBrowserHosted) {
                System.Windows.Controls.MenuItem optionsItem = new System.Windows.Controls.MenuItem();
                optionsItem.Command = NavigationBarCommands.ShowOptionsWindow;
                optionsItem.CommandTarget = ancestor;
                optionsItem.Header = string.Format(System.Globalization.CultureInfo.CurrentCulture, QuaneniaSoftware.Products.Navigation.SR.GetString(QuaneniaSoftware.Products.Navigation.SRName.UINavigationBarCustomizeMenuItemOptionsText), new object[] { ancestor.Title });
                this.contextMenu.Items.Add(optionsItem);
            }

            System.Windows.Controls.MenuItem addRemoveButtonsItem = new System.Windows.Controls.MenuItem();
            addRemoveButtonsItem.Header = QuaneniaSoftware.Products.Navigation.SR.GetString(QuaneniaSoftware.Products.Navigation.SRName.UINavigationBarCustomizeMenuItemAddRemoveButtonsText);
            this.contextMenu.Items.Add(addRemoveButtonsItem);

            // Collects panes that are Visible but have zero desired or actual height, meaning they
            // take up no room in the bar; each gets its own SelectPane entry further down.
            System.Collections.Generic.List<NavigationPane> navigationPaneList = new System.Collections.Generic.List<NavigationPane>();
            for (int index = 0; index < ancestor.Items.Count; index++) {
                // ContainerFromIndex gives null for items with no generated container, and the
                // cast gives null for containers that are not a NavigationPane; such items get no
                // entry in either list.
                NavigationPane container = ancestor.ItemContainerGenerator.ContainerFromIndex(index) as NavigationPane;
                if (container == null)
                    continue;

                System.Windows.Controls.MenuItem paneItem = new System.Windows.Controls.MenuItem();
                paneItem.Command = NavigationBarCommands.TogglePaneVisibility;
                paneItem.CommandParameter = container;
                paneItem.CommandTarget = ancestor;
                paneItem.IsCheckable = true;
                // The check mark shows the pane's current Visibility; toggling runs
                // TogglePaneVisibility with the pane as its parameter, and nothing here changes
                // Visibility directly.
                paneItem.IsChecked = container.Visibility == System.Windows.Visibility.Visible;
                paneItem.Header = container.Title;
                // The small image is preferred and the large one is the fallback; with neither,
                // the item has no icon.
                System.Windows.Media.ImageSource icon = container.ImageSourceSmall ?? container.ImageSourceLarge;
                if (icon != null) {
                    System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                    image.Width = 16.0;
                    image.Height = 16.0;
                    image.Stretch = System.Windows.Media.Stretch.Uniform;
                    image.Source = icon;
                    paneItem.Icon = image;
                }
                addRemoveButtonsItem.Items.Add(paneItem);

                if (container.Visibility == System.Windows.Visibility.Visible && (container.DesiredSize.Height == 0.0 || container.ActualHeight == 0.0))
                    navigationPaneList.Add(container);
            }

            // The separator and the extra entries appear only when at least one pane was
            // collected.
            if (navigationPaneList.Count > 0) {
                this.contextMenu.Items.Add(new System.Windows.Controls.Separator());
                foreach (NavigationPane navigationPane in navigationPaneList) {
                    System.Windows.Controls.MenuItem paneItem = new System.Windows.Controls.MenuItem();
                    paneItem.Command = NavigationBarCommands.SelectPane;
                    paneItem.CommandParameter = navigationPane;
                    paneItem.CommandTarget = ancestor;
                    paneItem.Header = navigationPane.Title;
                    System.Windows.Media.ImageSource source = navigationPane.ImageSourceSmall ?? navigationPane.ImageSourceLarge;
                    if (source != null) {
                        System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                        image.Width = 16.0;
                        image.Height = 16.0;
                        image.Stretch = System.Windows.Media.Stretch.Uniform;
                        image.Source = source;
                        paneItem.Icon = image;
                    }
                    // A disabled pane is still listed but cannot be selected from the menu.
                    paneItem.IsEnabled = navigationPane.IsEnabled;
                    this.contextMenu.Items.Add(paneItem);
                }
            }

            // Before anything is shown, the bar's OnCustomizeButtonClick gets the built menu and
            // may edit it, set e.Item to another menu, or set it to null.
            ContextMenuItemRoutedEventArgs e = new ContextMenuItemRoutedEventArgs(this.contextMenu, NavigationBar.CustomizeButtonClickEvent, ancestor);
            ancestor.OnCustomizeButtonClick(e);
            // A null or empty menu is never opened, and IsPopupOpen is left unchanged.
            if (e.Item == null)
                this.contextMenu = null;
            else if (e.Item.Items.Count == 0) {
                this.contextMenu = null;
            } else {
                // Closed is attached before IsOpen is set, so closing the menu always runs
                // OnContextMenuClosed to reset IsPopupOpen.
                this.IsPopupOpen = true;
                this.contextMenu = e.Item;
                this.contextMenu.Closed += new System.Windows.RoutedEventHandler(this.OnContextMenuClosed);
                this.contextMenu.IsOpen = true;
            }
        }
        public bool IsPopupOpen {
            get => (bool) this.GetValue(NavigationBarCustomizeButton.IsPopupOpenProperty);
            // The private setter writes through IsPopupOpenPropertyKey, the only way to change a
            // read-only dependency property.
            private set => this.SetValue(NavigationBarCustomizeButton.IsPopupOpenPropertyKey, value);
        }
        protected override void OnClick() {
            // base.OnClick raises Click and runs any Command first; the menu is built and shown
            // only after that.
            base.OnClick();
            this.ShowContextMenu();
        }
    }
}
