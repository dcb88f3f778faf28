/*
 * Graphics accelerator capability codes stored as ushort, with zero meaning Unknown.
 */
namespace Daltemex.Diagnostics
{
    public enum AcceleratorCapabilities : ushort
    {
        Unknown = 0,
        Other = 1,
        GraphicsAccelerated = 2,
        Accelerated3D = 3
    }
}
