namespace Daltemex.Data
{
    /// <summary>Finds the data a locator's tokens name that the data server does not hold (a player's own properties); null for none.</summary>
    public delegate BackboneData PropertyResolver(LocatorTokenCollection tokens);
}
