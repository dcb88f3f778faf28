// Stand-in for the DevComponents library DevComponents.WpfDock (not served by any registry): the product
// names this namespace of the docking library in a using directive but calls nothing in it, so it holds
// only this marker, which lets the directive resolve.
namespace DevComponents.WpfDock.Serialization
{
    internal static class NamespaceMarker
    {
    }
}
