/*
 * Wires the designer ribbon's controls to zone properties and handles its color, text, table-cell
 * and clock-zone commands. OnInitialized binds controls to property wrappers taken from Manager,
 * builds the canvas-size buttons, fills the font, line-thickness and dash-style lists, gives every
 * color picker one shared recent-brush list, and queues the remaining zone and style setup on the
 * dispatcher. Color commands get a brush from ShowColorDialog, which keeps that list
 * most-recent-first and capped at ten, or from ShowEyeDropper. UpdateLastUsedBrush then stores the
 * brush in a per-target field and paints a preview swatch, so a plain click on that button later
 * reapplies it. Table and text commands write to _TableWrapper and _TextWrapper.
 */
namespace Daltemex.Presentation.Design
{
    using DevComponents.WpfRibbon;
    using Daltemex.Controls;
    using Daltemex.Controls.Dialogs;
    using Daltemex.Controls.EyeDropperTool;
    using Daltemex.Presentation.Controls;
    using Daltemex.Presentation.Design.Controls;
    using Daltemex.Presentation.Design.Properties;
    using Daltemex.Presentation.Design.Resources;
    using Daltemex.Presentation.Design.Views.Ribbon;

    using Daltemex.Presentation.Zones;
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using System.Windows.Threading;

    using Microsoft.Win32;

    public partial class Ribbon : Page, IRibbonView
    {
        #region Methods

        #region Event Handlers

