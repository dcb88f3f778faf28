/*
 * Two sizing modes; Auto is zero, so it is the default.
 */
namespace Daltemex.Controls
{
    public enum MeasureType
    {
        Auto,
        Resizable
    }
}
