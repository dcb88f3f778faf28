/*
 * Internal event kind with two values: Info is zero and Error is one.
 */
namespace Daltemex.Diagnostics
{
    internal enum EventType
    {
        Info = 0x00,
        Error = 0x01
    }
}
