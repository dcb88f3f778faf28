/*
 * How a zone selection changes: replace it, append to it, remove from it or clear it.
 */
namespace Daltemex.Presentation.Design
{
    public enum ZoneSelectionChangeType
    {
        Replace,
        Append,
        Remove,
        Clear
    }
}
