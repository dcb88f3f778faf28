// Stand-in for the layout engine's zones (Daltemex.Presentation.Zones of the player's layout renderer, which is not
// in the suite): each zone is a WPF element holding, as dependency properties, the settings the designers set
// (position, size, timing, content references, appearance), and the events its actions hang on. The renderer's
// drawing is not rebuilt: a zone shows only what its WPF base class draws. Generated from the properties the
// designers (017, 025, 044, 065) name; the zones' other members are in Zones.cs.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Daltemex.Presentation.ChartElements;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Transitions;
using Daltemex.Presentation.Zones.Resources;

namespace Daltemex.Presentation.Zones
{
    /// <summary>A zone of a layout: its place, timing, look and events.</summary>
    public abstract partial class BaseZone : ContentControl
    {
        public static readonly DependencyProperty LeftProperty = PropertyManager.Register<double>("Left", typeof(BaseZone));
        public double Left { get { return (double)GetValue(LeftProperty); } set { SetValue(LeftProperty, value); } }
        public static readonly DependencyProperty TopProperty = PropertyManager.Register<double>("Top", typeof(BaseZone));
        public double Top { get { return (double)GetValue(TopProperty); } set { SetValue(TopProperty, value); } }
        public static readonly DependencyProperty IsLockedProperty = PropertyManager.Register<bool>("IsLocked", typeof(BaseZone));
        public bool IsLocked { get { return (bool)GetValue(IsLockedProperty); } set { SetValue(IsLockedProperty, value); } }
        public static readonly DependencyProperty BeginTimeProperty = PropertyManager.Register<TimeSpan>("BeginTime", typeof(BaseZone));
        public TimeSpan BeginTime { get { return (TimeSpan)GetValue(BeginTimeProperty); } set { SetValue(BeginTimeProperty, value); } }
        public static readonly DependencyProperty DurationProperty = PropertyManager.Register<Duration>("Duration", typeof(BaseZone), Duration.Automatic);
        public Duration Duration { get { return (Duration)GetValue(DurationProperty); } set { SetValue(DurationProperty, value); } }
        public static readonly DependencyProperty ReflectionProperty = PropertyManager.Register<bool>("Reflection", typeof(BaseZone));
        public bool Reflection { get { return (bool)GetValue(ReflectionProperty); } set { SetValue(ReflectionProperty, value); } }
        public static readonly DependencyProperty ReflectionTransparencyProperty = PropertyManager.Register<double>("ReflectionTransparency", typeof(BaseZone), 0.5);
        public double ReflectionTransparency { get { return (double)GetValue(ReflectionTransparencyProperty); } set { SetValue(ReflectionTransparencyProperty, value); } }
        public static readonly DependencyProperty ReflectionHeightProperty = PropertyManager.Register<double>("ReflectionHeight", typeof(BaseZone), 0.5);
        public double ReflectionHeight { get { return (double)GetValue(ReflectionHeightProperty); } set { SetValue(ReflectionHeightProperty, value); } }
        public static readonly DependencyProperty ReflectionDistanceProperty = PropertyManager.Register<double>("ReflectionDistance", typeof(BaseZone));
        public double ReflectionDistance { get { return (double)GetValue(ReflectionDistanceProperty); } set { SetValue(ReflectionDistanceProperty, value); } }
        public static readonly DependencyProperty RotationAngleProperty = PropertyManager.Register<double>("RotationAngle", typeof(BaseZone));
        public double RotationAngle { get { return (double)GetValue(RotationAngleProperty); } set { SetValue(RotationAngleProperty, value); } }
        public static readonly DependencyProperty TransparencyProperty = PropertyManager.Register<double>("Transparency", typeof(BaseZone));
        public double Transparency { get { return (double)GetValue(TransparencyProperty); } set { SetValue(TransparencyProperty, value); } }
        public static readonly DependencyProperty VisibleProperty = PropertyManager.Register<bool>("Visible", typeof(BaseZone), true);
        public bool Visible { get { return (bool)GetValue(VisibleProperty); } set { SetValue(VisibleProperty, value); } }
        public static readonly DependencyProperty TransitionInProperty = PropertyManager.Register<Transition>("TransitionIn", typeof(BaseZone));
        public Transition TransitionIn { get { return (Transition)GetValue(TransitionInProperty); } set { SetValue(TransitionInProperty, value); } }
        public static readonly DependencyProperty TransitionOutProperty = PropertyManager.Register<Transition>("TransitionOut", typeof(BaseZone));
        public Transition TransitionOut { get { return (Transition)GetValue(TransitionOutProperty); } set { SetValue(TransitionOutProperty, value); } }
        public static readonly DependencyProperty ZoneEffectProperty = PropertyManager.Register<ZoneEffect>("ZoneEffect", typeof(BaseZone));
        public ZoneEffect ZoneEffect { get { return (ZoneEffect)GetValue(ZoneEffectProperty); } set { SetValue(ZoneEffectProperty, value); } }
        public static readonly DependencyProperty OpacityBrushProperty = PropertyManager.Register<IMediaSelector>("OpacityBrush", typeof(BaseZone));
        public IMediaSelector OpacityBrush { get { return (IMediaSelector)GetValue(OpacityBrushProperty); } set { SetValue(OpacityBrushProperty, value); } }
        public static readonly DependencyProperty DataRangeProperty = PropertyManager.Register<IDataReference>("DataRange", typeof(BaseZone));
        public IDataReference DataRange { get { return (IDataReference)GetValue(DataRangeProperty); } set { SetValue(DataRangeProperty, value); } }
        public static readonly PresentationEvent StartedEvent = PresentationEvent.Register("Started", typeof(BaseZone));
        public static readonly PresentationEvent EndedEvent = PresentationEvent.Register("Ended", typeof(BaseZone));
        public static readonly PresentationEvent DataEndedEvent = PresentationEvent.Register("DataEnded", typeof(BaseZone));
        public static readonly PresentationEvent MouseButtonDownEvent = PresentationEvent.Register("MouseButtonDown", typeof(BaseZone));
        public static readonly PresentationEvent MouseButtonUpEvent = PresentationEvent.Register("MouseButtonUp", typeof(BaseZone));
    }

    /// <summary>A zone holding other zones (a layout's root, a group).</summary>
    public partial class ContainerZone : BaseZone
    {
    }

    /// <summary>A zone drawn on a panel (turned by its adorner).</summary>
    public partial class PanelZone : BaseZone
    {
        public static readonly DependencyProperty AdornerAngleProperty = PropertyManager.Register<double>("AdornerAngle", typeof(PanelZone));
        public double AdornerAngle { get { return (double)GetValue(AdornerAngleProperty); } set { SetValue(AdornerAngleProperty, value); } }
    }

