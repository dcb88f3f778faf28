/*
 * Handles clicks and selection changes from the designer ribbon: choosing the alignment mode and
 * its tooltips, stepping the text font size, setting clock options, and above all arming a zone
 * type for insertion. Most zone buttons carry an ElementFactory in their Tag, while the media and
 * web handlers use the _mediaZoneFactory, _ieWebZoneFactory and _modernWebZoneFactory fields. A
 * sub-option handler writes that factory's source, shape type or renderer properties and then
 * calls SetCheckedZone with the parent button. If the option was already checked, it calls
 * ClearCheckedZone instead, so a second click disarms it. Where sub-options share a parent's
 * factory, each one overwrites the property the previous one set. Unchecked handlers on the parent
 * buttons clear their sub-option checks, and the media and web flags are raised only for the
 * duration of SetCheckedZone.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using DevComponents.WpfDock;
using DevComponents.WpfRibbon;
using Infralution.Localization.Wpf;
using Daltemex.Controls;
using Daltemex.Presentation.ChartElements;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Design.Resources;
using Daltemex.Presentation.Design.Views;
using Daltemex.Presentation.Design.Views.Ribbon;
using Daltemex.Presentation.Design.Views.Ribbon.InsertChartTypeSelector;
using Daltemex.Presentation.Design.Views.Ribbon.WebZoneTypeSelector;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources;

namespace Daltemex.Presentation.Design
{
    public partial class Ribbon : IRibbonView
    {
        /// <summary>
        /// Selects canvas-relative alignment by assigning AlignState; the button does nothing else
        /// itself.
        /// </summary>
        private void _AlignToCanvasButton_Click(object sender, RoutedEventArgs e)
        {
            AlignState = AlignState.AlignToCanvas;
        }

        /// <summary>
        /// Selects timeline alignment by assigning AlignState.
        /// </summary>
        private void _AlignTimelinesButton_Click(object sender, RoutedEventArgs e)
        {
            AlignState = AlignState.AlignTimelines;
        }

        /// <summary>
        /// Rewrites the eight alignment tooltip descriptions from the ToolTips resources for the
        /// given mode. Only AlignToCanvas and AlignZones have cases, so any other value, such as
        /// AlignTimelines, leaves the tooltips with whatever text the last matched mode wrote.
        /// </summary>
        private void UpdateToolTips(AlignState alignState)
        {
            switch (alignState)
            {
                case AlignState.AlignToCanvas:
                    ToolTip_Align_Left_Description.Text = ToolTips.AlignToCanvas_Left_Description;
                    ToolTip_Align_Center_Description.Text = ToolTips.AlignToCanvas_Center_Description;
                    ToolTip_Align_Right_Description.Text = ToolTips.AlignToCanvas_Right_Description;
                    ToolTip_Align_Top_Description.Text = ToolTips.AlignToCanvas_Top_Description;
                    ToolTip_Align_Middle_Description.Text = ToolTips.AlignToCanvas_Middle_Description;
                    ToolTip_Align_Bottom_Description.Text = ToolTips.AlignToCanvas_Bottom_Description;
                    ToolTip_Align_FitToWidth_Description.Text = ToolTips.AlignToCanvas_FitToWidth_Description;
                    ToolTip_Align_FitToHeight_Description.Text = ToolTips.AlignToCanvas_FitToHeight_Description;
                    break;

                case AlignState.AlignZones:
                    ToolTip_Align_Left_Description.Text = ToolTips.AlignZones_Left_Description;
                    ToolTip_Align_Center_Description.Text = ToolTips.AlignZones_Center_Description;
                    ToolTip_Align_Right_Description.Text = ToolTips.AlignZones_Right_Description;
                    ToolTip_Align_Top_Description.Text = ToolTips.AlignZones_Top_Description;
                    ToolTip_Align_Middle_Description.Text = ToolTips.AlignZones_Middle_Description;
                    ToolTip_Align_Bottom_Description.Text = ToolTips.AlignZones_Bottom_Description;
                    ToolTip_Align_FitToWidth_Description.Text = ToolTips.AlignZones_FitToWidth_Description;
                    ToolTip_Align_FitToHeight_Description.Text = ToolTips.AlignZones_FitToHeight_Description;
                    break;
            }
        }

        /// <summary>
        /// After the user picks a font size in the combo box, hands keyboard focus back to the
        /// document editor so typing can continue. The change must come while focus is inside the
        /// combo, must add a Double, and that value must be one of the listed items; other
        /// selection changes leave focus where it is.
        /// </summary>
        private void TextSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;

            if (_DocumentEditor != null && cb.IsKeyboardFocusWithin && e.AddedItems.Count > 0 && e.AddedItems[0] is Double)
            {
                Double fontSize = (Double)e.AddedItems[0];
                if (_TextPropertyFontSize.Items.Contains(fontSize))
                {
                    _DocumentEditor.Focus();
                }
            }
        }

        /// <summary>
        /// Steps the text size up, preferring the next entry in the font size list and otherwise
        /// adding a fixed step. When the wrapper reports no size, 48 is used as the current size.
        /// </summary>
        private void IncFontSizeClicked(object sender, RoutedEventArgs e)
        {
            Double fontSize = _TextWrapper.FontSize ?? 48.0;
            // Sizes below 8 skip the list and go straight to the fixed step.
            if (fontSize >= 8)
            {
                // The loop stops one before the last item, so i + 1 stays in range. If the list
                // held 10, 11, 12, a current size of 11 matches 11 and selects 12, while 10.5
                // first matches 11 and also selects 12. If no item before the last is at least the
                // current size, the code falls through to the fixed step.
                for (int i = 0; i < _TextPropertyFontSize.Items.Count - 1; i++)
                {
                    var inputFSize = (Double)_TextPropertyFontSize.Items[i];
                    if (inputFSize >= fontSize)
                    {
                        _TextPropertyFontSize.SelectedIndex = i + 1;
                        return;
                    }
                }
            }
            // Clearing the combo selection keeps it from showing a listed size while the text gets
            // a free value outside the list.
            _TextPropertyFontSize.SelectedIndex = -1;
            // Adds 10 above size 10, otherwise 1: for example 72 becomes 82 and 9 becomes 10. The
            // result is capped at 1000, and the line spacing is kept equal to the font size.
            var newFontSize = fontSize + (fontSize > 10 ? 10 : 1);
            if (newFontSize > 1000)
            {
                _TextWrapper.FontSize = 1000;
                _TextWrapper.LineSpacing = 1000;
            }
            else
            {
                _TextWrapper.FontSize = newFontSize;
                _TextWrapper.LineSpacing = newFontSize;
            }
        }

        /// <summary>
        /// Steps the text size down, mirroring IncFontSizeClicked. It uses the list when the
        /// current size is no larger than the last FontSizes entry, and otherwise subtracts a fixed
        /// step. A missing size counts as 48.
        /// </summary>
        private void DecFontSizeClicked(object sender, RoutedEventArgs e)
        {
            Double fontSize = _TextWrapper.FontSize ?? 48.0;
            if (fontSize <= FontSizes[FontSizes.Length - 1])
            {
                // Scans from the end for the first item smaller than the current size and selects
                // it; with items 10, 11, 12, a current size of 12 selects 11. If no item is
                // smaller, it falls through to the fixed step.
                for (int i = _TextPropertyFontSize.Items.Count - 1; i >= 0; i--)
                {
                    var inputFSize = (Double)_TextPropertyFontSize.Items[i];
                    if (inputFSize < fontSize)
                    {
                        _TextPropertyFontSize.SelectedIndex = i;
                        return;
                    }
                }
            }
            _TextPropertyFontSize.SelectedIndex = -1;
            // Subtracts 10 above size 10, otherwise 1: 82 becomes 72 and 5 becomes 4. Anything
            // below 1 is clamped to 1, and the line spacing again matches the font size.
            var newFontSize = fontSize - (fontSize > 10 ? 10 : 1);
            if (newFontSize < 1)
            {
                _TextWrapper.FontSize = 1;
                _TextWrapper.LineSpacing = 1;
            }
            else
            {
                _TextWrapper.FontSize = newFontSize;
                _TextWrapper.LineSpacing = newFontSize;
            }
        }

        /// <summary>
        /// Shared toggle for zone buttons that need no extra setup. A checked button is disarmed
        /// and an unchecked one is armed with its Tag factory. Buttons whose Tag is not an
        /// ElementFactory only get the event marked handled.
        /// </summary>
        private void zoneClicked(object sender, RoutedEventArgs e)
        {
            var targetRibbonButton = sender as ButtonDropDown;
            var targetFactory = targetRibbonButton.Tag as ElementFactory;
            if (targetFactory != null)
            {
                if (targetRibbonButton.IsChecked)
                {
                    ClearCheckedZone();
                }
                else
                {
                    SetCheckedZone(targetRibbonButton, targetFactory);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Runs when the text zone parent button is unchecked, for example after a zone is dropped,
        /// so no text sub-option stays highlighted.
        /// </summary>
        private void _TextZoneUnchecked(object sender, RoutedEventArgs e)
        {
            _TextZoneStaticRibbonButton.IsChecked = false;
            _TextZoneSingleRibbonButton.IsChecked = false;
            _TextZoneCollectionRibbonButton.IsChecked = false;
        }

        /// <summary>
        /// Arms a text zone with no data source. Static, single and collection all share the
        /// factory on _TextZoneRibbonButton, so each must overwrite or remove Source. The value is
        /// changed before the toggle test, so it changes even when the click only disarms.
        /// </summary>
        private void _TextZoneStaticClick(object sender, RoutedEventArgs e)
        {
            ElementFactory targetFactory = _TextZoneRibbonButton.Tag as ElementFactory;
            targetFactory.RemoveValue(TextZone.SourceProperty);
            if (_TextZoneStaticRibbonButton.IsChecked)
            {
                ClearCheckedZone();
            }
            else
            {
                // The sub-button is checked after SetCheckedZone, so it ends up checked even if
                // arming the parent clears sub-button checks along the way.
                SetCheckedZone(_TextZoneRibbonButton, targetFactory);
                _TextZoneStaticRibbonButton.IsChecked = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Arms a text zone bound to a single property, using a new PropertyBinding created on each
        /// click.
        /// </summary>
        private void _TextZoneSingleClick(object sender, RoutedEventArgs e)
        {
            ElementFactory targetFactory = _TextZoneRibbonButton.Tag as ElementFactory;
            targetFactory.SetValue(TextZone.SourceProperty, new PropertyBinding());
            if (_TextZoneSingleRibbonButton.IsChecked)
            {
                ClearCheckedZone();
            }
            else
            {
                SetCheckedZone(_TextZoneRibbonButton, targetFactory);
                _TextZoneSingleRibbonButton.IsChecked = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Arms a text zone fed from a collection of cells through a new CellSelector.
        /// </summary>
        private void _TextZoneCollectionClick(object sender, RoutedEventArgs e)
        {
            ElementFactory targetFactory = _TextZoneRibbonButton.Tag as ElementFactory;
            var selector = new Daltemex.Presentation.Data.CellSelector();
            targetFactory.SetValue(TextZone.SourceProperty, selector);
            if (_TextZoneCollectionRibbonButton.IsChecked)
            {
                ClearCheckedZone();
            }
            else
            {
                SetCheckedZone(_TextZoneRibbonButton, targetFactory);
                _TextZoneCollectionRibbonButton.IsChecked = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Clears all three shape sub-option checks when the shape zone parent button is unchecked.
        /// </summary>
        private void _ShapeZoneUnchecked(object sender, RoutedEventArgs e)
        {
            _EllipseButton.IsChecked = false;
            _RectangleButton.IsChecked = false;
            _LineButton.IsChecked = false;
        }

        /// <summary>
        /// Sets the shape type to Circle and toggles based on _EllipseButton's check state, exactly
        /// as _ShapeZoneEllipseClick does.
        /// </summary>
        private void _ShapeZoneCirleClick(object sender, RoutedEventArgs e)
        {
            ElementFactory targetFactory = _ShapeZoneRibbonButton.Tag as ElementFactory;
            targetFactory.SetValue(ShapeZone.ShapeTypeProperty, ShapeType.Circle);
            if (_EllipseButton.IsChecked)
            {
                ClearCheckedZone();
            }
            else
            {
                SetCheckedZone(_ShapeZoneRibbonButton, targetFactory);
                _EllipseButton.IsChecked = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Arms the shape zone with ShapeType.Circle; the ellipse sub-button holds the check mark.
        /// </summary>
        private void _ShapeZoneEllipseClick(object sender, RoutedEventArgs e)
        {
            ElementFactory targetFactory = _ShapeZoneRibbonButton.Tag as ElementFactory;
            targetFactory.SetValue(ShapeZone.ShapeTypeProperty, ShapeType.Circle);
            if (_EllipseButton.IsChecked)
            {
                ClearCheckedZone();
            }
            else
            {
                SetCheckedZone(_ShapeZoneRibbonButton, targetFactory);
                _EllipseButton.IsChecked = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Arms the shape zone as a rectangle; the toggle follows _RectangleButton.
        /// </summary>
        private void _ShapeZoneRectangleClick(object sender, RoutedEventArgs e)
        {
            ElementFactory targetFactory = _ShapeZoneRibbonButton.Tag as ElementFactory;
            targetFactory.SetValue(ShapeZone.ShapeTypeProperty, ShapeType.Rectangle);
            if (_RectangleButton.IsChecked)
            {
                ClearCheckedZone();
            }
            else
            {
                SetCheckedZone(_ShapeZoneRibbonButton, targetFactory);
                _RectangleButton.IsChecked = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Arms the shape zone as a line; the toggle follows _LineButton.
        /// </summary>
        private void _ShapeZoneLineClick(object sender, RoutedEventArgs e)
        {
            ElementFactory targetFactory = _ShapeZoneRibbonButton.Tag as ElementFactory;
            targetFactory.SetValue(ShapeZone.ShapeTypeProperty, ShapeType.Line);
            if (_LineButton.IsChecked)
            {
                ClearCheckedZone();
            }
            else
            {
                SetCheckedZone(_ShapeZoneRibbonButton, targetFactory);
                _LineButton.IsChecked = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Clears the static, databound and web QR code sub-option checks when the parent is
        /// unchecked.
        /// </summary>
        private void _QRCodeZoneUnchecked(object sender, RoutedEventArgs e)
        {
            _QRCodeZoneStaticTextRibbonButton.IsChecked = false;
            _QRCodeZoneDataboundRibbonButton.IsChecked = false;
            _QRCodeZoneWebRibbonButton.IsChecked = false;
        }

        /// <summary>
        /// Stores String.Empty as the QR code Source, a literal value. This differs from the
        /// databound option, which stores a binding, and from the web option, which removes the
        /// value.
        /// </summary>
        private void _QRCodeZoneStaticTextClick(object sender, RoutedEventArgs e)
        {
            ElementFactory targetFactory = _QRCodeZoneRibbonButton.Tag as ElementFactory;
            targetFactory.SetValue(QRCodeZone.SourceProperty, String.Empty);
            if (_QRCodeZoneStaticTextRibbonButton.IsChecked)
            {
                ClearCheckedZone();
            }
            else
            {
                SetCheckedZone(_QRCodeZoneRibbonButton, targetFactory);
                _QRCodeZoneStaticTextRibbonButton.IsChecked = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Arms a QR code zone whose Source is a new PropertyBinding.
        /// </summary>
        private void _QRCodeZoneDataboundClick(object sender, RoutedEventArgs e)
        {
            ElementFactory targetFactory = _QRCodeZoneRibbonButton.Tag as ElementFactory;
            targetFactory.SetValue(QRCodeZone.SourceProperty, new PropertyBinding());
            if (_QRCodeZoneDataboundRibbonButton.IsChecked)
            {
                ClearCheckedZone();
            }
            else
            {
                SetCheckedZone(_QRCodeZoneRibbonButton, targetFactory);
                _QRCodeZoneDataboundRibbonButton.IsChecked = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Arms a QR code zone with Source removed from the factory.
        /// </summary>
        private void _QRCodeZoneWebClick(object sender, RoutedEventArgs e)
        {
            ElementFactory targetFactory = _QRCodeZoneRibbonButton.Tag as ElementFactory;
            targetFactory.RemoveValue(QRCodeZone.SourceProperty);
            if (_QRCodeZoneWebRibbonButton.IsChecked)
            {
                ClearCheckedZone();
            }
            else
            {
                SetCheckedZone(_QRCodeZoneRibbonButton, targetFactory);
                _QRCodeZoneWebRibbonButton.IsChecked = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Handles clicks from the gauge button and from inside its drop-down. When the original
        /// source is the ButtonDropDown itself, the click toggles: the selector's gauge choice is
        /// cleared, and the button is checked and armed with its Tag factory, or unchecked and
        /// disarmed. Unlike the other handlers, this one sets the button's IsChecked itself.
        /// </summary>
        private void _GaugeZoneRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            var gaugesButton = e.OriginalSource as ButtonDropDown;
            ElementFactory targetFactory = null;

            if (gaugesButton != null)
            {
                _GaugeInsertSelector._SelectorGaugeType.SelectedItem = null;
                if (!gaugesButton.IsChecked)
                {
                    targetFactory = gaugesButton.Tag as ElementFactory;
                    gaugesButton.IsChecked = true;
                }
                else
                {
                    gaugesButton.IsChecked = false;
                }
            }
            else
            {
                // A click that came from inside the drop-down, not from the button, arms the gauge
                // factory without toggling.
                targetFactory = _GaugeZoneRibbonButton.Tag as ElementFactory;
            }

            if (targetFactory != null)
            {
                SetCheckedZone(_GaugeZoneRibbonButton, targetFactory);
            }
            else
            {
                ClearCheckedZone();
            }

            e.Handled = true;
        }

        private void _GaugeZoneRibbonButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // after the zone is dropped to design surface, this event will be raised because of CurrentSelection change for _DesignerCanvasSelection
            _GaugeInsertSelector._SelectorGaugeType.SelectedItem = null;
            // Clearing the check as well as the selector lets the next click on the button take
            // the arming branch again.
            _GaugeZoneRibbonButton.IsChecked = false;
            e.Handled = true;
        }

        /// <summary>
        /// Reacts to a chart type chosen in the insert chart selector, whose DataContext is the
        /// chart zone factory. If the sender is not an InsertChartSelectorView, both values are
        /// null and nothing happens.
        /// </summary>
        private void _ChartTypeSelectionChanged(object sender, EventArgs e)
        {
            var targetFactory = (sender as InsertChartSelectorView)?.DataContext as ElementFactory;
            var targetChartType = (sender as InsertChartSelectorView)?.SelectedChartType;
            if (targetChartType?.NativeChartType == ChartType.GanttChart)
            {
                // if we selected the gantt chart, create new ganttchart factory
                var targetFactoryForGantt = new ElementFactory(ZoneType.GanttChartZone);
                // clear selection from chart types grid in ribbon
                _ChartTypeSelector._SelectorChartSubType.SelectedItem = null;
                // and set new factory as target for _ChartZoneRibbonButton
                SetCheckedZone(_ChartZoneRibbonButton, targetFactoryForGantt);
                return;
            }

            // For any non-Gantt type, the native chart type is written onto the shared chart
            // factory before arming, so the dropped zone gets the chosen type.
            if (targetFactory != null && targetChartType != null)
            {
                targetFactory.SetValue(ChartZone.ChartTypeProperty, targetChartType.NativeChartType);
                SetCheckedZone(_ChartZoneRibbonButton, targetFactory);
            }
        }

        /// <summary>
        /// Skipping the reset while DesignState is AddZone keeps the chosen chart type selected
        /// while a zone is still being placed.
        /// </summary>
        private void _ChartZoneRibbonButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // after the zone is dropped to design surface, this event will be raised because of CurrentSelection change for _DesignerCanvasSelection
            if (Manager.DesignState != DesignSurfaceState.AddZone)
            {
                _ChartTypeSelector._SelectorChartSubType.SelectedItem = null;
            }
        }

        private void _ChartLegendZoneClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Clears both wayfinding sub-option checks when the group button is unchecked.
        /// </summary>
        private void _WayfindingZoneUnchecked(object sender, RoutedEventArgs e)
        {
            _MapZoneRibbonButton.IsChecked = false;
            _DirectoryZoneRibbonButton.IsChecked = false;
        }

        /// <summary>
        /// Arms a map zone with MapSource cleared. The map button's own factory is armed, but it is
        /// registered against the _WayfindingZonesRibbonButton group button. The check mark and the
        /// toggle test use _MapZoneRibbonButton.
        /// </summary>
        private void _MapZoneClick(object sender, RoutedEventArgs e)
        {
            ElementFactory targetFactory = _MapZoneRibbonButton.Tag as ElementFactory;
            targetFactory.SetValue(MapZone.MapSourceProperty, null);
            if (_MapZoneRibbonButton.IsChecked)
            {
                ClearCheckedZone();
            }
            else
            {
                SetCheckedZone(_WayfindingZonesRibbonButton, targetFactory);
                _MapZoneRibbonButton.IsChecked = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Same pattern as the map option: the directory factory's Source is cleared and it is
        /// armed under the wayfinding group button.
        /// </summary>
        private void _DirectoryZoneClick(object sender, RoutedEventArgs e)
        {
            ElementFactory targetFactory = _DirectoryZoneRibbonButton.Tag as ElementFactory;
            targetFactory.SetValue(DirectoryZone.SourceProperty, null);
            if (_DirectoryZoneRibbonButton.IsChecked)
            {
                ClearCheckedZone();
            }
            else
            {
                SetCheckedZone(_WayfindingZonesRibbonButton, targetFactory);
                _DirectoryZoneRibbonButton.IsChecked = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Arms the media zone from the entry picked in the media type selector. Keyboard focus is
        /// cleared first, and the handler returns quietly when the sender or its current selection
        /// is missing.
        /// </summary>
        private void mediaZoneSelectionChanged(object sender, EventArgs e)
        {
            Keyboard.Focus(null);
            var mediaZone = sender as MediaZoneTypeSelectorView;
            if (mediaZone == null)
            {
                return;
            }
            var wrapper = mediaZone.CurrentSelection;
            if (wrapper == null)
            {
                return;
            }
            ElementFactory factory = null;
            DependencyProperty sourceProperty,
                rendererProperty,
                mediaPlayerTypeProperty,
                selMediaTypeProperty;
            MediaRenderer mediaRenderer = wrapper.GetMediaRendererType();
            factory = _mediaZoneFactory;
            sourceProperty = MediaZone.SourceProperty;
            rendererProperty = MediaZone.MediaRendererProperty;
            mediaPlayerTypeProperty = MediaZone.MediaPlayerTypeProperty;
            selMediaTypeProperty = MediaZone.SelectedMediaTypeProperty;

            // Resets Source and writes the renderer and player type taken from the selection. The
            // media type becomes FlashFile only for the LWF player and Video for every other
            // player.
            factory.SetValue(sourceProperty, null);
            factory.SetValue(rendererProperty, mediaRenderer);
            factory.SetValue(mediaPlayerTypeProperty, wrapper.MediaPlayer);
            factory.SetValue(selMediaTypeProperty, (wrapper.MediaPlayer == MediaPlayerTypes.LWF)
                ? MediaZone.MediaType.FlashFile
                : MediaZone.MediaType.Video);
            // The flag is raised only while SetCheckedZone runs, so _MediaZoneUnchecked fired
            // during arming does not reset the selector and lose the choice just made.
            _mediaZoneSelectionIsActive = true;
            SetCheckedZone(_MediaZoneRibbonButton, factory);
            _mediaZoneSelectionIsActive = false;
            // Raises a button Click routed event from the ribbon itself after arming, as the web
            // handlers also do.
            RaiseEvent(new RoutedEventArgs(ButtonDropDown.ClickEvent));
        }

        private void _MediaZoneUnchecked(object sender, RoutedEventArgs e)
        {
            _MediaZoneRibbonButton.IsChecked = false;
            // in case of unchecking zone after it was dropped to design surface
            // reset selection for _selectorMediaZoneType
            // otherwise, we get weird behaviour - last selection will be reselected when user clicks Media zone dropdown again
            if (!_mediaZoneSelectionIsActive)
            {
                _selectorMediaZoneType.ResetSelection();
            }
        }

        /// <summary>
        /// Toggles on the media parent button's own check state, not a sub-button's. When arming,
        /// it sets the factory to a video file played through the VideoLAN player.
        /// </summary>
        private void _MediaZoneFileClick(object sender, RoutedEventArgs e)
        {
            if (_MediaZoneRibbonButton.IsChecked)
            {
                ClearCheckedZone();
            }
            else
            {
                ElementFactory targetFactory = _MediaZoneRibbonButton.Tag as ElementFactory;
                targetFactory.SetValue(MediaZone.SelectedMediaTypeProperty, MediaZone.MediaType.Video);
                targetFactory.SetValue(MediaZone.MediaRendererProperty, MediaRenderer.File);
                // set MediaPlayerTypes enum to VideoLan
                targetFactory.SetValue(MediaZone.MediaPlayerTypeProperty, MediaPlayerTypes.VideoLAN);

                SetCheckedZone(_MediaZoneRibbonButton, targetFactory);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Clears the folder, file and collection image sub-option checks when the image zone
        /// parent is unchecked.
        /// </summary>
        private void _ImageZoneUnchecked(object sender, RoutedEventArgs e)
        {
            _ImageZoneFolderRibbonButton.IsChecked = false;
            _ImageZoneFileRibbonButton.IsChecked = false;
            _ImageZoneCollectionRibbonButton.IsChecked = false;
        }

        /// <summary>
        /// Arms an image zone with no source. Without a factory in the parent's Tag, the click is
        /// only marked handled.
        /// </summary>
        private void _ImageZoneFileClick(object sender, RoutedEventArgs e)
        {
            ElementFactory targetFactory = _ImageZoneRibbonButton.Tag as ElementFactory;
            if (targetFactory != null)
            {
                targetFactory.SetValue(ImageZone.SourceProperty, null);
                if (_ImageZoneFileRibbonButton.IsChecked)
                {
                    ClearCheckedZone();
                }
                else
                {
                    SetCheckedZone(_ImageZoneRibbonButton, targetFactory);
                    _ImageZoneFileRibbonButton.IsChecked = true;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Arms an image zone fed from a GalleryMediaSelector. The selector is created before the
        /// factory check and is unused if there is no factory.
        /// </summary>
        private void _ImageZoneFolderClick(object sender, RoutedEventArgs e)
        {
            ElementFactory targetFactory = _ImageZoneRibbonButton.Tag as ElementFactory;
            var mediaSelector = new Daltemex.Presentation.Data.GalleryMediaSelector();
            if (targetFactory != null)
            {
                targetFactory.SetValue(ImageZone.SourceProperty, mediaSelector);
                if (_ImageZoneFolderRibbonButton.IsChecked)
                {
                    ClearCheckedZone();
                }
                else
                {
                    SetCheckedZone(_ImageZoneRibbonButton, targetFactory);
                    _ImageZoneFolderRibbonButton.IsChecked = true;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Arms an image zone fed from cells through an ImageCellSelector.
        /// </summary>
        private void _ImageZoneCollectionClick(object sender, RoutedEventArgs e)
        {
            ElementFactory targetFactory = _ImageZoneRibbonButton.Tag as ElementFactory;
            var mediaSelector = new Daltemex.Presentation.Data.ImageCellSelector();
            if (targetFactory != null)
            {
                targetFactory.SetValue(ImageZone.SourceProperty, mediaSelector);
                if (_ImageZoneCollectionRibbonButton.IsChecked)
                {
                    ClearCheckedZone();
                }
                else
                {
                    SetCheckedZone(_ImageZoneRibbonButton, targetFactory);
                    _ImageZoneCollectionRibbonButton.IsChecked = true;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Clears the table sub-option checks when the table parent is unchecked, and stops the
        /// Unchecked event from routing further.
        /// </summary>
        private void _TableZoneRibbonButton_Unchecked(object sender, RoutedEventArgs e)
        {
            _TableZoneFitDataRibbonButton.IsChecked = false;
            _TableZoneCustomSizeRibbonButton.IsChecked = false;
            _TableZoneCollectionRibbonButton.IsChecked = false;
            e.Handled = true;
        }

        /// <summary>
        /// Arms a table zone whose Source is a StaticMediaSelector. The sub-button is checked even
        /// when the parent has no factory, because that assignment sits outside the null test.
        /// </summary>
        private void _TableZoneFitDataRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            if (_TableZoneFitDataRibbonButton.IsChecked)
            {
                ClearCheckedZone();
            }
            else
            {
                ElementFactory targetFactory = _TableZoneRibbonButton.Tag as ElementFactory;
                if (targetFactory != null)
                {
                    targetFactory.SetValue(TableZone.SourceProperty, new Daltemex.Presentation.Data.StaticMediaSelector());
                    SetCheckedZone(_TableZoneRibbonButton, targetFactory);
                }
                _TableZoneFitDataRibbonButton.IsChecked = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Arms a table zone bound to a range through a new RangeSelector; it checks the sub-button
        /// in the same way as the fit-data option.
        /// </summary>
        private void _TableZoneCollectionClick(object sender, RoutedEventArgs e)
        {
            if (_TableZoneCollectionRibbonButton.IsChecked)
            {
                ClearCheckedZone();
            }
            else
            {
                ElementFactory targetFactory = _TableZoneRibbonButton.Tag as ElementFactory;
                var selector = new Daltemex.Presentation.Data.RangeSelector();
                if (targetFactory != null)
                {
                    targetFactory.SetValue(TableZone.SourceProperty, selector);
                    SetCheckedZone(_TableZoneRibbonButton, targetFactory);
                }
                _TableZoneCollectionRibbonButton.IsChecked = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Asks for a table size through a dialog seeded with 15 by 15, then arms a table zone with
        /// no source.
        /// </summary>
        private void _TableZoneCustomSizeRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            ElementFactory targetFactory = null;

            if (_TableZoneCustomSizeRibbonButton.IsChecked)
            {
                ClearCheckedZone();
            }
            else
            {
                targetFactory = _TableZoneRibbonButton.Tag as ElementFactory;
                if (targetFactory != null)
                {
                    targetFactory.SetValue(TableZone.SourceProperty, null);
                    Size newSize;
                    if (Manager.Dialogs.SelectTableSize(new Size(15, 15), out newSize))
                    {
                        // Rows are taken from the dialog's Width and columns from its Height. They
                        // are stored on Manager, not on the factory.
                        Manager.TableRows = (int)newSize.Width;
                        Manager.TableColumns = (int)newSize.Height;
                        SetCheckedZone(_TableZoneRibbonButton, targetFactory);
                        _TableZoneCustomSizeRibbonButton.IsChecked = true;
                    }
                    else
                    {
                        // A cancelled dialog disarms any armed zone and leaves the sub-button
                        // unchecked.
                        ClearCheckedZone();
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Mouse handler for the size grid inside the table drop-down. It copies the hovered rows
        /// and columns to Manager and arms the table factory, with no toggle, so it always arms
        /// when a factory exists.
        /// </summary>
        private void _TableZoneRibbonButton_Click(object sender, MouseButtonEventArgs e)
        {
            ElementFactory targetFactory = _TableZoneRibbonButton.Tag as ElementFactory;
            if (targetFactory != null)
            {
                targetFactory.SetValue(TableZone.SourceProperty, null);
                Manager.TableRows = _TableZoneSizeSelector.Rows;
                Manager.TableColumns = _TableZoneSizeSelector.Columns;
                SetCheckedZone(_TableZoneRibbonButton, targetFactory);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Arms a web zone from the entry picked in the web type selector, with the same focus
        /// clearing and null guards as the media handler.
        /// </summary>
        private void webZoneSelectionChanged(object sender, EventArgs e)
        {
            Keyboard.Focus(null);
            var webZone = sender as WebZoneTypeSelectorView;
            if (webZone == null)
            {
                return;
            }
            var wrapper = webZone.CurrentSelection;
            if (wrapper == null)
            {
                return;
            }
            ElementFactory factory = null;
            DependencyProperty sourceProperty,
                rendererProperty;
            WebRendererType webRenderer = wrapper.GetWebRendererType();

            // The IE choice uses its own factory and WebZone properties, and every other browser
            // uses the modern factory and WebZoneModern properties. The property set must match
            // the factory it is written to.
            if (wrapper.Browser == WebBrowserType.IE)
            {
                factory = _ieWebZoneFactory;
                sourceProperty = WebZone.SourceProperty;
                rendererProperty = WebZone.WebRendererProperty;
            }
            else
            {
                factory = _modernWebZoneFactory;
                sourceProperty = WebZoneModern.SourceProperty;
                rendererProperty = WebZoneModern.WebRendererProperty;
            }

            factory.SetValue(sourceProperty, null);
            factory.SetValue(rendererProperty, webRenderer);
            // The flag is raised only while SetCheckedZone runs, mirroring the media selection
            // flag.
            _webSelectionIsActive = true;
            SetCheckedZone(_WebZoneRibbonButton, factory);
            _webSelectionIsActive = false;

            RaiseEvent(new RoutedEventArgs(ButtonDropDown.ClickEvent));
        }

        /// <summary>
        /// Disarms first, then arms the modern web factory with the docked Chromium renderer,
        /// registering this sub-button as the checked one. The parent web button is then marked
        /// checked and a Click event is raised.
        /// </summary>
        private void _AllowLayersTopClick(object sender, RoutedEventArgs e)
        {
            ClearCheckedZone();
            RenderWebZone(WebRendererType.ChromiumDocked, _AllowLayersTop);
            _WebZoneRibbonButton.IsChecked = true;
            RaiseEvent(new RoutedEventArgs(ButtonDropDown.ClickEvent));
        }

        /// <summary>
        /// Same as the layers option, but with the windowed Chromium renderer and the native
        /// rendering sub-button.
        /// </summary>
        private void _NativeBrowserRenderingClick(object sender, RoutedEventArgs e)
        {
            ClearCheckedZone();
            RenderWebZone(WebRendererType.ChromiumWindowed, _NativeBrowserRendering);
            _WebZoneRibbonButton.IsChecked = true;
            RaiseEvent(new RoutedEventArgs(ButtonDropDown.ClickEvent));
        }

        /// <summary>
        /// Disarms and clears the parent and both renderer sub-buttons in one chained assignment.
        /// </summary>
        private void _WebZoneUnchecked(object sender, RoutedEventArgs e)
        {
            ClearCheckedZone();
            _WebZoneRibbonButton.IsChecked = _NativeBrowserRendering.IsChecked = _AllowLayersTop.IsChecked = false;
        }

        /// <summary>
        /// A plain click on the web button arms the docked Chromium renderer only when neither
        /// renderer sub-option is checked. Otherwise the current sub-option stays armed and the
        /// click is only marked handled.
        /// </summary>
        private void _WebZoneClick(object sender, RoutedEventArgs e)
        {
            if (!_NativeBrowserRendering.IsChecked && !_AllowLayersTop.IsChecked)
            {
                RenderWebZone(WebRendererType.ChromiumDocked, _WebZoneRibbonButton);
                RaiseEvent(new RoutedEventArgs(ButtonDropDown.ClickEvent));
            }
            e.Handled = true;
        }

        /// <summary>
        /// Shared arming step for the modern web zone. It resets Source to null, writes the given
        /// renderer, and passes the given button to SetCheckedZone.
        /// </summary>
        private void RenderWebZone(WebRendererType rendererType, ButtonDropDown button)
        {
            ElementFactory factory = null;
            factory = _modernWebZoneFactory;
            DependencyProperty sourceProperty = WebZoneModern.SourceProperty;
            DependencyProperty rendererProperty = WebZoneModern.WebRendererProperty;
            factory.SetValue(sourceProperty, null);
            factory.SetValue(rendererProperty, rendererType);

            SetCheckedZone(button, factory);
        }

        private void RenderWebZone(WebRendererType rendererType)
        {
        }

        /// <summary>
        /// Each clock format option carries its format value as its DataContext. That value is
        /// written into the PropertyWrapper behind _PropertyClockFormat.
        /// </summary>
        private void SetClockFormatClicked(object sender, RoutedEventArgs e)
        {
            Control control = sender as Control;
            PropertyWrapper wrapper = _PropertyClockFormat.DataContext as PropertyWrapper;
            wrapper.Value = control.DataContext;
        }

        /// <summary>
        /// Timer mode disables the analog and custom analog clock buttons, and unchecking it
        /// re-enables them.
        /// </summary>
        private void ClockTimerModeChecked(object sender, RoutedEventArgs e)
        {
            clockAnalogModeButton.IsEnabled = false;
            clockCustomAnalogModeButton.IsEnabled = false;
        }

        private void ClockTimerModeUnchecked(object sender, RoutedEventArgs e)
        {
            clockAnalogModeButton.IsEnabled = true;
            clockCustomAnalogModeButton.IsEnabled = true;
        }

        /// <summary>
        /// Clears the text, analog and custom analog clock sub-option checks when the clock zone
        /// parent is unchecked.
        /// </summary>
        private void _clockZoneUnchecked(object sender, RoutedEventArgs e)
        {
            _ClockZoneTextRibbonButton.IsChecked = false;
            _ClockZoneAnalogRibbonButton.IsChecked = false;
            _ClockZoneCustomAnalogRibbonButton.IsChecked = false;
        }
    }
}