        /// <summary>
        /// Sets the clock type on the factory held in the main clock button's Tag before the toggle
        /// decision, so the type changes even when the click unchecks. If the text variant was
        /// already checked, the armed zone is cleared; otherwise the clock factory is armed and
        /// this variant is marked checked.
        /// </summary>
        private void _clockZoneClickText(object sender, RoutedEventArgs e)
        {
            var elementFactory = _ClockZoneRibbonButton.Tag as ElementFactory;
            elementFactory.SetValue(ClockZone.ClockTypeProperty, Presentation.Zones.ClockType.Text);

            if (_ClockZoneTextRibbonButton.IsChecked) {
                ClearCheckedZone();
            }
            else {
                SetCheckedZone(_ClockZoneRibbonButton, elementFactory);
                _ClockZoneTextRibbonButton.IsChecked = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Same toggle as the text variant, with the analog clock type and the analog sub-button.
        /// </summary>
        private void _clockZoneClickAnalog(object sender, RoutedEventArgs e)
        {
            var elementFactory = _ClockZoneRibbonButton.Tag as ElementFactory;
            elementFactory.SetValue(ClockZone.ClockTypeProperty, Presentation.Zones.ClockType.Analog);

            if (_ClockZoneAnalogRibbonButton.IsChecked) {
                ClearCheckedZone();
            }
            else {
                SetCheckedZone(_ClockZoneRibbonButton, elementFactory);
                _ClockZoneAnalogRibbonButton.IsChecked = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Same toggle as the text variant, with the custom analog clock type and its sub-button.
        /// </summary>
        private void _clockZoneClickCustomAnalog(object sender, RoutedEventArgs e)
        {
            var elementFactory = _ClockZoneRibbonButton.Tag as ElementFactory;
            elementFactory.SetValue(ClockZone.ClockTypeProperty, Presentation.Zones.ClockType.CustomAnalog);

            if (_ClockZoneCustomAnalogRibbonButton.IsChecked) {
                ClearCheckedZone();
            }
            else {
                SetCheckedZone(_ClockZoneRibbonButton, elementFactory);
                _ClockZoneCustomAnalogRibbonButton.IsChecked = true;
            }
            e.Handled = true;
        }

        #endregion

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
			_ZoneTextWrapper = Manager.ZoneTextWrapper;
			_DirectoryZoneTextWrapper = new ZoneDirectoryTextWrapper(Manager);
			// The zone text wrapper starts as the active text target; the directory wrapper is
			// only created here.
			SetTextWrapper(_ZoneTextWrapper);

            SetupTableLineStyleAndWidth();
            _ZoneTableWrapper = new ZoneTableWrapper(Manager);
            SetTableWrapper(_ZoneTableWrapper);

            // The orientation control binds to this page's own properties rather than to a
            // property wrapper.
            _PropertyCanvasOrientation.DataContext = this;



            // Binds to the one MultiplePropertyWrapper whose properties all appear in this array;
            // because the lookup uses First, initialization throws if no such wrapper is
            // registered.
            _PropertySource.DataContext =
                GetPropertyWrapper(new DependencyProperty[] {
                                    ImageZone.SourceProperty,
									MediaZone.SourceProperty,
                                    WebZone.SourceProperty,
                                    WebZoneModern.SourceProperty,
                                    VideoStreamZone.SourceProperty,
                                    TextZone.SourceProperty,
                                    PlaylistZone.PlaylistProperty,
                                    TableZone.SourceProperty,
                                    MapZone.MapSourceProperty,
                                    DirectoryZone.SourceProperty,
                                    ChartZone.DataRangeProperty,
                                    GaugeZone.ValueProperty,
                                    ChartLegendZone.DataRangeProperty,
                                    LayoutZone.DataSourceProperty,
                                    QRCodeZone.SourceProperty,
                                    PdfZone.SourceProperty });
            // Single-property lookups use FirstOrDefault, so a control's DataContext becomes null
            // when no wrapper exists for its property.
            _PropertyBackground.DataContext = GetPropertyWrapper(BaseZone.BackgroundProperty);
            _PropertyStretch.DataContext = GetPropertyWrapper(ContentZone.StretchProperty);
            _PropertyOpacity.DataContext = GetPropertyWrapper(BaseZone.TransparencyProperty);
            _ZoneReflectionGallery.DataContext = GetPropertyWrapper(BaseZone.ReflectionProperty);
            var galleryDropDown = _ZoneReflectionGallery.Template.FindName("PART_ButtonDropDownBorder", _ZoneReflectionGallery);
            _PropertyScrolling.DataContext = GetPropertyWrapper(TextZone.ScrollingProperty);
            _PropertyScrollDirection.DataContext = GetPropertyWrapper(TextZone.ScrollDirectionProperty);
            _PropertyClockMode.DataContext = GetPropertyWrapper(ClockZone.ClockModeProperty);
            _PropertyClockType.DataContext = GetPropertyWrapper(ClockZone.ClockTypeProperty);
            _PropertyClockFormat.DataContext = GetPropertyWrapper(ClockZone.FormatProperty);
            _PropertyTransitionIn.DataContext = GetPropertyWrapper(BaseZone.TransitionInProperty);
            _PropertyTransitionOut.DataContext = GetPropertyWrapper(BaseZone.TransitionOutProperty);
            _PropertyGaugeType.DataContext = GetPropertyWrapper(GaugeZone.GaugeKindProperty);
            _PropertyChartType.DataContext = GetPropertyWrapper(ChartZone.ChartTypeProperty);

            // The size buttons are built once and cached in the field, so a later initialization
            // reuses the same instances and handlers.
            if (_LandscapeSizeButtons == null) {
                var converter = new Daltemex.Controls.Converters.CompareValueConverter();
                _LandscapeSizeButtons = new ButtonDropDown[LandscapeSizes.Length];
                for (var i = 0; i < LandscapeSizes.Length; i++) {
                    var size = LandscapeSizes[i];
                    // The Tag keeps the size for CanvasSize_Click, and the header shows it, e.g. a
                    // size of 1920 by 1080 reads "1920 x 1080".
                    var ddb = new ButtonDropDown
                    {
                        Tag = size,
                        Role = eButtonRole.Option,
                        Header = string.Format("{0} x {1}", size.Width, size.Height)
                    };
                    // IsChecked follows the page's CanvasSize through the converter, with this
                    // button's size as the parameter, so the checked state updates whenever the
                    // canvas size changes.
                    var binding = new Binding()
                    {
                        Source = this,
                        Path = new PropertyPath(CanvasSizeProperty),
                        Converter = converter,
                        ConverterParameter = size
                    };
                    BindingOperations.SetBinding(ddb, ButtonDropDown.IsCheckedProperty, binding);
                    ddb.Click += CanvasSize_Click;
                    _LandscapeSizeButtons[i] = ddb;
                }
            }
            _PropertyCanvasSize.ItemsSource = _LandscapeSizeButtons;

            _TextPropertyFontFamily.ItemsSource = Daltemex.Moxie.ManageFonts.Fonts.GetAvailableFontsAsync();
            // Each entry is copied into a double before it is added, so the combo items are
            // doubles whatever FontSizes holds, e.g. 12 becomes 12.0.
            foreach (var size in FontSizes) {
                double fsize = size;
                _TextPropertyFontSize.Items.Add(fsize);
            }

            CanvasRibbonBar.DataContext = this;
            GridRibbonBar.DataContext = this;

            // All seven pickers share the same collection, so a color that ShowColorDialog adds or
            // moves to the front shows up in every picker.
            ZoneBackgroundColorPicker.RecentBrushes = _RecentBrushes;
            CanvasColorPicker.RecentBrushes = _RecentBrushes;
            TextColorPicker.RecentBrushes = _RecentBrushes;
            CellShadingColorPicker.RecentBrushes = _RecentBrushes;
            CellLineColorPicker.RecentBrushes = _RecentBrushes;
            GridColorPicker.RecentBrushes = _RecentBrushes;
            GuideColorPicker.RecentBrushes = _RecentBrushes;

            // InitializeZones runs at Normal priority and the two style callbacks at the lower
            // Loaded priority, so all three run after this method returns, with zones first.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new InvokeMethodCallback(InitializeZones));

            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new InvokeMethodCallback(InitializeStyles));
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new InvokeMethodCallback(InitializeReflectionStyles));
        }

        /// <summary>
        /// Returns the first wrapper whose single Property is the given one, or null if there is
        /// none.
        /// </summary>
        private PropertyWrapper GetPropertyWrapper(DependencyProperty property)
        {
            return ((IZonePropertyManager)Manager).PropertyWrappers.FirstOrDefault(pw => pw.Property == property);
        }

        /// <summary>
        /// Matches the first MultiplePropertyWrapper whose every property is in the given array, a
        /// subset test: a wrapper over {A, B} matches an array {A, B, C}. Single-property wrappers
        /// never match, and First throws if nothing matches.
        /// </summary>
        private PropertyWrapper GetPropertyWrapper(DependencyProperty[] properties)
        {
            return ((IZonePropertyManager)Manager).PropertyWrappers.First(pw =>
            {
                var mpw = pw as MultiplePropertyWrapper;
                if (mpw != null) {
                    foreach (var dp in mpw.Properties) {
                        if (!properties.Contains(dp)) {
                            return false;
                        }
                    }
                    return true;
                }
                return false;
            });
        }

        /// <summary>
        /// A null brush is treated as fully transparent. Alpha below 127 adds an outline so faint
        /// swatches stay visible, and alpha 0 swaps the fill for the checker-style TransparentFill:
        /// A = 100 gives outline plus brush, A = 0 gives outline plus TransparentFill, A = 200
        /// gives no outline. lastSelected takes the brush as passed, null included.
        /// </summary>
        private static void UpdateLastUsedBrush(Rectangle paintRectangle, ref Brush lastSelected,
            SolidColorBrush brush)
        {
            if (brush == null || brush.Color.A < 127) {
                paintRectangle.Stroke = TransparentFillOutline;
            }
            else {
                paintRectangle.Stroke = null;
            }

            if (brush == null || brush.Color.A == 0) {
                paintRectangle.Fill = TransparentFill;
            }
            else {
                paintRectangle.Fill = brush;
            }
            lastSelected = brush;
        }

        /// <summary>
        /// Border variant of the swatch update; it only assigns BorderBrush for translucent brushes
        /// and leaves it unchanged for opaque ones.
        /// </summary>
        private static void UpdateLastUsedBrush(Border border, ref Brush lastSelected,
            SolidColorBrush brush)
        {
            if (brush == null || brush.Color.A < 127) {
                border.BorderBrush = TransparentFillOutline;
            }
            if (brush == null || brush.Color.A == 0) {
                border.Background = TransparentFill;
            }
            else {
                border.Background = brush;
            }
            lastSelected = brush;
        }

        /// <summary>
        /// Choosing in the picker only updates the swatch and the remembered brush; applying it to
        /// the table is left to CellLineApplyLastClicked.
        /// </summary>
        private void CellLineColorPicker_SelectionChanged(object sender, RoutedEventArgs e)
        {
            var picker = sender as RibbonColorPicker;
            UpdateLastUsedBrush(_CellLineLastUsed, ref _LastSelectedCellBorderBrush,
                picker.SelectedBrush);
        }

        /// <summary>
        /// Reapplies whatever brush the picker, dialog or eye dropper last stored.
        /// </summary>
        private void CellLineApplyLastClicked(object sender, RoutedEventArgs e)
        {
            _TableWrapper.CellLineBrush = _LastSelectedCellBorderBrush;
            e.Handled = true;
        }

        /// <summary>
        /// Passes forceOpaque as true, so cell lines picked in the dialog always get alpha 255.
        /// </summary>
        private void CellLineClicked(object sender, RoutedEventArgs e)
        {
            SolidColorBrush newValue;
            if (ShowColorDialog(_TableWrapper.CellLineBrush as SolidColorBrush, out newValue, true)) {
                _TableWrapper.CellLineBrush = newValue;
                UpdateLastUsedBrush(_CellLineLastUsed, ref _LastSelectedCellBorderBrush, newValue);
            }
            e.Handled = true;
        }

        /// <summary>
        /// The eye-dropper color is applied as sampled, without the opaque forcing the dialog path
        /// uses.
        /// </summary>
        private void CellLineUsingEyeDropperClicked(object sender, RoutedEventArgs e)
        {
            Color newColor;
            if (ShowEyeDropper(out newColor)) {
                var newBrush = new SolidColorBrush(newColor);
                UpdateLastUsedBrush(_CellLineLastUsed, ref _LastSelectedCellBorderBrush, newBrush);
                _TableWrapper.CellLineBrush = newBrush;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Returns false for a cancelled dialog or a result that is not a SolidColorBrush, such as
        /// a gradient. Otherwise it updates the recent list and returns either the chosen brush or
        /// an existing list entry with the same color.
        /// </summary>
        private bool ShowColorDialog(SolidColorBrush solidColorBrush, out SolidColorBrush newValue, bool forceOpaque)
        {
            Brush brush;
            if (Manager.Dialogs.SelectBrush(solidColorBrush, out brush)) {
                var solidBrush = brush as SolidColorBrush;
                if (solidBrush != null) {
                    // Changes the alpha on the returned brush itself rather than on a copy.
                    if (forceOpaque && solidBrush.Color.A != 255) {
                        var color = solidBrush.Color;
                        color.A = 255;
                        solidBrush.Color = color;
                    }
                    SolidColorBrush overwrite = null;
                    // Colors are compared with alpha included. With a list of red, blue, green and
                    // blue chosen, the existing blue instance moves to index 0 and is returned,
                    // giving blue, red, green.
                    for (var i = 0; i < _RecentBrushes.Count; i++) {
                        var brushValue = _RecentBrushes[i];
                        if (brushValue.Color == solidBrush.Color) {
                            overwrite = brushValue;
                            if (i != 0) {
                                _RecentBrushes.Move(i, 0);
                            }
                            break;
                        }
                    }

                    // A new color goes to the front, and anything past ten entries is dropped from
                    // the end.
                    if (overwrite == null) {
                        newValue = solidBrush;
                        _RecentBrushes.Insert(0, newValue);
                        while (_RecentBrushes.Count > 10) {
                            _RecentBrushes.RemoveAt(10);
                        }
                    }
                    else {
                        newValue = overwrite;
                    }
                    return true;
                }
            }
            newValue = null;
            return false;
        }

        /// <summary>
        /// Shows the eye-dropper window modally and reports success only when it closes with true;
        /// otherwise the color is Transparent and callers ignore it.
        /// </summary>
        private bool ShowEyeDropper(out Color newColor)
        {
            EyeDropperSelectorMainView mainWindow =
                EyeDropperToolFactory.GetMainWindowTool();

            bool? b = mainWindow.ShowDialog();

            if (b.HasValue && b == true) {
                newColor = mainWindow.Color;
                return true;
            }
            else {
                newColor = Colors.Transparent;
                return false;
            }
        }

        /// <summary>
        /// Only marks the click handled; no gradient is applied.
        /// </summary>
        private void CellShadingGradientClicked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Applies the stored shading brush directly, without checking _TableWrapper for null.
        /// </summary>
        private void CellShadingClicked(object sender, RoutedEventArgs e)
        {
            _TableWrapper.CellShading = _LastCellShading;
            e.Handled = true;
        }

        /// <summary>
        /// Passes forceOpaque as false, so shading may keep a translucent alpha.
        /// </summary>
        private void CellShadingMoreColorsClicked(object sender, RoutedEventArgs e)
        {
            SolidColorBrush newValue;
            if (ShowColorDialog(_TableWrapper.CellShading as SolidColorBrush, out newValue, false)) {
                UpdateLastUsedBrush(_CellShadingLastUsed, ref _LastCellShading, newValue);
                _TableWrapper.CellShading = newValue;
            }
            e.Handled = true;
        }

        private void CellShadingUsingEyeDropperClicked(object sender, RoutedEventArgs e)
        {
            Color newColor;
            if (ShowEyeDropper(out newColor)) {
                var newBrush = new SolidColorBrush(newColor);
                UpdateLastUsedBrush(_CellShadingLastUsed, ref _LastCellShading, newBrush);
                _TableWrapper.CellShading = newBrush;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Brushes.Transparent has alpha 0, so the swatch gets both the outline and
        /// TransparentFill.
        /// </summary>
        private void CellShadingTransparentClicked(object sender, RoutedEventArgs e)
        {
            UpdateLastUsedBrush(_CellShadingLastUsed, ref _LastCellShading, Brushes.Transparent);
            _TableWrapper.CellShading = Brushes.Transparent;
            e.Handled = true;
        }

        /// <summary>
        /// Updates only the swatch and the stored shading brush; CellShadingClicked applies it.
        /// </summary>
        private void CellShadingColorPicker_SelectionChanged(object sender, RoutedEventArgs e)
        {
            UpdateLastUsedBrush(_CellShadingLastUsed, ref _LastCellShading,
                CellShadingColorPicker.SelectedBrush);
        }

        /// <summary>
        /// Only marks the click handled; no gradient is applied.
        /// </summary>
        private void CanvasBackgroundGradientClicked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            return;
        }

        /// <summary>
        /// Without an open design and root container it returns before setting Handled, so the
        /// click keeps routing.
        /// </summary>
        private void CanvasBackgroundClicked(object sender, RoutedEventArgs e)
        {
            if (Manager == null) {
                return;
            }
            if (Manager.CurrentDesign == null || Manager.CurrentDesign.RootContainer == null) {
                return;
            }

            SolidColorBrush newValue;
            if (ShowColorDialog(CanvasBrush as SolidColorBrush, out newValue, false)) {
                CanvasBrush = newValue;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Has the same design guard as CanvasBackgroundClicked and assigns the sampled color as a
        /// new solid brush.
        /// </summary>
        private void CanvasBackgroundUsingEyeDroppedClicked(object sender, RoutedEventArgs e)
        {
            if (Manager == null) {
                return;
            }

            if (Manager.CurrentDesign == null || Manager.CurrentDesign.RootContainer == null) {
                return;
            }

            Color newColor;
            if (ShowEyeDropper(out newColor)) {
                CanvasBrush = new SolidColorBrush(newColor);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Updates only the text swatch and stored brush; TextColorClicked applies it.
        /// </summary>
        private void TextColorPicker_SelectionChanged(object sender, RoutedEventArgs e)
        {
            UpdateLastUsedBrush(_TextColorLastUsed, ref _LastUsedTextBrush,
                TextColorPicker.SelectedBrush);
        }

        /// <summary>
        /// Applies the stored text brush only while a text wrapper is active.
        /// </summary>
        private void TextColorClicked(object sender, RoutedEventArgs e)
        {
            if (_TextWrapper != null) {
                _TextWrapper.Foreground = _LastUsedTextBrush;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Seeds the dialog with the current foreground, or with null when that foreground is not a
        /// solid brush.
        /// </summary>
        private void TextMoreColorsClicked(object sender, RoutedEventArgs e)
        {
            if (_TextWrapper != null) {
                var brush = _TextWrapper.Foreground as SolidColorBrush;
                SolidColorBrush newValue;
                if (ShowColorDialog(brush, out newValue, false)) {
                    UpdateLastUsedBrush(_TextColorLastUsed, ref _LastUsedTextBrush, newValue);
                    _TextWrapper.Foreground = newValue;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Checks the wrapper first, so the eye dropper never opens when no text target is active.
        /// </summary>
        private void TextEyeDropperClicked(object sender, RoutedEventArgs e)
        {
            Color newColor;
            if (_TextWrapper != null && ShowEyeDropper(out newColor)) {
                var newBrush = new SolidColorBrush(newColor);
                UpdateLastUsedBrush(_TextColorLastUsed, ref _LastUsedTextBrush, newBrush);
                _TextWrapper.Foreground = newBrush;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Toggles one border flag on the TableWrapper in the button's DataContext rather than on
        /// _TableWrapper, and remembers the choice in the drop-down's Tag. None clears every
        /// border, and a wrapper with no value takes the flag as is. Otherwise the flag is removed
        /// when all its bits are set and added when they are not: with Top|Left, clicking Top gives
        /// Left and clicking Bottom gives Top|Left|Bottom.
        /// </summary>
        private void CellBorderClicked(object sender, RoutedEventArgs e)
        {
            var button = sender as ButtonDropDown;
            var tag = button.Tag;
            if (tag != null) {
                var border = (CellBorders)tag;
                _CellBorderDropDown.Tag = border;
                var textWrapper = button.DataContext as TableWrapper;
                if (textWrapper != null) {
                    if (border == CellBorders.None) {
                        textWrapper.CellBorders = CellBorders.None;
                    }
                    else {
                        if (!textWrapper.CellBorders.HasValue) {
                            textWrapper.CellBorders = border;
                        }
                        else {
                            if (
                                ((textWrapper.CellBorders & border) == border) && textWrapper.CellBorders.HasValue) {
                                textWrapper.CellBorders = textWrapper.CellBorders & ~border;
                            }
                            else {
                                textWrapper.CellBorders = textWrapper.CellBorders | border;
                            }
                        }
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// The sender's Tag must hold a boxed TextAlignment, or the cast throws.
        /// </summary>
        private void TextAlignmentClicked(object sender, RoutedEventArgs e)
        {
            var control = sender as Control;
            var alignment = (TextAlignment)control.Tag;
            if (_TextWrapper != null) {
                _TextWrapper.TextAlignment = alignment;
            }
            e.Handled = true;
        }

        /// <summary>
        /// The sender's Tag must hold a boxed VerticalAlignment, or the cast throws.
        /// </summary>
        private void VerticalAlignmentClick(object sender, RoutedEventArgs e)
        {
            var control = sender as Control;
            var alignment = (VerticalAlignment)control.Tag;
            if (_TextWrapper != null) {
                _TextWrapper.VerticalAlignment = alignment;
            }
            e.Handled = true;
        }

        private void ToggleBulletClick(object sender, RoutedEventArgs e)
        {
            if (_TextWrapper != null) {
                // Only the two concrete wrapper types support bullets; any other active wrapper
                // ignores the click.
                if (_TextWrapper is ZoneTextWrapper) {
                    ((ZoneTextWrapper)_TextWrapper).ToggleBullet();
                }
                else if (_TextWrapper is DocumentTextWrapper) {
                    ((DocumentTextWrapper)_TextWrapper).ToggleBullet();
                }
            }
            e.Handled = true;
        }

        private void ToggleNumberingClick(object sender, RoutedEventArgs e)
        {
            if (_TextWrapper != null) {
                // Same type dispatch as ToggleBulletClick, for numbering.
                if (_TextWrapper is ZoneTextWrapper) {
                    ((ZoneTextWrapper)_TextWrapper).ToggleNumbering();
                }
                else if (_TextWrapper is DocumentTextWrapper) {
                    ((DocumentTextWrapper)_TextWrapper).ToggleNumbering();
                }
            }
            e.Handled = true;
        }

        private void CellMarginClicked(object sender, RoutedEventArgs e)
        {
            // The sender's Tag must hold a boxed Thickness, which becomes the cell padding.
            var control = sender as Control;
            var margin = (Thickness)control.Tag;
            if (_TableWrapper != null) {
                _TableWrapper.CellPadding = margin;
            }
            e.Handled = true;
        }

        private void ZoneBackgroundColorPicker_SelectionChanged(object sender, RoutedEventArgs e)
        {
            UpdateLastUsedBrush(_BackgroundLastUsed, ref _LastUsedBackgroundBrush,
                ZoneBackgroundColorPicker.SelectedBrush);
        }

        /// <summary>
        /// Writes the button's Tag, which must be a boxed double, to the opacity wrapper in its
        /// DataContext; the event is not marked handled.
        /// </summary>
        private void PropertyOpacityClicked(object sender, RoutedEventArgs e)
        {
            var ddb = sender as ButtonDropDown;
            var pw = ddb.DataContext as PropertyWrapper;
            var c = (double)ddb.Tag;
            pw.Value = c;
        }

        /// <summary>
        /// Resizes the thumb's parent panel by the drag distance, clamped at zero: an ActualHeight
        /// of 200 with a drag of -250 gives 0.
        /// </summary>
        private void ComboBoxDropDownDrag(object sender, DragDeltaEventArgs e)
        {
            var vertical = e.VerticalChange;
            var thumb = sender as Thumb;
            var panel = thumb.Parent as Panel;
            panel.Height = Math.Max(0, panel.ActualHeight + vertical);
        }


        #endregion

        #region Fields


        #region IRibbonView Members

        public IRibbonViewModel Model
        {
            get { return _RibbonControl.DataContext as IRibbonViewModel; }
            // Every tab except the table tab takes the new model, so the table tab keeps whatever
            // DataContext it already has; the loop casts each item to FrameworkElement.
            set
            {
                _RibbonControl.DataContext = value;
                foreach (FrameworkElement tab in _RibbonControl.Items) {
                    if (tab != _TableTab) {
                        tab.DataContext = value;
                    }
                }
            }
        }

        #endregion

        #endregion

        private void SetupTableLineStyleAndWidth()
        {
            // Each value is added as a double, which _CellLineThicknessButton_Click later casts
            // back out of the item Header.
            double[] thicknesses = { 0.25, 0.5, 0.75, 1, 1.5, 2.25, 3, 4.5, 6 };
            foreach (var d in thicknesses) {
                double e = d;
                _CellLineThicknessButton.Items.Add(e);
            }

            // A new DashStyle has no dashes and so draws a solid line; it is listed first and
            // shown as the initial header.
            var styles = new[] { new DashStyle(), DashStyles.Dash, DashStyles.Dot, DashStyles.DashDot, DashStyles.DashDotDot };
            foreach (var style in styles) {
                _CellLineStyleButton.Items.Add(style);
            }
            _CellLineStyleButton.Header = styles[0];
        }

        /// <summary>
        /// Reads the clicked item from OriginalSource because the click bubbles up from a child
        /// item. The header updates even when no table wrapper is active.
        /// </summary>
        private void _CellLineThicknessButton_Click(object sender, RoutedEventArgs e)
        {
            var clicked = e.OriginalSource as ButtonDropDown;
            if (clicked != null) {
                var thickness = (double)clicked.Header;
                _CellLineThicknessButton.Header = thickness;
                if (_TableWrapper != null) {
                    _TableWrapper.CellBorderThickness = thickness;
                }
            }
        }

        /// <summary>
        /// Handles dash-style items the same way the thickness handler does, passing the DashStyle
        /// in the item header to the table wrapper.
        /// </summary>
        private void _CellLineStyleButton_Click(object sender, RoutedEventArgs e)
        {
            var clicked = e.OriginalSource as ButtonDropDown;
            if (clicked != null) {
                var style = clicked.Header as DashStyle;
                _CellLineStyleButton.Header = style;
                if (_TableWrapper != null) {
                    _TableWrapper.CellBorderStyle = style;
                }
            }
        }


        /// <summary>
        /// On Enter, parsed text from 1 to 2048 inclusive sets the font size, and a number outside
        /// that range, such as 3000, reverts the text to the current size. Text that does not parse
        /// is left as typed, and Enter is marked handled in every case.
        /// </summary>
        private void _TextPropertyFontSize_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var cb = sender as ComboBox;

            if (e.Key == Key.Return) {
                double value;
                var result = double.TryParse(cb.Text, out value);
                if (result) {
                    if (value >= 1 && value <= 2048) {
                        _TextWrapper.FontSize = value;
                    }
                    else {
                        cb.Text = _TextWrapper.FontSize.ToString();
                    }
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same Enter handling as the font-size box with a range of 1 to 3: "1.5" is applied and
        /// "4" reverts to the current line spacing.
        /// </summary>
        private void _TextPropertyLineSpacing_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var cb = sender as ComboBox;

            if (e.Key == Key.Return) {
                double value;
                var result = double.TryParse(cb.Text, out value);
                if (result) {
                    if (value >= 1 && value <= 3) {
                        _TextWrapper.LineSpacing = value;
                    }
                    else {
                        cb.Text = _TextWrapper.LineSpacing.ToString();
                    }
                }
                e.Handled = true;
            }
        }
    }
}
