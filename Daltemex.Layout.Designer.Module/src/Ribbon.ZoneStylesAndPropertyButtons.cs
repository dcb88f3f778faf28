/*
 * Builds the ribbon's reflection gallery from preset zone styles, previews a style live on the
 * selected zones, applies it on click, and switches a property of the selected zones between
 * static, animated and data-bound. Each preset is a list of dependency-property/value pairs stored
 * in a gallery button's Tag, and AddZoneStyle wires every button to the preview and click
 * handlers. The preview handlers share _CurrentStyles, which holds one dictionary per selected
 * zone, indexed like Manager.SelectedZones, of the original values that preview overwrote. The
 * enter handler must size that list before ZoneStyleLivePreview indexes it, and the exit handler
 * writes the saved values back. A click applies the style in an update batch, removes the values
 * it applied from the saved set and records undo entries for them.
 */
using Daltemex.Moxie.ImageResources;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Design.Properties;
using Daltemex.Presentation.Design.Views;
using Daltemex.Presentation.Design.Views.Ribbon;
using Daltemex.Presentation.Zones;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevComponents.WpfRibbon;
using DevComponents.WpfRibbon.Editors;
using Image = System.Windows.Controls.Image;
using Path = System.IO.Path;
using ComponentArt.Win.DataVisualization.Gauges;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// Interaction logic for Ribbon.xaml
    /// </summary>
    public partial class Ribbon : Page, IRibbonView
    {
        #region Instance members

        #region Misc Layout Properties

        /// <summary>
        /// Fills the reflection gallery with the available reflection styles.
        /// </summary>
        void InitializeReflectionStyles()
        {
            // The first preset sits in its own category and sets only the on/off flag, so a zone's
            // distance, height and transparency settings stay as they were when reflection is
            // turned off.
            AddZoneStyle(
                new ZoneStyle
                {
                    Name = Properties.Resources.NoReflection,
                    ImageSource = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Insert/Image_Medium"),
                    PropertyValues = new List<ZoneStyle.ZoneStyleProperty>
                    {
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionProperty,
                            Value = false
                        }
                    }
                }, _ZoneReflectionGallery, Properties.Resources.NoReflection);
                        
            // The nine presets after this share one category and form a grid: distance 0, 4 or 8
            // crossed with height 25, 50 or 100, with transparency always 0 and the flag always
            // true.
            var reflectionCategory = Properties.Resources.ReflectionVariations;
            
            // Distance 0 with height 25, the smallest reflection drawn directly under the zone.
            AddZoneStyle(
                new ZoneStyle
                {
                    Name = Properties.Resources.TightReflectionTouching,
                    ImageSource = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Content/TightReflectionTouching_Medium"),
                    PropertyValues = new List<ZoneStyle.ZoneStyleProperty>
                    {
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionProperty,
                            Value = true
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionDistanceProperty,
                            Value = 0d
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionHeightProperty,
                            Value = 25d
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionTransparencyProperty,
                            Value = 0d
                        }
                    }
                }, _ZoneReflectionGallery, reflectionCategory);

            // Distance 0 with height 50, the middle of the three heights at the touching distance.
            AddZoneStyle(
                new ZoneStyle
                {
                    Name = Properties.Resources.HalfReflectionTouching,
                    ImageSource = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Content/HalfReflectionTouching_Medium"),
                    PropertyValues = new List<ZoneStyle.ZoneStyleProperty>
                    {
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionProperty,
                            Value = true
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionDistanceProperty,
                            Value = 0d
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionHeightProperty,
                            Value = 50d
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionTransparencyProperty,
                            Value = 0d
                        }
                    }
                }, _ZoneReflectionGallery, reflectionCategory);

            // Distance 0 with height 100, the tallest preset with no gap.
            AddZoneStyle(
                new ZoneStyle
                {
                    Name = Properties.Resources.FullReflectionTouching,
                    ImageSource = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Content/FullReflectionTouching_Medium"),
                    PropertyValues = new List<ZoneStyle.ZoneStyleProperty>
                    {
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionProperty,
                            Value = true
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionDistanceProperty,
                            Value = 0d
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionHeightProperty,
                            Value = 100d
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionTransparencyProperty,
                            Value = 0d
                        }
                    }
                }, _ZoneReflectionGallery, reflectionCategory);

            // From here the distance is 4. This entry pairs it with height 25.
            AddZoneStyle(
                new ZoneStyle
                {
                    Name = Properties.Resources.TightReflectionSmallOffset,
                    ImageSource = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Content/TightReflectionSmallOffset_Medium"),
                    PropertyValues = new List<ZoneStyle.ZoneStyleProperty>
                    {
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionProperty,
                            Value = true
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionDistanceProperty,
                            Value = 4d
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionHeightProperty,
                            Value = 25d
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionTransparencyProperty,
                            Value = 0d
                        }
                    }
                }, _ZoneReflectionGallery, reflectionCategory); ;

            // Distance 4 with height 50.
            AddZoneStyle(
                new ZoneStyle
                {
                    Name = Properties.Resources.HalfReflectionSmallOffset,
                    ImageSource = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Content/HalfReflectionSmallOffset_Medium"),
                    PropertyValues = new List<ZoneStyle.ZoneStyleProperty>
                    {
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionProperty,
                            Value = true
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionDistanceProperty,
                            Value = 4d
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionHeightProperty,
                            Value = 50d
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionTransparencyProperty,
                            Value = 0d
                        }
                    }
                }, _ZoneReflectionGallery, reflectionCategory); ;
                                        
            // Distance 4 with height 100.
            AddZoneStyle(
                new ZoneStyle
                {
                    Name = Properties.Resources.FullReflectionSmallOffset,
                    ImageSource = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Content/FullReflectionSmallOffset_Medium"),
                    PropertyValues = new List<ZoneStyle.ZoneStyleProperty>
                    {
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionProperty,
                            Value = true
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionDistanceProperty,
                            Value = 4d
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionHeightProperty,
                            Value = 100d
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionTransparencyProperty,
                            Value = 0d
                        }
                    }
                }, _ZoneReflectionGallery, reflectionCategory); ;

            // The last row of the grid uses distance 8. This entry pairs it with height 25.
            AddZoneStyle(
                new ZoneStyle
                {
                    Name = Properties.Resources.TightReflectionLargeOffset,
                    ImageSource = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Content/TightReflectionLargeOffset_Medium"),
                    PropertyValues = new List<ZoneStyle.ZoneStyleProperty>
                    {
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionProperty,
                            Value = true
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionDistanceProperty,
                            Value = 8d
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionHeightProperty,
                            Value = 25d
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionTransparencyProperty,
                            Value = 0d
                        }
                    }
                }, _ZoneReflectionGallery, reflectionCategory); ;

            // Distance 8 with height 50.
            AddZoneStyle(
                new ZoneStyle
                {
                    Name = Properties.Resources.HalfReflectionLargeOffset,
                    ImageSource = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Content/HalfReflectionLargeOffset_Medium"),
                    PropertyValues = new List<ZoneStyle.ZoneStyleProperty>
                    {
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionProperty,
                            Value = true
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionDistanceProperty,
                            Value = 8d
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionHeightProperty,
                            Value = 50d
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionTransparencyProperty,
                            Value = 0d
                        }
                    }
                }, _ZoneReflectionGallery, reflectionCategory);
            
            // Distance 8 with height 100, the largest gap and tallest reflection in the set.
            AddZoneStyle(
                new ZoneStyle
                {
                    Name = Properties.Resources.FullReflectionLargeOffset,
                    ImageSource = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Content/FullReflectionLargeOffset_Medium"),
                    PropertyValues = new List<ZoneStyle.ZoneStyleProperty>
                    {
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionProperty,
                            Value = true
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionDistanceProperty,
                            Value = 8d
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionHeightProperty,
                            Value = 100d
                        },
                        new ZoneStyle.ZoneStyleProperty
                        {
                            Property = BaseZone.ReflectionTransparencyProperty,
                            Value = 0d
                        }
                    }
                }, _ZoneReflectionGallery, reflectionCategory); ;
        }

        /// <summary>
        /// Has an empty body, so a call with only a style adds nothing to any gallery. The
        /// reflection initializer uses the three-argument overload below.
        /// </summary>
        void AddZoneStyle(ZoneStyle zoneStyle)
        {
        }

        /// <summary>
        /// Adds a ZoneStyle to the given gallery under the given category
        /// </summary>
        void AddZoneStyle(ZoneStyle zoneStyle, Gallery gallery, string category)
        {
            // Only the image part is shown, so the style name reaches the user through the
            // tooltip. Tag keeps the ZoneStyle so the preview and click handlers can read it back
            // from the sender.
            ButtonDropDown item = new ButtonDropDown
            {
                ToolTip = zoneStyle.Name,
                Header = zoneStyle.Name,
                PartVisibility = eButtonPartVisibility.OnlyImage,
                ImagePosition = eButtonImagePosition.Left,
                Image = new Image { Source = zoneStyle.ImageSource },
                Tag = zoneStyle
            };

            // A null or empty category leaves the item uncategorized in the gallery.
            if (!string.IsNullOrEmpty(category))
                Gallery.SetCategory(item, category);

            // Live preview must be enabled on the item for the ribbon to raise LivePreviewEvent on
            // it when the pointer rests over it.
            DevComponents.WpfRibbon.Ribbon.SetLivePreviewEnabled(item, true);
            item.AddHandler(DevComponents.WpfRibbon.Ribbon.LivePreviewEvent, new RoutedEventHandler(ZoneStyleLivePreview));
            item.Click += ZoneStyle_Click;

            // Items appear in the order they are added, so the order of calls in
            // InitializeReflectionStyles is the gallery order.
            gallery.Items.Add(item);
        }

        /// <summary>
        /// Makes sure _CurrentStyles has a dictionary for every selected zone before
        /// ZoneStyleLivePreview indexes it by zone position. With nothing selected, nothing is
        /// created.
        /// </summary>
        void ZoneStylesGallery_EnterLivePreview(object sender, RoutedEventArgs e)
        {
            if (Manager.SelectedZones.Count > 0)
            {
                if (_CurrentStyles == null)
                    _CurrentStyles = new List<Dictionary<DependencyProperty, object>>();
                // Grows the list and never shrinks it. With three zones selected and one
                // dictionary left over, two empty ones are appended and the existing one is
                // reused.
                while (_CurrentStyles.Count < Manager.SelectedZones.Count)
                    _CurrentStyles.Add(new Dictionary<DependencyProperty, object>());
            }
        }

        /// <summary>
        /// Restores every value that preview replaced and then empties the saved state, so the
        /// zones look as they did before the pointer entered the gallery.
        /// </summary>
        void _ZoneStylesGallery_ExitLivePreview(object sender, RoutedEventArgs e)
        {
            // The loop stops at the shorter of the selection and the saved list, and does nothing
            // if preview never created the list.
            for (int i = 0; _CurrentStyles != null && i < Manager.SelectedZones.Count && i < _CurrentStyles.Count; i++)
            {
                var zone = Manager.SelectedZones[i];
                var vals = _CurrentStyles[i];
                foreach (var val in vals)
                {
                    // Writes back the original value captured on the first preview of each
                    // property.
                    zone.SetValue(val.Key, val.Value);
                }
                // Emptying each dictionary before the list is cleared lets the next preview
                // session capture fresh originals.
                vals.Clear();
            }

            if (_CurrentStyles != null)
                _CurrentStyles.Clear();
        }

        /// <summary>
        /// Applies a hovered style temporarily to every selected zone and records each overwritten
        /// value so the exit handler can undo it. It expects _CurrentStyles to hold an entry at
        /// each zone index, which the enter handler provides.
        /// </summary>
        void ZoneStyleLivePreview(object sender, RoutedEventArgs e)
        {

            var galleryItem = sender as ButtonDropDown;
            var style = galleryItem.Tag as ZoneStyle;

            for (int i = 0; i < Manager.SelectedZones.Count; i++)
            {
                var zone = Manager.SelectedZones[i];
                // Only properties registered for the zone's concrete type are considered, so a
                // style can list properties that some selected zones lack.
                var props = PropertyManager.GetPropertiesForOwner(zone.GetType());

                foreach (var propValue in style.PropertyValues)
                {
                    // A property is touched only if the zone has it and it currently holds a plain
                    // static value. Animated or data-bound properties are left alone by preview.
                    if (props.Contains(propValue.Property) && Manager.GetPropertyType(zone, propValue.Property) == PropertyType.Static)
                    {
                        var currentValue = zone.GetValue(propValue.Property);
                        if (currentValue != propValue.Value)
                        {
                            // The dictionary at index i belongs to the zone at the same index in
                            // SelectedZones, so the pairing relies on the selection not changing
                            // during preview.
                            var prevValues = _CurrentStyles[i];

                            // The first captured value wins. For example, with a height of 0,
                            // hovering the 25 preset saves 0. Moving on to the 100 preset keeps 0
                            // saved rather than 25, so exit restores the true original.
                            if (!prevValues.ContainsKey(propValue.Property))
                                prevValues.Add(propValue.Property, currentValue);

                            // A value the property rejects leaves that property unchanged. Its
                            // current value is still recorded, so exit writes back the same value.
                            try
                            {
                                zone.SetValue(propValue.Property, propValue.Value);
                            }
                            catch (ArgumentException)
                            {
                                // Fail siliently, value does not conform to the property
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Commits a style to every selected zone, using the same filter as preview, so the same
        /// properties change that preview showed.
        /// </summary>
        void ZoneStyle_Click(object sender, RoutedEventArgs e)
        {
            // The update batch groups the zone changes of one click between BeginUpdate and
            // EndUpdate.
            Manager.BeginUpdate();

            var galleryItem = sender as ButtonDropDown;
            var style = galleryItem.Tag as ZoneStyle;

            for (int i = 0; i < Manager.SelectedZones.Count; i++)
            {
                var zone = Manager.SelectedZones[i];
                var props = PropertyManager.GetPropertiesForOwner(zone.GetType());

                foreach (var propValue in style.PropertyValues)
                {
                    if (props.Contains(propValue.Property) && Manager.GetPropertyType(zone, propValue.Property) == PropertyType.Static)
                    {
                        // There may be no saved dictionary for this zone, for example when the
                        // click came without a preview session or the list is shorter than the
                        // selection. In that case no previous value is known.
                        var prevValues = _CurrentStyles != null && i < _CurrentStyles.Count ? _CurrentStyles[i] : null;
                        object prevValue = null;
                        bool isInGalleryPreview = false;
                        
                        if (prevValues != null && prevValues.ContainsKey(propValue.Property))
                        {
                            isInGalleryPreview = true;
                            prevValue = prevValues[propValue.Property];
                            // Removing the entry stops the exit-preview handler, which may run
                            // after the click, from reverting the value just applied.
                            prevValues.Remove(propValue.Property);
                        }
                        
                        try
                        {
                            zone.SetValue(propValue.Property, propValue.Value);

                            // An undo entry is recorded only when the pre-preview value was
                            // captured, using that original as the old value. Properties set
                            // without a prior preview get no entry here.
                            if (isInGalleryPreview)
                                Manager.AddPropertyChangedUndoAction(zone, propValue.Property, prevValue, propValue.Value);
                        }
                        catch (ArgumentException)
                        {
                            // Fail siliently, value does not conform to the property
                        }
                    }
                }
            }

            // Ends the batch opened at the start of the handler.
            Manager.EndUpdate();
        }

        /// <summary>
        /// Makes the property behind the clicked button static on all selected zones. The button's
        /// DataContext is the PropertyWrapper for that property.
        /// </summary>
        void StaticPropertyButtonClicked(object sender, RoutedEventArgs e)
        {
            var galleryItem = sender as ButtonDropDown;
            var wrapper = galleryItem.DataContext as PropertyWrapper;

            // Manager decides whether the change succeeds for the whole selection. Only on success
            // is the wrapper's PropertyType updated, so the ribbon state keeps matching the zones.
            if (Manager.TryChangePropertyType(Manager.SelectedZones.Cast<DependencyObject>(), wrapper.Property, PropertyType.Static))
            {
                wrapper.PropertyType = PropertyType.Static;
            }
            // Marking the event handled stops the click from routing further up the visual tree,
            // whether or not the change succeeded.
            e.Handled = true;
        }

        /// <summary>
        /// Same flow as the static button, but requests the animated type for the wrapper's
        /// property on every selected zone.
        /// </summary>
        void AnimatedPropertyButtonClicked(object sender, RoutedEventArgs e)
        {
            var galleryItem = sender as ButtonDropDown;
            var wrapper = galleryItem.DataContext as PropertyWrapper;

            if (Manager.TryChangePropertyType(Manager.SelectedZones.Cast<DependencyObject>(), wrapper.Property, PropertyType.Animated))
            {
                wrapper.PropertyType = PropertyType.Animated;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Same flow as the other property-type buttons, but requests the data-bound type. The
        /// wrapper changes only if Manager accepts the switch.
        /// </summary>
        void DataBindPropertyButtonClicked(object sender, RoutedEventArgs e)
        {
            var galleryItem = sender as ButtonDropDown;
            var wrapper = galleryItem.DataContext as PropertyWrapper;

            if (Manager.TryChangePropertyType(Manager.SelectedZones.Cast<DependencyObject>(), wrapper.Property, PropertyType.DataBound))
            {
                wrapper.PropertyType = PropertyType.DataBound;
            }
            e.Handled = true;
        }

        #endregion

        #endregion
    }
}
