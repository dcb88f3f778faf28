namespace Daltemex.Presentation.Design
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    using DevComponents.WpfRibbon;

    using Daltemex.Moxie.ImageResources;
    using Daltemex.Presentation.Data;
    using Daltemex.Presentation.Design.Dialogs;
    using Daltemex.Presentation.Design.Properties;
    using Daltemex.Presentation.Design.Views.Ribbon;
    using Daltemex.Presentation.Zones;

    using TextBox = System.Windows.Controls.TextBox;

    /// <summary>
    /// Interaction logic for Ribbon.xaml
    /// </summary>
    public partial class Ribbon : Page, IRibbonView
    {
        /// <summary>
        /// Updates the font size he has changed the value of the os
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyboardFocusChangedEventArgs"/> instance containing the event data.</param>
        private void _TextPropertyFontSize_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var combobox = sender as ComboBox;

            // PART_EditableTextBox is the text box inside an editable ComboBox template; this
            // yields null when the template has not been applied yet, and then nothing below runs.
            var templateWorkTextBox = this._TextPropertyFontSize.Template.FindName("PART_EditableTextBox", this._TextPropertyFontSize) as TextBox;

            // if the lose of focus is due to a change of selection then don't need to do anything
            if (templateWorkTextBox != null && templateWorkTextBox.IsFocused)
            {
                double result;
                var parseStatus = double.TryParse(combobox.Text, out result);

                // A size is only accepted when it parses, differs from the current size and lies
                // in 1 to 2048 inclusive; for example "0.5" or "4096" fall through to restoring
                // the previous value.
                if (parseStatus && this._TextWrapper.FontSize != result && result >= 1d && result <= 2048d)
                {
                    this._TextWrapper.FontSize = result;

                    // Line spacing follows the font size one to one, so typing 24 sets both to 24.
                    this._TextWrapper.LineSpacing = result;
                }
                else
                {
                    // With no font size set, 32 stands in for it when searching the list below.
                    var fontSize = this._TextWrapper.FontSize ?? 32;

                    // I know that this method is insane but it's better to have a reasonable font size.

                    // if we've had a good looking font size then find the index and use that
                    if (fontSize >= 8)
                    {
                        // The bound Count - 1 means the final entry in the list is never matched
                        // by this search.
                        for (var i = 0; i < this._TextPropertyFontSize.Items.Count - 1; ++i)
                        {
                            // The cast assumes every item in the list is a boxed double; any other
                            // item type throws here.
                            var item = (double)this._TextPropertyFontSize.Items[i];

                            if (item == fontSize)
                            {
                                this._TextPropertyFontSize.SelectedIndex = i;

                                return;
                            }
                        }
                    }

                    try
                    {
                        var wrapper = this._TextWrapper.FontSize;
                        // Clearing the selection first lets the free text below show a size that
                        // is not in the list.
                        this._TextPropertyFontSize.SelectedIndex = -1;

                        // A null size shows as "32" in the box but is written back to the wrapper
                        // as null.
                        this._TextPropertyFontSize.Text = wrapper != null ? wrapper.Value.ToString() : "32";
                        this._TextWrapper.FontSize = wrapper;
                        this._TextWrapper.LineSpacing = wrapper;
                    }
                    catch (Exception)
                    {
                        this._TextPropertyFontSize.Text = "32";
                    }
                }
            }
        }

        private void _LayoutZoneFileClick(object sender, RoutedEventArgs e)
        {
            // The file and single zone buttons share the factory held in the Tag of the main
            // layout zone button, so each click changes the data source of that one factory.
            var factory = this._LayoutZoneRibbonButton.Tag as ElementFactory;

            var dataSource = new GalleryMediaSelector();

            // The data source is set before the checked state is toggled, so it changes even when
            // this click unchecks the button.
            factory.SetValue(LayoutZone.DataSourceProperty, dataSource);

            if (this._LayoutZoneFileRibbonButton.IsChecked)
            {
                this.ClearCheckedZone();
            }
            else
            {
                this.SetCheckedZone(this._LayoutZoneFileRibbonButton, factory);

                this._LayoutZoneFileRibbonButton.IsChecked = true;
                this._LayoutZoneRibbonButton.IsChecked = true;
            }

            e.Handled = true;
        }

        private void _LayoutZoneSingleClick(object sender, RoutedEventArgs e)
        {
            var factory = this._LayoutZoneRibbonButton.Tag as ElementFactory;

            // A null data source makes the shared factory produce zones without a media selector.
            factory.SetValue(LayoutZone.DataSourceProperty, null);

            if (this._LayoutZoneSingleRibbonButton.IsChecked)
            {
                this.ClearCheckedZone();
            }
            else
            {
                this.SetCheckedZone(this._LayoutZoneSingleRibbonButton, factory);

                this._LayoutZoneSingleRibbonButton.IsChecked = true;
                this._LayoutZoneRibbonButton.IsChecked = true;
            }

            e.Handled = true;
        }

        private void _LayoutZoneUnchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking the main button also unchecks both sub buttons so no stale selection
            // remains.
            this._LayoutZoneFileRibbonButton.IsChecked = false;
            this._LayoutZoneSingleRibbonButton.IsChecked = false;
            this._LayoutZoneRibbonButton.IsChecked = false;
        }

        private void GridColorPicker_SelectionChanged(object sender, RoutedEventArgs e)
        {
            UpdateLastUsedBrush(this._GridColorBrush, ref this._LastUsedGridColorBrush, this.GridColorPicker.SelectedBrush);
        }

        private void GuideColorPicker_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Only the guide colour is stored here; the grid picker only updates its last used
            // brush.
            GuideColor = GuideColorPicker.SelectedBrush;

            // need to manually update the last used brush because this doesn't get propagated to us
            UpdateLastUsedBrush(this._GuideColorLastUsed, ref this._LastUsedGuideColorBrush, this.GuideColorPicker.SelectedBrush);
        }

        private void _Ribbon_Initialized(object sender, EventArgs e)
        {
            var ribbon = sender as DevComponents.WpfRibbon.Ribbon;

            if (ribbon != null)
            {
                RibbonBarPanel barPanel = null;

                // Workaround issue when definition of TabItems contains multiple items that default to different zones.
                // Initial focus will jump to the next bar if the previous bar is collapsed after initial load.
                // Order should be last/lowest priority bar first and first/highest priority bar last
                var items = ribbon.Items;
                if (items.Count > 0)
                {
                    var item = items[0] as RibbonTab;
                    if (item != null)
                    {
                        barPanel = item.Content as RibbonBarPanel;
                        if (barPanel != null)
                        {
                            // The first tab's bar panel starts collapsed so initial focus is not
                            // taken by it while the other bars lay out; the timer below makes it
                            // visible again.
                            barPanel.Visibility = Visibility.Collapsed;
                            barPanel.Height = ImageDpiHelper.RibbonBarHeight();
                            barPanel.InvalidateMeasure();
                        }
                    }
                }

                // The TimeSpan(long) constructor takes ticks of 100 ns, so this interval is 10
                // microseconds and the first tick comes on the next dispatcher pass after
                // initialization, not after 100 ms.
                var dispatcherTimer = new DispatcherTimer { Interval = new TimeSpan(100) };
                // The timer stops itself on its first tick, so the panel is collapsed for exactly
                // one dispatcher round and then shown again.
                dispatcherTimer.Tick += (o, args) =>
                {
                    var timer = o as DispatcherTimer;
                    if (timer != null)
                    {
                        timer.Stop();
                    }

                    if (barPanel != null)
                    {
                        barPanel.Visibility = Visibility.Visible;
                        barPanel.InvalidateMeasure();
                    }
                };
                dispatcherTimer.Start();
            }
        }

        /// <summary>
        /// Make the gallery drop down wider for higher resolution screens
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void _ZoneReflectionGallery_PopupOpened(object sender, RoutedEventArgs e)
        {
            var gallery = sender as Gallery;
            if ((gallery != null) && (gallery.Popup != null))
            {
                int dpi = ImageDpiHelper.DetermineDpiFactor();
                // DPI bands: up to 100 gives 180 wide, 101 to 144 gives 240, above 144 gives 300.
                if (dpi <= 100)
                {
                    gallery.Popup.Width = 180;
                }
                else if (dpi <= 120)
                {
                    gallery.Popup.Width = 240;
                }
                else if (dpi <= 144)
                {
                    gallery.Popup.Width = 240;
                }
                else
                {
                    gallery.Popup.Width = 300;
                }
            }
        }

        /// <summary>
        /// Try and uncheck all the other checked factories, then set the current one
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _GaugeZoneChecked(object sender, RoutedEventArgs e)
        {
            // Setting IsChecked on a button inside this handler raises Checked again; this flag
            // stops that re-entry.
            if (this._processGaugeCheck)
            {
                return;
            }

            try
            {
                this._processGaugeCheck = true;

                var button = sender as ButtonDropDown;

                // A button whose Tag is not an ElementFactory, such as the clear button, clears
                // the checked zone instead.
                var factory = button.Tag as ElementFactory;

                //Check if this is the clear button being checked or being passed in as the sender, in which case don't do anything
                if (factory != null)
                {
                    // If we are currently editing, ending editing.
                    if (Manager.IsEditing)
                    {
                        // Editing is ended before switching factories so the surface does not keep
                        // an open edit while entering add mode.
                        Manager.EndEditingZone();
                    }

                    // Uncheck the previously checked factory button.
                    if (this._CheckedFactoryButton != null)
                    {
                        this._CheckedFactoryButton.IsChecked = false;
                    }

                    // Only one factory button stays checked at a time; the previous one is
                    // unchecked first.
                    this._CheckedFactoryButton = button;
                    button.IsChecked = true;

                    // Design state is set before CurrentFactory, in this order.
                    Manager.DesignState = DesignSurfaceState.AddZone;
                    Manager.CurrentFactory = factory;
                }
                else
                {
                    ClearCheckedZone();
                }

                e.Handled = true;
            }
            finally
            {
                // The flag is reset in finally so an exception does not block all later checks.
                this._processGaugeCheck = false;
            }
        }

        /// <summary>
        /// This is a bit of a workaround to not allow the mouse to leave the dropdown once open.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonDropDown_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var popup = sender as ButtonDropDown;

            // Losing keyboard focus closes the popup; this relies on the focus taken when the
            // popup opens.
            if ((bool)e.NewValue == false)
            {
                popup.IsPopupOpen = false;
            }
        }

        /// <summary>
        /// This is a bit of a workaround to not allow the mouse to leave the dropdown once open.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonDropDown_PopupOpened(object sender, RoutedEventArgs e)
        {
            var popup = sender as ButtonDropDown;

            // Focus is taken on open so that IsKeyboardFocusWithin becomes true and leaving it
            // closes the drop down.
            popup.Focus();
        }

        /// <summary>
        /// Close the menu now.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClick(object sender, RoutedEventArgs e)
        {
            var ribbonButton = sender as ButtonDropDown;

            ribbonButton.IsPopupOpen = false;

            e.Handled = true;
        }

        private void TestButtonClick(object sender, RoutedEventArgs e)
        {
            var dlg = new SelectProcessDlg();
            dlg.ShowDialog();
        }
    }
}
