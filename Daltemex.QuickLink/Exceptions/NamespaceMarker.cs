namespace Daltemex.QuickLink.Exceptions
{
    /// <summary>
    /// The web site's account controller names this namespace in a using directive only; the exceptions
    /// the site catches are in Daltemex.QuickLink.DataAccess.Interfaces.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}
