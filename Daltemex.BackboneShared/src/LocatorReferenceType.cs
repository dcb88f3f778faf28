namespace Daltemex.BackboneShared
{
    /// <summary>
    /// Direction of a locator reference.
    /// </summary>
    public enum LocatorReferenceType
    {
        ReferencedByLocator = 0,
        UsedByLocator = 1,
        // The names 059's reference lists give a referencing item.
        Internal = ReferencedByLocator,
        LocatorRefTypeReferencedBy = ReferencedByLocator,
        Used = ReferencedByLocator
    }
}
