/*
 * Implements a dialog for choosing a zone, then a property group, then a property of that zone.
 * Setting RootZone fills the tree with a single top node. Choosing a zone, in the tree or through
 * SelectedZone, rebuilds the group list from the static property lists that the zone's type owns
 * and clears the property list. Picking a group fills the property list by filtering the type's
 * owned properties through the matching list. Setting SelectedProperty selects its group and sets
 * IsValid, while the _InternalUpdate flag stops zone changes that start in the tree from being
 * sent back to the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Daltemex.Presentation.Zones;
using Daltemex.Controls.Dialogs;
using Daltemex.Module;

namespace Daltemex.Presentation.Controls
{
    /// <summary>
    /// Interaction logic for SelectZonePropertyWindow.xaml
    /// </summary>
    public partial class SelectZonePropertyWindow : Window
    {
        /// <summary>
        /// True only while ZoneTree_SelectedItemChanged assigns SelectedZone;
        /// SelectedZonePropertyChanged runs synchronously inside that assignment and reads the flag
        /// to skip scheduling a tree navigation to the zone the user just clicked.
        /// </summary>
        private bool _InternalUpdate;
        /// <summary>
        /// Last group picked in PropertyGroupListBox, written only by its selection handler when
        /// the selection index is not -1.
        /// </summary>
        private PropertyGroup _PropertyGroup;

        //Dependency Properties
        public static readonly DependencyProperty RootZoneProperty = DependencyProperty.Register("RootZone", typeof(ContainerZone), typeof(SelectZonePropertyWindow), new UIPropertyMetadata(null, new PropertyChangedCallback(RootZonePropertyChanged)));
        /// <summary>
        /// Any change rebuilds the group list and clears the property list through
        /// SelectedZonePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedZoneProperty = DependencyProperty.Register("SelectedZone", typeof(BaseZone), typeof(SelectZonePropertyWindow), new UIPropertyMetadata(null, new PropertyChangedCallback(SelectedZonePropertyChanged)));
        /// <summary>
        /// A non-null value selects the owning group and sets IsValid; null clears IsValid.
        /// </summary>
        public static readonly DependencyProperty SelectedPropertyProperty = DependencyProperty.Register("SelectedProperty", typeof(DependencyProperty), typeof(SelectZonePropertyWindow), new UIPropertyMetadata(null, new PropertyChangedCallback(SelectedPropertyPropertyChanged)));
        /// <summary>
        /// The key is private, so only this class can write IsValid; it starts as false.
        /// </summary>
        private static readonly DependencyPropertyKey IsValidPropertyKey = DependencyProperty.RegisterReadOnly("IsValid", typeof(bool), typeof(SelectZonePropertyWindow), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsValidProperty = IsValidPropertyKey.DependencyProperty;

        /// <summary>
        /// The dependency property is registered with type ContainerZone, so a value given to this
        /// setter must be a ContainerZone for WPF to accept it, even though the accessor is typed
        /// as BaseZone.
        /// </summary>
        public BaseZone RootZone
        {
            get { return (BaseZone)GetValue(RootZoneProperty); }
            set { SetValue(RootZoneProperty, value); }
        }

        public BaseZone SelectedZone
        {
            get { return (BaseZone)GetValue(SelectedZoneProperty); }
            set { SetValue(SelectedZoneProperty, value); }
        }

        public DependencyProperty SelectedProperty
        {
            get { return (DependencyProperty)GetValue(SelectedPropertyProperty); }
            set { SetValue(SelectedPropertyProperty, value); }
        }

        /// <summary>
        /// Mirrors SelectedProperty: true exactly when the last assigned SelectedProperty was
        /// non-null.
        /// </summary>
        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidPropertyKey, value); }
        }

        //Constructor
        public SelectZonePropertyWindow()
        {
            // Creates ZoneTree, PropertyGroupListBox and PropertyListBox, which every property
            // callback below reads, so the zone and property values are meant to be set after
            // construction.
            InitializeComponent();
        }

        //Dependency Property Callbacks
        private static void RootZonePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //Geta a few things setup
            var control = d as SelectZonePropertyWindow;
            // The as-cast turns any value that is not a BaseZone into null, which leaves the tree
            // empty.
            var rootZone = e.NewValue as BaseZone;
            // Cleared first so a null root empties the tree and a new root fully replaces the
            // previous items.
            control.ZoneTree.ItemsSource = null;

            if (rootZone != null)
            {
                // ItemsSource needs a collection, so the root is wrapped in a one-element array
                // and shows as the only top-level item.
                control.ZoneTree.ItemsSource = new[] { rootZone };
            }
        }

        private static void SelectedZonePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //Geta a few things setup
            var control = d as SelectZonePropertyWindow;
            var selectedZone = e.NewValue as BaseZone;
            // Dropping the group selection first lets PropertyGroupListBox_SelectionChanged see
            // index -1 and ignore the change while the group list is swapped.
            control.PropertyGroupListBox.SelectedIndex = -1;

            if (selectedZone != null)
            {
                // The offered groups depend only on the zone's runtime type, so two zones of the
                // same type get the same list.
                control.PropertyGroupListBox.ItemsSource = GetPropertyGroups(selectedZone.GetType());
            }
            else
            {
                control.PropertyGroupListBox.ItemsSource = null;
            }

            // The property list always starts empty for a new zone; it is refilled only when a
            // group is picked.
            control.PropertyListBox.ItemsSource = null;

            // Skipped when the change came from the tree itself, since the tree already shows that
            // zone and navigating again would only re-enter this path.
            if (!control._InternalUpdate)
            {
                // Queued at Loaded priority instead of called directly, so navigation runs after
                // pending layout work has been processed, and the typed delegate lets BeginInvoke
                // pass the tree and the zone as two arguments.
                control.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new SelectItemHandler(SelectItem), control.ZoneTree, selectedZone);
            }
        }

        /// <summary>
        /// Signature matching SelectItem, needed because Dispatcher.BeginInvoke takes a Delegate
        /// plus its arguments.
        /// </summary>
        private delegate void SelectItemHandler(TreeView treeview, BaseZone zone);

        /// <summary>
        /// Selects a zone in the tree view.
        /// </summary>
        /// <param name="treeView">The tree view.</param>
        /// <param name="zone">The zone.</param>
        private static void SelectItem(TreeView treeView, BaseZone zone)
        {
            // A null zone, such as after the selection is cleared, leaves the tree as it is.
            if (zone != null)
            {
                TreeNavigator navi = new TreeNavigator(treeView);
                // Hands TreeNavigator the root-first chain of zones from the top ancestor down to
                // the target.
                navi.ExpandTree(GetZonePath(zone));
            }
        }

        /// <summary>
        /// Yields ancestors before the zone itself by recursing on Parent first; for C whose Parent
        /// is B whose Parent is A with no Parent, the result is A, B, C, and a null zone yields
        /// nothing.
        /// </summary>
        private static IEnumerable<BaseZone> GetZonePath(BaseZone zone)
        {
            if (zone == null)
                yield break;

            // Each recursion level wraps another iterator, so the depth of the nesting equals the
            // depth of the zone in its parent chain.
            foreach (BaseZone p in GetZonePath(zone.Parent))
                yield return p;
            yield return zone;
        }

        private static void SelectedPropertyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //Geta a few things setup
            var control = d as SelectZonePropertyWindow;
            // The as-cast makes any non-DependencyProperty value behave like null and clear
            // IsValid.
            var selectedProperty = e.NewValue as DependencyProperty;

            if (selectedProperty != null)
            {
                // Setting the group selection raises PropertyGroupListBox_SelectionChanged, which
                // refills the property list for that group when a zone is selected.
                control.SelectPropertyGroup(selectedProperty);
                control.IsValid = true;
            }
            else
            {
                control.IsValid = false;
            }
        }

        /// <summary>
        /// Not read by GetPropertyGroups, because the Content group is always offered;
        /// GetProperties uses it to filter the zone type's owned properties.
        /// </summary>
        static List<DependencyProperty> _ContentProperties = new List<DependencyProperty>
            {
                ImageZone.SourceProperty,
                MediaZone.SourceProperty,
                PlaylistZone.PlaylistProperty,
                WebZone.SourceProperty,
                WebZoneModern.SourceProperty,
                TextZone.SourceProperty,
                VideoStreamZone.SourceProperty,
                System.Windows.Controls.Viewbox.StretchProperty,
                BaseZone.BackgroundProperty,
                MapZone.MapSourceProperty,
                BaseZone.TransparencyProperty,
                PanelZone.RotationAngleProperty,
                Content3DZone.OpacityBrushProperty,
                MediaZone.RepeatProperty,
                GaugeZone.ValueProperty,
                LayoutZone.DataSourceProperty,
                QRCodeZone.SourceProperty,
                PdfZone.SourceProperty
            };
        static List<DependencyProperty> _TimelineProperties = new List<DependencyProperty>
            {
            };
        /// <summary>
        /// Backs the Dimension group, which, like Content, is offered for every zone type.
        /// </summary>
        static List<DependencyProperty> _DimensionProperties = new List<DependencyProperty>
            {
                BaseZone.LeftProperty,
                BaseZone.TopProperty,
                BaseZone.WidthProperty,
                BaseZone.HeightProperty
            };
        static List<DependencyProperty> _ShapeProperties = new List<DependencyProperty>
            {

            };

        /// <summary>
        /// A zone type owning ShowPagesProperty gets the Pdf group.
        /// </summary>
        static List<DependencyProperty> _PdfProperties = new List<DependencyProperty>
            {
                PdfZone.ShowPagesProperty
            };
        static List<DependencyProperty> _ReflectionProperties = new List<DependencyProperty>
            {
                BaseZone.ReflectionProperty,
                BaseZone.ReflectionTransparencyProperty,
                BaseZone.ReflectionHeightProperty,
                BaseZone.ReflectionDistanceProperty
            };
        static List<DependencyProperty> _RotationProperties = new List<DependencyProperty>
            {
                Content3DZone.ZDistanceProperty,
                Content3DZone.RotationXAxisProperty,
                Content3DZone.RotationYAxisProperty,
                Content3DZone.RotationZAxisProperty,
                Content3DZone.PerspectiveProperty
            };
        static List<DependencyProperty> _ScrollingProperties = new List<DependencyProperty>
            {
                TextZone.ScrollingProperty,
                TextZone.ScrollDirectionProperty,
                TextZone.ScrollSpeedProperty,
                TextZone.ScrollEndSpacingProperty,
            };
        static List<DependencyProperty> _TextProperties = new List<DependencyProperty>
            {
                TextZone.ForegroundProperty,
                TextZone.FontFamilyProperty,
                TextZone.FontSizeProperty,
                TextZone.FontStretchProperty,
                TextZone.FontStyleProperty,
                TextZone.FontWeightProperty,
                TextZone.HorizontalAlignmentProperty,
                TextZone.VerticalAlignmentProperty,
            };
        static List<DependencyProperty> _AudioProperties = new List<DependencyProperty>
            {
                MediaZone.VolumeProperty,
                MediaZone.IsMutedProperty,
                MediaZone.BalanceProperty,
            };
        static List<DependencyProperty> _PlayBackProperties = new List<DependencyProperty>
            {
                MediaZone.PlayProperty,
                MediaZone.PlayBackStepProperty,
            };
        static List<DependencyProperty> _FlashProperties = new List<DependencyProperty>
            {

            };
        static List<DependencyProperty> _ClockProperties = new List<DependencyProperty>
            {
                ClockZone.ClockModeProperty,
                ClockZone.ClockTypeProperty,
                ClockZone.CountDownDateTimeProperty,
                ClockZone.TimeZoneProperty,
                ClockZone.TimeOffsetProperty,
                ClockZone.FormatProperty,
                ClockZone.TimerControlProperty,
                ClockZone.TimerStartProperty,
                ClockZone.TimerStopProperty,
                ClockZone.TimerModeProperty,
                ClockZone.ShowBackgroundProperty,
                ClockZone.ClockColorBackgroundProperty,
                ClockZone.ShowSecondsHandProperty,
                ClockZone.ClockColorSecondsHandProperty,
                ClockZone.ClockColorHandsProperty,
                ClockZone.ShowTicksProperty,
                ClockZone.ClockColorTicksProperty,
                ClockZone.ShowNumbersProperty,
                ClockZone.ClockColorNumbersProperty,
                ClockZone.ClockFontFamilyProperty,
                ClockZone.NumeralTypeProperty,
                ClockZone.ShowGlassProperty

            };
        /// <summary>
        /// Empty, so the Web case in GetProperties yields no properties, and GetPropertyGroups
        /// never adds the Web group.
        /// </summary>
        static List<DependencyProperty> _WebProperties = new List<DependencyProperty>
            {

            };
        static List<DependencyProperty> _VideoCapture64Properties = new List<DependencyProperty>
            {
                VideoCapture64Zone.CaptureCardIndexProperty,
                VideoCapture64Zone.AudioCaptureIndexProperty
            };
        /// <summary>
        /// Empty, so the Chart case in GetProperties yields no properties, and GetPropertyGroups
        /// never adds the Chart group.
        /// </summary>
        static List<DependencyProperty> _ChartProperties = new List<DependencyProperty>
            {
            };

        static List<DependencyProperty> _RoutingProperties = new List<DependencyProperty>
            {
                MapZone.RouteStartSourceProperty,
                MapZone.RouteStopSourceProperty,
                MapZone.RouteStartImageSourceProperty,
                MapZone.RouteStopImageSourceProperty,
                MapZone.RouteDrawStyleProperty,                
                MapZone.RouteDrawSpeedProperty,
                MapZone.RouteDrawDurationProperty,
                MapZone.RouteDrawWidthProperty,
                MapZone.RouteDrawColorProperty,
                MapZone.RouteAlwaysShowStartImageProperty,
                MapZone.MapFilterSourceProperty,
                MapZone.MapFilterResultImageSourceProperty,
                MapZone.MapCurrentAreaProperty
            };
        static List<DependencyProperty> _DirectoryTableDataProperties = new List<DependencyProperty>
            {
                DirectoryZone.FilterSourceProperty,
                DirectoryZone.GroupByProperty,
                DirectoryZone.SortByProperty,
                DirectoryZone.CurrentAreaProperty
            };
        static List<DependencyProperty> _DirectoryPresentationProperties = new List<DependencyProperty>
            {
                DirectoryZone.ColumnNumberProperty,
            };

        static List<DependencyProperty> _ChartLegendProperties = new List<DependencyProperty>
            {
                ChartLegendZone.PaletteProperty,
                ChartLegendZone.KeyStyleProperty,
                ChartLegendZone.KeySizeProperty,
                ChartLegendZone.OrientationProperty
            };

        static List<DependencyProperty> _GaugeAppearanceProperties = new List<DependencyProperty>
            {
                GaugeZone.ShowGaugeBackgroundProperty,
                GaugeZone.ShowGlassProperty,
                GaugeZone.ShowScaleProperty,
                GaugeZone.ShowFrameProperty
            };

        static List<DependencyProperty> _GaugeBulletProperties = new List<DependencyProperty>
            {
                GaugeZone.BulletTargetValueProperty,
                GaugeZone.BulletShowGradientBrushProperty,
                GaugeZone.BulletBrushTargetProperty,
                GaugeZone.BulletBrushValueProperty
            };

        static List<DependencyProperty> _SlideShowProperties;

        /// <summary>
        /// Builds the group list in a fixed order: Content and Dimension first, then each further
        /// group whose static list shares at least one property with the properties the zone type
        /// owns; for a type owning TextZone.ScrollSpeedProperty, Scrolling is added.
        /// </summary>
        private static IEnumerable<PropertyGroup> GetPropertyGroups(Type zoneType)
        {
            var groups = new List<PropertyGroup>
                {
                    PropertyGroup.Content,
                    PropertyGroup.Dimension
                };

            // Fetched once and reused by every test below.
            var properties = PropertyManager.GetPropertiesForOwner(zoneType);

            // Any with Contains adds the group as soon as one property of the list is owned; the
            // other properties of the list do not need to be present.
            if (_ReflectionProperties.Any(dp => properties.Contains(dp)))
            {
                groups.Add(PropertyGroup.Reflection);
            }

            if (_RotationProperties.Any(dp => properties.Contains(dp)))
            {
                groups.Add(PropertyGroup.Rotation3D);
            }

            if (_ScrollingProperties.Any(dp => properties.Contains(dp)))
            {
                groups.Add(PropertyGroup.Scrolling);
            }

            if (_TextProperties.Any(dp => properties.Contains(dp)))
            {
                groups.Add(PropertyGroup.Text);
            }

            if (_AudioProperties.Any(dp => properties.Contains(dp)))
            {
                groups.Add(PropertyGroup.Audio);
            }

           if (_ClockProperties.Any(dp => properties.Contains(dp)))
            {
                groups.Add(PropertyGroup.Clock);
            }

           if (_VideoCapture64Properties.Any(dp => properties.Contains(dp)))
           {
               groups.Add(PropertyGroup.VideoCapture);
           }

           if (_RoutingProperties.Any(dp => properties.Contains(dp)))
           {
               groups.Add(PropertyGroup.Wayfinding);
           }

           if (_DirectoryTableDataProperties.Any(dp => properties.Contains(dp)))
           {
               groups.Add(PropertyGroup.TableData);
           }

           if (_DirectoryPresentationProperties.Any(dp => properties.Contains(dp)))
           {
               groups.Add(PropertyGroup.Presentation);
           }

           // Chart legend and gauge appearance properties both map to the single Appearance group,
           // matching the combined tests in SelectPropertyGroup and GetProperties.
           if (_ChartLegendProperties.Any(dp => properties.Contains(dp)))
           {
               groups.Add(PropertyGroup.Appearance);
           }

           if (_GaugeAppearanceProperties.Any(dp => properties.Contains(dp)))
           {
               groups.Add(PropertyGroup.Appearance);
           }

           // Bullet properties get their own group rather than joining Appearance.
           if (_GaugeBulletProperties.Any(dp => properties.Contains(dp)))
           {
               groups.Add(PropertyGroup.BulletGauge);
           }

            if (_PlayBackProperties.Any(dp => properties.Contains(dp)))
           {
               groups.Add(PropertyGroup.PlayBackControl);
           }

           if (_PdfProperties.Any(dp => properties.Contains(dp)))
           {
               groups.Add(PropertyGroup.Pdf);
           }

            // The order of the tests above is the order in which groups are listed.
            return groups;
        }

        /// <summary>
        /// Tests the group lists in a fixed order and selects the group of the first list
        /// containing the property. Only the lists tested here map to a group, so any other
        /// property, including those in the content and dimension lists, reaches the final line and
        /// clears the selection, which the selection handler then ignores.
        /// </summary>
        private void SelectPropertyGroup(DependencyProperty property)
        {
            if (_ReflectionProperties.Contains(property))
            {
                PropertyGroupListBox.SelectedItem = PropertyGroup.Reflection;
                return;
            }

            if (_RotationProperties.Contains(property))
            {
                PropertyGroupListBox.SelectedItem = PropertyGroup.Rotation3D;
                return;
            }

            if (_ScrollingProperties.Contains(property))
            {
                PropertyGroupListBox.SelectedItem = PropertyGroup.Scrolling;
                return;
            }

            if (_TextProperties.Contains(property))
            {
                PropertyGroupListBox.SelectedItem = PropertyGroup.Text;
                return;
            }

            if (_AudioProperties.Contains(property))
            {
                PropertyGroupListBox.SelectedItem = PropertyGroup.Audio;
                return;
            }

            if (_ClockProperties.Contains(property))
            {
                PropertyGroupListBox.SelectedItem = PropertyGroup.Clock;
                return;
            }

            if (_VideoCapture64Properties.Contains(property))
            {
                PropertyGroupListBox.SelectedItem = PropertyGroup.VideoCapture;
                return;
            }

            if (_RoutingProperties.Contains(property))
            {
                PropertyGroupListBox.SelectedItem = PropertyGroup.Wayfinding;
                return;
            }

            if (_DirectoryTableDataProperties.Contains(property))
            {
                PropertyGroupListBox.SelectedItem = PropertyGroup.TableData;
                return;
            }

            if (_DirectoryPresentationProperties.Contains(property))
            {
                PropertyGroupListBox.SelectedItem = PropertyGroup.Presentation;
                return;
            }

            // Either of the two appearance lists selects the same Appearance entry.
            if (_ChartLegendProperties.Contains(property) || _GaugeAppearanceProperties.Contains(property))
            {
                PropertyGroupListBox.SelectedItem = PropertyGroup.Appearance;
                return;
            }

            if (_GaugeBulletProperties.Contains(property))
            {
                PropertyGroupListBox.SelectedItem = PropertyGroup.BulletGauge;
                return;
            }

            if (_PlayBackProperties.Contains(property))
            {
                PropertyGroupListBox.SelectedItem = PropertyGroup.PlayBackControl;
                return;
            }

            if (_PdfProperties.Contains(property))
            {
                PropertyGroupListBox.SelectedItem = PropertyGroup.Pdf;
                return;
            }

            //Nothing else found
            PropertyGroupListBox.SelectedItem = null;
        }

        /// <summary>
        /// Refreshes the property list for the picked group; clearing the selection to -1 leaves
        /// the current property list in place.
        /// </summary>
        private void PropertyGroupListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PropertyGroupListBox.SelectedIndex != -1)
            {
                // The list holds PropertyGroup values, so the cast holds for any non-empty
                // selection.
                _PropertyGroup = (PropertyGroup)PropertyGroupListBox.SelectedItem;
                // Without a selected zone there is no owning type to filter, so the property list
                // is not changed.
                if (SelectedZone != null)
                {
                    PropertyListBox.ItemsSource = GetProperties(SelectedZone, _PropertyGroup);
                }
            }
        }

        /// <summary>
        /// Returns the properties owned by the zone's type that also appear in the group's static
        /// list, in the order the owner lookup yields them rather than the list's order. The result
        /// is a lazy Where, so the lookup and filter run again whenever the caller enumerates it.
        /// </summary>
        private IEnumerable<DependencyProperty> GetProperties(BaseZone zone, PropertyGroup propertyGroup)
        {
            switch (propertyGroup)
            {
                case PropertyGroup.Content:
                    return PropertyManager.GetPropertiesForOwner(zone.GetType()).Where(p => _ContentProperties.Contains(p));
                case PropertyGroup.Dimension:
                    return PropertyManager.GetPropertiesForOwner(zone.GetType()).Where(p => _DimensionProperties.Contains(p));
                case PropertyGroup.Reflection:
                    return PropertyManager.GetPropertiesForOwner(zone.GetType()).Where(p => _ReflectionProperties.Contains(p));
                case PropertyGroup.Rotation3D:
                    return PropertyManager.GetPropertiesForOwner(zone.GetType()).Where(p => _RotationProperties.Contains(p));
                case PropertyGroup.Scrolling:
                    return PropertyManager.GetPropertiesForOwner(zone.GetType()).Where(p => _ScrollingProperties.Contains(p));
                case PropertyGroup.Text:
                    return PropertyManager.GetPropertiesForOwner(zone.GetType()).Where(p => _TextProperties.Contains(p));
                case PropertyGroup.Audio:
                    return PropertyManager.GetPropertiesForOwner(zone.GetType()).Where(p => _AudioProperties.Contains(p));
                case PropertyGroup.Clock:
                    return PropertyManager.GetPropertiesForOwner(zone.GetType()).Where(p => _ClockProperties.Contains(p));
                case PropertyGroup.Web:
                    return PropertyManager.GetPropertiesForOwner(zone.GetType()).Where(p => _WebProperties.Contains(p));
                case PropertyGroup.VideoCapture:
                    return PropertyManager.GetPropertiesForOwner(zone.GetType()).Where(p => _VideoCapture64Properties.Contains(p));
                case PropertyGroup.Chart:
                    return PropertyManager.GetPropertiesForOwner(zone.GetType()).Where(p => _ChartProperties.Contains(p));
                case PropertyGroup.Wayfinding:
                    return PropertyManager.GetPropertiesForOwner(zone.GetType()).Where(p => _RoutingProperties.Contains(p));
                case PropertyGroup.TableData:
                    return PropertyManager.GetPropertiesForOwner(zone.GetType()).Where(p => _DirectoryTableDataProperties.Contains(p));
                case PropertyGroup.Presentation:
                    return PropertyManager.GetPropertiesForOwner(zone.GetType()).Where(p => _DirectoryPresentationProperties.Contains(p));
                case PropertyGroup.Appearance:
                    // Same union of the two appearance lists that GetPropertyGroups and
                    // SelectPropertyGroup use.
                    return PropertyManager.GetPropertiesForOwner(zone.GetType()).Where(p => _ChartLegendProperties.Contains(p) || _GaugeAppearanceProperties.Contains(p));
                case PropertyGroup.BulletGauge:
                    return PropertyManager.GetPropertiesForOwner(zone.GetType()).Where(p => _GaugeBulletProperties.Contains(p));
                case PropertyGroup.PlayBackControl:
                    return PropertyManager.GetPropertiesForOwner(zone.GetType()).Where(p => _PlayBackProperties.Contains(p));
                case PropertyGroup.Pdf:
                    return PropertyManager.GetPropertiesForOwner(zone.GetType()).Where(p => _PdfProperties.Contains(p));
                // Any group without a case yields an empty list instead of null, so the bound list
                // simply shows nothing.
                default:
                    return new DependencyProperty[] {};

            }
        }

        private void ZoneTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A selected item that is not a BaseZone becomes null, which clears the group and
            // property lists through SelectedZonePropertyChanged.
            var zone = ZoneTree.SelectedItem as BaseZone;

            // The flag wraps the assignment because the change callback runs synchronously inside
            // the setter; if the zone is unchanged WPF raises no callback and the flag is simply
            // reset.
            _InternalUpdate = true;
            SelectedZone = zone;
            _InternalUpdate = false;
        }

        /// <summary>
        /// Confirms the dialog without checking IsValid itself.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult is only allowed on a window shown with ShowDialog; true is what
            // ShowDialog then returns to the caller.
            DialogResult = true;
            Close();
        }
    }
}
