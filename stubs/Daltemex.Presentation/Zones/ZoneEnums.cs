// Stand-in for the layout engine's zone enumerations (Daltemex.Presentation.Zones): the names the designers use.
namespace Daltemex.Presentation.Zones
{
    public enum ZoneType
    {
        None,
        AccessPoint,
        Chart,
        Clock,
        Directory,
        DirectoryZone,
        ExtDataSlate,
        GanttChartZone,
        Gauge,
        Group,
        Image,
        Layout,
        LayoutZone,
        Map,
        MapZone,
        Media,
        Pdf,
        Playlist,
        PlaylistZone,
        QRCode,
        Shape,
        SlideShow,
        Table,
        Text,
        TortadorTrax,
        VideoCapture,
        Web,
        WebBrowser,
        WebBrowserModern,
        WebModern,
        WebW3CValidation,
        WebZone,
        WebZoneModern,
        WizardZone,
    }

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

    public enum QRCodeType
    {
        CodeWifi,
        Static,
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
