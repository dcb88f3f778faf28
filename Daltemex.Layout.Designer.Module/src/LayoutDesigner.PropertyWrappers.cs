using System;
using System.Windows;
using System.Windows.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Design.Dialogs;
using Daltemex.Presentation.Design.Properties;
using Daltemex.Presentation.Zones;
using ComponentArt.Win.DataVisualization.Gauges;
using ComponentArt.Win.DataVisualization.Gauges.Cylinder;


namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// Used for holding all the relevant attributes of the main part of the Layout Designer.
    /// </summary>
    internal sealed partial class LayoutDesigner : Daltemex.Presentation.Controls.IEffectManager, IRibbonZoneManager, IDesignSurfaceZoneManager, IServiceProvider, IDesignerManager, ITableEditorManager, ITimelineManager, ILayoutDesigner, IZoneActionManager, Daltemex.Presentation.Controls.IActionManager, IZoneArrangeManager, IZoneEditorManager, IZoneManager, IZonePropertyManager, Daltemex.Presentation.Controls.IPropertyManager
    {
        /// <summary>
        /// This method will be used to create all of the general gauge properties in the property grid.
        /// </summary>
        private void CreateGuageZoneProperties()
        {
            // Palette below shares _GaugeKindEnabled, so it is enabled and disabled together with
            // the gauge kind entry.
            CreatePropertyWrapper(GaugeZone.GaugeKindProperty, PropertyGroup.Metrics, _GaugeKindEnabled.Dependency).ValueChanged += OnGaugeKindChanged;

            CreatePropertyWrapper(GaugeZone.PaletteProperty, PropertyGroup.Metrics, _GaugeKindEnabled.Dependency);

            // Scale colour stops have their own dependency and do not follow the gauge kind entry.
            CreatePropertyWrapper(GaugeZone.ScaleColorStopsProperty, PropertyGroup.Metrics, _GaugeScaleColorsOptions.Dependency);

            CreatePropertyWrapper(GaugeZone.ShowGaugeBackgroundProperty, PropertyGroup.Metrics);
            CreatePropertyWrapper(GaugeZone.ShowGlassProperty, PropertyGroup.Metrics);
            CreatePropertyWrapper(GaugeZone.ShowFrameProperty, PropertyGroup.Metrics);
            // Handle the gauge bullet target properties
            CreatePropertyWrapper(GaugeZone.BulletTargetValueProperty, PropertyGroup.GaugeBullet, _GaugeBulletOptions.Dependency);
            // All bullet target entries share one dependency, so they switch on and off as a
            // group.
            CreatePropertyWrapper(GaugeZone.BulletBrushTargetProperty, PropertyGroup.GaugeBullet, _GaugeBulletOptions.Dependency);
            CreatePropertyWrapper(GaugeZone.BulletBrushValueProperty, PropertyGroup.GaugeBullet, _GaugeBulletOptions.Dependency);
            CreatePropertyWrapper(GaugeZone.BulletShowGradientBrushProperty, PropertyGroup.GaugeBullet, _GaugeBulletOptions.Dependency);

            // Handle the gauge linear size properties
            CreatePropertyWrapper(GaugeZone.MinValueProperty, PropertyGroup.Labels);
            CreatePropertyWrapper(GaugeZone.MaxValueProperty, PropertyGroup.Labels);

            // Handle the gauge scale properties
            CreatePropertyWrapper(GaugeZone.ShowScaleProperty, PropertyGroup.Labels, _GaugeShowScaleEnabled.Dependency, _GaugeShowScaleYesNoPropertyEnabled.Dependency).ValueChanged += OnGaugeShowScaleChanged;
            // Step placement needs both show-scale dependencies. A change to it updates whether
            // the step value can be edited.
            CreatePropertyWrapper(GaugeZone.ScaleStepPlacementProperty, PropertyGroup.Labels, _GaugeShowScaleEnabled.Dependency, _GaugeShowScalePropertiesEnabled.Dependency).ValueChanged += OnGaugeStepPlacementChanged;
            // The step value needs three conditions: the scale is shown, the scale properties are
            // enabled, and the step options allow it.
            CreatePropertyWrapper(GaugeZone.ScaleStepProperty, PropertyGroup.Labels, _GaugeShowScaleEnabled.Dependency, _GaugeStepOptions.Dependency, _GaugeShowScalePropertiesEnabled.Dependency);
            // The numeric format has its own dependency and not the show-scale ones.
            CreatePropertyWrapper(GaugeZone.ScaleNumericFormatProperty, PropertyGroup.Labels, _GaugeShowScaleNumberFormatEnabled.Dependency);

            // handle the cylender gauge specific properties
            CreatePropertyWrapper(GaugeZone.CylinderValueRepresentationProperty, PropertyGroup.Labels, _GaugeValuePlacementEnabled.Dependency);
        }

        /// <summary>
        /// This function will be used to create all of the ImageZone related properties in the property grid.
        /// </summary>
        private void CreateImageProperties()
        {
            // Image Folder
            CreatePropertyWrapper(ImageZone.IncludeSubfoldersProperty, PropertyGroup.ImageFolder, _ImageZoneFolderEnabled.Dependency);
            CreatePropertyWrapper(ImageZone.RepeatBehaviorProperty, PropertyGroup.ImageFolder, _ImageZoneFolderEnabled.Dependency);
            CreatePropertyWrapper(ImageZone.ContentDurationProperty, PropertyGroup.ImageFolder, _ImageZoneFolderEnabled.Dependency);
            CreatePropertyWrapper(ImageZone.SortingMethodProperty, PropertyGroup.ImageFolder, _ImageZoneFolderEnabled.Dependency);

            // Image
            CreatePropertyWrapper(ImageZone.UseKenBurnEffectProperty, PropertyGroup.ImageGeneral, _ImageZoneKenBurnEnabled.Dependency).ValueChanged += new EventHandler(KenBurnWrapper_ValueChanged);
            CreatePropertyWrapper(ImageZone.KenBurnEffectZoomProperty, PropertyGroup.ImageGeneral, _ImageZoneKenBurnEnabled.Dependency);

            //ImageDataRange
            CreatePropertyWrapper(ImageZone.ContentDurationRangeProperty, PropertyGroup.ImageData, _ImageZoneDataRangeEnabled.Dependency);
            CreatePropertyWrapper(ImageZone.RepeatRangeBehaviorProperty, PropertyGroup.ImageData, _ImageZoneDataRangeEnabled.Dependency);
            CreatePropertyWrapper(ImageZone.SortingMethodRangeProperty, PropertyGroup.ImageData, _ImageZoneDataRangeEnabled.Dependency);
            CreatePropertyWrapper(ImageZone.HideBlanksProperty, PropertyGroup.ImageData, _ImageZoneDataRangeEnabled.Dependency);
            CreatePropertyWrapper(ImageZone.DataConverterProperty, PropertyGroup.ImageData, _ImageZoneDataRangeEnabled.Dependency);
        }

        /// <summary>
        /// This function will be used to creat all the shape related properties on the property grid and place them in the correct group.
        /// </summary>
        private void CreateShapeProperties()
        {
            
            //Outline/Background
            CreatePropertyWrapper(ShapeZone.BackgroundColorProperty, PropertyGroup.ShapeBG, _ShapeZoneBackgroundEnabled.Dependency).ValueChanged += delegate(Object sender, EventArgs e)
            {
                PropertyWrapper thisWrapper = sender as PropertyWrapper;
                object value = thisWrapper.Value;
                // A null value or a multi-zone selection leaves the background editable. Only a
                // single selected zone is tested against its shape. The handler assumes that zone
                // is a ShapeZone, since the "as" casts are dereferenced directly.
                if (value != null && SelectedZones.Count == 1)
                {
                    // The background can be edited only when a shape is set and its background is
                    // not cut out.
                    _ShapeZoneBackgroundEnabled.IsEnabled = ((SelectedZones[0] as ShapeZone).Shape.HasValue && !(SelectedZones[0] as ShapeZone).CutOutBackground);
                    if (_ShapeZoneBackgroundEnabled.IsEnabled)
                    {
                        // An open arrow has no fillable interior, so its background stays disabled
                        // even when it passes the first check.
                        _ShapeZoneBackgroundEnabled.IsEnabled = (SelectedZones[0] as ShapeZone).Shape.HasValue && (SelectedZones[0] as ShapeZone).Shape != ShapeType.OpenArrow;
                    }
                }
                else
                {
                    _ShapeZoneBackgroundEnabled.IsEnabled = true;
                }
            };
            CreatePropertyWrapper(ShapeZone.OutlineColorProperty, PropertyGroup.ShapeBG);
            CreatePropertyWrapper(ShapeZone.OutlineThicknessProperty, PropertyGroup.ShapeBG);
            CreatePropertyWrapper(ShapeZone.OutlineStyleProperty, PropertyGroup.ShapeBG);
            CreatePropertyWrapper(ShapeZone.RoundedCornersProperty, PropertyGroup.ShapeBG, _ShapeZoneRoundedCornersEnabled.Dependency).ValueChanged += delegate(Object sender, EventArgs e)
            {
                PropertyWrapper thisWrapper = sender as PropertyWrapper;
                object value = thisWrapper.Value;
                // Rounded corners are evaluated only for a single selected zone with a non-null
                // value. Otherwise the entry is disabled.
                if (value != null && SelectedZones.Count == 1)
                {
                    // Only Rectangle and RoundedRectangle shapes can take rounded corners. A zone
                    // with no shape set never qualifies.
                    _ShapeZoneRoundedCornersEnabled.IsEnabled = ((SelectedZones[0] as ShapeZone).Shape.HasValue &&
                                                                 (((SelectedZones[0] as ShapeZone).Shape == ShapeType.Rectangle ||
                                                                  (SelectedZones[0] as ShapeZone).Shape == ShapeType.RoundedRectangle)));
                }
                else
                {
                    _ShapeZoneRoundedCornersEnabled.IsEnabled = false;
                }
            };
            CreatePropertyWrapper(ShapeZone.CutOutBackgroundProperty, PropertyGroup.ShapeBG, _ShapeZoneCutoutBackgroundEnabled.Dependency).ValueChanged += delegate(Object sender, EventArgs e)
            {
                PropertyWrapper thisWrapper = sender as PropertyWrapper;
                object value = thisWrapper.Value;
                if (value != null && SelectedZones.Count == 1)
                {
                    // The value is unboxed as bool, so this wrapper's property must hold a bool.
                    bool cutObBG = (bool)value;
                    // The application entries that belong to the cut-out follow the cut-out
                    // checkbox directly.
                    _ShapeZoneCutoutBackgroundApplicationEnabled.IsEnabled = cutObBG;
                    // A cut-out needs a set shape that is not an open arrow, the same rule the
                    // background entry uses.
                    _ShapeZoneCutoutBackgroundEnabled.IsEnabled = ((SelectedZones[0] as ShapeZone).Shape.HasValue && (SelectedZones[0] as ShapeZone).Shape != ShapeType.OpenArrow);
                    if (_ShapeZoneCutoutBackgroundEnabled.IsEnabled)
                    {
                        _ShapeZoneBackgroundEnabled.IsEnabled = !cutObBG;
                    }
                    else
                    {
                        _ShapeZoneBackgroundEnabled.IsEnabled = _ShapeZoneCutoutBackgroundEnabled.IsEnabled;
                    }
                }
            };
            CreatePropertyWrapper(ShapeZone.BackgroundApplicationProperty, PropertyGroup.ShapeBG, _ShapeZoneCutoutBackgroundApplicationEnabled.Dependency).ValueChanged += delegate(Object sender, EventArgs e)
            {
                PropertyWrapper thisWrapper = sender as PropertyWrapper;
                object value = thisWrapper.Value;
                if (value != null && SelectedZones.Count == 1)
                {
                    // This flag is the second gate on the application name, position and size
                    // entries below. Those entries also require the cut-out application
                    // dependency.
                    _ShapeZoneBackgroundApplicationEnabled.IsEnabled = ((bool)value);
                }
            };
            // Each application detail entry lists both dependencies, so it is enabled only when
            // cut-out is on and background application is on.
            CreatePropertyWrapper(ShapeZone.BackgroundApplicationNameProperty, PropertyGroup.ShapeBG, _ShapeZoneCutoutBackgroundApplicationEnabled.Dependency, _ShapeZoneBackgroundApplicationEnabled.Dependency);
            CreatePropertyWrapper(ShapeZone.BackgroundApplicationTopProperty, PropertyGroup.ShapeBG, _ShapeZoneCutoutBackgroundApplicationEnabled.Dependency, _ShapeZoneBackgroundApplicationEnabled.Dependency);
            CreatePropertyWrapper(ShapeZone.BackgroundApplicationLeftProperty, PropertyGroup.ShapeBG, _ShapeZoneCutoutBackgroundApplicationEnabled.Dependency, _ShapeZoneBackgroundApplicationEnabled.Dependency);
            CreatePropertyWrapper(ShapeZone.BackgroundApplicationWidthProperty, PropertyGroup.ShapeBG, _ShapeZoneCutoutBackgroundApplicationEnabled.Dependency, _ShapeZoneBackgroundApplicationEnabled.Dependency);
            CreatePropertyWrapper(ShapeZone.BackgroundApplicationHeightProperty, PropertyGroup.ShapeBG, _ShapeZoneCutoutBackgroundApplicationEnabled.Dependency, _ShapeZoneBackgroundApplicationEnabled.Dependency);
        }

        /// <summary>
        /// This method will be used to create all of the display properties of the pdf zone.
        /// </summary>
        private void CreatePdfZoneProperties()
        {
            // PDF entries have no dependencies, so they bind to the plain wrapper overload and are
            // always enabled.
            CreatePropertyWrapper(PdfZone.ShowPagesProperty, PropertyGroup.PdfZone);
            CreatePropertyWrapper(PdfZone.StayDurationProperty, PropertyGroup.PdfZone);
        }

        /// <summary>
        /// This function will be used to create all the zone layout properties of the layout zone
        /// </summary>
        private void CreateLayoutZoneProperties()
        {
            CreatePropertyWrapper(LayoutZone.ContentTransitionProperty, PropertyGroup.General);
            // Changes to the anchor cell drive _LayoutZoneAnchorCellOptions. That dependency gates
            // every other layout zone entry here.
            CreatePropertyWrapper(LayoutZone.AnchorCellProperty, PropertyGroup.LayoutZone).ValueChanged += LayoutZoneAnchorCell_ValueChanged;
            CreatePropertyWrapper(LayoutZone.RowCountProperty, PropertyGroup.LayoutZone, _LayoutZoneAnchorCellOptions.Dependency);
            CreatePropertyWrapper(LayoutZone.ColumnCountProperty, PropertyGroup.LayoutZone, _LayoutZoneAnchorCellOptions.Dependency);
            CreatePropertyWrapper(LayoutZone.HideBlankRowsProperty, PropertyGroup.LayoutZone, _LayoutZoneAnchorCellOptions.Dependency);

            // Sequencing itself depends on the anchor cell, and its changes drive
            // _LayoutZoneSequenceOptions.
            CreatePropertyWrapper(LayoutZone.SequenceProperty, PropertyGroup.LayoutZone, _LayoutZoneAnchorCellOptions.Dependency).ValueChanged += LayoutZoneSequencing_ValueChanged;
            // Interval and count need both the sequence options and the anchor cell options to be
            // enabled.
            CreatePropertyWrapper(LayoutZone.SequenceIntervalProperty, PropertyGroup.LayoutZone, _LayoutZoneSequenceOptions.Dependency, _LayoutZoneAnchorCellOptions.Dependency);
            CreatePropertyWrapper(LayoutZone.SequenceCountProperty, PropertyGroup.LayoutZone, _LayoutZoneSequenceOptions.Dependency, _LayoutZoneAnchorCellOptions.Dependency);
        }

        /// <summary>
        /// This method will be used to create all of the display properties of the map zone.
        /// </summary>
        private void CreateMapZoneProperties()
        {
            CreatePropertyWrapper(MapZone.RouteStartSourceProperty, PropertyGroup.MapZone);
            CreatePropertyWrapper(MapZone.RouteStopSourceProperty, PropertyGroup.MapZone);
            CreatePropertyWrapper(MapZone.RouteStartImageSourceProperty, PropertyGroup.MapZone);
            CreatePropertyWrapper(MapZone.RouteStopImageSourceProperty, PropertyGroup.MapZone);
            CreatePropertyWrapper(MapZone.RouteAlwaysShowStartImageProperty, PropertyGroup.MapZone);

            // The draw style handler updates _RouteDrawSpeedEnabled. Only the speed entry uses
            // that dependency; duration stays always enabled.
            CreatePropertyWrapper(MapZone.RouteDrawStyleProperty, PropertyGroup.MapZone).ValueChanged += new EventHandler(RouteDrawStyleChanged);
            CreatePropertyWrapper(MapZone.RouteDrawSpeedProperty, PropertyGroup.MapZone, _RouteDrawSpeedEnabled.Dependency);
            CreatePropertyWrapper(MapZone.RouteDrawDurationProperty, PropertyGroup.MapZone);

            CreatePropertyWrapper(MapZone.RouteDrawColorProperty, PropertyGroup.MapZone);
            CreatePropertyWrapper(MapZone.RouteDrawWidthProperty, PropertyGroup.MapZone);

            CreatePropertyWrapper(MapZone.InactivityTimeOutProperty, PropertyGroup.MapZone);

            CreatePropertyWrapper(MapZone.MapFilterSourceProperty, PropertyGroup.MapZone);
            CreatePropertyWrapper(MapZone.MapFilterResultImageSourceProperty, PropertyGroup.MapZone);

            CreatePropertyWrapper(MapZone.MapCurrentAreaProperty, PropertyGroup.MapZone);


        }

        /// <summary>
        /// This method will be used to create all of the media zone related properties in the property grid.
        /// </summary>
        private void CreateMediaZoneProperties()
        {
            // Media Sound
            CreatePropertyWrapper(MediaZone.VolumeProperty, PropertyGroup.MediaSound, _MediaZoneAudio.Dependency);
            CreatePropertyWrapper(MediaZone.IsMutedProperty, PropertyGroup.MediaSound, _MediaZoneAudio.Dependency);
            // Balance has its own dependency, so it can be disabled while volume and mute stay
            // editable.
            CreatePropertyWrapper(MediaZone.BalanceProperty, PropertyGroup.MediaSound, _MediaZoneBalance.Dependency);
            // Repeat is shown under General even though it is created in the sound section.
            CreatePropertyWrapper(MediaZone.RepeatProperty, PropertyGroup.General, _MediaZoneRepeat.Dependency);

            // Media Miscellaneous
            CreatePropertyWrapper(MediaZone.MediaPlayerTypeProperty, PropertyGroup.General, _MediaZoneMediaPlayerType.Dependency).ValueChanged += GetMediaChangeEventHandler(_MediaZoneMediaRenderer);
            CreatePropertyWrapper(MediaZone.MediaRendererProperty, PropertyGroup.General, _MediaZoneMediaRenderer.Dependency);

            // Added support for the VideoSync
            CreatePropertyWrapper(MediaZone.UseVideoSyncProperty, PropertyGroup.VideoSync, _MediaZoneVideoSync.Dependency).ValueChanged += GetValueChangeEventHandler(_VideoSyncEnabled);
            CreatePropertyWrapper(MediaZone.VideoSyncIDProperty, PropertyGroup.VideoSync, _VideoSyncEnabled.Dependency);

            // Check for dependencies
            CheckMediaZoneEnabledStates(0);
        }

        /// <summary>
        /// This method will be used to create a multiple property wrapper using the default name and description and the information in the PropertyWrapper.
        /// </summary>
        /// <param name="defaultName">The default string value of the name to be displayed in the property name column of the property grid</param>
        /// <param name="defaultDescription">The default string value of the description to be displayed in the description section of the property grid</param>
        /// <param name="dependencyProperties">The associated dependency properties that are to be used for the wrapper.</param>
        /// <param name="group">The group which the property is to be placed under in the property grid.</param>
        /// <returns>The created MultiplePropertyWrapper</returns>
        private MultiplePropertyWrapper CreateMultiPropertyWrapper(String defaultName, String defaultDescription, DependencyProperty[] dependencyProperties, PropertyGroup group)
        {
            // The caller supplies the name and description directly, with no resource lookup. The
            // wrapper covers several dependency properties at once.
            MultiplePropertyWrapper wrapper = new MultiplePropertyWrapper(defaultName, defaultDescription, dependencyProperties, group, this);
            // As with the single wrappers, registering in PropertyWrappers is what makes the entry
            // visible.
            PropertyWrappers.Add(wrapper);
            return wrapper;
        }

        /// <summary>
        /// This method will be used to create a disable property wrapper using the resource name and description of the dependency property and the given dependencies.
        /// </summary>
        /// <param name="dependencyProperty">The associated dependency property that is to be used for the wrapper.</param>
        /// <param name="group">The group which the property is to be placed under in the property grid.</param>
        /// <param name="dependencies">The dependencies that decide whether the property is enabled.</param>
        /// <returns>The created DisablePropertyWrapper</returns>
        private PropertyWrapper CreatePropertyWrapper(DependencyProperty dependencyProperty, PropertyGroup group, params IPropertyDependency[] dependencies)
        {
            // The display name is looked up by the property's registered name, and the description
            // by the same name with "Description" appended. For a property registered as
            // "ShowPages", the keys are "ShowPages" and "ShowPagesDescription".
            string name = ZoneResourcesHelper.GetPropertyString(dependencyProperty.Name);
            string description = ZoneResourcesHelper.GetPropertyDescritpionString(dependencyProperty.Name + "Description");
            // The given dependencies decide whether this entry is enabled. A call with only a
            // property and a group binds to the two-parameter overload, because C# prefers a
            // non-params match. So such entries become plain PropertyWrappers, not
            // DisablePropertyWrappers.
            PropertyWrapper wrapper = new DisablePropertyWrapper(name, description, dependencyProperty, group, this, dependencies);
            // Every wrapper must be added to PropertyWrappers, or it never appears in the grid.
            PropertyWrappers.Add(wrapper);
            return wrapper;
        }

        /// <summary>
        /// This method will be used to create a disable property wrapper that is only enabled when a single zone is selected.
        /// </summary>
        /// <param name="dependencyProperty">The associated dependency property that is to be used for the wrapper.</param>
        /// <param name="group">The group which the property is to be placed under in the property grid.</param>
        /// <returns>The created DisablePropertyWrapper</returns>
        private PropertyWrapper CreateSinglePropertyWrapper(DependencyProperty dependencyProperty, PropertyGroup group)
        {
            // This entry is enabled only while exactly one zone is selected, through
            // _SingleZoneSelectedEnabled.
            PropertyWrapper wrapper = CreatePropertyWrapper(dependencyProperty, group, _SingleZoneSelectedEnabled.Dependency);
            return wrapper;
        }

        /// <summary>
        /// This method will be used to create a property wrapper using the resource name and description of the dependency property.
        /// </summary>
        /// <param name="dependencyProperty">The associated dependency property that is to be used for the wrapper</param>
        /// <param name="group">The group which the property is to be placed under in the property grid.</param>
        /// <returns>The created PropertyWrapper</returns>
        private PropertyWrapper CreatePropertyWrapper(DependencyProperty dependencyProperty, PropertyGroup group)
        {
            string name = ZoneResourcesHelper.GetPropertyString(dependencyProperty.Name);
            string description = ZoneResourcesHelper.GetPropertyDescritpionString(dependencyProperty.Name + "Description");
            PropertyWrapper wrapper = new PropertyWrapper(name, description, dependencyProperty, group, this);
            PropertyWrappers.Add(wrapper);
            return wrapper;
        }

        /// <summary>
        /// This method will be used to create a property wrapper using the specified values for name and description as well as the information in the PropertyWrapper
        /// </summary>
        /// <param name="name">The name string value to be displayed in the property name column of the property grid</param>
        /// <param name="description">The description string value to be displayed in the description section of the property grid</param>
        /// <param name="dependencyProperty">The associated dependency property that is to be used for the wrapper</param>
        /// <param name="group">The group which the property is to be placed under in the property grid.</param>
        /// <returns>The created PropertyWrapper</returns>
        private PropertyWrapper CreatePropertyWrapper(String name, String description, DependencyProperty dependencyProperty, PropertyGroup group)
        {
            // This overload uses the given name and description as they are and adds no
            // dependencies.
            PropertyWrapper wrapper = new PropertyWrapper(name, description, dependencyProperty, group, this);
            PropertyWrappers.Add(wrapper);
            return wrapper;
        }

        /// <summary>
        /// This function will be used to create all the qr code zones properties in the property grid and place them in the correct group.
        /// </summary>
        private void CreateQRCodeProperties()
        {
            //General
            CreatePropertyWrapper(QRCodeZone.IsEnabledProperty, PropertyGroup.General);

            //Layout
            CreatePropertyWrapper(QRCodeZone.HorizontalContentAlignmentProperty, PropertyGroup.Layout);
            CreatePropertyWrapper(QRCodeZone.VerticalContentAlignmentProperty, PropertyGroup.Layout);
        }

        /// <summary>
        /// This method will be used to create all of the reflection related properties in the property grid.
        /// </summary>
        private void CreateReflectionProperties()
        {
            // Reflection is offered only when the WPF renderer is compatible. Its value drives
            // _ReflectionEnabled, which gates transparency, height and distance.
            CreatePropertyWrapper(BaseZone.ReflectionProperty, PropertyGroup.Advanced, _wpfRendererCompatible.Dependency).ValueChanged += GetValueChangeEventHandler(_ReflectionEnabled);
            CreatePropertyWrapper(BaseZone.ReflectionTransparencyProperty, PropertyGroup.Advanced, _ReflectionEnabled.Dependency);
            CreatePropertyWrapper(BaseZone.ReflectionHeightProperty, PropertyGroup.Advanced, _ReflectionEnabled.Dependency);
            CreatePropertyWrapper(BaseZone.ReflectionDistanceProperty, PropertyGroup.Advanced, _ReflectionEnabled.Dependency);
        }

        private void CreateRotationProperties()
        {
           
        }
    }
}
