namespace Daltemex.MapBuilder
{
    /// <summary>
    /// Whether a selection picks points or the connections between them.
    /// </summary>
    public enum SelectionMode
    {
        SelectPoints,
        SelectConnections,
        Both
    }
}
