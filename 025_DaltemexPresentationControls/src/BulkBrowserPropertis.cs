using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;

namespace Daltemex.Presentation.Controls
{
    /// <summary>
    /// Groups shown in the property browser. The member names double as keys in the
    /// ZonePropertyGroups resource table, where GetPropertyGroupString looks them up.
    /// </summary>
    public enum PropertyGroup
    {
        Content,
        Dimension,
        Reflection,
        Rotation3D,
        Scrolling,
        Clock,
        Text,
        Audio,
        PlayBackControl,
        Web,
        VideoCapture,
        Chart,
        Children,
        VideoSync,
        Streaming,
        Wayfinding,
        AnalogClock,
        TableData,
        Header,
        Item,
        Presentation,
        Axes,
        Series,
        ConstantLine,
        Appearance,
        BulletGauge,
        GaugeScale,
        Keys,
        List,
        Folder,
        DataRange,
        Shape,
        TableBackground,
        Pdf,
        CustomFace,
        CustomHands,
        KenBurnEffect,
        // The groups the layout designer's (044) property pages name.
        Advanced, Analog, Basic, CalendarClock, ChartSettings, CustomAnalog, CustomCenter, Data, DualClock, GaugeBullet,
        General, ImageData, ImageFolder, ImageGeneral, Inner, Labels, Layout, LayoutZone, Legend, MapZone, MediaSound,
        Metrics, MultipleClocks, PDF, PdfZone, Position, ShapeBG, Size, Source, Style, Table, TextStyle, Video,
        // The Map Builder's (017) one group of point and link properties.
        StdDesigner
    }

    /// <summary>
    /// Display names come from ZoneProperties entries keyed as "ZonePropertyEnum_" plus the member
    /// name, so renaming a member also changes its resource key.
    /// </summary>
    [TypeConverter(typeof(LocalizedZonePropertyEnumConverter))]
    public enum ZonePropertyEnum
    {
        Background,
        Balance,
        BeginTime,
        BrowserLeft,
        BrowserTop,
        BrowserWidth,
        BrowserHeight,
        CaptureCardIndex,
        CaptureDebug,
        Channel,
        ClockMode,
        ClockType,
        ClockColorBackground,
        ClockColorHands,
        ClockColorSecondsHand,
        ClockColorTicks,
        ClockFontFamily,
        ColumnCount,
        ContentTransition,
        CountDownDateTime,
        DataRange,
        Debug,
        Duration,
        /// <summary>
        /// Empty is an ordinary member of this enum and is looked up like any other property.
        /// </summary>
        Empty,
        FlashVariables,
        FontFamily,
        FontSize,
        FontStyle,
        FontWeight,
        Foreground,
        Format,
        Height,
        IsLogging,
        IsMuted,
        Left,
        Name,
        NumeralType,
        OpacityBrush,
        Playlist,
        Reflection,
        ReflectionDistance,
        ReflectionHeight,
        ReflectionTransparency,
        RefreshTime,
        ViewportLeft,
        ViewportTop,
        ViewportWidth,
        ViewportHeight,
        Repeat,
        RotationAngle,
        ScrollDirection,
        ScrollingEndSpacing,
        Scrolling,
        ScrollSpeed,
        ShowGlass,
        ShowTicks,
        ShowNumbers,
        ShowSecondsHand,
        ShowBackground,
        Source,
        Stretch,
        HorizontalAlignment,
        VerticalAlignment,
        TimeOffset,
        TimeZone,
        Top,
        TransitionIn,
        TransitionOut,
        Transparency,
        UseVideoSync,
        VideoSource,
        VideoSyncID,
        Visible,
        Volume,
        Width,
        ZoneEffect,
        MapSource,
        RouteStartSource,
        RouteStopSource,
        RouteDrawWidth,
        RouteDrawSpeed,
        RouteDrawColor,
        RouteDrawDuration,
        RouteAlwaysShowStartImage,
        RouteStartImageSource,
        RouteStopImageSource,
        RouteDrawStyle,
        MediaRenderer,
        ScaleNumericFormat,
        ScaleStep,
        ScaleStepPlacement,
        SequenceInterval,
        SequenceCount,
        Sequence,
        AnchorCell,
        DataSource,
        RowCount,
        HideBlankRows,
        RemoveFromEnd,
        RemoveAnywhere,
        RemoveNo,
        ContentDurationRange,
        RepeatRangeBehavior,
        SortingMethodRange,
        RemoveBlanks,
        DataConverter,
        HideBlanks,
        ContentDuration,
        RepeatBehavior,
        SortingMethod,
        IncludeSubfolders,
        /// <summary>
        /// No, Anywhere and AtEnd have their own entries alongside RemoveNo, RemoveAnywhere and
        /// RemoveFromEnd, so each set has its own display text.
        /// </summary>
        No,
        Anywhere,
        AtEnd,
        ShowMediaControls,
        ShowMediaCaptions,
        JsVariables,
        WebAutomationVariables,
        WebRenderer,
        CylinderValueRepresentation,
        PDFDisplayPages,
        PDFPageInterval,
        VideoCapture64,
        AudioCaptureIndex,
        FPS,
        UseYUV,
        UseEVR,
        CaptureResolution,
        BackgroundColor,
        OutlineColor,
        OutlineThickness,
        OutlineStyle,
        CutOutBackground,
        MediaPlayerType,
        BackgroundApplication,
        BackgroundApplicationName,
        BackgroundApplicationTop,
        BackgroundApplicationLeft,
        BackgroundApplicationWidth,
        BackgroundApplicationHeight,
    }

    /// <summary>
    /// Kind of value handled: text or number.
    /// </summary>
    public enum ValueType
    {
        String,
        Number
    }
}
