// Stand-in for the layout engine's zone enumerations (Daltemex.Presentation.Zones): the names the designers use.
namespace Daltemex.Presentation.Zones
{
    /// <summary>The kinds of zones (some under two names the designers use).</summary>
    public enum ZoneType
    {
        None,
        AccessPoint,
        Chart,
        Clock,
        Directory,
        DirectoryZone = Directory,
        ExtDataSlate,
        GanttChartZone,
        Gauge,
        Group,
        Image,
        Layout,
        LayoutZone = Layout,
        Map,
        MapZone = Map,
        Media,
        Pdf,
        Playlist,
        PlaylistZone = Playlist,
        QRCode,
        Shape,
        SlideShow,
        Table,
        Text,
        TortadorTrax,
        VideoCapture,
        Web,
        WebBrowser = Web,
        WebModern,
        WebBrowserModern = WebModern,
        WebW3CValidation,
        WebZone = Web,
        WebZoneModern = WebModern,
        WizardZone,
    }

    public enum ClockType
    {
        Analog,
        Calendar,
        CustomAnalog,
        Digital,
        DualClockZones,
        MultiTimeZones,
        Text,
    }

    public enum WebRendererType
    {
        AngularJS,
        CHROMIUM_INTEROP,
        CHROMIUM_LIGHT,
        Cef,
        ChromiumDocked,
        ChromiumWebBrowser,
        ChromiumWindowed,
        Classic,
        GECKO_INTEROP,
        GECKO_LIGHT,
        Gecko,
        GeckoAxHost,
        IE_INTEROP,
        IE_LIGHT,
        IPWebView,
        InternetExplorer,
        Modern,
        WPF,
        WebKit,
        WebView2,
        WinformsNewEdge,
        WinformsOldIE,
        WpfDevIE,
        WpfNewEdge,
        WpfOldIE,
    }
}

namespace Daltemex.Presentation
{
    /// <summary>The orders the designer lists a layout's zones in.</summary>
    public enum ZoneSortOrder
    {
        Alphabetical,
        Layer,
        Start_End_Duration,
        ZIndex,
        ZOrder,
        ZoneName,
        ZoneType,
    }
}
