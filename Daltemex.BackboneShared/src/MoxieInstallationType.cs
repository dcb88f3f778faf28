/*
 * Installation kinds: Enterprise is 0 and Commercial is 1.
 */
namespace Daltemex.BackboneShared
{
    public enum MoxieInstallationType
    {
        Enterprise = 0,
        Commercial = 1
    }
}
