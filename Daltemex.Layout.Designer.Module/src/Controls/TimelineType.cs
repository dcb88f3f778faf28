/*
 * Distinguishes three timeline kinds (group, zone and animation), with values starting at zero.
 */
namespace Daltemex.Presentation.Design.Controls
{
    public enum TimelineType
    {
        Group,
        Zone,
        Animation
    }
}
