// Stand-in for the layout engine's media zone kinds (Daltemex.Presentation.Zones.MediaZone.MediaType): what a media zone
// shows, as the Layout Designer chooses its editors by it.
namespace Daltemex.Presentation.Zones
{
    public partial class MediaZone
    {
        public enum MediaType
        {
            Auto,
            Unknown,
            Media,
            Static,
            Flash,
            FlashFile,
            Stream,
            File,
            Video,
        }
    }
}
