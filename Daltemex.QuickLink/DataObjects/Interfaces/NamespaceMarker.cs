namespace Daltemex.QuickLink.DataObjects.Interfaces
{
    /// <summary>
    /// The web site's zone controller names this namespace in a using directive only; its types are in
    /// Daltemex.QuickLink.DataObjects.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}
