/*
 * Ribbon event handlers for a layout designer page. Clicks on property editors, canvas size and
 * orientation buttons, colour pickers and property-group launchers go through the shared Manager
 * and its Dialogs object. The result is written to one of three places: the clicked control's
 * PropertyWrapper (taken from its DataContext), the selected zones, or the current design. Most
 * dialog calls pass in the current value and return a Boolean with an out value, and the out value
 * is assigned only when the call returns true, so a cancelled dialog leaves the property as it
 * was. The colour handlers also record the chosen brush as the last-used brush of their ribbon
 * button through UpdateLastUsedBrush. The editor-change handlers swap which text and table
 * wrappers the font, paragraph and table ribbon bars are bound to, so ribbon commands reach either
 * the active in-place editor or the zone being edited.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevComponents.WpfRibbon;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.Moxie;
using Daltemex.Moxie.BachelorMode;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Design.Controls;
using Daltemex.Presentation.Design.Views.Ribbon;
using Daltemex.Presentation.Markup;
using Daltemex.Presentation.Transitions;
using Daltemex.Presentation.Zones;
using Type = System.Type;
using MediaSelector=Daltemex.Presentation.Data.MediaSelector;

namespace Daltemex.Presentation.Design
{
    public partial class Ribbon : Page, IRibbonView
    {
        #region Private Methods

        /// <summary>
        /// Property editor click on a complex value or on the expand button for its value's sub-commands.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _PropertySource_Click(object sender, RoutedEventArgs e)
        {
            // The property row's DataContext is expected to be its PropertyWrapper; both casts are
            // dereferenced below without a null check, so the handler relies on the row template
            // providing that context.
            var control = sender as Control;
            var item = control.DataContext as PropertyWrapper;
            // Shared out variable for the image and media branches, which both return an
            // IMediaSelector.
            IMediaSelector currentMedia;

            // If this is a complex dialog select command, open the correct dialog
            if (item.PropertyType == PropertyType.DataDialog)
            {
                // Web property is a URL
                if (ReferenceEquals(item.Property, WebZone.SourceProperty))
                {
                    // OfType filters the selection to web zones, so a mixed selection passes only
                    // its WebZone members to the dialog.
                    Manager.Dialogs.ShowWebDialog(Manager.SelectedZones.OfType<WebZone>());
                }
				// Web property is a URL
                if (ReferenceEquals(item.Property, WebZoneModern.SourceProperty))
                {
                    // The else-if chain that follows is attached to this test, not to the WebZone
                    // test above it.
                    Manager.Dialogs.ShowWebDialog(Manager.SelectedZones.OfType<WebZoneModern>());
                }
                // Image zone sources
                else if (ReferenceEquals(item.Property, ImageZone.SourceProperty))
                {
                    // Specialized case for gallery mode selector
                    GalleryMediaSelector gallerySelector = item.Value as GalleryMediaSelector;

                    // The image source is handled by its runtime type: a gallery selector first,
                    // then an image cell selector, otherwise a plain media selector edited through
                    // SelectImage.
                    ImageCellSelector imageCell = item.Value as ImageCellSelector;

                    if (gallerySelector != null)
                    {
                        // An empty filter is passed to the folder dialog.
                        string filter = string.Empty;
                        ValueReference folderReference;

                        if (Manager.Dialogs.SelectFolder(filter, out folderReference))
                        {
                            GalleryMediaSelector galleryReference = null;
                            // A new selector is built for the chosen folder, and the old
                            // selector's filter, sub-item, sorting and repeat settings are copied
                            // onto it, so changing the folder keeps those options.
                            galleryReference = new GalleryMediaSelector(folderReference);

                            galleryReference.Filter = gallerySelector.Filter;
                            galleryReference.IncludeSubItems = gallerySelector.IncludeSubItems;
                            galleryReference.SortingMethod = gallerySelector.SortingMethod;
                            galleryReference.RepeatBehavior = gallerySelector.RepeatBehavior;
                            item.Value = galleryReference;
                        }
                    }
                    else if (imageCell != null)
                    {
                        Predicate<IDataReference> predicate = delegate(IDataReference reference)
                        {
                            // Only references with a data source whose pointer is a range or a
                            // single cell can be chosen; the null checks run before Pointer is
                            // read.
                            return reference != null && reference.DataSource != null && (reference.Pointer.Type == PointerType.Range || reference.Pointer.Type == PointerType.Cell);
                        };

						IDataReference imageCellRef;

						// The dialog opens on the current cell reference and assigns a new value
						// only if the user confirms a reference that passes the predicate.
						if (Manager.Dialogs.SelectData(imageCell.DataReference, predicate, out imageCellRef, true))
                        {
                            ImageCellSelector newImageCell = null;
                            // As with the gallery, the replacement keeps the old selector's
                            // sorting, content duration, repeat and hide-blanks settings and
                            // changes only the reference.
                            newImageCell = new ImageCellSelector(imageCellRef);
                            newImageCell.SortingMethod = imageCell.SortingMethod;
                            newImageCell.ContentDuration = imageCell.ContentDuration;
                            newImageCell.RepeatBehavior = imageCell.RepeatBehavior;
                            newImageCell.HideBlanks = imageCell.HideBlanks;
                            item.Value = newImageCell;
                        }
                    }
                    // Check for individual media selector
                    else if (Manager.Dialogs.SelectImage(item.Value as IMediaSelector, out currentMedia))
                    {
                        item.Value = currentMedia;
                    }
                }
                // Media zone sources
                else if (ReferenceEquals(item.Property, MediaZone.SourceProperty))
                {
                    // Collects the distinct media types of the selected media zones. For example,
                    // two zones both set to Stream give [Stream]; one Auto and one Stream give two
                    // entries.
                    var modes = Manager.SelectedZones.OfType<MediaZone>().Select(z => z.SelectedMediaType).Distinct().ToArray();

                    // With mixed types, or with no media zones selected, there is no single dialog
                    // to open. This return also skips marking the event handled.
                    if (modes.Count() != 1)
                        return;

                    var mode = modes[0];

					// Auto and Media both use the media picker, Stream opens the stream dialog for
					// all selected media zones, and any other type does nothing.
					if (mode == MediaZone.MediaType.Auto || mode == MediaZone.MediaType.Media)
					{
						if (Manager.Dialogs.SelectMedia(item.Value as IMediaSelector, out currentMedia))
						{
							item.Value = currentMedia;
						}
					}
					else if (mode == MediaZone.MediaType.Stream)
					{
						Manager.Dialogs.ShowStreamDialog(Manager.SelectedZones.OfType<MediaZone>());
					}
                }
                // Text zone sources
                else if (ReferenceEquals(item.Property, TextZone.SourceProperty))
                {
                    // A text source bound to a cell is edited through the cell selector dialog;
                    // any other text source starts in-place editing instead.
                    var cellSelector = item.Value as CellSelector;

                    if (cellSelector != null)
                    {
                        CellSelector selectedSelector;

                        if (Manager.Dialogs.SelectCellSelector(cellSelector, out selectedSelector))
                        {
                            item.Value = selectedSelector;
                        }
                    }
                    else
                    {
                        foreach (var textZone in Manager.SelectedZones.OfType<TextZone>())
                        {
                            // Only the first selected text zone that the manager allows to be
                            // edited enters editing mode, because of the break below.
                            if (Manager.CanEditZone(textZone))
                            {
                                Manager.BeginEditingZone(textZone);
                                break;
                            }
                        }
                    }
                }
                // Playlist sources
                else if (item.Property == PlaylistZone.PlaylistProperty)
                {
                    IMediaSelector selected;

                    if (Manager.Dialogs.SelectPlaylist(item.Value as IMediaSelector, out selected))
                    {
                        item.Value = selected;
                    }
                }
                // Table zone sources
                else if (ReferenceEquals(item.Property, TableZone.SourceProperty))
                {
					// Any in-place zone editing is ended before a table source dialog opens or a
					// new edit session starts.
					Manager.EndEditingZone();

                    var rangeSelector = item.Value as RangeSelector;

                    StaticMediaSelector staticMediaSelector = item.Value as StaticMediaSelector;

                    // A range-bound table uses the range dialog and a static table uses its own
                    // dialog; any other source value falls through to in-place editing.
                    if (rangeSelector != null)
                    {
                        RangeSelector selectedSelector;

                        if (Manager.Dialogs.SelectRangeSelector(rangeSelector, out selectedSelector))
                        {
                            item.Value = selectedSelector;
                        }
                    }
                    else if (staticMediaSelector != null)
                    {
                        StaticMediaSelector selectedSelector;

                        if (Manager.Dialogs.SelectTableStaticSelector(staticMediaSelector, out selectedSelector))
                        {
                            item.Value = selectedSelector;
                        }
                    }
                    else
                    {
                        // Takes the first selected zone of any type, not filtered to TableZone.
                        var table = Manager.SelectedZones.FirstOrDefault();

                        if (table != null)
                            Manager.BeginEditingZone(table);
                    }
                }
                // Wayfinding Map Zone sources
                else if (item.Property == MapZone.MapSourceProperty)
                {
                    IMediaSelector selected;

                    if (Manager.Dialogs.SelectWayfindingMap(item.Value as IMediaSelector, out selected))
                    {
                        item.Value = selected;
                    }
                }
                // Directory Zone sources
                else if (item.Property == DirectoryZone.SourceProperty)
                {
                    IMediaSelector selected;

                    // Directory sources are chosen with the same SelectWayfindingMap dialog as map
                    // zones.
                    if (Manager.Dialogs.SelectWayfindingMap(item.Value as IMediaSelector, out selected))
                    {
                        item.Value = selected;
                    }
                }
                // Chart Data range
                else if (item.Property == ChartZone.DataRangeProperty || item.Property == ChartLegendZone.DataRangeProperty)
                {
                    // The predicate that limits which ranges can be selected depends on whether
                    // the property belongs to a chart or a chart legend.
                    Predicate<IDataReference> predicate = null;

                    if (item.Property == ChartZone.DataRangeProperty)
                    {
                        predicate = delegate(IDataReference p)
                        {
                            // A chart needs a sheet range with more than one column. For example,
                            // a 5×2 range is accepted and a 5×1 range is rejected.
                            return p != null && p.Pointer.Type == PointerType.Range && p.GetDataItem() is BackboneDataSheetRange && (p.GetDataItem() as BackboneDataSheetRange).Columns > 1;
                        };
                    }
                    if (item.Property == ChartLegendZone.DataRangeProperty)
                    {
                        predicate = delegate(IDataReference p)
                        {
                            // A legend needs a single row or a single column. For example, 1×4 and
                            // 4×1 ranges are accepted and a 2×2 range is rejected.
                            return p != null && p.Pointer.Type == PointerType.Range && p.GetDataItem() is BackboneDataSheetRange && ((p.GetDataItem() as BackboneDataSheetRange).Rows == 1 || (p.GetDataItem() as BackboneDataSheetRange).Columns == 1);
                        };
                    }

					IDataReference range;

					// The current value is passed as the starting reference, and the chosen range
					// replaces it only if it passes the predicate.
					if (Manager.Dialogs.SelectData(item.Value as IDataReference, predicate, out range, true))
                    {
                        item.Value = range;
                    }
                }
                // Gauge Value
                else if (item.Property == GaugeZone.ValueProperty)
                {
                    // If displaying the datadialog (IE, user wanted to do customize the value)
                    if (item.PropertyType == PropertyType.DataDialog)
                        Manager.Dialogs.ShowPropertyDialog(Manager.SelectedZones, PropertyGroup.Content);
                    // Else if the property type is a data reference (IE user selected Gauge Value off of charting ribbon)
                    else
                    {
                        this.Manager.TryChangePropertyType(this.Manager.SelectedItems, GaugeZone.ValueProperty, PropertyType.DataReference);
                    }
                }
                // Layout zone data source
                else if (item.Property == LayoutZone.DataSourceProperty)
                {
                    IMediaSelector mediaSelector;

                    // The chosen layout replaces the data source only when the dialog returns
                    // true.
                    if (Manager.Dialogs.SelectLayout(item.Value as IMediaSelector, false, out mediaSelector))
                        item.Value = mediaSelector;
                }
                // QR code data source
                else if (item.Property == QRCodeZone.SourceProperty)
                {
                    // Single() requires exactly one selected QR code zone; with none or several it
                    // throws InvalidOperationException.
                    QRCodeZone codeZone = Manager.SelectedZones.OfType<QRCodeZone>().Single();
                    var codeType = codeZone.SelectedQRCodeType;

                    // Wi-Fi codes open the QR dialog for the selected QR zones. Text codes edit
                    // the zone's Source string directly rather than going through item.Value.
                    // Other code types do nothing.
                    if (codeType == QRCodeZone.QRCodeType.CodeWifi)
                        Manager.Dialogs.ShowQRCodeDialog(Manager.SelectedZones.OfType<QRCodeZone>());
                    else if (codeType == QRCodeZone.QRCodeType.Text)
                    {
                        string newCodeText=string.Empty;
                        // The existing Source text is passed as the starting value, and the out
                        // parameter overwrites the empty initial string.
                        if (Manager.Dialogs.SelectTextDialog(codeZone.Source, out newCodeText))
                            codeZone.Source = newCodeText;
                    }
                }
                // PDF zone data source
                else if (item.Property == PdfZone.SourceProperty)
                {
                    // Takes the first selected PDF zone, if any.
                    var pdfZone = Manager.SelectedZones.OfType<PdfZone>().FirstOrDefault();

                    if (item.PropertyType == PropertyType.DataDialog)
                    {
                        IMediaSelector pdfSelector;
                        // The chosen PDF selector replaces the value only when the dialog returns
                        // true.
                        if (Manager.Dialogs.SelectPdf(item.Value as IMediaSelector, out pdfSelector))
                        {
                            item.Value = pdfSelector;
                        }
                    }
                }
            }
            // Else if this is data reference binding clicked, open it
            else if (item.PropertyType == PropertyType.DataReference)
            {
                // For a bound QR source, the zone's current binding is passed to the binding
                // dialog and the new binding is applied through Manager.SetBinding, not through
                // item.Value.
                if (item.Property == QRCodeZone.SourceProperty)
                {
                    // Single() again requires exactly one selected QR code zone.
                    QRCodeZone qrZone = Manager.SelectedZones.OfType<QRCodeZone>().Single();

                    PropertyBinding oldBinding = qrZone.GetBinding(QRCodeZone.SourceProperty);
                    PropertyBinding newBinding=null;

                    if (Manager.Dialogs.SelectDataBinding(oldBinding, QRCodeZone.SourceProperty, out newBinding, true))
                    {
                        Manager.SetBinding(qrZone, QRCodeZone.SourceProperty, newBinding);
                    }
                }
                // Gauge Value bound as a data reference (IE user selected Gauge Value off of charting ribbon)
                else if (item.Property == GaugeZone.ValueProperty)
                {
                    // Passes all selected items to the manager to switch the gauge value to a
                    // data-reference property type, instead of opening a binding dialog.
                    this.Manager.TryChangePropertyType(this.Manager.SelectedItems, GaugeZone.ValueProperty, PropertyType.DataReference);
                }
            }

            // Stops the click from bubbling further. Every path through the handler reaches this
            // line except the early return for mixed media types.
            e.Handled = true;
        }

        /// <summary>
        /// Property editor click on a transition.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _PropertyTransitionClick(object sender, RoutedEventArgs e)
        {
            var control = sender as Control;
            var item = control.DataContext as PropertyWrapper;

            // The transition is cloned through a serialize and deserialize round trip, so the
            // dialog edits a copy and a cancelled dialog leaves the zone's transition unchanged.
            Transition transition = item.Value as Transition;
			Transition clonedTransition = null;
            if (transition != null)
            {
				string value = ZoneSerializer.Serialize(transition);

				clonedTransition = ZoneSerializer.Deserialize(value, this.Manager) as Transition;
				transition = clonedTransition;
            }

            Transition newTransition;
			// When no transition is set, null is passed and the dialog starts from nothing.
			if (Manager.Dialogs.SelectTransition(transition, out newTransition))
            {
				// Set the transition on all the selected zones
                this.Manager.BeginUpdate();

                foreach (var zone in Manager.SelectedZones)
                {
                    // Each zone gets its own Clone, so no two zones share one transition instance;
                    // a null result clears the transition on every selected zone.
                    Manager.SetProperty(zone, item.Property, newTransition==null?null:newTransition.Clone());
                }

                this.Manager.EndUpdate();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Property editor click on a transition.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _GlobalPropertyTransitionClick(object sender, RoutedEventArgs e)
        {
			// Without a design or root container there is no global transition to edit, and the
			// event is left unhandled.
			if (this.Manager.CurrentDesign == null || this.Manager.CurrentDesign.RootContainer == null)
				return;

            var zone = this.Manager.CurrentDesign.RootContainer;
            Transition transition = null;

            // The root container's TransitionIn is read and written directly, with no copy made
            // first.
            transition = zone.TransitionIn;
			
            Transition newTransition;
			if (Manager.Dialogs.SelectTransition(transition, out newTransition))
            {
                zone.TransitionIn = newTransition;
                // Because the property is assigned directly rather than through
                // Manager.SetProperty, the design is flagged as modified by hand.
                this.Manager.CurrentDesign.IsModified = true;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Property editor click on setting a value directly.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PropertyValue_Click(object sender, RoutedEventArgs e)
        {
            var control = sender as Control;
            var item = control.DataContext as PropertyWrapper;

            // The button's Tag holds the preset value assigned to the property.
            item.Value = control.Tag;

            e.Handled = true;
        }

        /// <summary>
        /// Handles the click event for toggling portrait and landscape.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanvasOrientation_Click(object sender, RoutedEventArgs e)
        {
            var ddControl = sender as ButtonDropDown;
            // The drop-down's Tag holds the CanvasOrientation it represents; a Tag of another type
            // makes the unboxing cast throw.
            var newOrientation = (CanvasOrientation) (ddControl).Tag;

            var root = this.Manager.RootContainer;
            // With no root container, the handler returns without marking the event handled.
            if (root == null)
                return;

            // Switching orientation swaps width and height. For example, 1920×1080 becomes
            // 1080×1920. Choosing the current orientation changes nothing.
            if (CanvasOrientation != newOrientation)
            {
                CanvasSize = new Size(CanvasSize.Height, CanvasSize.Width);

                this.CanvasOrientation = newOrientation;
            }

            e.Handled = true;
        }

        private void CanvasCustomSizeClicked(object sender, RoutedEventArgs e)
        {
            Size size;
            // A confirmed custom size is applied, and the orientation is then derived from its
            // proportions.
            if (Manager.Dialogs.SelectCustomSize(CanvasSize, out size))
            {
                CanvasSize = size;

                UpdateCanvasOrientation();
            }
        }

        /// <summary>
        /// Handles the clicking of all the prebuilt sizes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanvasSize_Click(object sender, RoutedEventArgs e)
        {
            var ddControl = sender as ButtonDropDown;

            var root = this.Manager.RootContainer;
            if (root == null)
                return;

            // The preset's Tag holds the Size, so setting a preset can also flip the orientation
            // through UpdateCanvasOrientation.
            CanvasSize = (Size) ((FrameworkElement) ddControl).Tag;

            UpdateCanvasOrientation();

            e.Handled = true;
        }

        /// <summary>
        /// This automatically figures out the orientation, and sets it. It forces a recalculation of the preview canvas in the meantime.
        /// </summary>
        private void UpdateCanvasOrientation()
        {
            var height = CanvasSize.Height;
            var width = CanvasSize.Width;

            // Only a strictly taller canvas counts as portrait. For example, 1080×1920 gives
            // Portrait, while 1080×1080 and 1920×1080 give Landscape.
            if (height > width)
            {
                this.CanvasOrientation = CanvasOrientation.Portrait;
            }
            else
            {
                this.CanvasOrientation = CanvasOrientation.Landscape;
            }
        }

        private void ZoneBackgroundClicked(object sender, RoutedEventArgs e)
        {
            var ddControl = sender as ButtonDropDown;
            var wrapper = ddControl.DataContext as PropertyWrapper;

            // The main part of the split button reapplies the last background brush recorded by
            // the colour, eyedropper and transparent handlers.
            wrapper.Value = _LastUsedBackgroundBrush;

            e.Handled = true;
        }

        /// <summary>
        /// For the background color
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZoneBackgroundMoreColorsClicked(object sender, RoutedEventArgs e)
        {
            var ddControl = sender as ButtonDropDown;
            var wrapper = ddControl.DataContext as PropertyWrapper;

            SolidColorBrush brush;
            // The current background is passed as the starting colour; it is null when the value
            // is not a SolidColorBrush.
            if (ShowColorDialog(wrapper.Value as SolidColorBrush, out brush, false))
            {
                // The picked brush is recorded as the background button's last-used brush before
                // it is applied to the property.
                UpdateLastUsedBrush(this._BackgroundLastUsed, ref _LastUsedBackgroundBrush, brush);

                wrapper.Value = brush;
            }

            e.Handled = true;
        }

        private void ZoneBackgroundEyeDropperClicked(object sender, RoutedEventArgs e)
        {
            var ddControl = sender as ButtonDropDown;
            var wrapper = ddControl.DataContext as PropertyWrapper;

            Color color;
            // The wrapper is checked before the eyedropper opens, so a missing DataContext skips
            // picking altogether.
            if (wrapper != null && ShowEyeDropper(out color))
            {
                SolidColorBrush brush = new SolidColorBrush(color);
                UpdateLastUsedBrush(this._BackgroundLastUsed, ref _LastUsedBackgroundBrush, brush);

                wrapper.Value = brush;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Handles the grid lines color property
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridColorMoreColorsClicked(object sender, RoutedEventArgs e)
        {
            SolidColorBrush brush;
            // The grid colour belongs to the current design rather than to any zone, so it is read
            // from and written to CurrentDesign.
            if (ShowColorDialog(this.Manager.CurrentDesign.GridColor as SolidColorBrush, out brush, false))
            {
                UpdateLastUsedBrush(this._GridColorBrush, ref _LastUsedGridColorBrush, brush);

                this.Manager.CurrentDesign.GridColor = brush;
            }

            e.Handled = true;
        }

        private void GridColorUsingEyeDropperClicked(object sender, RoutedEventArgs e)
        {
            Color color;
            if (ShowEyeDropper(out color))
            {
                SolidColorBrush brush = new SolidColorBrush(color);
                // The sampled colour is wrapped in a new brush and recorded as the grid button's
                // last-used brush before it is applied.
                UpdateLastUsedBrush(this._GridColorBrush, ref _LastUsedGridColorBrush, brush);

                this.Manager.CurrentDesign.GridColor = brush;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Handles the Guide Colors property
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GuideColorMoreColorsClicked(object sender, RoutedEventArgs e)
        {
            SolidColorBrush brush;
            // Guide colours follow the same pattern as grid colours but use their own last-used
            // button and brush field.
            if (ShowColorDialog(this.Manager.CurrentDesign.GuidesColor as SolidColorBrush, out brush, false))
            {
                UpdateLastUsedBrush(this._GuideColorLastUsed, ref _LastUsedGuideColorBrush, brush);

                this.Manager.CurrentDesign.GuidesColor = brush;
            }

            e.Handled = true;
        }

        private void GuideColorUsingEyeDropperClicked(object sender, RoutedEventArgs e)
        {
            Color color;
            if (ShowEyeDropper(out color))
            {
                SolidColorBrush brush = new SolidColorBrush(color);
                UpdateLastUsedBrush(this._GuideColorLastUsed, ref _LastUsedGuideColorBrush, brush);

                this.Manager.CurrentDesign.GuidesColor = brush;
            }

            e.Handled = true;
        }

        private void ZoneBackgroundTransparentClicked(object sender, RoutedEventArgs e)
        {
            var ddControl = sender as ButtonDropDown;
            var wrapper = ddControl.DataContext as PropertyWrapper;

            // Transparent is recorded as the last-used background as well, so the quick-apply
            // button reapplies it later.
            UpdateLastUsedBrush(this._BackgroundLastUsed, ref _LastUsedBackgroundBrush, Brushes.Transparent);
            wrapper.Value = Brushes.Transparent;

            e.Handled = true;
        }

        private void CanvasTransparentClicked(object sender, RoutedEventArgs e)
        {
            // Without a root container there is no canvas to change, and the event is left
            // unhandled.
            if (this.Manager == null || this.Manager.CurrentDesign == null || this.Manager.CurrentDesign.RootContainer == null)
                return;

            // Sets the page's canvas brush to transparent.
            this.CanvasBrush = Brushes.Transparent;

            e.Handled = true;
        }

        private void ZoneBackgroundGradientClicked(object sender, RoutedEventArgs e)
        {
            // Only marks the click handled.
            e.Handled = true;
        }

        private void _PropertyScrolling_Click(object sender, RoutedEventArgs e)
        {
            var ddControl = sender as ButtonDropDown;
            var wrapper = ddControl.DataContext as PropertyWrapper;

            // Toggles a Boolean property; the value must be a boxed bool for the unboxing cast to
            // succeed.
            wrapper.Value = !((bool) wrapper.Value);

            e.Handled = true;
        }

        private void ChartingProperty_Click(object sender, RoutedEventArgs e)
        {
            // The sender is compared by reference with the ribbon's gauge and chart type buttons.
            // Each dialog receives its button's DataContext, and the out value is discarded. This
            // handler does not mark the event handled.
            if (sender == _PropertyGaugeType)
            {
                if (Manager.SelectedZones.Count > 0)
                {
                    object o;

                    Manager.Dialogs.SelectGaugeType(null, out o, _PropertyGaugeType.DataContext, true);
                }
            }
            if (sender == _PropertyChartType)
            {
                if (Manager.SelectedZones.Count > 0)
                {
                    object o;

                    Manager.Dialogs.SelectChartType(null, out o, _PropertyChartType.DataContext, true);
                }
            }
        }

        public void OpenPropertyWindow(PropertyGroup propertyGroup)
        {
            // The property dialog opens only when at least one zone is selected, and it opens on
            // the requested group.
            if (Manager.SelectedZones.Count > 0)
            {
                Manager.Dialogs.ShowPropertyDialog(Manager.SelectedZones, propertyGroup);
            }
        }

        private void _ZoneReflectionGallery_Click(object sender, RoutedEventArgs e)
        {
            OpenPropertyWindow(PropertyGroup.Reflection);

            e.Handled = true;
        }

        private void LaunchContentPropertyDialog(object sender, RoutedEventArgs e)
        {
            OpenPropertyWindow(PropertyGroup.Content);

            e.Handled = true;
        }

        private void LaunchTextPropertyDialog(object sender, RoutedEventArgs e)
        {
            OpenPropertyWindow(PropertyGroup.Text);

            e.Handled = true;
        }

        private void LaunchScrollingPropertyDialog(object sender, RoutedEventArgs e)
        {
            OpenPropertyWindow(PropertyGroup.Scrolling);

            e.Handled = true;
        }

        private void LaunchClockPropertyDialog(object sender, RoutedEventArgs e)
        {
            // The clock launcher opens the Text property group.
            OpenPropertyWindow(PropertyGroup.Text);

            e.Handled = true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Handles DocumentEditor changing.
        /// </summary>
        /// <param name="newDocumentEditor"></param>
        /// <param name="oldDocumentEditor"></param>
        private void OnDocumentEditorChanged(DocumentZoneEditor newDocumentEditor, DocumentZoneEditor oldDocumentEditor)
        {
            // When a document editor becomes active, the font and paragraph bars are bound to a
            // wrapper around it; when it goes away, they return to the shared zone text wrapper.
            if (newDocumentEditor != null)
            {
                // Set a DocumentTextWrapper to interface with the DocumentZoneEditor's editingTextbox.
				SetTextWrapper(new DocumentTextWrapper(newDocumentEditor));
            }
            else
            {
				// Restore the ZoneTextWrapper to interface with the zone currently being edited.
				SetTextWrapper(this._ZoneTextWrapper);
            }
        }

		/// <summary>
		/// Sets the wrapper that will sent commands to selected text.
		/// </summary>
		/// <param name="textWrapper"></param>
		private void SetTextWrapper(TextWrapper textWrapper)
		{
			// Stores the active wrapper and rebinds the font and paragraph bars, so their commands
			// act on whatever the wrapper targets.
			this._TextWrapper = textWrapper;

			_FontRibbonBar.DataContext = textWrapper;
			_ParagraphRibbonBar.DataContext = textWrapper;
		}

		/// <summary>
		/// Handles TableEditor changing.
		/// </summary>
		/// <param name="newTableEditor"></param>
		/// <param name="oldZoneEditor"></param>
		private void OnTableEditorChanged(TableZoneEditor newTableEditor, TableZoneEditor oldZoneEditor)
		{
			// A table editor gets both a table wrapper and a cell text wrapper, so font and
			// paragraph commands then apply to the selected cells.
			if (newTableEditor != null)
			{
				// Set a TableEditWrapper and a TableCellTextWrapper to interface with the TableZoneEditor.
				SetTableWrapper(new TableEditWrapper(newTableEditor));

				TableCellTextWrapper wrapper = new TableCellTextWrapper(newTableEditor);
				SetTextWrapper(wrapper);
			}
			else
			{
				// Restore the zone wrappers to interface with the zone currently being edited.
				SetTableWrapper(this._ZoneTableWrapper);
				// Both zone wrappers are restored together, so the ribbon does not keep pointing
				// at the closed editor.
				SetTextWrapper(this._ZoneTextWrapper);
			}
		}

		/// <summary>
		/// Sets the wrapper that will send commands to selected table cell.
		/// </summary>
		/// <param name="wrapper"></param>
		private void SetTableWrapper(TableWrapper wrapper)
		{
			// The outgoing wrapper's line brush is remembered so the chosen cell line colour
			// carries over to the next wrapper.
			if (_TableWrapper != null)
			{
				_LastSelectedCellBorderBrush = _TableWrapper.CellLineBrush;
			}

			if (wrapper != null)
			{
				// The incoming wrapper takes its line style and thickness from the headers of the
				// style and thickness buttons; the thickness header must be a boxed double.
				wrapper.CellBorderStyle = _CellLineStyleButton.Header as DashStyle;
				wrapper.CellBorderThickness = (double)_CellLineThicknessButton.Header;
				wrapper.CellLineBrush = _LastSelectedCellBorderBrush;
			}

			this._TableWrapper = wrapper;
			// The table tab and the cell line colour picker are rebound to the new wrapper, which
			// may be null.
			_TableTab.DataContext = wrapper;
			CellLineColorPicker.DataContext = wrapper;
		}

        #endregion

        #region Interface Methods

        /// <summary>
        ///  Hides the given tab.  Automatically selects the home tab if the hiding tab was selected.
        /// </summary>
        /// <param name="ribbonTab"></param>
        private void HideTab(RibbonTab ribbonTab)
        {
            // Parent is cast to the ribbon control and is null if the tab is not hosted directly
            // in one.
            var ribbon = ribbonTab.Parent as DevComponents.WpfRibbon.Ribbon;

            // If the tab was the currently open tab, go back to the home tab.
            if (ribbonTab.IsSelected && ribbon != null)
            {
                // The home tab is selected first, so the ribbon is not left with a collapsed tab
                // selected.
                ribbon.SelectedItem = _HomeTab;
            }

            ribbonTab.Visibility = Visibility.Collapsed; 
        }

        private void BuildActionList(ButtonDropDown parent, PresentationEvent presEvent)
        {
            // Actions are listed only when exactly one zone is selected. Any exception while
            // reading its events clears the list instead of propagating.
            if (Manager.SelectedZones.Count == 1)
            {
                try
                {
                    var events = Manager.SelectedZones[0].Events;
                    var actions = events.GetActions(presEvent);

                    parent.ItemsSource = actions;
                }
                catch (Exception)
                {
                    parent.ItemsSource = null;
                }
            }
            else
            {
                parent.ItemsSource = null;
            }
        }

        #endregion

        /// <summary>
        /// Handles the Align Zones toggle button 
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _AlignZonesButton_Click(object sender, RoutedEventArgs e)
        {
            // Without a current design there is nothing to align. Otherwise the page switches to
            // zone-alignment mode, and the event is not marked handled.
            if (this.Manager.CurrentDesign == null)
                return;

            this.AlignState = AlignState.AlignZones;

        }

    }
}
