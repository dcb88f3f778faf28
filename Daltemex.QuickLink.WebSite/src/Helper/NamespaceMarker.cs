namespace Daltemex.QuickLink.WebSite.Helper
{
    /// <summary>
    /// The content controller names this namespace in a using directive only; the site's helpers are in
    /// Daltemex.QuickLink.WebSite.Helpers.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}
