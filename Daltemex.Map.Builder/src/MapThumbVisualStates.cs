/*
 * Thumb visual states: three colours, each linked or unlinked, each plain or locked, twelve in
 * all.
 */
namespace Daltemex.MapBuilder
{
    public enum MapThumbVisualStates
    {
        GreenLinked,
        GreenLinkedLocked,
        BlueLinked,
        BlueLinkedLocked,
        RedLinked,
        RedLinkedLocked,
        GreenUnlinked,
        GreenUnlinkedLocked,
        BlueUnlinked,
        BlueUnlinkedLocked,
        RedUnlinked,
        RedUnlinkedLocked
    }
}
