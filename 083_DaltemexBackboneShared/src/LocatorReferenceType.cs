namespace Daltemex.BackboneShared
{
    /// <summary>
    /// Direction of a locator reference.
    /// </summary>
    public enum LocatorReferenceType
    {
        ReferencedByLocator = 0,
        UsedByLocator = 1
    }
}