    /// <summary>A zone showing content one piece after another.</summary>
    public partial class ContentZone : PanelZone
    {
        public static readonly DependencyProperty ContentTransitionProperty = PropertyManager.Register<Transition>("ContentTransition", typeof(ContentZone));
        public Transition ContentTransition { get { return (Transition)GetValue(ContentTransitionProperty); } set { SetValue(ContentTransitionProperty, value); } }
        public static readonly DependencyProperty IsLoggingProperty = PropertyManager.Register<bool>("IsLogging", typeof(ContentZone));
        public bool IsLogging { get { return (bool)GetValue(IsLoggingProperty); } set { SetValue(IsLoggingProperty, value); } }
        public static readonly DependencyProperty StretchProperty = PropertyManager.Register<Stretch>("Stretch", typeof(ContentZone), Stretch.Uniform);
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }
        public static readonly PresentationEvent ContentStartedEvent = PresentationEvent.Register("ContentStarted", typeof(ContentZone));
        public static readonly PresentationEvent ContentEndedEvent = PresentationEvent.Register("ContentEnded", typeof(ContentZone));
    }

    public partial class ImageZone : ContentZone
    {
        public static readonly DependencyProperty ContentDurationProperty = PropertyManager.Register<TimeSpan>("ContentDuration", typeof(ImageZone));
        public TimeSpan ContentDuration { get { return (TimeSpan)GetValue(ContentDurationProperty); } set { SetValue(ContentDurationProperty, value); } }
        public static readonly DependencyProperty ContentDurationRangeProperty = PropertyManager.Register<IDataReference>("ContentDurationRange", typeof(ImageZone));
        public IDataReference ContentDurationRange { get { return (IDataReference)GetValue(ContentDurationRangeProperty); } set { SetValue(ContentDurationRangeProperty, value); } }
        public static readonly DependencyProperty DataConverterProperty = PropertyManager.Register<System.Windows.Data.IValueConverter>("DataConverter", typeof(ImageZone));
        public System.Windows.Data.IValueConverter DataConverter { get { return (System.Windows.Data.IValueConverter)GetValue(DataConverterProperty); } set { SetValue(DataConverterProperty, value); } }
        public static readonly DependencyProperty HideBlanksProperty = PropertyManager.Register<bool>("HideBlanks", typeof(ImageZone));
        public bool HideBlanks { get { return (bool)GetValue(HideBlanksProperty); } set { SetValue(HideBlanksProperty, value); } }
        public static readonly DependencyProperty IncludeSubfoldersProperty = PropertyManager.Register<bool>("IncludeSubfolders", typeof(ImageZone));
        public bool IncludeSubfolders { get { return (bool)GetValue(IncludeSubfoldersProperty); } set { SetValue(IncludeSubfoldersProperty, value); } }
        public static readonly DependencyProperty KenBurnEffectZoomProperty = PropertyManager.Register<double>("KenBurnEffectZoom", typeof(ImageZone), 1.2);
        public double KenBurnEffectZoom { get { return (double)GetValue(KenBurnEffectZoomProperty); } set { SetValue(KenBurnEffectZoomProperty, value); } }
        public static readonly DependencyProperty RepeatBehaviorProperty = PropertyManager.Register<System.Windows.Media.Animation.RepeatBehavior>("RepeatBehavior", typeof(ImageZone));
        public System.Windows.Media.Animation.RepeatBehavior RepeatBehavior { get { return (System.Windows.Media.Animation.RepeatBehavior)GetValue(RepeatBehaviorProperty); } set { SetValue(RepeatBehaviorProperty, value); } }
        public static readonly DependencyProperty RepeatRangeBehaviorProperty = PropertyManager.Register<IDataReference>("RepeatRangeBehavior", typeof(ImageZone));
        public IDataReference RepeatRangeBehavior { get { return (IDataReference)GetValue(RepeatRangeBehaviorProperty); } set { SetValue(RepeatRangeBehaviorProperty, value); } }
        public static readonly DependencyProperty SortingMethodProperty = PropertyManager.Register<string>("SortingMethod", typeof(ImageZone));
        public string SortingMethod { get { return (string)GetValue(SortingMethodProperty); } set { SetValue(SortingMethodProperty, value); } }
        public static readonly DependencyProperty SortingMethodRangeProperty = PropertyManager.Register<IDataReference>("SortingMethodRange", typeof(ImageZone));
        public IDataReference SortingMethodRange { get { return (IDataReference)GetValue(SortingMethodRangeProperty); } set { SetValue(SortingMethodRangeProperty, value); } }
        public static readonly DependencyProperty SourceProperty = PropertyManager.Register<IMediaSelector>("Source", typeof(ImageZone));
        public IMediaSelector Source { get { return (IMediaSelector)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public static readonly DependencyProperty UseKenBurnEffectProperty = PropertyManager.Register<bool>("UseKenBurnEffect", typeof(ImageZone));
        public bool UseKenBurnEffect { get { return (bool)GetValue(UseKenBurnEffectProperty); } set { SetValue(UseKenBurnEffectProperty, value); } }
    }

    public partial class Content3DZone : ContentZone
    {
        public static readonly DependencyProperty PerspectiveProperty = PropertyManager.Register<double>("Perspective", typeof(Content3DZone));
        public double Perspective { get { return (double)GetValue(PerspectiveProperty); } set { SetValue(PerspectiveProperty, value); } }
        public static readonly DependencyProperty RotationXAxisProperty = PropertyManager.Register<double>("RotationXAxis", typeof(Content3DZone));
        public double RotationXAxis { get { return (double)GetValue(RotationXAxisProperty); } set { SetValue(RotationXAxisProperty, value); } }
        public static readonly DependencyProperty RotationYAxisProperty = PropertyManager.Register<double>("RotationYAxis", typeof(Content3DZone));
        public double RotationYAxis { get { return (double)GetValue(RotationYAxisProperty); } set { SetValue(RotationYAxisProperty, value); } }
        public static readonly DependencyProperty RotationZAxisProperty = PropertyManager.Register<double>("RotationZAxis", typeof(Content3DZone));
        public double RotationZAxis { get { return (double)GetValue(RotationZAxisProperty); } set { SetValue(RotationZAxisProperty, value); } }
        public static readonly DependencyProperty ZDistanceProperty = PropertyManager.Register<double>("ZDistance", typeof(Content3DZone));
        public double ZDistance { get { return (double)GetValue(ZDistanceProperty); } set { SetValue(ZDistanceProperty, value); } }
    }

    public partial class TextZone : BaseZone
    {
        public static readonly DependencyProperty SourceProperty = PropertyManager.Register<IDataReference>("Source", typeof(TextZone));
        public IDataReference Source { get { return (IDataReference)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public static readonly DependencyProperty DataFormatDescriptorProperty = PropertyManager.Register<FormatDescriptor>("DataFormatDescriptor", typeof(TextZone));
        public FormatDescriptor DataFormatDescriptor { get { return (FormatDescriptor)GetValue(DataFormatDescriptorProperty); } set { SetValue(DataFormatDescriptorProperty, value); } }
        public static readonly DependencyProperty FontSizeAutoDecreaseProperty = PropertyManager.Register<bool>("FontSizeAutoDecrease", typeof(TextZone));
        public bool FontSizeAutoDecrease { get { return (bool)GetValue(FontSizeAutoDecreaseProperty); } set { SetValue(FontSizeAutoDecreaseProperty, value); } }
        public static readonly DependencyProperty MinAutoDecreaseFontSizeProperty = PropertyManager.Register<double>("MinAutoDecreaseFontSize", typeof(TextZone), 8d);
        public double MinAutoDecreaseFontSize { get { return (double)GetValue(MinAutoDecreaseFontSizeProperty); } set { SetValue(MinAutoDecreaseFontSizeProperty, value); } }
        public static readonly DependencyProperty ScrollingProperty = PropertyManager.Register<bool>("Scrolling", typeof(TextZone));
        public bool Scrolling { get { return (bool)GetValue(ScrollingProperty); } set { SetValue(ScrollingProperty, value); } }
        public static readonly DependencyProperty ScrollDirectionProperty = PropertyManager.Register<object>("ScrollDirection", typeof(TextZone));
        public object ScrollDirection { get { return (object)GetValue(ScrollDirectionProperty); } set { SetValue(ScrollDirectionProperty, value); } }
        public static readonly DependencyProperty ScrollEndSpacingProperty = PropertyManager.Register<double>("ScrollEndSpacing", typeof(TextZone));
        public double ScrollEndSpacing { get { return (double)GetValue(ScrollEndSpacingProperty); } set { SetValue(ScrollEndSpacingProperty, value); } }
        public static readonly DependencyProperty ScrollSpeedProperty = PropertyManager.Register<double>("ScrollSpeed", typeof(TextZone), 1d);
        public double ScrollSpeed { get { return (double)GetValue(ScrollSpeedProperty); } set { SetValue(ScrollSpeedProperty, value); } }
        public static readonly DependencyProperty ScrollTextFlowDirectionProperty = PropertyManager.Register<FlowDirection>("ScrollTextFlowDirection", typeof(TextZone));
        public FlowDirection ScrollTextFlowDirection { get { return (FlowDirection)GetValue(ScrollTextFlowDirectionProperty); } set { SetValue(ScrollTextFlowDirectionProperty, value); } }
        public static readonly DependencyProperty UnderlineProperty = PropertyManager.Register<bool>("Underline", typeof(TextZone));
        public bool Underline { get { return (bool)GetValue(UnderlineProperty); } set { SetValue(UnderlineProperty, value); } }
    }

    public partial class TableZone : BaseZone
    {
        public static readonly DependencyProperty SourceProperty = PropertyManager.Register<IDataReference>("Source", typeof(TableZone));
        public IDataReference Source { get { return (IDataReference)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public static readonly DependencyProperty AlternateRowColorProperty = PropertyManager.Register<bool>("AlternateRowColor", typeof(TableZone));
        public bool AlternateRowColor { get { return (bool)GetValue(AlternateRowColorProperty); } set { SetValue(AlternateRowColorProperty, value); } }
        public static readonly DependencyProperty EvenRowColorProperty = PropertyManager.Register<Brush>("EvenRowColor", typeof(TableZone));
        public Brush EvenRowColor { get { return (Brush)GetValue(EvenRowColorProperty); } set { SetValue(EvenRowColorProperty, value); } }
        public static readonly DependencyProperty OddRowColorProperty = PropertyManager.Register<Brush>("OddRowColor", typeof(TableZone));
        public Brush OddRowColor { get { return (Brush)GetValue(OddRowColorProperty); } set { SetValue(OddRowColorProperty, value); } }
    }

    public partial class ChartZone : BaseZone
    {
        public static readonly DependencyProperty AppearanceProperty = PropertyManager.Register<DependencyObject>("Appearance", typeof(ChartZone));
        public DependencyObject Appearance { get { return (DependencyObject)GetValue(AppearanceProperty); } set { SetValue(AppearanceProperty, value); } }
        public static readonly DependencyProperty AxesProperty = PropertyManager.Register<System.Collections.Generic.IList<DependencyObject>>("Axes", typeof(ChartZone));
        /// <summary>The chart's axes (none while unset).</summary>
        public System.Collections.Generic.IList<DependencyObject> Axes { get { return (System.Collections.Generic.IList<DependencyObject>)GetValue(AxesProperty) ?? new DependencyObject[0]; } set { SetValue(AxesProperty, value); } }
        public static readonly DependencyProperty ChartTypeProperty = PropertyManager.Register<ChartType?>("ChartType", typeof(ChartZone));
        public ChartType? ChartType { get { return (ChartType?)GetValue(ChartTypeProperty); } set { SetValue(ChartTypeProperty, value); } }
    }

    public partial class ChartLegendZone : BaseZone
    {
        public static readonly DependencyProperty KeySizeProperty = PropertyManager.Register<double>("KeySize", typeof(ChartLegendZone));
        public double KeySize { get { return (double)GetValue(KeySizeProperty); } set { SetValue(KeySizeProperty, value); } }
        public static readonly DependencyProperty KeyStyleProperty = PropertyManager.Register<object>("KeyStyle", typeof(ChartLegendZone));
        public object KeyStyle { get { return (object)GetValue(KeyStyleProperty); } set { SetValue(KeyStyleProperty, value); } }
        public static readonly DependencyProperty OrientationProperty = PropertyManager.Register<Orientation>("Orientation", typeof(ChartLegendZone));
        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
        public static readonly DependencyProperty PaletteProperty = PropertyManager.Register<string>("Palette", typeof(ChartLegendZone));
        public string Palette { get { return (string)GetValue(PaletteProperty); } set { SetValue(PaletteProperty, value); } }
    }

    public partial class GaugeZone : BaseZone
    {
        public static readonly DependencyProperty BulletBrushTargetProperty = PropertyManager.Register<Brush>("BulletBrushTarget", typeof(GaugeZone));
        public Brush BulletBrushTarget { get { return (Brush)GetValue(BulletBrushTargetProperty); } set { SetValue(BulletBrushTargetProperty, value); } }
        public static readonly DependencyProperty BulletBrushValueProperty = PropertyManager.Register<Brush>("BulletBrushValue", typeof(GaugeZone));
        public Brush BulletBrushValue { get { return (Brush)GetValue(BulletBrushValueProperty); } set { SetValue(BulletBrushValueProperty, value); } }
        public static readonly DependencyProperty BulletShowGradientBrushProperty = PropertyManager.Register<bool>("BulletShowGradientBrush", typeof(GaugeZone));
        public bool BulletShowGradientBrush { get { return (bool)GetValue(BulletShowGradientBrushProperty); } set { SetValue(BulletShowGradientBrushProperty, value); } }
        public static readonly DependencyProperty BulletTargetValueProperty = PropertyManager.Register<double>("BulletTargetValue", typeof(GaugeZone));
        public double BulletTargetValue { get { return (double)GetValue(BulletTargetValueProperty); } set { SetValue(BulletTargetValueProperty, value); } }
        public static readonly DependencyProperty CylinderValueRepresentationProperty = PropertyManager.Register<ComponentArt.Win.DataVisualization.Gauges.Cylinder.ValueRepresentation>("CylinderValueRepresentation", typeof(GaugeZone));
        public ComponentArt.Win.DataVisualization.Gauges.Cylinder.ValueRepresentation CylinderValueRepresentation { get { return (ComponentArt.Win.DataVisualization.Gauges.Cylinder.ValueRepresentation)GetValue(CylinderValueRepresentationProperty); } set { SetValue(CylinderValueRepresentationProperty, value); } }
        public static readonly DependencyProperty GaugeKindProperty = PropertyManager.Register<GaugeType>("GaugeKind", typeof(GaugeZone));
        public GaugeType GaugeKind { get { return (GaugeType)GetValue(GaugeKindProperty); } set { SetValue(GaugeKindProperty, value); } }
        public static readonly DependencyProperty MaxValueProperty = PropertyManager.Register<double>("MaxValue", typeof(GaugeZone), 100d);
        public double MaxValue { get { return (double)GetValue(MaxValueProperty); } set { SetValue(MaxValueProperty, value); } }
        public static readonly DependencyProperty MinValueProperty = PropertyManager.Register<double>("MinValue", typeof(GaugeZone));
        public double MinValue { get { return (double)GetValue(MinValueProperty); } set { SetValue(MinValueProperty, value); } }
        public static readonly DependencyProperty PaletteProperty = PropertyManager.Register<string>("Palette", typeof(GaugeZone));
        public string Palette { get { return (string)GetValue(PaletteProperty); } set { SetValue(PaletteProperty, value); } }
        public static readonly DependencyProperty ScaleColorStopsProperty = PropertyManager.Register<GColorStopCollection>("ScaleColorStops", typeof(GaugeZone));
        public GColorStopCollection ScaleColorStops { get { return (GColorStopCollection)GetValue(ScaleColorStopsProperty); } set { SetValue(ScaleColorStopsProperty, value); } }
        public static readonly DependencyProperty ScaleNumericFormatProperty = PropertyManager.Register<string>("ScaleNumericFormat", typeof(GaugeZone));
        public string ScaleNumericFormat { get { return (string)GetValue(ScaleNumericFormatProperty); } set { SetValue(ScaleNumericFormatProperty, value); } }
        public static readonly DependencyProperty ScaleStepPlacementProperty = PropertyManager.Register<GaugeTickPlacement>("ScaleStepPlacement", typeof(GaugeZone));
        public GaugeTickPlacement ScaleStepPlacement { get { return (GaugeTickPlacement)GetValue(ScaleStepPlacementProperty); } set { SetValue(ScaleStepPlacementProperty, value); } }
        public static readonly DependencyProperty ScaleStepProperty = PropertyManager.Register<double>("ScaleStep", typeof(GaugeZone));
        public double ScaleStep { get { return (double)GetValue(ScaleStepProperty); } set { SetValue(ScaleStepProperty, value); } }
        public static readonly DependencyProperty ShowFrameProperty = PropertyManager.Register<bool>("ShowFrame", typeof(GaugeZone), true);
        public bool ShowFrame { get { return (bool)GetValue(ShowFrameProperty); } set { SetValue(ShowFrameProperty, value); } }
        public static readonly DependencyProperty ShowGaugeBackgroundProperty = PropertyManager.Register<bool>("ShowGaugeBackground", typeof(GaugeZone), true);
        public bool ShowGaugeBackground { get { return (bool)GetValue(ShowGaugeBackgroundProperty); } set { SetValue(ShowGaugeBackgroundProperty, value); } }
        public static readonly DependencyProperty ShowGlassProperty = PropertyManager.Register<bool>("ShowGlass", typeof(GaugeZone));
        public bool ShowGlass { get { return (bool)GetValue(ShowGlassProperty); } set { SetValue(ShowGlassProperty, value); } }
        public static readonly DependencyProperty ShowScaleProperty = PropertyManager.Register<bool>("ShowScale", typeof(GaugeZone), true);
        public bool ShowScale { get { return (bool)GetValue(ShowScaleProperty); } set { SetValue(ShowScaleProperty, value); } }
        public static readonly DependencyProperty ValueProperty = PropertyManager.Register<object>("Value", typeof(GaugeZone));
        public object Value { get { return (object)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
    }

    public partial class ClockZone : BaseZone
    {
        public static readonly DependencyProperty ClockColorBackgroundProperty = PropertyManager.Register<Brush>("ClockColorBackground", typeof(ClockZone));
        public Brush ClockColorBackground { get { return (Brush)GetValue(ClockColorBackgroundProperty); } set { SetValue(ClockColorBackgroundProperty, value); } }
        public static readonly DependencyProperty ClockColorHandsProperty = PropertyManager.Register<Brush>("ClockColorHands", typeof(ClockZone));
        public Brush ClockColorHands { get { return (Brush)GetValue(ClockColorHandsProperty); } set { SetValue(ClockColorHandsProperty, value); } }
        public static readonly DependencyProperty ClockColorNumbersProperty = PropertyManager.Register<Brush>("ClockColorNumbers", typeof(ClockZone));
        public Brush ClockColorNumbers { get { return (Brush)GetValue(ClockColorNumbersProperty); } set { SetValue(ClockColorNumbersProperty, value); } }
        public static readonly DependencyProperty ClockColorSecondsHandProperty = PropertyManager.Register<Brush>("ClockColorSecondsHand", typeof(ClockZone));
        public Brush ClockColorSecondsHand { get { return (Brush)GetValue(ClockColorSecondsHandProperty); } set { SetValue(ClockColorSecondsHandProperty, value); } }
        public static readonly DependencyProperty ClockColorTicksProperty = PropertyManager.Register<Brush>("ClockColorTicks", typeof(ClockZone));
        public Brush ClockColorTicks { get { return (Brush)GetValue(ClockColorTicksProperty); } set { SetValue(ClockColorTicksProperty, value); } }
        public static readonly DependencyProperty ClockFontFamilyProperty = PropertyManager.Register<FontFamily>("ClockFontFamily", typeof(ClockZone));
        public FontFamily ClockFontFamily { get { return (FontFamily)GetValue(ClockFontFamilyProperty); } set { SetValue(ClockFontFamilyProperty, value); } }
        public static readonly DependencyProperty ClockModeProperty = PropertyManager.Register<ClockMode>("ClockMode", typeof(ClockZone));
        public ClockMode ClockMode { get { return (ClockMode)GetValue(ClockModeProperty); } set { SetValue(ClockModeProperty, value); } }
        public static readonly DependencyProperty ClockTypeProperty = PropertyManager.Register<ClockType>("ClockType", typeof(ClockZone));
        public ClockType ClockType { get { return (ClockType)GetValue(ClockTypeProperty); } set { SetValue(ClockTypeProperty, value); } }
        public static readonly DependencyProperty CountDownDateTimeProperty = PropertyManager.Register<DateTime>("CountDownDateTime", typeof(ClockZone));
        public DateTime CountDownDateTime { get { return (DateTime)GetValue(CountDownDateTimeProperty); } set { SetValue(CountDownDateTimeProperty, value); } }
        public static readonly DependencyProperty CountPastTargetDateTimeProperty = PropertyManager.Register<bool>("CountPastTargetDateTime", typeof(ClockZone));
        public bool CountPastTargetDateTime { get { return (bool)GetValue(CountPastTargetDateTimeProperty); } set { SetValue(CountPastTargetDateTimeProperty, value); } }
        public static readonly DependencyProperty CustomClockCenterColorProperty = PropertyManager.Register<Brush>("CustomClockCenterColor", typeof(ClockZone));
        public Brush CustomClockCenterColor { get { return (Brush)GetValue(CustomClockCenterColorProperty); } set { SetValue(CustomClockCenterColorProperty, value); } }
        public static readonly DependencyProperty CustomClockCenterImageProperty = PropertyManager.Register<IMediaSelector>("CustomClockCenterImage", typeof(ClockZone));
        public IMediaSelector CustomClockCenterImage { get { return (IMediaSelector)GetValue(CustomClockCenterImageProperty); } set { SetValue(CustomClockCenterImageProperty, value); } }
        public static readonly DependencyProperty CustomClockCenterImageSizeProperty = PropertyManager.Register<double>("CustomClockCenterImageSize", typeof(ClockZone));
        public double CustomClockCenterImageSize { get { return (double)GetValue(CustomClockCenterImageSizeProperty); } set { SetValue(CustomClockCenterImageSizeProperty, value); } }
        public static readonly DependencyProperty CustomClockColorNumbersProperty = PropertyManager.Register<Brush>("CustomClockColorNumbers", typeof(ClockZone));
        public Brush CustomClockColorNumbers { get { return (Brush)GetValue(CustomClockColorNumbersProperty); } set { SetValue(CustomClockColorNumbersProperty, value); } }
        public static readonly DependencyProperty CustomClockFaceColorProperty = PropertyManager.Register<Brush>("CustomClockFaceColor", typeof(ClockZone));
        public Brush CustomClockFaceColor { get { return (Brush)GetValue(CustomClockFaceColorProperty); } set { SetValue(CustomClockFaceColorProperty, value); } }
        public static readonly DependencyProperty CustomClockFaceImageProperty = PropertyManager.Register<IMediaSelector>("CustomClockFaceImage", typeof(ClockZone));
        public IMediaSelector CustomClockFaceImage { get { return (IMediaSelector)GetValue(CustomClockFaceImageProperty); } set { SetValue(CustomClockFaceImageProperty, value); } }
        public static readonly DependencyProperty CustomClockFontFamilyProperty = PropertyManager.Register<FontFamily>("CustomClockFontFamily", typeof(ClockZone));
        public FontFamily CustomClockFontFamily { get { return (FontFamily)GetValue(CustomClockFontFamilyProperty); } set { SetValue(CustomClockFontFamilyProperty, value); } }
        public static readonly DependencyProperty CustomHandStyleProperty = PropertyManager.Register<ClockHandStyle>("CustomHandStyle", typeof(ClockZone));
        public ClockHandStyle CustomHandStyle { get { return (ClockHandStyle)GetValue(CustomHandStyleProperty); } set { SetValue(CustomHandStyleProperty, value); } }
        public static readonly DependencyProperty CustomNumeralTypeProperty = PropertyManager.Register<object>("CustomNumeralType", typeof(ClockZone));
        public object CustomNumeralType { get { return (object)GetValue(CustomNumeralTypeProperty); } set { SetValue(CustomNumeralTypeProperty, value); } }
        public static readonly DependencyProperty CustomSecondHandShowProperty = PropertyManager.Register<bool>("CustomSecondHandShow", typeof(ClockZone));
        public bool CustomSecondHandShow { get { return (bool)GetValue(CustomSecondHandShowProperty); } set { SetValue(CustomSecondHandShowProperty, value); } }
        public static readonly DependencyProperty CustomShowClockFaceProperty = PropertyManager.Register<bool>("CustomShowClockFace", typeof(ClockZone));
        public bool CustomShowClockFace { get { return (bool)GetValue(CustomShowClockFaceProperty); } set { SetValue(CustomShowClockFaceProperty, value); } }
        public static readonly DependencyProperty CustomShowNumbersProperty = PropertyManager.Register<bool>("CustomShowNumbers", typeof(ClockZone));
        public bool CustomShowNumbers { get { return (bool)GetValue(CustomShowNumbersProperty); } set { SetValue(CustomShowNumbersProperty, value); } }
        public static readonly DependencyProperty CustomShowTicksProperty = PropertyManager.Register<bool>("CustomShowTicks", typeof(ClockZone));
        public bool CustomShowTicks { get { return (bool)GetValue(CustomShowTicksProperty); } set { SetValue(CustomShowTicksProperty, value); } }
        public static readonly DependencyProperty CustomTicksColorProperty = PropertyManager.Register<Brush>("CustomTicksColor", typeof(ClockZone));
        public Brush CustomTicksColor { get { return (Brush)GetValue(CustomTicksColorProperty); } set { SetValue(CustomTicksColorProperty, value); } }
        public static readonly DependencyProperty FormatProperty = PropertyManager.Register<string>("Format", typeof(ClockZone));
        public string Format { get { return (string)GetValue(FormatProperty); } set { SetValue(FormatProperty, value); } }
        public static readonly DependencyProperty HandHourColorProperty = PropertyManager.Register<Brush>("HandHourColor", typeof(ClockZone));
        public Brush HandHourColor { get { return (Brush)GetValue(HandHourColorProperty); } set { SetValue(HandHourColorProperty, value); } }
        public static readonly DependencyProperty HandHourImageProperty = PropertyManager.Register<IMediaSelector>("HandHourImage", typeof(ClockZone));
        public IMediaSelector HandHourImage { get { return (IMediaSelector)GetValue(HandHourImageProperty); } set { SetValue(HandHourImageProperty, value); } }
        public static readonly DependencyProperty HandHourLengthProperty = PropertyManager.Register<double>("HandHourLength", typeof(ClockZone));
        public double HandHourLength { get { return (double)GetValue(HandHourLengthProperty); } set { SetValue(HandHourLengthProperty, value); } }
        public static readonly DependencyProperty HandHourPivotProperty = PropertyManager.Register<double>("HandHourPivot", typeof(ClockZone));
        public double HandHourPivot { get { return (double)GetValue(HandHourPivotProperty); } set { SetValue(HandHourPivotProperty, value); } }
        public static readonly DependencyProperty HandMinuteColorProperty = PropertyManager.Register<Brush>("HandMinuteColor", typeof(ClockZone));
        public Brush HandMinuteColor { get { return (Brush)GetValue(HandMinuteColorProperty); } set { SetValue(HandMinuteColorProperty, value); } }
        public static readonly DependencyProperty HandMinuteImageProperty = PropertyManager.Register<IMediaSelector>("HandMinuteImage", typeof(ClockZone));
        public IMediaSelector HandMinuteImage { get { return (IMediaSelector)GetValue(HandMinuteImageProperty); } set { SetValue(HandMinuteImageProperty, value); } }
        public static readonly DependencyProperty HandMinuteLengthProperty = PropertyManager.Register<double>("HandMinuteLength", typeof(ClockZone));
        public double HandMinuteLength { get { return (double)GetValue(HandMinuteLengthProperty); } set { SetValue(HandMinuteLengthProperty, value); } }
        public static readonly DependencyProperty HandMinutePivotProperty = PropertyManager.Register<double>("HandMinutePivot", typeof(ClockZone));
        public double HandMinutePivot { get { return (double)GetValue(HandMinutePivotProperty); } set { SetValue(HandMinutePivotProperty, value); } }
        public static readonly DependencyProperty HandSecondColorProperty = PropertyManager.Register<Brush>("HandSecondColor", typeof(ClockZone));
        public Brush HandSecondColor { get { return (Brush)GetValue(HandSecondColorProperty); } set { SetValue(HandSecondColorProperty, value); } }
        public static readonly DependencyProperty HandSecondImageProperty = PropertyManager.Register<IMediaSelector>("HandSecondImage", typeof(ClockZone));
        public IMediaSelector HandSecondImage { get { return (IMediaSelector)GetValue(HandSecondImageProperty); } set { SetValue(HandSecondImageProperty, value); } }
        public static readonly DependencyProperty HandSecondLengthProperty = PropertyManager.Register<double>("HandSecondLength", typeof(ClockZone));
        public double HandSecondLength { get { return (double)GetValue(HandSecondLengthProperty); } set { SetValue(HandSecondLengthProperty, value); } }
        public static readonly DependencyProperty HandSecondPivotProperty = PropertyManager.Register<double>("HandSecondPivot", typeof(ClockZone));
        public double HandSecondPivot { get { return (double)GetValue(HandSecondPivotProperty); } set { SetValue(HandSecondPivotProperty, value); } }
        public static readonly DependencyProperty NumeralTypeProperty = PropertyManager.Register<object>("NumeralType", typeof(ClockZone));
        public object NumeralType { get { return (object)GetValue(NumeralTypeProperty); } set { SetValue(NumeralTypeProperty, value); } }
        public static readonly DependencyProperty ShowBackgroundProperty = PropertyManager.Register<bool>("ShowBackground", typeof(ClockZone));
        public bool ShowBackground { get { return (bool)GetValue(ShowBackgroundProperty); } set { SetValue(ShowBackgroundProperty, value); } }
        public static readonly DependencyProperty ShowCustomClockCenterProperty = PropertyManager.Register<bool>("ShowCustomClockCenter", typeof(ClockZone));
        public bool ShowCustomClockCenter { get { return (bool)GetValue(ShowCustomClockCenterProperty); } set { SetValue(ShowCustomClockCenterProperty, value); } }
        public static readonly DependencyProperty ShowGlassProperty = PropertyManager.Register<bool>("ShowGlass", typeof(ClockZone));
        public bool ShowGlass { get { return (bool)GetValue(ShowGlassProperty); } set { SetValue(ShowGlassProperty, value); } }
        public static readonly DependencyProperty ShowNumbersProperty = PropertyManager.Register<bool>("ShowNumbers", typeof(ClockZone));
        public bool ShowNumbers { get { return (bool)GetValue(ShowNumbersProperty); } set { SetValue(ShowNumbersProperty, value); } }
        public static readonly DependencyProperty ShowSecondsHandProperty = PropertyManager.Register<bool>("ShowSecondsHand", typeof(ClockZone));
        public bool ShowSecondsHand { get { return (bool)GetValue(ShowSecondsHandProperty); } set { SetValue(ShowSecondsHandProperty, value); } }
        public static readonly DependencyProperty ShowTicksProperty = PropertyManager.Register<bool>("ShowTicks", typeof(ClockZone));
        public bool ShowTicks { get { return (bool)GetValue(ShowTicksProperty); } set { SetValue(ShowTicksProperty, value); } }
        public static readonly DependencyProperty TimeOffsetProperty = PropertyManager.Register<TimeSpan>("TimeOffset", typeof(ClockZone));
        public TimeSpan TimeOffset { get { return (TimeSpan)GetValue(TimeOffsetProperty); } set { SetValue(TimeOffsetProperty, value); } }
        public static readonly DependencyProperty TimeZoneProperty = PropertyManager.Register<string>("TimeZone", typeof(ClockZone));
        public string TimeZone { get { return (string)GetValue(TimeZoneProperty); } set { SetValue(TimeZoneProperty, value); } }
        public static readonly DependencyProperty TimerControlProperty = PropertyManager.Register<object>("TimerControl", typeof(ClockZone));
        public object TimerControl { get { return (object)GetValue(TimerControlProperty); } set { SetValue(TimerControlProperty, value); } }
        public static readonly DependencyProperty TimerModeProperty = PropertyManager.Register<TimerMode>("TimerMode", typeof(ClockZone));
        public TimerMode TimerMode { get { return (TimerMode)GetValue(TimerModeProperty); } set { SetValue(TimerModeProperty, value); } }
        public static readonly DependencyProperty TimerStartProperty = PropertyManager.Register<DateTime>("TimerStart", typeof(ClockZone));
        public DateTime TimerStart { get { return (DateTime)GetValue(TimerStartProperty); } set { SetValue(TimerStartProperty, value); } }
        public static readonly DependencyProperty TimerStopProperty = PropertyManager.Register<DateTime>("TimerStop", typeof(ClockZone));
        public DateTime TimerStop { get { return (DateTime)GetValue(TimerStopProperty); } set { SetValue(TimerStopProperty, value); } }
        public static readonly PresentationEvent TimerStartedEvent = PresentationEvent.Register("TimerStarted", typeof(ClockZone));
        public static readonly PresentationEvent TimerEndedEvent = PresentationEvent.Register("TimerEnded", typeof(ClockZone));
    }

    public partial class DirectoryZone : BaseZone
    {
        public static readonly DependencyProperty ColumnNumberProperty = PropertyManager.Register<int>("ColumnNumber", typeof(DirectoryZone), 1);
        public int ColumnNumber { get { return (int)GetValue(ColumnNumberProperty); } set { SetValue(ColumnNumberProperty, value); } }
        public static readonly DependencyProperty CurrentAreaProperty = PropertyManager.Register<object>("CurrentArea", typeof(DirectoryZone));
        public object CurrentArea { get { return (object)GetValue(CurrentAreaProperty); } set { SetValue(CurrentAreaProperty, value); } }
        public static readonly DependencyProperty FilterSourceProperty = PropertyManager.Register<IDataReference>("FilterSource", typeof(DirectoryZone));
        public IDataReference FilterSource { get { return (IDataReference)GetValue(FilterSourceProperty); } set { SetValue(FilterSourceProperty, value); } }
        public static readonly DependencyProperty GroupByProperty = PropertyManager.Register<object>("GroupBy", typeof(DirectoryZone));
        public object GroupBy { get { return (object)GetValue(GroupByProperty); } set { SetValue(GroupByProperty, value); } }
        public static readonly DependencyProperty HeaderBackgroundProperty = PropertyManager.Register<Brush>("HeaderBackground", typeof(DirectoryZone));
        public Brush HeaderBackground { get { return (Brush)GetValue(HeaderBackgroundProperty); } set { SetValue(HeaderBackgroundProperty, value); } }
        public static readonly DependencyProperty HeaderFontFamilyProperty = PropertyManager.Register<FontFamily>("HeaderFontFamily", typeof(DirectoryZone));
        public FontFamily HeaderFontFamily { get { return (FontFamily)GetValue(HeaderFontFamilyProperty); } set { SetValue(HeaderFontFamilyProperty, value); } }
        public static readonly DependencyProperty HeaderFontSizeProperty = PropertyManager.Register<double>("HeaderFontSize", typeof(DirectoryZone), 12d);
        public double HeaderFontSize { get { return (double)GetValue(HeaderFontSizeProperty); } set { SetValue(HeaderFontSizeProperty, value); } }
        public static readonly DependencyProperty HeaderFontStyleProperty = PropertyManager.Register<FontStyle>("HeaderFontStyle", typeof(DirectoryZone));
        public FontStyle HeaderFontStyle { get { return (FontStyle)GetValue(HeaderFontStyleProperty); } set { SetValue(HeaderFontStyleProperty, value); } }
        public static readonly DependencyProperty HeaderFontWeightProperty = PropertyManager.Register<FontWeight>("HeaderFontWeight", typeof(DirectoryZone));
        public FontWeight HeaderFontWeight { get { return (FontWeight)GetValue(HeaderFontWeightProperty); } set { SetValue(HeaderFontWeightProperty, value); } }
        public static readonly DependencyProperty HeaderForegroundProperty = PropertyManager.Register<Brush>("HeaderForeground", typeof(DirectoryZone));
        public Brush HeaderForeground { get { return (Brush)GetValue(HeaderForegroundProperty); } set { SetValue(HeaderForegroundProperty, value); } }
        public static readonly DependencyProperty HeaderHeightProperty = PropertyManager.Register<double>("HeaderHeight", typeof(DirectoryZone));
        public double HeaderHeight { get { return (double)GetValue(HeaderHeightProperty); } set { SetValue(HeaderHeightProperty, value); } }
        public static readonly DependencyProperty HeaderHorizontalAlignmentProperty = PropertyManager.Register<HorizontalAlignment>("HeaderHorizontalAlignment", typeof(DirectoryZone));
        public HorizontalAlignment HeaderHorizontalAlignment { get { return (HorizontalAlignment)GetValue(HeaderHorizontalAlignmentProperty); } set { SetValue(HeaderHorizontalAlignmentProperty, value); } }
        public static readonly DependencyProperty HeaderMarginProperty = PropertyManager.Register<Thickness>("HeaderMargin", typeof(DirectoryZone));
        public Thickness HeaderMargin { get { return (Thickness)GetValue(HeaderMarginProperty); } set { SetValue(HeaderMarginProperty, value); } }
        public static readonly DependencyProperty HeaderVerticalAlignmentProperty = PropertyManager.Register<VerticalAlignment>("HeaderVerticalAlignment", typeof(DirectoryZone));
        public VerticalAlignment HeaderVerticalAlignment { get { return (VerticalAlignment)GetValue(HeaderVerticalAlignmentProperty); } set { SetValue(HeaderVerticalAlignmentProperty, value); } }
        public static readonly DependencyProperty ItemArrangeProperty = PropertyManager.Register<object>("ItemArrange", typeof(DirectoryZone));
        public object ItemArrange { get { return (object)GetValue(ItemArrangeProperty); } set { SetValue(ItemArrangeProperty, value); } }
        public static readonly DependencyProperty ItemBackgroundProperty = PropertyManager.Register<Brush>("ItemBackground", typeof(DirectoryZone));
        public Brush ItemBackground { get { return (Brush)GetValue(ItemBackgroundProperty); } set { SetValue(ItemBackgroundProperty, value); } }
        public static readonly DependencyProperty ItemHeightProperty = PropertyManager.Register<double>("ItemHeight", typeof(DirectoryZone));
        public double ItemHeight { get { return (double)GetValue(ItemHeightProperty); } set { SetValue(ItemHeightProperty, value); } }
        public static readonly DependencyProperty ItemMarginProperty = PropertyManager.Register<Thickness>("ItemMargin", typeof(DirectoryZone));
        public Thickness ItemMargin { get { return (Thickness)GetValue(ItemMarginProperty); } set { SetValue(ItemMarginProperty, value); } }
        public static readonly DependencyProperty SelectedHeaderBrushProperty = PropertyManager.Register<Brush>("SelectedHeaderBrush", typeof(DirectoryZone));
        public Brush SelectedHeaderBrush { get { return (Brush)GetValue(SelectedHeaderBrushProperty); } set { SetValue(SelectedHeaderBrushProperty, value); } }
        public static readonly DependencyProperty SelectedItemBrushProperty = PropertyManager.Register<Brush>("SelectedItemBrush", typeof(DirectoryZone));
        public Brush SelectedItemBrush { get { return (Brush)GetValue(SelectedItemBrushProperty); } set { SetValue(SelectedItemBrushProperty, value); } }
        public static readonly DependencyProperty SortByProperty = PropertyManager.Register<object>("SortBy", typeof(DirectoryZone));
        public object SortBy { get { return (object)GetValue(SortByProperty); } set { SetValue(SortByProperty, value); } }
        public static readonly DependencyProperty SourceProperty = PropertyManager.Register<IMediaSelector>("Source", typeof(DirectoryZone));
        public IMediaSelector Source { get { return (IMediaSelector)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public static readonly PresentationEvent HeaderSelectedEvent = PresentationEvent.Register("HeaderSelected", typeof(DirectoryZone));
        public static readonly PresentationEvent ItemSelectedEvent = PresentationEvent.Register("ItemSelected", typeof(DirectoryZone));
    }

    public partial class LayoutZone : BaseZone
    {
        public static readonly DependencyProperty AnchorCellProperty = PropertyManager.Register<object>("AnchorCell", typeof(LayoutZone));
        public object AnchorCell { get { return (object)GetValue(AnchorCellProperty); } set { SetValue(AnchorCellProperty, value); } }
        public static readonly DependencyProperty ColumnCountProperty = PropertyManager.Register<int>("ColumnCount", typeof(LayoutZone), 1);
        public int ColumnCount { get { return (int)GetValue(ColumnCountProperty); } set { SetValue(ColumnCountProperty, value); } }
        public static readonly DependencyProperty ContentTransitionProperty = PropertyManager.Register<Transition>("ContentTransition", typeof(LayoutZone));
        public Transition ContentTransition { get { return (Transition)GetValue(ContentTransitionProperty); } set { SetValue(ContentTransitionProperty, value); } }
        public static readonly DependencyProperty DataSourceProperty = PropertyManager.Register<IMediaSelector>("DataSource", typeof(LayoutZone));
        public IMediaSelector DataSource { get { return (IMediaSelector)GetValue(DataSourceProperty); } set { SetValue(DataSourceProperty, value); } }
        public static readonly DependencyProperty HideBlankRowsProperty = PropertyManager.Register<bool>("HideBlankRows", typeof(LayoutZone));
        public bool HideBlankRows { get { return (bool)GetValue(HideBlankRowsProperty); } set { SetValue(HideBlankRowsProperty, value); } }
        public static readonly DependencyProperty RowCountProperty = PropertyManager.Register<int>("RowCount", typeof(LayoutZone), 1);
        public int RowCount { get { return (int)GetValue(RowCountProperty); } set { SetValue(RowCountProperty, value); } }
        public static readonly DependencyProperty SequenceProperty = PropertyManager.Register<bool>("Sequence", typeof(LayoutZone));
        public bool Sequence { get { return (bool)GetValue(SequenceProperty); } set { SetValue(SequenceProperty, value); } }
        public static readonly DependencyProperty SequenceCountProperty = PropertyManager.Register<int>("SequenceCount", typeof(LayoutZone));
        public int SequenceCount { get { return (int)GetValue(SequenceCountProperty); } set { SetValue(SequenceCountProperty, value); } }
        public static readonly DependencyProperty SequenceIntervalProperty = PropertyManager.Register<TimeSpan>("SequenceInterval", typeof(LayoutZone));
        public TimeSpan SequenceInterval { get { return (TimeSpan)GetValue(SequenceIntervalProperty); } set { SetValue(SequenceIntervalProperty, value); } }
    }

    public partial class MapZone : BaseZone
    {
        public static readonly DependencyProperty InactivityTimeOutProperty = PropertyManager.Register<TimeSpan>("InactivityTimeOut", typeof(MapZone));
        public TimeSpan InactivityTimeOut { get { return (TimeSpan)GetValue(InactivityTimeOutProperty); } set { SetValue(InactivityTimeOutProperty, value); } }
        public static readonly DependencyProperty MapCurrentAreaProperty = PropertyManager.Register<object>("MapCurrentArea", typeof(MapZone));
        public object MapCurrentArea { get { return (object)GetValue(MapCurrentAreaProperty); } set { SetValue(MapCurrentAreaProperty, value); } }
        public static readonly DependencyProperty MapFilterResultImageSourceProperty = PropertyManager.Register<IMediaSelector>("MapFilterResultImageSource", typeof(MapZone));
        public IMediaSelector MapFilterResultImageSource { get { return (IMediaSelector)GetValue(MapFilterResultImageSourceProperty); } set { SetValue(MapFilterResultImageSourceProperty, value); } }
        public static readonly DependencyProperty MapFilterSourceProperty = PropertyManager.Register<IDataReference>("MapFilterSource", typeof(MapZone));
        public IDataReference MapFilterSource { get { return (IDataReference)GetValue(MapFilterSourceProperty); } set { SetValue(MapFilterSourceProperty, value); } }
        public static readonly DependencyProperty MapSourceProperty = PropertyManager.Register<IMediaSelector>("MapSource", typeof(MapZone));
        public IMediaSelector MapSource { get { return (IMediaSelector)GetValue(MapSourceProperty); } set { SetValue(MapSourceProperty, value); } }
        public static readonly DependencyProperty RouteAlwaysShowStartImageProperty = PropertyManager.Register<bool>("RouteAlwaysShowStartImage", typeof(MapZone));
        public bool RouteAlwaysShowStartImage { get { return (bool)GetValue(RouteAlwaysShowStartImageProperty); } set { SetValue(RouteAlwaysShowStartImageProperty, value); } }
        public static readonly DependencyProperty RouteDrawColorProperty = PropertyManager.Register<Brush>("RouteDrawColor", typeof(MapZone));
        public Brush RouteDrawColor { get { return (Brush)GetValue(RouteDrawColorProperty); } set { SetValue(RouteDrawColorProperty, value); } }
        public static readonly DependencyProperty RouteDrawDurationProperty = PropertyManager.Register<TimeSpan>("RouteDrawDuration", typeof(MapZone));
        public TimeSpan RouteDrawDuration { get { return (TimeSpan)GetValue(RouteDrawDurationProperty); } set { SetValue(RouteDrawDurationProperty, value); } }
        public static readonly DependencyProperty RouteDrawSpeedProperty = PropertyManager.Register<double>("RouteDrawSpeed", typeof(MapZone));
        public double RouteDrawSpeed { get { return (double)GetValue(RouteDrawSpeedProperty); } set { SetValue(RouteDrawSpeedProperty, value); } }
        public static readonly DependencyProperty RouteDrawStyleProperty = PropertyManager.Register<AnimationTypeEnum>("RouteDrawStyle", typeof(MapZone));
        public AnimationTypeEnum RouteDrawStyle { get { return (AnimationTypeEnum)GetValue(RouteDrawStyleProperty); } set { SetValue(RouteDrawStyleProperty, value); } }
        public static readonly DependencyProperty RouteDrawWidthProperty = PropertyManager.Register<double>("RouteDrawWidth", typeof(MapZone));
        public double RouteDrawWidth { get { return (double)GetValue(RouteDrawWidthProperty); } set { SetValue(RouteDrawWidthProperty, value); } }
        public static readonly DependencyProperty RouteStartImageSourceProperty = PropertyManager.Register<IMediaSelector>("RouteStartImageSource", typeof(MapZone));
        public IMediaSelector RouteStartImageSource { get { return (IMediaSelector)GetValue(RouteStartImageSourceProperty); } set { SetValue(RouteStartImageSourceProperty, value); } }
        public static readonly DependencyProperty RouteStartSourceProperty = PropertyManager.Register<IDataReference>("RouteStartSource", typeof(MapZone));
        public IDataReference RouteStartSource { get { return (IDataReference)GetValue(RouteStartSourceProperty); } set { SetValue(RouteStartSourceProperty, value); } }
        public static readonly DependencyProperty RouteStopImageSourceProperty = PropertyManager.Register<IMediaSelector>("RouteStopImageSource", typeof(MapZone));
        public IMediaSelector RouteStopImageSource { get { return (IMediaSelector)GetValue(RouteStopImageSourceProperty); } set { SetValue(RouteStopImageSourceProperty, value); } }
        public static readonly DependencyProperty RouteStopSourceProperty = PropertyManager.Register<IDataReference>("RouteStopSource", typeof(MapZone));
        public IDataReference RouteStopSource { get { return (IDataReference)GetValue(RouteStopSourceProperty); } set { SetValue(RouteStopSourceProperty, value); } }
        public static readonly PresentationEvent DrawStartedEvent = PresentationEvent.Register("DrawStarted", typeof(MapZone));
        public static readonly PresentationEvent DrawEndedEvent = PresentationEvent.Register("DrawEnded", typeof(MapZone));
        public static readonly PresentationEvent InactivityEvent = PresentationEvent.Register("Inactivity", typeof(MapZone));
        public static readonly PresentationEvent SelectedEvent = PresentationEvent.Register("Selected", typeof(MapZone));
    }

    public partial class MediaZone : ContentZone
    {
        public static readonly DependencyProperty BalanceProperty = PropertyManager.Register<double>("Balance", typeof(MediaZone));
        public double Balance { get { return (double)GetValue(BalanceProperty); } set { SetValue(BalanceProperty, value); } }
        public static readonly DependencyProperty IsMutedProperty = PropertyManager.Register<bool>("IsMuted", typeof(MediaZone));
        public bool IsMuted { get { return (bool)GetValue(IsMutedProperty); } set { SetValue(IsMutedProperty, value); } }
        public static readonly DependencyProperty MediaPlayerTypeProperty = PropertyManager.Register<MediaPlayerTypes>("MediaPlayerType", typeof(MediaZone));
        public MediaPlayerTypes MediaPlayerType { get { return (MediaPlayerTypes)GetValue(MediaPlayerTypeProperty); } set { SetValue(MediaPlayerTypeProperty, value); } }
        public static readonly DependencyProperty MediaRendererProperty = PropertyManager.Register<MediaRenderer>("MediaRenderer", typeof(MediaZone));
        public MediaRenderer MediaRenderer { get { return (MediaRenderer)GetValue(MediaRendererProperty); } set { SetValue(MediaRendererProperty, value); } }
        public static readonly DependencyProperty PlayBackStepProperty = PropertyManager.Register<double>("PlayBackStep", typeof(MediaZone));
        public double PlayBackStep { get { return (double)GetValue(PlayBackStepProperty); } set { SetValue(PlayBackStepProperty, value); } }
        public static readonly DependencyProperty PlayProperty = PropertyManager.Register<bool>("Play", typeof(MediaZone), true);
        public bool Play { get { return (bool)GetValue(PlayProperty); } set { SetValue(PlayProperty, value); } }
        public static readonly DependencyProperty RepeatProperty = PropertyManager.Register<bool>("Repeat", typeof(MediaZone));
        public bool Repeat { get { return (bool)GetValue(RepeatProperty); } set { SetValue(RepeatProperty, value); } }
        public static readonly DependencyProperty SelectedMediaTypeProperty = PropertyManager.Register<MediaType>("SelectedMediaType", typeof(MediaZone));
        public MediaType SelectedMediaType { get { return (MediaType)GetValue(SelectedMediaTypeProperty); } set { SetValue(SelectedMediaTypeProperty, value); } }
        public static readonly DependencyProperty SourceProperty = PropertyManager.Register<IMediaSelector>("Source", typeof(MediaZone));
        public IMediaSelector Source { get { return (IMediaSelector)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public static readonly DependencyProperty UseVideoSyncProperty = PropertyManager.Register<bool>("UseVideoSync", typeof(MediaZone));
        public bool UseVideoSync { get { return (bool)GetValue(UseVideoSyncProperty); } set { SetValue(UseVideoSyncProperty, value); } }
        public static readonly DependencyProperty VideoSyncIDProperty = PropertyManager.Register<string>("VideoSyncID", typeof(MediaZone));
        public string VideoSyncID { get { return (string)GetValue(VideoSyncIDProperty); } set { SetValue(VideoSyncIDProperty, value); } }
        public static readonly DependencyProperty VolumeProperty = PropertyManager.Register<double>("Volume", typeof(MediaZone), 0.5);
        public double Volume { get { return (double)GetValue(VolumeProperty); } set { SetValue(VolumeProperty, value); } }
    }

    public partial class PdfZone : BaseZone
    {
        public static readonly DependencyProperty ShowPagesProperty = PropertyManager.Register<bool>("ShowPages", typeof(PdfZone));
        public bool ShowPages { get { return (bool)GetValue(ShowPagesProperty); } set { SetValue(ShowPagesProperty, value); } }
        public static readonly DependencyProperty SourceProperty = PropertyManager.Register<IMediaSelector>("Source", typeof(PdfZone));
        public IMediaSelector Source { get { return (IMediaSelector)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public static readonly DependencyProperty StayDurationProperty = PropertyManager.Register<TimeSpan>("StayDuration", typeof(PdfZone));
        public TimeSpan StayDuration { get { return (TimeSpan)GetValue(StayDurationProperty); } set { SetValue(StayDurationProperty, value); } }
    }

    public partial class PlaylistZone : BaseZone
    {
        public static readonly DependencyProperty PlaylistProperty = PropertyManager.Register<object>("Playlist", typeof(PlaylistZone));
        public object Playlist { get { return (object)GetValue(PlaylistProperty); } set { SetValue(PlaylistProperty, value); } }
    }

    public partial class QRCodeZone : BaseZone
    {
        public string Source { get { return GetValue(SourceProperty) as string; } set { SetValue(SourceProperty, value); } }
        public static readonly DependencyProperty SourceProperty = PropertyManager.Register<object>("Source", typeof(QRCodeZone));
    }

    public partial class ShapeZone : BaseZone
    {
        public static readonly DependencyProperty BackgroundApplicationProperty = PropertyManager.Register<bool>("BackgroundApplication", typeof(ShapeZone));
        public bool BackgroundApplication { get { return (bool)GetValue(BackgroundApplicationProperty); } set { SetValue(BackgroundApplicationProperty, value); } }
        public static readonly DependencyProperty BackgroundApplicationHeightProperty = PropertyManager.Register<double>("BackgroundApplicationHeight", typeof(ShapeZone));
        public double BackgroundApplicationHeight { get { return (double)GetValue(BackgroundApplicationHeightProperty); } set { SetValue(BackgroundApplicationHeightProperty, value); } }
        public static readonly DependencyProperty BackgroundApplicationLeftProperty = PropertyManager.Register<double>("BackgroundApplicationLeft", typeof(ShapeZone));
        public double BackgroundApplicationLeft { get { return (double)GetValue(BackgroundApplicationLeftProperty); } set { SetValue(BackgroundApplicationLeftProperty, value); } }
        public static readonly DependencyProperty BackgroundApplicationNameProperty = PropertyManager.Register<string>("BackgroundApplicationName", typeof(ShapeZone));
        public string BackgroundApplicationName { get { return (string)GetValue(BackgroundApplicationNameProperty); } set { SetValue(BackgroundApplicationNameProperty, value); } }
        public static readonly DependencyProperty BackgroundApplicationTopProperty = PropertyManager.Register<double>("BackgroundApplicationTop", typeof(ShapeZone));
        public double BackgroundApplicationTop { get { return (double)GetValue(BackgroundApplicationTopProperty); } set { SetValue(BackgroundApplicationTopProperty, value); } }
        public static readonly DependencyProperty BackgroundApplicationWidthProperty = PropertyManager.Register<double>("BackgroundApplicationWidth", typeof(ShapeZone));
        public double BackgroundApplicationWidth { get { return (double)GetValue(BackgroundApplicationWidthProperty); } set { SetValue(BackgroundApplicationWidthProperty, value); } }
        public static readonly DependencyProperty BackgroundColorProperty = PropertyManager.Register<Brush>("BackgroundColor", typeof(ShapeZone));
        public Brush BackgroundColor { get { return (Brush)GetValue(BackgroundColorProperty); } set { SetValue(BackgroundColorProperty, value); } }
        public static readonly DependencyProperty CutOutBackgroundProperty = PropertyManager.Register<bool>("CutOutBackground", typeof(ShapeZone));
        public bool CutOutBackground { get { return (bool)GetValue(CutOutBackgroundProperty); } set { SetValue(CutOutBackgroundProperty, value); } }
        public static readonly DependencyProperty OutlineColorProperty = PropertyManager.Register<Brush>("OutlineColor", typeof(ShapeZone));
        public Brush OutlineColor { get { return (Brush)GetValue(OutlineColorProperty); } set { SetValue(OutlineColorProperty, value); } }
        public static readonly DependencyProperty OutlineStyleProperty = PropertyManager.Register<object>("OutlineStyle", typeof(ShapeZone));
        public object OutlineStyle { get { return (object)GetValue(OutlineStyleProperty); } set { SetValue(OutlineStyleProperty, value); } }
        public static readonly DependencyProperty OutlineThicknessProperty = PropertyManager.Register<double>("OutlineThickness", typeof(ShapeZone));
        public double OutlineThickness { get { return (double)GetValue(OutlineThicknessProperty); } set { SetValue(OutlineThicknessProperty, value); } }
        public static readonly DependencyProperty RoundedCornersProperty = PropertyManager.Register<double>("RoundedCorners", typeof(ShapeZone));
        public double RoundedCorners { get { return (double)GetValue(RoundedCornersProperty); } set { SetValue(RoundedCornersProperty, value); } }
        public static readonly DependencyProperty ShapeTypeProperty = PropertyManager.Register<ShapeType>("ShapeType", typeof(ShapeZone));
        public ShapeType ShapeType { get { return (ShapeType)GetValue(ShapeTypeProperty); } set { SetValue(ShapeTypeProperty, value); } }
    }

    public partial class SceneZone : BaseZone
    {
    }

    public partial class VideoStreamZone : BaseZone
    {
        public static readonly DependencyProperty SourceProperty = PropertyManager.Register<IDataReference>("Source", typeof(VideoStreamZone));
        public IDataReference Source { get { return (IDataReference)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
    }

    public partial class VideoCapture64Zone : BaseZone
    {
        public static readonly DependencyProperty AudioCaptureIndexProperty = PropertyManager.Register<int>("AudioCaptureIndex", typeof(VideoCapture64Zone));
        public int AudioCaptureIndex { get { return (int)GetValue(AudioCaptureIndexProperty); } set { SetValue(AudioCaptureIndexProperty, value); } }
        public static readonly DependencyProperty CaptureCardIndexProperty = PropertyManager.Register<int>("CaptureCardIndex", typeof(VideoCapture64Zone));
        public int CaptureCardIndex { get { return (int)GetValue(CaptureCardIndexProperty); } set { SetValue(CaptureCardIndexProperty, value); } }
        public static readonly DependencyProperty CaptureResolutionProperty = PropertyManager.Register<string>("CaptureResolution", typeof(VideoCapture64Zone));
        public string CaptureResolution { get { return (string)GetValue(CaptureResolutionProperty); } set { SetValue(CaptureResolutionProperty, value); } }
        public static readonly DependencyProperty DebugProperty = PropertyManager.Register<bool>("Debug", typeof(VideoCapture64Zone));
        public bool Debug { get { return (bool)GetValue(DebugProperty); } set { SetValue(DebugProperty, value); } }
        public static readonly DependencyProperty FPSProperty = PropertyManager.Register<double>("FPS", typeof(VideoCapture64Zone));
        public double FPS { get { return (double)GetValue(FPSProperty); } set { SetValue(FPSProperty, value); } }
        public static readonly DependencyProperty UseEVRProperty = PropertyManager.Register<bool>("UseEVR", typeof(VideoCapture64Zone));
        public bool UseEVR { get { return (bool)GetValue(UseEVRProperty); } set { SetValue(UseEVRProperty, value); } }
    }

    public partial class WebZone : BaseZone
    {
        public static readonly DependencyProperty BrowserHeightProperty = PropertyManager.Register<double>("BrowserHeight", typeof(WebZone));
        public double BrowserHeight { get { return (double)GetValue(BrowserHeightProperty); } set { SetValue(BrowserHeightProperty, value); } }
        public static readonly DependencyProperty BrowserLeftProperty = PropertyManager.Register<double>("BrowserLeft", typeof(WebZone));
        public double BrowserLeft { get { return (double)GetValue(BrowserLeftProperty); } set { SetValue(BrowserLeftProperty, value); } }
        public static readonly DependencyProperty BrowserTopProperty = PropertyManager.Register<double>("BrowserTop", typeof(WebZone));
        public double BrowserTop { get { return (double)GetValue(BrowserTopProperty); } set { SetValue(BrowserTopProperty, value); } }
        public static readonly DependencyProperty BrowserWidthProperty = PropertyManager.Register<double>("BrowserWidth", typeof(WebZone));
        public double BrowserWidth { get { return (double)GetValue(BrowserWidthProperty); } set { SetValue(BrowserWidthProperty, value); } }
        public static readonly DependencyProperty JsVariablesProperty = PropertyManager.Register<DataPipeAccessVariableTable>("JsVariables", typeof(WebZone));
        public DataPipeAccessVariableTable JsVariables { get { return (DataPipeAccessVariableTable)GetValue(JsVariablesProperty); } set { SetValue(JsVariablesProperty, value); } }
        public static readonly DependencyProperty RefreshTimeProperty = PropertyManager.Register<TimeSpan>("RefreshTime", typeof(WebZone));
        public TimeSpan RefreshTime { get { return (TimeSpan)GetValue(RefreshTimeProperty); } set { SetValue(RefreshTimeProperty, value); } }
        public static readonly DependencyProperty ShowScrollbarsProperty = PropertyManager.Register<bool>("ShowScrollbars", typeof(WebZone));
        public bool ShowScrollbars { get { return (bool)GetValue(ShowScrollbarsProperty); } set { SetValue(ShowScrollbarsProperty, value); } }
        public static readonly DependencyProperty SourceProperty = PropertyManager.Register<IMediaSelector>("Source", typeof(WebZone));
        public IMediaSelector Source { get { return (IMediaSelector)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public static readonly DependencyProperty ViewportHeightProperty = PropertyManager.Register<double>("ViewportHeight", typeof(WebZone));
        public double ViewportHeight { get { return (double)GetValue(ViewportHeightProperty); } set { SetValue(ViewportHeightProperty, value); } }
        public static readonly DependencyProperty ViewportLeftProperty = PropertyManager.Register<double>("ViewportLeft", typeof(WebZone));
        public double ViewportLeft { get { return (double)GetValue(ViewportLeftProperty); } set { SetValue(ViewportLeftProperty, value); } }
        public static readonly DependencyProperty ViewportTopProperty = PropertyManager.Register<double>("ViewportTop", typeof(WebZone));
        public double ViewportTop { get { return (double)GetValue(ViewportTopProperty); } set { SetValue(ViewportTopProperty, value); } }
        public static readonly DependencyProperty ViewportWidthProperty = PropertyManager.Register<double>("ViewportWidth", typeof(WebZone));
        public double ViewportWidth { get { return (double)GetValue(ViewportWidthProperty); } set { SetValue(ViewportWidthProperty, value); } }
        public static readonly DependencyProperty WebRendererProperty = PropertyManager.Register<WebRendererType>("WebRenderer", typeof(WebZone));
        public WebRendererType WebRenderer { get { return (WebRendererType)GetValue(WebRendererProperty); } set { SetValue(WebRendererProperty, value); } }
    }

    public partial class WebZoneModern : WebZone
    {
    }
}
