/*
 * Four notification kinds; OK is zero, so it is the default.
 */
namespace Daltemex.Controls
{
    public enum NotificationType
    {
        OK,
        Error,
        Warning,
        Information
    }
}
