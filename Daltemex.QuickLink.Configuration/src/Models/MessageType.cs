/*
 * Three severity values, numbered 0 to 2 from Information to Error.
 */
namespace Daltemex.QuickLink.Configuration.Models
{
    public enum MessageType
    {
        Information,
        Warning,
        Error
    }
}
