// Stand-in for the layout engine's media players and renderers (Daltemex.Presentation.Zones.Resources): the names the designers use.
namespace Daltemex.Presentation.Zones.Resources
{
    public enum MediaPlayerTypes
    {
        None,
        APPSOLUTE,
        LWF,
        LibVLC,
        MediaElement,
        MediaPlayer,
        MediaPlayer4K,
        Mpv,
        Native,
        Stream,
        VLC,
        VLCCompatibilityMode,
        VideoLAN,
        WebStream,
        Windows,
    }

    public enum MediaRenderer
    {
        File,
        Foreground,
        MF_SHARED_DX_RENDERER,
        Native,
        VideoRenderer,
        WPF_MEDIAPLAYER,
    }
}
