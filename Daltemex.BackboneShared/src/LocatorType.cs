/*
 * Kinds of locator request: none, guid-to-locator, or reference request.
 */
namespace Daltemex.BackboneShared
{
    public enum LocatorType
    {
        None = 0,
        GuidToLocator = 1,
        ReferenceRequest = 2
    }
}
