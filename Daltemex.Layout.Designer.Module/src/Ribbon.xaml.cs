/*
 * Ribbon page for the layout designer: it turns ribbon choices into changes on the shared designer
 * manager and keeps the ribbon in step with the current zone selection. Canvas size, grid spacing
 * and orientation arrive through dependency-property callbacks that resize the root container,
 * update the design's grid ticks or swap the size menu. Each zone button carries a factory, and
 * checking a button hands that factory to the manager and puts the surface into add-zone mode.
 * When the selection changes, contextual tabs and event buttons are shown, hidden, enabled or
 * disabled according to the selected zones' types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Daltemex.Moxie.ImageResources;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Design.Views.Ribbon;
using Daltemex.Presentation.Transitions;
using Daltemex.Presentation.Zones;
using DevComponents.WpfRibbon;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// Interaction logic for Ribbon.xaml
    /// </summary>
    public partial class Ribbon : Page, IRibbonView
    {
        #region Dependency Properties

        /// <summary>
        /// Pushes a new canvas size onto the root container, unless _IgnoreUpdate is set. Nothing
        /// is written when the root already has that exact width and height, and nothing is written
        /// when the manager refuses either the width or the height property. The two property sets
        /// are wrapped in BeginUpdate/EndUpdate so the designer sees them as one update rather than
        /// two.
        /// </summary>
        static void CanvasSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Ribbon ribbon = d as Ribbon;
            if (!ribbon._IgnoreUpdate)
            {
                ContainerZone root = ((ILayoutDesigner)ribbon.Manager).RootContainer;
                if (root != null)
                {
                    Size size = (Size)e.NewValue;
                    if (root.Width != size.Width ||
                        root.Height != size.Height)
                    {
                        // The largest allowed grid spacing is half the shorter canvas side; for
                        // example, a 1920 x 1080 canvas gives Math.Min(1920, 1080) / 2 = 540.
                        ribbon.MaxGridLineSpacing = Math.Min(size.Width, size.Height) / 2;

                        // Both properties must be settable before either is written, so the root
                        // is never left with a new width and its old height.
                        if (ribbon.Manager.CanSetProperty(root, ContainerZone.WidthProperty) &&
                            ribbon.Manager.CanSetProperty(root, ContainerZone.HeightProperty))
                        {
                            ((ILayoutDesigner)ribbon.Manager).BeginUpdate();

                            ribbon.Manager.SetProperty(root, ContainerZone.WidthProperty, size.Width);
                            ribbon.Manager.SetProperty(root, ContainerZone.HeightProperty, size.Height);

                            ((ILayoutDesigner)ribbon.Manager).EndUpdate();
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Copies the new spacing straight into the current design's GridTicks; the cast requires
        /// the property value to be an int.
        /// </summary>
        static void GridLineSpacingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Ribbon ribbon = d as Ribbon;
            int spacing = (int)e.NewValue;

            if (ribbon != null)
            {
                ((ILayoutDesigner)ribbon.Manager).CurrentDesign.GridTicks = spacing;
            }
        }

        /// <summary>
        /// Swaps the canvas-size menu between the portrait and landscape lists. Each list is built
        /// on first use and cached in its own field, so later orientation changes only reassign
        /// ItemsSource. Any value other than Portrait gets the landscape list.
        /// </summary>
        static void CanvasOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Ribbon ribbon = d as Ribbon;
            CanvasOrientation gridLineStyle = (CanvasOrientation)e.NewValue;

            if (gridLineStyle == CanvasOrientation.Portrait)
            {
                if (ribbon._PortraitSizeButtons == null)
                {
                    ribbon._PortraitSizeButtons = ribbon.CreateCanvasSizeItems(PortraitSizes);
                }
                ribbon._PropertyCanvasSize.ItemsSource = ribbon._PortraitSizeButtons;
            }
            else
            {
                if (ribbon._LandscapeSizeButtons == null)
                {
                    ribbon._LandscapeSizeButtons = ribbon.CreateCanvasSizeItems(LandscapeSizes);
                }
                ribbon._PropertyCanvasSize.ItemsSource = ribbon._LandscapeSizeButtons;
            }
        }

        /// <summary>
        /// Builds the canvas-size menu as one checkable choice button per size, then a separator,
        /// then the custom-size button. For example, four sizes give six items: indexes 0 to 3 are
        /// the size buttons, 4 is the separator and 5 is the custom button. The separator and
        /// custom button are created only when their fields are still null and are stored there, so
        /// the portrait and landscape lists hold the very same two elements.
        /// </summary>
        private FrameworkElement[] CreateCanvasSizeItems(Size[] sizes)
        {
            // One converter instance serves every button; each binding tells the buttons apart
            // through its own ConverterParameter.
            Daltemex.Controls.Converters.CompareValueConverter converter
                = new Daltemex.Controls.Converters.CompareValueConverter();

            FrameworkElement[] items = new FrameworkElement[sizes.Length + 2];
            for (int i = 0; i < sizes.Length; i++)
            {
                Size size = sizes[i];

                ButtonDropDown button = new ButtonDropDown();
                // The size stored in Tag goes with the button to CanvasSize_Click.
                button.Tag = size;
                button.Role = eButtonRole.ChoiceItem;
                button.Header = String.Format("{0} x {1}", size.Width, size.Height);

                // IsChecked is bound one way from this page's CanvasSize, converted with this
                // button's size as the parameter, so the check mark follows the current canvas
                // size however that size was set.
                Binding binding = new Binding();
                binding.Source = this;
                binding.Path = new PropertyPath(CanvasSizeProperty);
                binding.Converter = converter;
                binding.ConverterParameter = size;
                BindingOperations.SetBinding(button, ButtonDropDown.IsCheckedProperty, binding);

                button.Click += new RoutedEventHandler(CanvasSize_Click);
                items[i] = button;
            }

            if (_CanvasSeparator == null)
            {
                _CanvasSeparator = new Separator();
            }
            items[sizes.Length] = _CanvasSeparator;

            if (_CanvasCustomSizeButton == null)
            {
                ButtonDropDown button = new ButtonDropDown();
                button.Role = eButtonRole.ChoiceItem;
                button.Header = Properties.Resources.CustomSize;

                button.ToolTip = CreateSuperToolTip(Daltemex.Presentation.Design.Resources.ToolTips.Canvas_Size_Custom,
                                                    Daltemex.Presentation.Design.Resources.ToolTips.Canvas_Size_Custom_Description);

                button.Click += new RoutedEventHandler(CanvasCustomSizeClicked);
                _CanvasCustomSizeButton = button;
            }
            items[sizes.Length + 1] = _CanvasCustomSizeButton;

            return items;
        }

        /// <summary>
        /// Builds a ribbon tooltip with a bold-style header and a description that wraps inside a
        /// fixed width of 180 so long text stays narrow.
        /// </summary>
        private static SuperToolTip CreateSuperToolTip(string header, string description)
        {
            SuperToolTip tooltip = new SuperToolTip();
            tooltip.Header = header;

            TextBlock textBlock = new TextBlock();
            textBlock.TextWrapping = TextWrapping.Wrap;
            textBlock.Width = 180;
            textBlock.Text = description;
            tooltip.Content = textBlock;

            return tooltip;
        }

        #endregion

        /// <summary>
        /// Gives each zone button a ZoneRibbonItem as its DataContext, holding the factory that
        /// creates that zone type, a header and a small icon. Text and clock factories are given
        /// preset values through CreateFactory. The web, modern web and media factories are also
        /// kept in fields for use elsewhere in the class.
        /// </summary>
        private void InitializeZones()
        {
            // Parallel arrays: the value at index i is applied to the property at index i, so both
            // arrays must stay in the same order and have the same length.
            DependencyProperty[] properties = new DependencyProperty[]
            {
                TextElement.ForegroundProperty,
                TextElement.FontSizeProperty,
                TextElement.FontFamilyProperty
            };

            // Preset text styling for new text and clock zones: white foreground, 48-unit font
            // size and the Arial family.
            object[] values = new object[]
            {
                Brushes.White,
                48.0,
                new FontFamily("Arial")
            };

            _TextZoneRibbonButton.DataContext
                = new ZoneRibbonItem(CreateFactory(ZoneType.Text, properties, values),
                                     Presentation.Controls.ZoneResourcesHelper.GetZoneTypeString("Text"),
                                     GetImage("Common/Zones/TextZone_Small"));

            _ImageZoneRibbonButton.DataContext
                = new ZoneRibbonItem(new ElementFactory(ZoneType.Image),
                                     Presentation.Controls.ZoneResourcesHelper.GetZoneTypeString("Image"),
                                     GetImage("Common/Zones/ImageZone_Small"));

            _MediaZoneRibbonButton.DataContext
                = new ZoneRibbonItem(new ElementFactory(ZoneType.Media),
                                     Presentation.Controls.ZoneResourcesHelper.GetZoneTypeString("Media"),
                                     GetImage("Common/Zones/MediaZone_Small"));

            _ClockZoneRibbonButton.DataContext
                = new ZoneRibbonItem(CreateFactory(ZoneType.Clock, properties, values),
                                     Presentation.Controls.ZoneResourcesHelper.GetZoneTypeString("Clock"),
                                     GetImage("Common/Zones/ClockZone_Small"));

            _WebZoneRibbonButton.DataContext
                = new ZoneRibbonItem(new ElementFactory(ZoneType.Web),
                                     Presentation.Controls.ZoneResourcesHelper.GetZoneTypeString("Web"),
                                     GetImage("Modules/LayoutDesigner/Insert/Web_Small"));
            // These two factories are separate instances from the one inside the web button's
            // item, one for each web zone type.
            _ieWebZoneFactory = new ElementFactory(ZoneType.Web);
            _modernWebZoneFactory = new ElementFactory(ZoneType.WebModern);

            _TableZoneRibbonButton.DataContext
                = new ZoneRibbonItem(new ElementFactory(ZoneType.Table),
                                     Presentation.Controls.ZoneResourcesHelper.GetZoneTypeString("Table"),
                                     GetImage("Common/Zones/TableZone_Small"));

            _PlaylistZoneRibbonButton.DataContext
                = new ZoneRibbonItem(new ElementFactory(ZoneType.Playlist),
                                     Presentation.Controls.ZoneResourcesHelper.GetZoneTypeString("Playlist"),
                                     GetImage("Common/Zones/PlaylistZone_Small"));

            _ChartZoneRibbonButton.DataContext
                = new ZoneRibbonItem(new ElementFactory(ZoneType.Chart),
                                     Presentation.Controls.ZoneResourcesHelper.GetZoneTypeString("Chart"),
                                     GetImage("Common/Zones/ChartZone_Small"));

            _CaptureZoneRibbonButton.DataContext
                = new ZoneRibbonItem(new ElementFactory(ZoneType.VideoCapture),
                                     Presentation.Controls.ZoneResourcesHelper.GetZoneTypeString("VideoCapture"),
                                     GetImage("Common/Zones/VideoCaptureZone_Small"));

            // The wayfinding and map buttons both create ZoneType.Map zones and differ only in
            // their header strings.
            _WayfindingZonesRibbonButton.DataContext
                = new ZoneRibbonItem(new ElementFactory(ZoneType.Map),
                                     Presentation.Controls.ZoneResourcesHelper.GetZoneTypeString("Wayfinding"),
                                     GetImage("Common/Zones/MapZone_Small"));

            _MapZoneRibbonButton.DataContext
                = new ZoneRibbonItem(new ElementFactory(ZoneType.Map),
                                     Presentation.Controls.ZoneResourcesHelper.GetZoneTypeString("Map"),
                                     GetImage("Common/Zones/MapZone_Small"));

            // The directory button uses the map icon and looks up its header under the key "Route
            // List".
            _DirectoryZoneRibbonButton.DataContext
                = new ZoneRibbonItem(new ElementFactory(ZoneType.Directory),
                                     Presentation.Controls.ZoneResourcesHelper.GetZoneTypeString("Route List"),
                                     GetImage("Common/Zones/MapZone_Small"));

            _GaugeZoneRibbonButton.DataContext
                = new ZoneRibbonItem(new ElementFactory(ZoneType.Gauge),
                                     Presentation.Controls.ZoneResourcesHelper.GetZoneTypeString("Gauge"),
                                     GetImage("Common/Zones/GaugeZone_Small"));

            _SlideShowZoneRibbonButton.DataContext
                    = new ZoneRibbonItem(new ElementFactory(ZoneType.SlideShow),
                                     Presentation.Controls.ZoneResourcesHelper.GetZoneTypeString("SlideShow"),
                                     GetImage("Common/Zones/SlideShowZone_Small"));

            // Layout, Shape and Pdf use literal headers instead of going through
            // ZoneResourcesHelper.
            _LayoutZoneRibbonButton.DataContext
                = new ZoneRibbonItem(new ElementFactory(ZoneType.Layout),
                                     "Layout",
                                     GetImage("Common/Zones/LayoutZone_Small"));

            _QRCodeZoneRibbonButton.DataContext
                = new ZoneRibbonItem(new ElementFactory(ZoneType.QRCode),
                                     Presentation.Controls.ZoneResourcesHelper.GetZoneTypeString("QRCode"),
                                     GetImage("Common/Zones/QRCodeZone_Small"));

            _ShapeZoneRibbonButton.DataContext
                = new ZoneRibbonItem(new ElementFactory(ZoneType.Shape),
                                     "Shape",
                                     GetImage("Common/Zones/ShapeZone_Small"));

            _PdfZoneRibbonButton.DataContext
                = new ZoneRibbonItem(new ElementFactory(ZoneType.Pdf),
                                     "Pdf",
                                     GetImage("Common/Zones/PdfZone_Small"));

            _mediaZoneFactory = new ElementFactory(ZoneType.Media);
        }

        /// <summary>
        /// Creates a factory for the zone type and sets each property to the value at the same
        /// index. The loop runs over properties.Length, so a values array shorter than properties
        /// throws IndexOutOfRangeException; an empty properties array gives a factory with no
        /// preset values.
        /// </summary>
        private static ElementFactory CreateFactory(ZoneType zoneType,
                                                    DependencyProperty[] properties,
                                                    object[] values)
        {
            ElementFactory factory = new ElementFactory(zoneType);
            for (int i = 0; i < properties.Length; i++)
            {
                factory.SetValue(properties[i], values[i]);
            }
            return factory;
        }

        /// <summary>
        /// Loads an icon by its resource path through ImageDpiHelper.
        /// </summary>
        private BitmapImage GetImage(string imageLocation)
        {
            return ImageDpiHelper.GetImageResourse(imageLocation);
        }

        /// <summary>
        /// Makes dropDown the single checked zone button and arms the surface to add that zone
        /// type. Any zone edit in progress is ended first, and the previously checked button is
        /// cleared, so at most one zone button shows as checked. The state is set to AddZone before
        /// the factory is assigned.
        /// </summary>
        private void SetCheckedZone(ButtonDropDown dropDown, ElementFactory factory)
        {
            if (Manager.IsEditing)
            {
                Manager.EndEditingZone();
            }

            if (_CheckedFactoryButton != null)
            {
                _CheckedFactoryButton.IsChecked = false;
            }

            _CheckedFactoryButton = dropDown;
            dropDown.IsChecked = true;

            Manager.DesignState = DesignSurfaceState.AddZone;
            Manager.CurrentFactory = factory;
        }

        /// <summary>
        /// Leaves add-zone mode: the surface returns to Editing if a zone is still being edited,
        /// and to Selection otherwise. The checked button and the manager's current factory are
        /// cleared only when a button was checked, so calling this with nothing checked changes
        /// only the state.
        /// </summary>
        public void ClearCheckedZone()
        {
            if (!Manager.IsEditing)
            {
                Manager.DesignState = DesignSurfaceState.Selection;
            }
            else
            {
                Manager.DesignState = DesignSurfaceState.Editing;
            }

            if (_CheckedFactoryButton != null)
            {
                _CheckedFactoryButton.IsChecked = false;
                _CheckedFactoryButton = null;
                Manager.CurrentFactory = null;
            }
        }

        /// <summary>
        /// Escape sets the surface back to Selection mode. The checked zone button and the current
        /// factory are left as they are, and the key event is not marked handled, so it keeps
        /// routing.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (e.Key == Key.Escape)
            {
                Manager.DesignState = DesignSurfaceState.Selection;
            }
        }

        /// <summary>
        /// Refreshes the ribbon after a selection change in three passes. First it shows or hides
        /// contextual tabs according to whether every selected zone is of one type. Then it enables
        /// event buttons and rebuilds their action lists from the events the selected zone type
        /// offers. Finally it enables the data-ended event button for zones bound to data.
        /// </summary>
        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each per-type flag starts true only when something is selected and is turned false
            // by any selected zone of another type, so a flag ends true only when all selected
            // zones share that type; with nothing selected every flag stays false.
            bool clockZoneExists = (Manager.SelectedZones.Count > 0);

            // The motion tab test uses TextZone, so the motion tab appears only when all selected
            // zones are text zones.
            bool isMotionZone = clockZoneExists;
            bool isTableZone = clockZoneExists;
            bool isChartZone = clockZoneExists;
            bool isGaugeZone = clockZoneExists;
            bool isWebZone = clockZoneExists;

            // These three record which kinds of zone appear in the selection: old web zones,
            // modern web zones and zones of any other kind.
            bool isWebZoneOld = false;
            bool isWebZoneModern = false;
            bool isNoWebZone = false;

            foreach (BaseZone zone in Manager.SelectedZones)
            {
                if (!(zone is TextZone))
                {
                    isMotionZone = false;
                }

                if (!(zone is ClockZone))
                {
                    clockZoneExists = false;
                }

                if (!(zone is TableZone))
                {
                    isTableZone = false;
                }

                if (!(zone is ChartZone))
                {
                    isChartZone = false;
                }

                if (!(zone is GaugeZone))
                {
                    isGaugeZone = false;
                }

                if (zone is WebZone)
                {
                    isWebZoneOld = true;
                }
                else if (zone is WebZoneModern)
                {
                    isWebZoneModern = true;
                }
                else
                {
                    isNoWebZone = true;
                }
            }
            // The web tab is kept only when all selected zones are of one web kind. For example,
            // two WebZones give old true, modern false and no-web false, so the tab shows; a
            // WebZone plus a TextZone sets no-web and the tab is hidden; one WebZone plus one
            // WebZoneModern also hides it.
            if (isWebZone)
            {
                if (isWebZoneOld && isWebZoneModern
                    || !isWebZoneOld && !isWebZoneModern
                    || isNoWebZone)
                {
                    isWebZone = false;
                }
                else if (isWebZoneOld && !isWebZoneModern
                         || !isWebZoneOld && isWebZoneModern)
                {
                    isWebZone = true;
                }
            }

            // Exactly one selected directory zone switches the ribbon to the directory text
            // wrapper; zero or more than one uses the general zone wrapper. The count is also used
            // below to block mouse events.
            List<DirectoryZone> dList = Manager.SelectedZones.OfType<DirectoryZone>().ToList();
            int dCount = dList.Count;
            if (dCount == 1)
            {
                SetTextWrapper(_DirectoryZoneTextWrapper);
            }
            else
            {
                SetTextWrapper(_ZoneTextWrapper);
            }

            // Event lists are read from the selected zone's type only when exactly one zone is
            // selected; any other count yields an empty list, which disables every event button
            // below.
            IEnumerable<PresentationEvent> events = (Manager.SelectedZones.Count == 1)
                ? EventManager.GetPresentationEventsForOwner(Manager.SelectedZones[0].GetType())
                : new PresentationEvent[] { };

            if (isMotionZone)
            {
                _MotionTab.Visibility = Visibility.Visible;
            }
            else
            {
                HideTab(_MotionTab);
            }

            if (clockZoneExists)
            {
                _ClockTab.Visibility = Visibility.Visible;

                if (_IsClockTabSelected)
                {
                    _ClockTab.IsSelected = true;
                }
            }
            else
            {
                // Before a tab is hidden, whether it was selected is saved, so the clock, table
                // and web tabs can be selected again when a matching selection brings them back.
                if (_ClockTab.Visibility == Visibility.Visible)
                {
                    _IsClockTabSelected = _ClockTab.IsSelected;
                }

                HideTab(_ClockTab);
            }

            if (isTableZone)
            {
                _TableTab.Visibility = Visibility.Visible;

                if (_IsTableTabSelected)
                {
                    _TableTab.IsSelected = true;
                }
            }
            else
            {
                if (_TableTab.Visibility == Visibility.Visible)
                {
                    _IsTableTabSelected = _TableTab.IsSelected;
                }

                HideTab(_TableTab);
            }

            if (isChartZone)
            {
                _ChartTab.Visibility = Visibility.Visible;
            }
            else
            {
                if (_ChartTab.Visibility == Visibility.Visible)
                {
                    _IsChartTabSelected = _ChartTab.IsSelected;
                }

                HideTab(_ChartTab);
            }

            if (isGaugeZone)
            {
                _GaugeTab.Visibility = Visibility.Visible;
            }
            else
            {
                if (_GaugeTab.Visibility == Visibility.Visible)
                {
                    _IsGaugeTabSelected = _GaugeTab.IsSelected;
                }

                HideTab(_GaugeTab);
            }

            if (isWebZone)
            {
                _WebTab.Visibility = Visibility.Visible;

                if (_IsWebTabSelected)
                {
                    _WebTab.IsSelected = true;
                }
                // Only when the web tab is shown is the model told about the new selection.
                if (Model != null) Model.SelectionUpdated();
            }
            else
            {
                if (_WebTab.Visibility == Visibility.Visible)
                {
                    _IsWebTabSelected = _WebTab.IsSelected;
                }

                HideTab(_WebTab);
            }

            // Chained assignment: all four buttons get the same enabled state, and that state is
            // copied into the local flag.
            bool visibilityEnabled = VisibleEventButton.IsEnabled =
                                        HiddenEventButton.IsEnabled =
                                        MouseDownEventButton.IsEnabled =
                                        MouseUpEventButton.IsEnabled = events.Contains(BaseZone.StartedEvent);

            if (visibilityEnabled)
            {
                BuildActionList(VisibleEventButton, BaseZone.StartedEvent);
                BuildActionList(HiddenEventButton, BaseZone.EndedEvent);

                // With a directory zone selected, the visible and hidden actions are still built,
                // but the mouse-down and mouse-up buttons are turned off again.
                if (dCount == 0)
                {
                    BuildActionList(MouseDownEventButton, BaseZone.MouseButtonDownEvent);
                    BuildActionList(MouseUpEventButton, BaseZone.MouseButtonUpEvent);
                }
                else
                {
                    MouseDownEventButton.IsEnabled =
                    MouseUpEventButton.IsEnabled = false;
                }
            }

            // Media event buttons are keyed on ContentStartedEvent; the ended list is built from
            // ContentEndedEvent alongside it.
            bool mediaZoneEnabled = MediaStartedEventButton.IsEnabled =
                                    MediaEndedEventButton.IsEnabled = events.Contains(ContentZone.ContentStartedEvent);

            if (mediaZoneEnabled)
            {
                BuildActionList(MediaStartedEventButton, ContentZone.ContentStartedEvent);
                BuildActionList(MediaEndedEventButton, ContentZone.ContentEndedEvent);
            }

            // All four wayfinding buttons follow whether the single selected zone type offers
            // MapZone.SelectedEvent.
            bool wayfindingZoneEnabled = WayfindingSelectedEventButton.IsEnabled =
                                   WayfindingDrawStartedEventButton.IsEnabled =
                                   WayfindingDrawEndedEventButton.IsEnabled =
                                   WayfindingInactivityEventButton.IsEnabled = events.Contains(MapZone.SelectedEvent);

            if (wayfindingZoneEnabled)
            {
                BuildActionList(WayfindingSelectedEventButton, MapZone.SelectedEvent);
                BuildActionList(WayfindingDrawStartedEventButton, MapZone.DrawStartedEvent);
                BuildActionList(WayfindingDrawEndedEventButton, MapZone.DrawEndedEvent);
                BuildActionList(WayfindingInactivityEventButton, MapZone.InactivityEvent);
            }

            // The directory header and item buttons depend only on HeaderSelectedEvent being
            // offered.
            bool directoryZoneEnabled = WayfindingSelectedHeaderEventButton.IsEnabled =
                                   WayfindingSelectedItemEventButton.IsEnabled = events.Contains(DirectoryZone.HeaderSelectedEvent);
            if (directoryZoneEnabled)
            {
                BuildActionList(WayfindingSelectedHeaderEventButton, DirectoryZone.HeaderSelectedEvent);
                BuildActionList(WayfindingSelectedItemEventButton, DirectoryZone.ItemSelectedEvent);
            }

            bool clockZoneEnabled = ClockZoneTimerStartedEventButton.IsEnabled =
                                    ClockZoneTimerEndedEventButton.IsEnabled = events.Contains(ClockZone.TimerStartedEvent);

            if (clockZoneEnabled)
            {
                BuildActionList(ClockZoneTimerStartedEventButton, ClockZone.TimerStartedEvent);
                BuildActionList(ClockZoneTimerEndedEventButton, ClockZone.TimerEndedEvent);
            }

            // A zone qualifies when its content comes from a data source: an image zone with a
            // cell or gallery selector, a text zone with a cell selector, a table zone with a
            // range selector, or any layout zone. The flag is never reset, so if the first zone
            // qualifies it stays true; if the first zone does not qualify the loop breaks at once.
            bool dataCellEnabled = false;
            foreach (BaseZone zone in Manager.SelectedZones)
            {
                if (zone is ImageZone && (zone as ImageZone).Source is ImageCellSelector
                    || (zone is ImageZone && (zone as ImageZone).Source is GalleryMediaSelector)
                    || (zone is TextZone && (zone as TextZone).Source is CellSelector)
                    || zone is LayoutZone
                    || (zone is TableZone && (zone as TableZone).Source is RangeSelector))
                    dataCellEnabled = true;

                if (!dataCellEnabled)
                    break;
            }

            // The data-ended button needs both a data-bound zone and the DataEndedEvent in the
            // single zone's event list; with more than one zone selected the event list is empty,
            // so the button stays off.
            bool dataCellEndedEnabled = DataEndedEventButton.IsEnabled =
                                        dataCellEnabled && events.Contains(BaseZone.DataEndedEvent);

            if (dataCellEndedEnabled)
            {
                BuildActionList(DataEndedEventButton, BaseZone.DataEndedEvent);
            }
        }

        private void InitializeTemplates()
        {
        }

        /// <summary>
        /// Registers two zone styles that differ only in their reflection values. Both list the
        /// same nine properties, and both reset rotation to 0 and perspective to 60, so applying
        /// either style overwrites all nine properties.
        /// </summary>
        private void InitializeStyles()
        {
            AddZoneStyle(new ZoneStyle
            {
                Name = Daltemex.Presentation.Design.Resources.StyleTooltips.Default,
                ImageSource = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Image_Medium"),
                PropertyValues = new List<ZoneStyle.ZoneStyleProperty>()
                {
                    new ZoneStyle.ZoneStyleProperty {Property = PanelZone.RotationAngleProperty, Value = 0.0},
                    new ZoneStyle.ZoneStyleProperty {Property = Content3DZone.RotationXAxisProperty, Value = 0.0},
                    new ZoneStyle.ZoneStyleProperty {Property = Content3DZone.RotationYAxisProperty, Value = 0.0},
                    new ZoneStyle.ZoneStyleProperty {Property = Content3DZone.RotationZAxisProperty, Value = 0.0},
                    new ZoneStyle.ZoneStyleProperty {Property = Content3DZone.PerspectiveProperty, Value = 60.0},
                    new ZoneStyle.ZoneStyleProperty {Property = BaseZone.ReflectionProperty, Value = false},
                    new ZoneStyle.ZoneStyleProperty {Property = BaseZone.ReflectionDistanceProperty, Value = 0.0},
                    new ZoneStyle.ZoneStyleProperty {Property = BaseZone.ReflectionHeightProperty, Value = 100.0},
                    new ZoneStyle.ZoneStyleProperty {Property = BaseZone.ReflectionTransparencyProperty, Value = 0.0},
                }
            });

            // The reflection style turns reflection on with distance 10, height 50 and
            // transparency 40.
            AddZoneStyle(new ZoneStyle
            {
                Name = Daltemex.Presentation.Design.Resources.StyleTooltips.Reflection,
                ImageSource = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Content/Reflection_Medium"),
                PropertyValues = new List<ZoneStyle.ZoneStyleProperty>()
                {
                    new ZoneStyle.ZoneStyleProperty {Property = PanelZone.RotationAngleProperty, Value = 0.0},
                    new ZoneStyle.ZoneStyleProperty {Property = Content3DZone.RotationXAxisProperty, Value = 0.0},
                    new ZoneStyle.ZoneStyleProperty {Property = Content3DZone.RotationYAxisProperty, Value = 0.0},
                    new ZoneStyle.ZoneStyleProperty {Property = Content3DZone.RotationZAxisProperty, Value = 0.0},
                    new ZoneStyle.ZoneStyleProperty {Property = Content3DZone.PerspectiveProperty, Value = 60.0},
                    new ZoneStyle.ZoneStyleProperty {Property = BaseZone.ReflectionProperty, Value = true},
                    new ZoneStyle.ZoneStyleProperty {Property = BaseZone.ReflectionDistanceProperty, Value = 10.0},
                    new ZoneStyle.ZoneStyleProperty {Property = BaseZone.ReflectionHeightProperty, Value = 50.0},
                    new ZoneStyle.ZoneStyleProperty {Property = BaseZone.ReflectionTransparencyProperty, Value = 40.0},
                }
            });
        }
    }
}
