/*
 * Names the map area properties: index, name, image source and size.
 */
namespace Daltemex.MapBuilder
{
    public enum MapAreaPropertyItemName
    {
        MapAreaIndex,
        Name,
        ImageSource,
        Width,
        Height
    }
}
