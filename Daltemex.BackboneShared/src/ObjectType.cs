/*
 * Tells folders from items, with Unknown as the zero default.
 */
namespace Daltemex.BackboneShared
{
    public enum ObjectType
    {
        Unknown = 0,
        Folder = 1,
        Item = 2
    }
}
