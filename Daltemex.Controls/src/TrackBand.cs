using System.Windows.Controls.Primitives;

namespace Daltemex.Controls
{
    /// <summary>
    /// Фигура movable thumb per track.
    /// Wrapper for Thumb class
    /// </summary>
    public class TrackBand : Thumb
    {
        /// <summary>
        /// Adds nothing to Thumb; the separate type lets styles and templates target the track band
        /// apart from the stop thumbs.
        /// </summary>
        public TrackBand()
        {
        }
    }
}
