namespace Daltemex.QuickLink.DataPipe.Interfaces
{
    /// <summary>
    /// The web site's Bootstrapper names this namespace in a using directive only; the data pipe's
    /// interfaces are in Daltemex.QuickLink.DataPipe.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}
