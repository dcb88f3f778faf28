/*
 * Named progress that also reports its current packet number and the total packet count.
 */
namespace Daltemex.Common
{
    public interface IPacketProgress : IProgress
    {
        string Name { get; }

        long CurrentPacket { get; }

        long TotalPackets { get; }
    }
}
